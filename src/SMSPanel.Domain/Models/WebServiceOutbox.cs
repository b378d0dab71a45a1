/*
 * Holds one outbox row per message taken off a send queue, with the sender, text, route, page
 * count, status and OTP flag, and with Language stored as the int of SMSLang. Each row owns one
 * WebServiceOutboxNumber row per recipient mobile.
 */
using SMSPanel.Common.Enums;
using SMSPanel.Domain.Enums;
using System.Collections.Generic;

namespace SMSPanel.Domain.Models
{
    public class WebServiceOutbox
    {
        public int ID { get; set; }
        public long RabbitId { get; set; }
        public int UserId { get; set; }
        public string Sender { get; set; }
        public string Message { get; set; }
        public int Language { get; set; }
        public int PageCount { get; set; }
        public WebServiceOutboxStatus Status { get; set; }
        public string Ip { get; set; }
        public SMSRoutes SenderRoute { get; set; }
        public int BatchCount { get; set; }
        public bool IsOTPSmart { get; set; }
        public List<WebServiceOutboxNumber> Numbers { get; set; }
    }

    public class WebServiceOutboxNumber
    {
        public int ID { get; set; }
        public string Mobile { get; set; }
    }
}
