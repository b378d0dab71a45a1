/*
 * Stores and reads per-recipient send batches through an SmsPanelContext passed in by the caller,
 * which keeps ownership of it and tracks the entities returned here.
 */
using SMSPanel.Domain.Enums;
using SMSPanel.Domain.Models;
using System;
using System.Data;
using System.Linq;

namespace SMSPanel.Domain.Concrete
{
    public class EFCorrespondingSendRepository
    {
        private readonly SmsPanelContext context;

        public EFCorrespondingSendRepository(SmsPanelContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Turns each DataTable row into a detail; rows need Mobile and Message as strings and Cost
        /// as decimal, or the casts throw. Any failure, the save included, is caught and reported
        /// as false with smsId 0 and the exception message, so callers must check the result.
        /// </summary>
        public bool CorrespondingSendFromRabbitMq(int userId, long rabbitId, string fromNumber, string clientIp, DataTable data, out int smsId, out string error)
        {
            try
            {
                var send = new CorrespondingSend()
                {
                    UserId = userId,
                    RabbitId = rabbitId,
                    Sender = fromNumber,
                    Ip = clientIp,
                    Status = SMSStatus.Received,
                    Details = data.Rows.Cast<DataRow>().Select(c => new CorrespondingSendDetail()
                    {
                        Mobile = (string)c["Mobile"],
                        Message = (string)c["Message"],
                        Cost = (decimal)c["Cost"]
                    }).ToList()
                };
                context.CorrespondingSends.Add(send);
                context.SaveChanges();
                // The ID only exists once SaveChanges has inserted the row.
                smsId = send.ID;
                error = null;
                return true;
            }
            catch (Exception exc)
            {
                smsId = 0;
                error = exc.Message;
                return false;
            }
        }

        public CorrespondingSend GetByID(int id)
        {
            return context.CorrespondingSends.Find(id);
        }

        public void UpdateStatus(int id, SMSStatus status, string description)
        {
            context.CorrespondingSends.Find(id).Status = status;
            context.SaveChanges();
        }
    }
}
