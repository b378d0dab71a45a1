/*
 * Declares an empty public class with no fields, properties or methods.
 */
namespace SMSPanel.RabbitMqService
{
    public class EffectivePolicyDefinition {
    }
}
