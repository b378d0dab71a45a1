/*
 * Integration tests against a broker on localhost with the guest login and its management API on
 * port 15672. Each test publishes a JSON message, runs ManuallyConsumeMessageOperation on the
 * queue, and polls the database or the management API until the expected effect shows. It then
 * checks the stored rows and the count of messages left ready. All tests share one SQLite file, so
 * each test uses its own RabbitId values to keep its rows apart.
 */
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using RabbitMQ.Client;
using SMSPanel.Common.Enums;
using SMSPanel.Domain.Concrete;
using SMSPanel.Domain.Enums;
using SMSPanel.Domain.Models;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace SMSPanel.RabbitMqService.Tests
{
    public class ConsumeTests
    {
        private const string ManagementUrl = "http://localhost:15672/";

        /// <summary>
        /// Runs before the class is first used. It deletes the previous run's database so each run
        /// starts empty, and points SmsPanelContext at the new file through SMSPANEL_DB, which
        /// OnConfiguring reads.
        /// </summary>
        static ConsumeTests()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "tests.db");
            File.Delete(path);
            Environment.SetEnvironmentVariable("SMSPANEL_DB", "Data Source=" + path);
        }

        /// <summary>
        /// Publishes the message through the default exchange with the queue name as routing key,
        /// consumes until done succeeds, stops the consumer and returns the ready count. A count of
        /// 0 means the message was acknowledged; an unacknowledged one returns to ready once the
        /// consumer's channel closes.
        /// </summary>
        private static async Task<uint> Consume(string queueName, object message, Func<Task<bool>> done)
        {
            var factory = new ConnectionFactory() { HostName = "localhost" };
            using (var connection = factory.CreateConnection())
            using (var channel = connection.CreateModel())
            {
                channel.QueueDeclare(queueName, durable: true, exclusive: false, autoDelete: false, arguments: null);
                // Purging first keeps leftovers from earlier runs from being consumed or counted.
                channel.QueuePurge(queueName);
                channel.BasicPublish("", queueName, null, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message)));
                var operation = new ManuallyConsumeMessageOperation();
                operation.Start(queueName, out var consumeChannel, out var consumeConnection);
                Assert.True(await Until(done));
                operation.Stop(consumeChannel, consumeConnection);
                return channel.MessageCount(queueName);
            }
        }

        /// <summary>
        /// Wraps a database check as a poll condition; each call opens a new context so it sees
        /// rows that the consumer saved rather than cached ones.
        /// </summary>
        private static Func<Task<bool>> Stored(Func<SmsPanelContext, bool> stored)
        {
            return () =>
            {
                using (var ctx = new SmsPanelContext())
                {
                    return Task.FromResult(stored(ctx));
                }
            };
        }

        /// <summary>
        /// Polls up to 100 times, 200 ms apart (about 20 seconds), and returns false on timeout, so
        /// the assert fails instead of hanging.
        /// </summary>
        private static async Task<bool> Until(Func<Task<bool>> condition)
        {
            for (var i = 0; i < 100; i++)
            {
                if (await condition())
                {
                    return true;
                }
                await Task.Delay(200);
            }
            return false;
        }

        [Fact]
        public async Task SendQueueStoresOutboxWithOneNumberPerRecipient()
        {
            // 71 Persian letters exceed one 70-character page and give 2 pages; sender 2000… is
            // Line2000.
            var message = new { RabbitId = 11L, UserId = 1, From = "20001234", ToNumbers = new[] { "09121111111", "09351111111" }, MessageContent = new string('س', 71), ClientIp = "127.0.0.1" };
            Assert.Equal(0u, await Consume(StaticInformation.WebServiceSendQueueName, message, Stored(ctx => ctx.WebServiceOutboxes.Any(c => c.RabbitId == 11))));
            using (var ctx = new SmsPanelContext())
            {
                var outbox = ctx.WebServiceOutboxes.Include(c => c.Numbers).Single(c => c.RabbitId == 11);
                Assert.Equal(WebServiceOutboxStatus.Received, outbox.Status);
                Assert.Equal((int)SMSLang.Persian, outbox.Language);
                Assert.Equal(2, outbox.PageCount);
                Assert.Equal(SMSRoutes.Line2000, outbox.SenderRoute);
                Assert.Equal(2, outbox.BatchCount);
                // The recipients are already in sorted order, so comparing the sorted stored
                // numbers checks the set whatever the insert order.
                Assert.Equal(message.ToNumbers, outbox.Numbers.Select(c => c.Mobile).OrderBy(c => c));
            }
        }

        [Fact]
        public async Task OneOperationAcksEachQueueOnItsOwnChannel()
        {
            var queueName = StaticInformation.WebServiceSendQueueName;
            var message = new { RabbitId = 12L, UserId = 1, From = "10001234", ToNumbers = new[] { "09121111111" }, MessageContent = "hello", ClientIp = "127.0.0.1" };
            var factory = new ConnectionFactory() { HostName = "localhost" };
            using (var connection = factory.CreateConnection())
            using (var channel = connection.CreateModel())
            {
                channel.QueueDeclare(queueName, durable: true, exclusive: false, autoDelete: false, arguments: null);
                channel.QueuePurge(queueName);
                var operation = new ManuallyConsumeMessageOperation();
                // Start runs twice on one instance. The test expects each queue to get its own
                // channel and connection, and the message to be acknowledged on the send channel
                // with the OTP consumer also running.
                operation.Start(queueName, out var sendChannel, out var sendConnection);
                operation.Start(StaticInformation.OTPSendQueueName, out var otpChannel, out var otpConnection);
                channel.BasicPublish("", queueName, null, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message)));
                Assert.True(await Until(Stored(ctx => ctx.WebServiceOutboxes.Any(c => c.RabbitId == 12))));
                operation.Stop(sendChannel, sendConnection);
                operation.Stop(otpChannel, otpConnection);
                Assert.Equal(0u, channel.MessageCount(queueName));
            }
        }

        [Fact]
        public async Task ManyToManyQueuePricesEachRecipientFromTariff()
        {
            using (var ctx = new SmsPanelContext())
            {
                // Only user 1 gets a tariff row, on Line1000; the unacked test relies on user 2
                // having none.
                ctx.UserTariffPriceInfos.Add(new UserTariffPriceInfo() { UserId = 1, Route = SMSRoutes.Line1000, Fa = 2m, En = 1m, RightelRatio = 1.5m, IrancellRatio = 1.2m });
                ctx.SaveChanges();
            }
            var bodies = new[]
            {
                new { ToNumber = "09121111111", Content = "hello" },
                new { ToNumber = "09211111111", Content = "سلام" },
                new { ToNumber = "09351111111", Content = new string('a', 161) }
            };
            var message = new { RabbitId = 21L, UserId = 1, From = "10001234", MessaegBodies = bodies, ClientIp = "127.0.0.1" };
            // Waits for ToSend rather than for the row alone, since the repository first saves the
            // row as Received.
            Assert.Equal(0u, await Consume(StaticInformation.WebServiceManyToManySendQueueName, message, Stored(ctx => ctx.CorrespondingSends.Any(c => c.RabbitId == 21 && c.Status == SMSStatus.ToSend))));
            using (var ctx = new SmsPanelContext())
            {
                var send = ctx.CorrespondingSends.Include(c => c.Details).Single(c => c.RabbitId == 21);
                // Expected costs equal price × pages × multiplier: hello is En 1 × 1 page = 1;
                // سلام on 0921… (RTL) is Fa 2 × 1.5 = 3; 161 letters on 0935… (MTN) are En 1 × 2
                // pages × 1.2 = 2.4.
                Assert.Equal(new[] { 1m, 3m, 2.4m }, send.Details.OrderBy(c => c.Mobile).Select(c => c.Cost));
            }
        }

        [Theory]
        [InlineData("OTPSendQueue", 31L)]
        [InlineData("OTPDeviceSendQueue", 32L)]
        public async Task OTPQueuesStoreOutboxWithOTPStatus(string queueName, long rabbitId)
        {
            var message = new { RabbitId = rabbitId, UserId = 1, From = "10001234", ToNumber = "09121111111", MessageContent = "code 1234", ClientIp = "127.0.0.1", IsOPTSmart = true };
            Assert.Equal(0u, await Consume(queueName, message, Stored(ctx => ctx.WebServiceOutboxes.Any(c => c.RabbitId == rabbitId))));
            using (var ctx = new SmsPanelContext())
            {
                var outbox = ctx.WebServiceOutboxes.Single(c => c.RabbitId == rabbitId);
                // Both OTP queues are expected to store status OTP, and to carry the payload's
                // IsOPTSmart into IsOTPSmart.
                Assert.Equal(WebServiceOutboxStatus.OTP, outbox.Status);
                Assert.True(outbox.IsOTPSmart);
            }
        }

        [Fact]
        public async Task MessageWithoutTariffStaysUnackedAndReturnsToReadyOnStop()
        {
            var queueName = StaticInformation.WebServiceManyToManySendQueueName;
            var message = new { RabbitId = 41L, UserId = 2, From = "10001234", MessaegBodies = new[] { new { ToNumber = "09121111111", Content = "hello" } }, ClientIp = "127.0.0.1" };
            var monitoring = new MonitoringService(ManagementUrl, queueName, "guest", "guest");
            // User 2 has no tariff, so the message is expected to stay unacknowledged. The poll
            // waits for the management API to report one unacked message, and after Stop the ready
            // count is 1.
            Assert.Equal(1u, await Consume(queueName, message, async () => await monitoring.GetUnacknowledgedMessageCount() == 1));
            // Management statistics lag behind the broker, so this polls until they show the
            // message ready again and no longer unacked.
            Assert.True(await Until(async () => (await monitoring.GetQueueNameAndUnAckInfo()).Any(c => c.QueueName == queueName && c.NumberOfReadyMessage == 1 && c.NumberOfUnAckMessage == 0)));
            using (var ctx = new SmsPanelContext())
            {
                Assert.False(ctx.CorrespondingSends.Any(c => c.RabbitId == 41));
            }
        }

        [Fact]
        public async Task QueueListIsEmptyWhenTheBrokerRefuses()
        {
            // With a wrong password the listing is expected to come back empty rather than throw.
            var monitoring = new MonitoringService(ManagementUrl, StaticInformation.WebServiceSendQueueName, "guest", "wrong");
            Assert.Empty(await monitoring.GetQueueNameAndUnAckInfo());
        }
    }
}
