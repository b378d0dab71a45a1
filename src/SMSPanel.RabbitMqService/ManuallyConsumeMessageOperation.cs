/*
 * Takes SMS send requests from one named RabbitMQ queue and stores them. Start opens a connection
 * and a channel, declares the queue as durable, and returns both to the caller, who later passes
 * them to Stop to close them. Each delivery is read as UTF-8 JSON and handled according to which
 * StaticInformation queue name it came from. Many-to-many requests go through
 * ProccessSmsManyToMany, which prices each recipient and stores the batch through the repository
 * helpers below. Single-send and both OTP queues build a WebServiceOutbox for
 * WebServiceQueueService.EnqueueFromRabbit. A delivery is acknowledged only when its path reports
 * a positive result.
 */
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using SMSPanel.Common;
using SMSPanel.Common.Enums;
using SMSPanel.Domain.Concrete;
using SMSPanel.Domain.Enums;
using SMSPanel.Domain.Helpers;
using SMSPanel.Domain.Models;
using SMSPanel.WebServiceQueue;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace SMSPanel.RabbitMqService
{
    /// <summary>
    /// Each instance keeps one connection and one channel in its fields. A second Start on the same
    /// instance overwrites them, and the earlier pair is then held only by the caller through the
    /// out parameters.
    /// </summary>
    public class ManuallyConsumeMessageOperation
    {
        private IConnection connection;
        private IModel channel;
        /// <summary>
        /// Attaches the handler and starts consuming, then returns. Deliveries are handled by the
        /// Received handler as they arrive, after Start has returned.
        /// </summary>
        public void Start(string queueName, out IModel currChannel, out IConnection currConnection)
        {
            var factory = new ConnectionFactory() { HostName = "localhost", UserName = "guest", Password = "guest" };
            connection = factory.CreateConnection();
            channel = connection.CreateModel();
            // The handler captures this variable, so every delivery on this consumer shares it.
            // queueName never changes, so for a name that matches none of the four branches it is
            // never assigned, stays 0, and nothing is acked.
            var insertResult = 0;
            // The broker rejects the call with a channel error if a queue with this name already
            // exists with different durable, exclusive, autoDelete or argument settings.
            channel.QueueDeclare(queueName, durable: true, exclusive: false, autoDelete: false, arguments: null);
            var consumer = new EventingBasicConsumer(channel);
            // The out parameters return the same objects held in the fields, so the caller can
            // pass them to Stop.
            currChannel = channel;
            currConnection = connection;
            consumer.Received += (model, ea) =>
            {
                try
                {
                    var body = ea.Body.ToArray();
                    var message = Encoding.UTF8.GetString(body);
                    // Each branch compares the fixed queueName with an ordinal Equals. Because the
                    // four names in StaticInformation are distinct, at most one branch runs per
                    // delivery.
                    if (queueName.Equals(StaticInformation.WebServiceManyToManySendQueueName))
                    {
                        var receivedModel = Newtonsoft.Json.JsonConvert.DeserializeObject<RabbitMQManyToManyMessageModel>(message);
                        var userId = receivedModel.UserId;
                        var fromNumber = receivedModel.From;
                        // Recipients and contents are projected from the same list in the same
                        // order, so index i of both arrays is one message. ProccessSmsManyToMany
                        // relies on this pairing.
                        var toNumbers = receivedModel.MessaegBodies.Select(c => c.ToNumber).ToArray();
                        var messageContents = receivedModel.MessaegBodies.Select(c => c.Content).ToArray();
                        // Receives the stored SMS id, or 0 when the insert fails or throws, and 0
                        // leaves the delivery unacknowledged.
                        insertResult = ProccessSmsManyToMany(userId, receivedModel.RabbitId, fromNumber, toNumbers, messageContents, receivedModel.ClientIp);
                    }

                    if (queueName.Equals(StaticInformation.WebServiceSendQueueName))
                    {
                        var sendedModel = Newtonsoft.Json.JsonConvert.DeserializeObject<RabbitMQMessageModel>(message);
                        // ParseSms supplies the language and page count stored on the outbox, and
                        // GetSmsRoute chooses the route from the sender number.
                        var parts = Helper.ParseSms(sendedModel.MessageContent, sendedModel.From);
                        var route = CommonHelper.GetSmsRoute(sendedModel.From);
                       // One outbox record covers every recipient in the payload, and BatchCount
                       // holds how many there are.
                       var senderInsertResult = WebServiceQueueService.EnqueueFromRabbit(new WebServiceOutbox()
                        {
                            UserId = sendedModel.UserId,
                            Sender = sendedModel.From,
                            Message = sendedModel.MessageContent,
                            Language= (int)parts.SMSLanguage,
                            PageCount= parts.PageCount,
                            Status=WebServiceOutboxStatus.Received,
                            Ip=sendedModel.ClientIp,
                            SenderRoute=route,
                            BatchCount= sendedModel.ToNumbers.Length
                        }, sendedModel.ToNumbers, sendedModel.RabbitId,0);
                        // Only the tuple's second item is kept, and it alone decides the
                        // acknowledgement below.
                        insertResult = senderInsertResult.Item2;
                    }

                    if (queueName.Equals(StaticInformation.OTPSendQueueName))
                    {
                        QuickLog.Log("Manully Rabbit Received In OTPSendExchangeName", "exchangeName is " + queueName, "");
                        var sendedModel = Newtonsoft.Json.JsonConvert.DeserializeObject<RabbitMQOTPMessageModel>(message);
                        // The OTP payload has a single recipient. Wrapping it in a one-element
                        // list lets it use the same array-based EnqueueFromRabbit call, and
                        // BatchCount becomes 1.
                        var toNumbers = new List<string>();
                        toNumbers.Add(sendedModel.ToNumber);
                        var parts = Helper.ParseSms(sendedModel.MessageContent, sendedModel.From);
                        var route = CommonHelper.GetSmsRoute(sendedModel.From);
                        // Unlike the single-send branch, the status is OTP rather than Received,
                        // and the payload's smart-OTP flag is copied onto the outbox.
                        var outbox = new WebServiceOutbox()
                        {
                            UserId = sendedModel.UserId,
                            Sender = sendedModel.From,
                            Message = sendedModel.MessageContent,
                            Language = (int)parts.SMSLanguage,
                            PageCount = parts.PageCount,
                            Status = WebServiceOutboxStatus.OTP,
                            Ip = sendedModel.ClientIp,
                            SenderRoute = route,
                            BatchCount = toNumbers.Count,
                            IsOTPSmart = sendedModel.IsOPTSmart,
                        };
                        QuickLog.Log("Rabbit Received Before EnqueueFromRabbit", "exchangeName is " + queueName, "");
                        var senderInsertResult = WebServiceQueueService.EnqueueFromRabbit(outbox, toNumbers.ToArray(), sendedModel.RabbitId, 0);
                        insertResult = senderInsertResult.Item2;
                    }

                    // Builds the same outbox as the OTP branch above, and only the log texts
                    // differ. The two branches must be changed together to stay alike.
                    if (queueName.Equals(StaticInformation.OTPDeviceSendQueueName))
                    {
                        QuickLog.Log("Manully Rabbit Received In OTPDeviceSendExchangeName", "exchangeName is " + queueName, "");
                        var sendedModel = Newtonsoft.Json.JsonConvert.DeserializeObject<RabbitMQOTPMessageModel>(message);
                        var toNumbers = new List<string>();
                        toNumbers.Add(sendedModel.ToNumber);
                        var parts = Helper.ParseSms(sendedModel.MessageContent, sendedModel.From);
                        var route = CommonHelper.GetSmsRoute(sendedModel.From);
                        var outbox = new WebServiceOutbox()
                        {
                            UserId = sendedModel.UserId,
                            Sender = sendedModel.From,
                            Message = sendedModel.MessageContent,
                            Language = (int)parts.SMSLanguage,
                            PageCount = parts.PageCount,
                            Status = WebServiceOutboxStatus.OTP,
                            Ip = sendedModel.ClientIp,
                            SenderRoute = route,
                            BatchCount = toNumbers.Count,
                            IsOTPSmart = sendedModel.IsOPTSmart,
                        };
                        QuickLog.Log("Manully Rabbit Received Before EnqueueFromRabbit", "exchangeName is " + queueName, "");
                        var senderInsertResult = WebServiceQueueService.EnqueueFromRabbit(outbox, toNumbers.ToArray(), sendedModel.RabbitId, 0);
                        insertResult = senderInsertResult.Item2;
                    }

                    // The second argument, false, acks only this delivery tag. A delivery with a
                    // result of 0, or one that threw, is neither acked nor rejected. It stays
                    // unacknowledged until the channel closes, and then the broker requeues it.
                    if (insertResult > 0)
                    {
                        consumer.Model.BasicAck(ea.DeliveryTag, false);
                    }

                   
                }
                catch (Exception exc)
                {
                    // The exception is logged with the queue name and swallowed, so the consumer
                    // keeps receiving while the failed delivery stays unacked.
                    QuickLog.Log("Manully Rabbit Received Event Raise Error", "ErrorMsg : " + exc.Message + " , Inner : " + exc.InnerException?.Message + " in "+ queueName, "");
                }
              
                
            };
            // With autoAck false, the broker waits for the explicit BasicAck above. Subscribing
            // after the handler is attached means no delivery arrives before it can be handled.
            channel.BasicConsume(queueName, autoAck: false, consumer: consumer);
        }
        /// <summary>
        /// Prices each recipient's message, stores all rows in a single repository call, and then
        /// sets the stored record to ToSend. Returns the new SMS id, or 0 when the insert reports
        /// failure or any step throws. toNumbers and messageContents are paired by index and must
        /// be the same length. messageContents is changed in place.
        /// </summary>
        public int ProccessSmsManyToMany(int userId,long rabbitId, string fromNumber, string[] toNumbers, string[] messageContents, string clientIp)
        {
            try
            {
                var smsId = 0;
                var smsRoute = CommonHelper.GetSmsRoute(fromNumber);
                // The tariff is looked up once per batch from the user, the route and the sender,
                // and is reused for every recipient.
                var priceInfo = GetUserTariffPriceInfo(userId, smsRoute, fromNumber);
                // Null entries become empty strings, so the language and page-count helpers and
                // the table row never receive null.
                for (var i = 0; i < messageContents.Length; i++)
                {
                    if (String.IsNullOrEmpty(messageContents[i]))
                    {
                        messageContents[i] = String.Empty;
                    }
                }
                var costs = new decimal[toNumbers.Length];
                Array.Clear(costs, 0, toNumbers.Length);
                for (var i = 0; i < toNumbers.Length; i++)
                {
                    var to = toNumbers[i];
                    var operatorType = CommonHelper.GetOperatorType(to);
                    var lang = CommonHelper.GetSmsLang(messageContents[i]);
                    var pageCount = CommonHelper.GetSmsPageCount(messageContents[i], fromNumber);
                    // Persian text is priced at Fa, and every other language at En.
                    var itemCost = lang == SMSLang.Persian ? priceInfo.Fa : priceInfo.En;
                    decimal cost;
                    // MCI pays the base rate, RTL is scaled by RightelRatio, and every other
                    // operator type by IrancellRatio. For example, itemCost 100 with pageCount 2
                    // costs 200 on MCI, and 300 on RTL when RightelRatio is 1.5.
                    if (operatorType == OperatorType.MCI)
                    {
                        cost = itemCost * pageCount;
                    }
                    else if (operatorType == OperatorType.RTL)
                    {
                        cost = itemCost * pageCount * priceInfo.RightelRatio;
                    }
                    else
                    {
                        cost = itemCost * pageCount * priceInfo.IrancellRatio;
                    }
                    costs[i] = cost;
                }
                // The columns Mobile, Message and Cost, in this order, form the table handed to
                // CorrespondingSendFromRabbitMq. Rows follow recipient order.
                var messages = new DataTable();
                messages.Columns.Add("Mobile", typeof(string));
                messages.Columns.Add("Message", typeof(string));
                messages.Columns.Add("Cost", typeof(decimal));
                for (var i = 0; i < toNumbers.Length; i++)
                {
                    messages.Rows.Add(toNumbers[i], messageContents[i], costs[i]);
                }


                //persist data
                var result = CorrespondingSendInsert(userId, rabbitId, fromNumber, clientIp, messages, out smsId);
                // On a failed insert the status update is skipped, and 0 tells the consumer not to
                // ack.
                if (!result)
                {
                    return 0;
                }
                // This runs only after the insert has produced smsId, because it reloads that
                // record.
                UpdateStatus(smsId);
            return smsId;
            }
            catch (Exception exc)
            {

                // The error is logged and turned into 0 rather than rethrown, so the consumer's
                // own catch never sees it.
                QuickLog.Log("ProccessSmsManyToMany Error", "errorMessage is "+exc.Message + " and InnerEx is "+exc.InnerException?.Message, "");
                return 0;
            }
            
        }
        /// <summary>
        /// Each call opens its own SmsPanelContext and disposes of it before the method returns.
        /// </summary>
        public UserTariffPriceInfo GetUserTariffPriceInfo(int userId, SMSRoutes smsRoute, string fromNumber)
        {

            using (var ctx = new SmsPanelContext())
            {
                var repository = new EFTariffPriceRepository(ctx);
                var priceInfo = repository.GetTariffPrice(userId, smsRoute, fromNumber);
                return priceInfo;
            }
        }
        /// <summary>
        /// CorrespondingSendInsert
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="rabbitId"></param>
        /// <param name="fromNumber"></param>
        /// <param name="clientIp"></param>
        /// <param name="data"></param>
        /// <param name="smsId"></param>
        /// <returns></returns>
        public bool CorrespondingSendInsert(int userId, long rabbitId, string fromNumber, string clientIp, DataTable data, out int smsId)
        {

            // Stores the table through CorrespondingSendFromRabbitMq in a fresh context. Its last
            // out value is discarded, so only the flag and smsId reach ProccessSmsManyToMany.
            using (var ctx = new SmsPanelContext())
            {
                var repository = new EFCorrespondingSendRepository(ctx);
                return repository.CorrespondingSendFromRabbitMq(userId, rabbitId, fromNumber, clientIp, data, out smsId, out _);
            }



        }
        /// <summary>
        /// Loads the record by id in a new context and sets its status to ToSend, passing null as
        /// the third argument.
        /// </summary>
        public void UpdateStatus(int id)
        {
            using (var ctx = new SmsPanelContext())
            {
                var repository = new EFCorrespondingSendRepository(ctx);
                var tempData = repository.GetByID(id);
                repository.UpdateStatus(tempData.ID, SMSStatus.ToSend, null);
            }


        }
        /// <summary>
        /// Closes the given channel first and then its connection, which ends the consumer that
        /// Start set up on that pair.
        /// </summary>
        public void Stop(IModel channel, IConnection connection)
        {
            channel.Close();
            connection.Close();
        }
    }
}
