using System.Transactions;
using Microsoft.EntityFrameworkCore;

namespace LanvoDor.LocalStorage.Extensions
{
    public static class DbContextExtensions
    {
        /// <summary>
        /// Enlists the context in the ambient transaction, when there is one, so its work commits
        /// or rolls back with the caller's.
        /// </summary>
        public static void AutoAssignTransaction(this DbContext context)
        {
            if (Transaction.Current != null && context.Database.GetEnlistedTransaction() != Transaction.Current)
                context.Database.EnlistTransaction(Transaction.Current);
        }

        /// <summary>
        /// Closes and releases the context's connection.
        /// </summary>
        public static void DisposeConnection(this DbContext context)
        {
            var connection = context.Database.GetDbConnection();
            connection.Close();
            connection.Dispose();
        }
    }
}
