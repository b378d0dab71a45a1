/*
 * A user's prices for one sender route: an Fa price and an En price, plus two operator
 * multipliers.
 */
using SMSPanel.Common.Enums;

namespace SMSPanel.Domain.Models
{
    public class UserTariffPriceInfo
    {
        public int ID { get; set; }
        public int UserId { get; set; }
        public SMSRoutes Route { get; set; }
        public decimal Fa { get; set; }
        public decimal En { get; set; }
        public decimal RightelRatio { get; set; }
        public decimal IrancellRatio { get; set; }
    }
}
