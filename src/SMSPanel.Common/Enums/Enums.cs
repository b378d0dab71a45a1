/*
 * Language, mobile operator and sender route values returned by CommonHelper's classification
 * methods.
 */
namespace SMSPanel.Common.Enums
{
    public enum SMSLang
    {
        English,
        Persian
    }

    public enum OperatorType
    {
        MCI,
        MTN,
        RTL
    }

    public enum SMSRoutes
    {
        Line1000,
        Line2000,
        Line3000,
        Line5000,
        Other
    }
}
