/*
 * Saves an outbox with one number row per recipient in a fresh context, returning (true, new ID),
 * or logging the error and returning (false, 0).
 */
using SMSPanel.Common;
using SMSPanel.Domain.Concrete;
using SMSPanel.Domain.Models;
using System;
using System.Linq;

namespace SMSPanel.WebServiceQueue
{
    public static class WebServiceQueueService
    {
        public static Tuple<bool, int> EnqueueFromRabbit(WebServiceOutbox outbox, string[] toNumbers, long rabbitId, int option)
        {
            try
            {
                using (var ctx = new SmsPanelContext())
                {
                    outbox.RabbitId = rabbitId;
                    // Replaces any Numbers already set on the outbox; a null toNumbers throws here
                    // and ends up as (false, 0).
                    outbox.Numbers = toNumbers.Select(c => new WebServiceOutboxNumber() { Mobile = c }).ToList();
                    ctx.WebServiceOutboxes.Add(outbox);
                    ctx.SaveChanges();
                    return Tuple.Create(true, outbox.ID);
                }
            }
            catch (Exception exc)
            {
                // The inner message is logged too, because a failed EF Core save carries the
                // database error there.
                QuickLog.Log("EnqueueFromRabbit Error", "ErrorMsg : " + exc.Message + " , Inner : " + exc.InnerException?.Message, "");
                return Tuple.Create(false, 0);
            }
        }
    }
}
