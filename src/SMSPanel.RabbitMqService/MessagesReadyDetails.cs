/*
 * Declares a class whose only member is a double rate property.
 */
namespace SMSPanel.RabbitMqService
{
    public class MessagesReadyDetails {
        public double rate { get; set; }
    }
}
