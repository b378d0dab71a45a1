/*
 * Holds one queue's name and its ready and unacknowledged counts, as filled in by
 * GetQueueNameAndUnAckInfo.
 */
namespace SMSPanel.RabbitMqService
{
    public class QueueInfoModel
    {
        public string QueueName { get; set; }
        public int NumberOfReadyMessage { get; set; }
        public int NumberOfUnAckMessage { get; set; }
    }
}
