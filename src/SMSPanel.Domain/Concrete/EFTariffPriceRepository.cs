/*
 * Finds a user's price row for one sender route: the first match on user and route, or null when
 * the user has no row for that route, so callers must handle null.
 */
using SMSPanel.Common.Enums;
using SMSPanel.Domain.Models;
using System.Linq;

namespace SMSPanel.Domain.Concrete
{
    public class EFTariffPriceRepository
    {
        private readonly SmsPanelContext context;

        public EFTariffPriceRepository(SmsPanelContext context)
        {
            this.context = context;
        }

        public UserTariffPriceInfo GetTariffPrice(int userId, SMSRoutes smsRoute, string fromNumber)
        {
            return context.UserTariffPriceInfos.FirstOrDefault(c => c.UserId == userId && c.Route == smsRoute);
        }
    }
}
