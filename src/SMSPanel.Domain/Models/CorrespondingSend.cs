/*
 * A CorrespondingSend header records the user, the queue message id, the sender, the client IP and
 * a status. It owns detail rows, and each one carries one recipient mobile, its own message text
 * and its cost.
 */
using SMSPanel.Domain.Enums;
using System.Collections.Generic;

namespace SMSPanel.Domain.Models
{
    public class CorrespondingSend
    {
        public int ID { get; set; }
        public int UserId { get; set; }
        public long RabbitId { get; set; }
        public string Sender { get; set; }
        public string Ip { get; set; }
        public SMSStatus Status { get; set; }
        public List<CorrespondingSendDetail> Details { get; set; }
    }

    public class CorrespondingSendDetail
    {
        public int ID { get; set; }
        public string Mobile { get; set; }
        public string Message { get; set; }
        public decimal Cost { get; set; }
    }
}
