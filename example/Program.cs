/*
 * Runs a consumer on the queue named by the first argument until Enter is pressed, then prints
 * ready and unacknowledged counts from the broker's management API (second argument, default local
 * port 15672, guest login), and finally stops the consumer with the channel and connection that
 * Start handed back.
 */
using System;
using System.Threading.Tasks;
using SMSPanel.RabbitMqService;

namespace Example
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
            var queueName = args[0];
            var managementUrl = args.Length > 1 ? args[1] : "http://localhost:15672/";
            var operation = new ManuallyConsumeMessageOperation();
            operation.Start(queueName, out var channel, out var connection);
            Console.ReadLine();
            var monitoring = new MonitoringService(managementUrl, queueName, "guest", "guest");
            foreach (var item in await monitoring.GetQueueNameAndUnAckInfo())
            {
                Console.WriteLine($"{item.QueueName} ready: {item.NumberOfReadyMessage} unacked: {item.NumberOfUnAckMessage}");
            }
            Console.WriteLine($"{queueName} unacked: {await monitoring.GetUnacknowledgedMessageCount()}");
            operation.Stop(channel, connection);
        }
    }
}
