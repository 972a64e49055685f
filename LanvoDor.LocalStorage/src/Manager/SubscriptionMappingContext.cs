using LanvoDor.Storage.Schema.Subscriptions;
using Microsoft.EntityFrameworkCore;

namespace LanvoDor.LocalStorage.Manager
{
    /// <summary>
    /// The configuration database's subscriptions (SQL Server), with their providers.
    /// </summary>
    public class SubscriptionMappingContext : DbContext
    {
        private readonly string _connectionString;

        /// <summary>
        /// The string is only stored here. EF Core reads it in OnConfiguring when the context is
        /// first used, so a bad value surfaces then, not here.
        /// </summary>
        public SubscriptionMappingContext(string connectionString)
        {
            _connectionString = connectionString;
        }

        public DbSet<Subscription> Subscription { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlServer(_connectionString);
        }
    }
}
