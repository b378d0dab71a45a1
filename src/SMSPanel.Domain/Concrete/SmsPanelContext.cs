/*
 * EF Core context over SQLite that takes its connection string from SMSPANEL_DB, or else uses
 * SmsPanel.db in the working directory; every construction ensures the schema exists.
 */
using Microsoft.EntityFrameworkCore;
using SMSPanel.Domain.Models;
using System;

namespace SMSPanel.Domain.Concrete
{
    public class SmsPanelContext : DbContext
    {
        public DbSet<WebServiceOutbox> WebServiceOutboxes { get; set; }
        public DbSet<UserTariffPriceInfo> UserTariffPriceInfos { get; set; }
        public DbSet<CorrespondingSend> CorrespondingSends { get; set; }

        private static readonly object CreateLock = new object();

        public SmsPanelContext()
        {
            // The static lock stops contexts built at the same time on several threads from racing
            // in EnsureCreated.
            lock (CreateLock)
            {
                Database.EnsureCreated();
            }
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite(Environment.GetEnvironmentVariable("SMSPANEL_DB") ?? "Data Source=SmsPanel.db");
        }
    }
}
