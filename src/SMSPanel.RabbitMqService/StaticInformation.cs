/*
 * Holds the exchange, queue and routing-key names for four send flows: single send, many-to-many,
 * OTP and OTP device. Start compares its queue name with the queue names here to pick how each
 * delivery is handled. Changing a queue name here therefore changes which branch a queue is
 * handled by. The fields are public static and not readonly, so they can be reassigned at run
 * time.
 */
namespace SMSPanel.RabbitMqService
{
    public class StaticInformation
    {
        /// <summary>
        /// WebServiceSend
        /// </summary>
        public static string WebServiceSendExchangeName = "SendSMSExchange";
        public static string WebServiceSendQueueName = "SendSMSQueue";
        public static string WebServiceSendRouteKey = "SendSMSRouteKey";

        /// <summary>
        /// WebServiceManyToManySend
        /// </summary>
        public static string WebServiceManyToManySendExchangeName = "SendManyToManyExchange";
        public static string WebServiceManyToManySendQueueName = "SendManyToManyQueue";
        public static string WebServiceSendManyToManyRouteKey = "SendManyToManyRouteKey";

        /// <summary>
        /// OTPSend
        /// </summary>
        public static string OTPSendExchangeName = "OTPSendExchange";
        public static string OTPSendQueueName = "OTPSendQueue";
        public static string OTPSendRouteKeyName = "OTPSendRouteKey";

        /// <summary>
        /// OTPDeviceSend
        /// </summary>
        public static string OTPDeviceSendExchangeName = "OTPDeviceSendExchange";
        public static string OTPDeviceSendQueueName = "OTPDeviceSendQueue";
        public static string OTPDeviceSendRouteKeyName = "OTPDeviceSendRouteKey";
    }
}
