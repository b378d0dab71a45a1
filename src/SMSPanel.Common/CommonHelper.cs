/*
 * Classifies SMS traffic with prefix and character tests. Sender numbers map to routes, mobiles to
 * operators, and text to a language and, through that language, to a number of billable pages.
 */
using SMSPanel.Common.Enums;
using System.Linq;

namespace SMSPanel.Common
{
    public static class CommonHelper
    {
        /// <summary>
        /// The four prefixes are disjoint, so the order of the checks does not matter; anything
        /// else, even an empty string, is Other.
        /// </summary>
        public static SMSRoutes GetSmsRoute(string senderNumber)
        {
            if (senderNumber.StartsWith("1000"))
            {
                return SMSRoutes.Line1000;
            }
            if (senderNumber.StartsWith("2000"))
            {
                return SMSRoutes.Line2000;
            }
            if (senderNumber.StartsWith("3000"))
            {
                return SMSRoutes.Line3000;
            }
            return senderNumber.StartsWith("5000") ? SMSRoutes.Line5000 : SMSRoutes.Other;
        }

        /// <summary>
        /// +989121234567 becomes 9121234567 and so MCI; whatever fails the 91, 99 and 92 tests,
        /// even empty input, counts as MTN.
        /// </summary>
        public static OperatorType GetOperatorType(string mobile)
        {
            var number = mobile.TrimStart('+');
            if (number.StartsWith("98"))
            {
                number = number.Substring(2);
            }
            number = number.TrimStart('0');
            if (number.StartsWith("91") || number.StartsWith("99"))
            {
                return OperatorType.MCI;
            }
            return number.StartsWith("92") ? OperatorType.RTL : OperatorType.MTN;
        }

        public static SMSLang GetSmsLang(string content)
        {
            return content.Any(c => c > 127) ? SMSLang.Persian : SMSLang.English;
        }

        /// <summary>
        /// Up to 160 ASCII or 70 other characters is one page; beyond that it is 153 or 67 per
        /// page, rounded up, so 307 ASCII characters give (307+152)/153 = 3.
        /// </summary>
        public static int GetSmsPageCount(string content, string senderNumber)
        {
            var persian = GetSmsLang(content) == SMSLang.Persian;
            var onePage = persian ? 70 : 160;
            var page = persian ? 67 : 153;
            return content.Length <= onePage ? 1 : (content.Length + page - 1) / page;
        }
    }
}
