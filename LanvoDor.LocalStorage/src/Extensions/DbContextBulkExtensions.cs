using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;

namespace LanvoDor.LocalStorage.BulkExtensions
{
    /// <summary>
    /// Writes a whole list in one save (EF Core sends it in batches).
    /// </summary>
    public static class DbContextBulkExtensions
    {
        public static void BulkInsert<T>(this DbContext context, IList<T> entities) where T : class
        {
            context.AddRange(entities);
            context.SaveChanges();
        }

        public static void BulkUpdate<T>(this DbContext context, IList<T> entities) where T : class
        {
            context.UpdateRange(entities);
            context.SaveChanges();
        }
    }
}
