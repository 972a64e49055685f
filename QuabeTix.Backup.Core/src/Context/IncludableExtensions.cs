using QuabeTix.Backup.Schema;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace QuabeTix.Backup.Core.Context
{
    /// <summary>
    /// Incluible
    /// </summary>
    public static class IncludableExtensions
    {
        /// <summary>
        /// Incluir multiple
        /// </summary>
        /// <typeparam name="T">Entidad a incluir</typeparam>
        /// <param name="query">Query</param>
        /// <param name="includes">Keys</param>
        /// <returns>Query con includes</returns>
        public static IQueryable<T> IncludeMultiple<T>(this IQueryable<T> query, Func<IIncludable<T>, IIncludable> includes) where T : class
        {
            // A null includes delegate means no related data, so the query is returned unchanged.
            if (includes == null)
            {
                return query;
            }

            // The delegate must return a wrapper built by these extensions, or this cast fails.
            // Only its Input is kept, which is the query with every chained include applied.
            return ((Includable<T>)includes(new Includable<T>(query))).Input;
        }

        /// <summary>
        /// Sobre carga de incluir
        /// </summary>
        /// <typeparam name="T">Tipo de datos a manipular</typeparam>
        /// <param name="query">Defincion de query</param>
        /// <param name="includes">Inclusiones a realizar</param>
        /// <returns>Query IQueryable</returns>
        public static IQueryable<T> IncludeMultiple<T>(this IQueryable<T> query, string[] includes) where T : class
        {
            // Null means no includes. An empty array gives the same result through the loop below.
            if (includes == null)
            {
                return query;
            }

            // Each string is a navigation path for EF Core's string-based Include. Every include
            // is stacked on the query from the previous pass, so all of them apply.
            foreach (var include in includes)
            {
                query = EntityFrameworkQueryableExtensions.Include(query, include);
            }

            return query;
        }

        /// <summary>
        /// Incluir
        /// </summary>
        /// <typeparam name="TEntity">Entidad a operar</typeparam>
        /// <typeparam name="TProperty">Tipo de property</typeparam>
        /// <param name="includes">Definición del include</param>
        /// <param name="propertySelector">Property</param>
        /// <returns>Datos de include</returns>
        public static IIncludable<TEntity, TProperty> Include<TEntity, TProperty>(
            this IIncludable<TEntity> includes, 
            Expression<Func<TEntity, TProperty>> propertySelector) 
            where TEntity : class
        {
            // A new Include starts from the root entity again. The returned wrapper remembers the
            // navigation's type, so a following ThenInclude can continue from it.
            return new Includable<TEntity, TProperty>(((Includable<TEntity>)includes)
                .Input
                .Include(propertySelector));
        }

        /// <summary>
        /// ThenInclude sencillo
        /// </summary>
        /// <typeparam name="TEntity">Entidad a operar</typeparam>
        /// <typeparam name="TOtherProperty">Propiedad a buscar</typeparam>
        /// <typeparam name="TProperty">Propiedad a incluir</typeparam>
        /// <param name="includes">Includes realizados</param>
        /// <param name="propertySelector">Selector de la propiedad</param>
        /// <returns>Datos de includes</returns>
        public static IIncludable<TEntity, TOtherProperty> ThenInclude<TEntity, TOtherProperty, TProperty>(
            this IIncludable<TEntity, TProperty> includes, 
            Expression<Func<TProperty, TOtherProperty>> propertySelector) 
            where TEntity : class
        {
            // This overload continues from a single navigation. The wrapper must hold an
            // IIncludableQueryable for that navigation type, which only Include or another
            // ThenInclude produces.
            return new Includable<TEntity, TOtherProperty>(((Includable<TEntity, TProperty>)includes)
                .IncludableInput
                .ThenInclude(propertySelector));
        }

        /// <summary>
        /// ThenInclude sencillo
        /// </summary>
        /// <typeparam name="TEntity">Entidad a operar</typeparam>
        /// <typeparam name="TOtherProperty">Propiedad a buscar</typeparam>
        /// <typeparam name="TProperty">Propiedad a incluir</typeparam>
        /// <param name="includes">Includes realizados</param>
        /// <param name="propertySelector">Selector de la propiedad</param>
        /// <returns>Datos de includes</returns>
        public static IIncludable<TEntity, TOtherProperty> ThenInclude<TEntity, TOtherProperty, TProperty>(
            this IIncludable<TEntity, IEnumerable<TProperty>> includes, 
            Expression<Func<TProperty, TOtherProperty>> propertySelector) 
            where TEntity : class
        {
            // This overload continues from a collection navigation, so the selector works on the
            // element type rather than on the collection.
            return new Includable<TEntity, TOtherProperty>(((Includable<TEntity, IEnumerable<TProperty>>)includes)
                .IncludableInput
                .ThenInclude(propertySelector));
        }
    }
}
