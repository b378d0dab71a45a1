/*
 * Status values for stored corresponding sends and outbox rows.
 */
namespace SMSPanel.Domain.Enums
{
    public enum SMSStatus
    {
        Received,
        ToSend
    }

    public enum WebServiceOutboxStatus
    {
        Received,
        OTP
    }
}
