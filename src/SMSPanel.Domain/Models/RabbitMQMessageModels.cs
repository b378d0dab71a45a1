/*
 * Payload shapes read off the queues: one text sent to many numbers, a separate text per
 * recipient, and a single-recipient OTP message with its IsOPTSmart flag. Each one carries the
 * queue-side RabbitId, the user and the client IP.
 */
using System.Collections.Generic;

namespace SMSPanel.Domain.Models
{
    public class RabbitMQMessageModel
    {
        public long RabbitId { get; set; }
        public int UserId { get; set; }
        public string From { get; set; }
        public string[] ToNumbers { get; set; }
        public string MessageContent { get; set; }
        public string ClientIp { get; set; }
    }

    public class RabbitMQManyToManyMessageModel
    {
        public long RabbitId { get; set; }
        public int UserId { get; set; }
        public string From { get; set; }
        /// <summary>
        /// The tests publish JSON keyed by this exact spelling, and likewise by IsOPTSmart.
        /// </summary>
        public List<RabbitMQMessageBody> MessaegBodies { get; set; }
        public string ClientIp { get; set; }
    }

    public class RabbitMQMessageBody
    {
        public string ToNumber { get; set; }
        public string Content { get; set; }
    }

    public class RabbitMQOTPMessageModel
    {
        public long RabbitId { get; set; }
        public int UserId { get; set; }
        public string From { get; set; }
        public string ToNumber { get; set; }
        public string MessageContent { get; set; }
        public string ClientIp { get; set; }
        public bool IsOPTSmart { get; set; }
    }
}
