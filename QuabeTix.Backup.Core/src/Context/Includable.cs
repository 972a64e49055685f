using Microsoft.EntityFrameworkCore.Query;
using System;
using System.Linq;

namespace QuabeTix.Backup.Core.Context
{
    /// <summary>
    /// Includable
    /// </summary>
    /// <typeparam name="TEntity">Entidad a operar</typeparam>
    internal class Includable<TEntity> : IIncludable<TEntity> where TEntity : class
    {
        /// <summary>
        /// Input
        /// </summary>
        internal IQueryable<TEntity> Input { get; }

        /// <summary>
        /// Constructor de Includable
        /// </summary>
        /// <param name="queryable">Queryable de input</param>
        internal Includable(IQueryable<TEntity> queryable)
        {
            // Every wrapper must carry a query, because the include extensions read Input without
            // checking it.
            this.Input = queryable ?? throw new ArgumentNullException("queryable");
        }
    }

    /// <summary>
    /// Includable
    /// </summary>
    /// <typeparam name="TEntity">Entidad a operar</typeparam>
    /// <typeparam name="TProperty">Entidad base a operar</typeparam>
    internal class Includable<TEntity, TProperty> : Includable<TEntity>, IIncludable<TEntity, TProperty> where TEntity : class
    {
        /// <summary>
        /// Para incluir datos
        /// </summary>
        internal IIncludableQueryable<TEntity, TProperty> IncludableInput { get; }

        /// <summary>
        /// Constructor de Incluible
        /// </summary>
        /// <param name="queryable">Input de query</param>
        internal Includable(IIncludableQueryable<TEntity, TProperty> queryable) : base(queryable)
        {
            // Both views hold the same query object. Input is used for a fresh Include, and
            // IncludableInput is used to chain ThenInclude on the last included navigation.
            this.IncludableInput = queryable;
        }
    }
}
