/*
 * Describes one queue as listed by the broker's management HTTP API; the lowercase property names
 * are that API's JSON field names, such as messages_ready for the ready count.
 */
namespace SMSPanel.RabbitMqService
{
    public class MonitorInformationModel
    {
        public string name { get; set; }
        public int messages_ready { get; set; }
        public int messages_unacknowledged { get; set; }
        public MessagesDetails messages_details { get; set; }
        public MessagesReadyDetails messages_ready_details { get; set; }
        public MessagesUnacknowledgedDetails messages_unacknowledged_details { get; set; }
        public ReductionsDetails reductions_details { get; set; }
        public EffectivePolicyDefinition effective_policy_definition { get; set; }
    }
}
