/*
 * Declares a class whose only member is a double rate property.
 */
namespace SMSPanel.RabbitMqService
{
    public class MessagesDetails {
        public double rate { get; set; }
    }
}
