/*
 * Packs CommonHelper's language and page count for one message into SmsParts, passing the sender
 * number through to the page count.
 */
using SMSPanel.Common;
using SMSPanel.Common.Enums;

namespace SMSPanel.Domain.Helpers
{
    public static class Helper
    {
        public static SmsParts ParseSms(string content, string from)
        {
            return new SmsParts()
            {
                SMSLanguage = CommonHelper.GetSmsLang(content),
                PageCount = CommonHelper.GetSmsPageCount(content, from)
            };
        }
    }

    public class SmsParts
    {
        public SMSLang SMSLanguage { get; set; }
        public int PageCount { get; set; }
    }
}
