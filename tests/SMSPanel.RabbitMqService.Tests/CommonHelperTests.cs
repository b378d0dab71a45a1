/*
 * Table tests for operator detection across number formats, and for the language and page-count
 * boundaries.
 */
using SMSPanel.Common;
using SMSPanel.Common.Enums;
using Xunit;

namespace SMSPanel.RabbitMqService.Tests
{
    public class CommonHelperTests
    {
        /// <summary>
        /// +989351234567 drops the + and the 98, leaving 9351234567, which falls through to MTN;
        /// 989211234567 leaves 92… and is RTL.
        /// </summary>
        [Theory]
        [InlineData("09121234567", OperatorType.MCI)]
        [InlineData("9901234567", OperatorType.MCI)]
        [InlineData("989211234567", OperatorType.RTL)]
        [InlineData("+989351234567", OperatorType.MTN)]
        public void GetOperatorTypeReadsEveryNumberForm(string mobile, OperatorType expected)
        {
            Assert.Equal(expected, CommonHelper.GetOperatorType(mobile));
        }

        /// <summary>
        /// 161 ASCII letters give (161+152)/153 = 2 pages and 71 Persian letters give (71+66)/67 =
        /// 2; empty text is English on one page.
        /// </summary>
        [Theory]
        [InlineData('a', 0, SMSLang.English, 1)]
        [InlineData('a', 160, SMSLang.English, 1)]
        [InlineData('a', 161, SMSLang.English, 2)]
        [InlineData('س', 70, SMSLang.Persian, 1)]
        [InlineData('س', 71, SMSLang.Persian, 2)]
        public void LanguageAndPageCountFollowTheText(char letter, int length, SMSLang lang, int pageCount)
        {
            var content = new string(letter, length);
            Assert.Equal(lang, CommonHelper.GetSmsLang(content));
            Assert.Equal(pageCount, CommonHelper.GetSmsPageCount(content, "10001234"));
        }
    }
}
