using LanvoDor.Common.Config;
using LanvoDor.Common.ManageException;
using LanvoDor.LocalStorage.ManageException;
using LanvoDor.Storage.Schema.Parameters.Entities;
using LanvoDor.Storage.Schema.Parameters.Entities.Manager;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace LanvoDor.Storage.SQLProvider.Mappings
{
    /// <summary>
    /// The generic half of the context: the SQL Server connection it was built with, and the
    /// operations the typed methods reach by name (InvokeGeneric) once the types are known.
    /// </summary>
    public partial class BaseMappingContext
    {
        private string _connectionString;
        private DbConnection _connection;

        /// <summary>
        /// A connection string, or the name of the setting that holds it.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (optionsBuilder.IsConfigured)
                return;
            if (_connection != null)
                optionsBuilder.UseSqlServer(_connection);
            else
                optionsBuilder.UseSqlServer(_connectionString.Contains('=') ? _connectionString : ConfigManager.GetValue(_connectionString));
        }

        /// <summary>
        /// Calls this context's generic method of that name, made for the given types.
        /// </summary>
        protected T InvokeGeneric<T>(string methodName, Type[] typeArguments, params object[] parameters)
        {
            return (T)InvokeGeneric(methodName, typeArguments, parameters);
        }

        protected object InvokeGeneric(string methodName, Type[] typeArguments, params object[] parameters)
        {
            var method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .First(m => m.Name == methodName && m.IsGenericMethodDefinition
                    && m.GetGenericArguments().Length == typeArguments.Length && m.GetParameters().Length == parameters.Length);
            try
            {
                return method.MakeGenericMethod(typeArguments).Invoke(this, parameters);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// The entities that match the node; with SingleValidate, more than one is an error.
        /// </summary>
        protected List<T> GetEntity<T>(GetEntityGenericParams search) where T : class
        {
            var result = Query<T>(search).ToList();
            if (search.SingleValidate && result.Count > 1)
                ManagerException.Throw<LocalStorageException>(MethodBase.GetCurrentMethod(), ConstantsException.DUPLICATE_ENTITY);
            return result;
        }

        /// <summary>
        /// One page (PageNumber from 1; PageSize 0 for all) of the entities that match the node, in
        /// the order asked for.
        /// </summary>
        protected List<T> GetEntities<T>(GetEntityGenericParams search) where T : class
        {
            var query = Query<T>(search);
            foreach (var order in search.OrderParamsList ?? new List<LanvoDor.Common.Base.Schema.Parameters.Base.OrderParams>())
            {
                var parameter = Expression.Parameter(typeof(T));
                var key = Expression.Lambda(Expression.PropertyOrField(parameter, order.Property), parameter);
                var name = (query.Expression.Type == typeof(IOrderedQueryable<T>) ? "ThenBy" : "OrderBy") + (order.Ascending ? "" : "Descending");
                query = query.Provider.CreateQuery<T>(Expression.Call(typeof(Queryable), name, new[] { typeof(T), key.Body.Type }, query.Expression, Expression.Quote(key)));
            }
            if (search.PageSize > 0)
                query = query.Skip(Math.Max(search.PageNumber - 1, 0) * search.PageSize).Take(search.PageSize);
            return query.ToList();
        }

        private IQueryable<T> Query<T>(GetEntityGenericParams search) where T : class
        {
            IQueryable<T> query = Set<T>().AsNoTracking();
            foreach (var include in search.EntityIncludes ?? new string[0])
                query = query.Include(include);
            return search.ExpresionLambda == null ? query : query.Where(search.ExpresionLambda.ToBooleanExpression<T>());
        }

        /// <summary>
        /// Runs the stored procedure named as the class U once for each entity object (U as JSON),
        /// with U's properties as its parameters.
        /// </summary>
        protected void ExecuteSP<U>(BaseEntityRelationParams procedureParameters) where U : class
        {
            foreach (var entity in procedureParameters.EntityObjects)
            {
                var (sql, parameters) = ProcedureCall<U>(entity);
                Database.ExecuteSqlRaw(sql, parameters);
            }
        }

        /// <summary>
        /// Like ExecuteSP, and returns the rows each call gives, read as X, as JSON.
        /// </summary>
        protected ObjectQueryResultEntities ExecuteSPReturn<U, X>(BaseEntityRelationParams procedureParameters) where U : class where X : class
        {
            var result = new ObjectQueryResultEntities();
            foreach (var entity in procedureParameters.EntityObjects)
            {
                var (sql, parameters) = ProcedureCall<U>(entity);
                result.ResultEntities.AddRange(Database.SqlQueryRaw<X>(sql, parameters).AsEnumerable().Select(row => JsonConvert.SerializeObject(row)));
            }
            return result;
        }

        private (string, object[]) ProcedureCall<U>(string entity)
        {
            var values = JsonConvert.DeserializeObject<U>(entity);
            var properties = typeof(U).GetProperties(BindingFlags.Instance | BindingFlags.Public);
            var parameters = properties.Select(p =>
            {
                var parameter = Database.GetDbConnection().CreateCommand().CreateParameter();
                parameter.ParameterName = "@" + p.Name;
                parameter.Value = p.GetValue(values) ?? DBNull.Value;
                return (object)parameter;
            }).ToArray();
            return ($"EXEC [{typeof(U).Name}] {string.Join(", ", properties.Select(p => "@" + p.Name))}", parameters);
        }
    }
}
