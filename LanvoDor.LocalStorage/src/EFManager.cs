/*
 * Gives typed read and write access to Entity Framework Core contexts whose connection is chosen
 * per entity schema and per identity Guid through ConnectionManager. Every public data operation
 * gets a context from GetContext, runs its query or save, and then, unless persistence was enabled
 * at construction, disposes the context and its connection in a finally block. With persistence
 * on, contexts are cached per managed thread, schema and identity, so repeated calls on one thread
 * share one context until Dispose. Writes on SQL Server go through bulk extensions inside a
 * transaction, while other providers use AddRange or UpdateRange with SaveChanges. Reads keep only
 * Active rows, can filter by company, and support string includes, runtime ordering and paging,
 * and a separate path runs a stored procedure with a table-valued parameter.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using LanvoDor.Common.Config;
using LanvoDor.LocalStorage.Extensions;
using LanvoDor.LocalStorage.ManageException;
using LanvoDor.LocalStorage.BulkExtensions;
using LanvoDor.Storage.Schema;
using LanvoDor.Common.Base.Schema;
using System.Data.SqlClient;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Data.Common;
using LanvoDor.Storage.Schema.Parameters.Entities;
using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using System.Threading;
using System.Threading.Tasks;
using LanvoDor.Common.Base.Schema.Parameters.Base;
using System.Collections.Concurrent;
using Microsoft.EntityFrameworkCore.Storage;
using System.Diagnostics;

namespace LanvoDor.LocalStorage
{
    /// <summary>
    /// Owns one ConnectionManager and, in persistent mode, every context it has cached, and Dispose
    /// releases both.
    /// </summary>
    public class EFManager : IDisposable
    {
        ConnectionManager connectionManager;

        /// <summary>
        /// Cache of reused contexts, keyed by thread, schema and identity; it is created only when
        /// persistence is on at construction, and GetContext relies on it existing whenever
        /// PERSISTENT_ENABLED is true.
        /// </summary>
        ConcurrentDictionary<string, DbContext> contextRecicler;

        /// <summary>
        /// Decides whether contexts are cached and reused (true) or built and disposed on every
        /// call (false); the same flag is passed to ConnectionManager and also gates the
        /// BeginTransaction overloads.
        /// </summary>
        public bool PERSISTENT_ENABLED = false;
        Type _contextType;

        public EFManager(DbContext _context) : this(_context.GetType(), false) { }
        public EFManager(DbContext _context, bool enablePesistent) : this(_context.GetType(), enablePesistent) { }
        public EFManager(Type _context) : this(_context, false) { }

        /// <summary>
        /// All other constructors forward here; with a DbContext instance only its runtime type is
        /// kept, and a fresh context of that type is built later for each connection.
        /// </summary>
        public EFManager(Type _context, bool enablePesistent)
        {
            PERSISTENT_ENABLED = enablePesistent;
            connectionManager = new ConnectionManager(enablePesistent);

            // IsSubclassOf is false for DbContext itself, so only a derived context type is
            // accepted and anything else throws NotSupportedException.
            if (_context.IsSubclassOf(typeof(DbContext))) _contextType = _context;
            else throw new NotSupportedException("TypeContext not supported.");

            if (PERSISTENT_ENABLED)
            {
                contextRecicler = new ConcurrentDictionary<string, DbContext>();
            }
        }

        const int TIMEOUT = 500;
        /// <summary>
        /// Default page size that GetEntities and GetEntitiesAsync use when the caller passes
        /// PageSize 0.
        /// </summary>
        const int MAXNUMBERROWS = 500;

        /// <summary>
        /// Returns a context for the schema of U and the given identity, where a null identity is
        /// treated as Guid.Empty; in persistent mode it first tries the cache and otherwise builds
        /// a context on the connection from GetConnection&lt;U&gt;.
        /// </summary>
        public DbContext GetContext<U>(Guid? identityworkID)
        {
            var schemaID = ConnectionManager.GetSchemaName<U>();
            string context_key = "";
            DbContext context = null;

            Guid identityID = identityworkID != null ? identityworkID.Value : Guid.Empty;

            if (PERSISTENT_ENABLED)
            {
                // The key ties the cached context to the calling thread, for example thread 7,
                // schema S and an empty identity give "7/S$00000000-0000-0000-0000-000000000000",
                // so another thread never gets the same context.
                context_key = string.Format("{0}/{1}${2}", Thread.CurrentThread.ManagedThreadId, schemaID, identityID);
                if (contextRecicler.ContainsKey(context_key))
                {
                    contextRecicler.TryGetValue(context_key, out context);

                    if (context != null)
                    {
                        // A cached SQL Server context whose connection is no longer open is
                        // dropped and a new one is built below; for other providers the cached
                        // context is returned whatever its connection state.
                        if (context.Database.IsSqlServer() && context.Database.GetDbConnection().State != System.Data.ConnectionState.Open)
                        {
                            context = null;
                        }
                        else
                        {
                            // AutoAssignTransaction is applied to a reused context on every
                            // lookup, not just when it is created.
                            context.AutoAssignTransaction();
                            return context;
                        }
                    }
                }
            }

            var connection = GetConnection<U>(identityID);

            try
            {
                // The context type must have a public constructor that takes the connection
                // object; if it does not, the reflection error is traced and rethrown as a
                // LocalStorageException with the code "DBContextError".
                context = Activator.CreateInstance(_contextType, connection) as DbContext;
                // Change detection and query tracking are switched off, so reads come back
                // untracked and the write methods depend on AddRange, UpdateRange or the bulk
                // extensions to mark entities explicitly.
                context.ChangeTracker.AutoDetectChangesEnabled = false;
                context.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.NoTracking;
            }
            catch (Exception ex)
            {
                Trace.TraceError("No se contiene el constructor del contexto que reciba DBConnection, detail:{0}", ex.ToString());
                throw new LocalStorageException("DBContextError", "No se contiene el constructor del contexto que reciba DBConnection", ex);
            }

            if (PERSISTENT_ENABLED)
            {
                context.AutoAssignTransaction();
                // AddOrUpdate also overwrites the entry of a stale context dropped above, so one
                // key never holds two contexts.
                contextRecicler.AddOrUpdate(context_key, context, (k, v) => context);
            }

            return context;
        }

        /// <summary>
        /// Inserts a batch of entities; on SQL Server it calls BulkInsert, on any other provider it
        /// falls back to the change tracker and SaveChanges.
        /// </summary>
        public void BulkSaveRegister<T>(IList<T> entities, Guid identityWorkId) where T : BaseEntity
        {
            IDbContextTransaction trans = null;
            DbContext context = null;
            try
            {
                context = GetContext<T>(identityWorkId);

                if (context.Database.IsSqlServer())
                {
                    // A transaction is started only when the context has none, and only that
                    // locally started transaction is committed or rolled back here; an outer
                    // transaction is left to its owner.
                    if (context.Database.CurrentTransaction == null)
                        trans = context.Database.BeginTransaction();

                    context.BulkInsert(entities);

                    if (trans != null)
                        trans.Commit();
                }
                else
                {
                    // In persistent mode the context may still track instances of T from earlier
                    // calls, so they are detached first to keep AddRange from clashing with an
                    // entity that has the same key.
                    ClearTracking<T>(context);
                    context.AddRange(entities);
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                if (trans != null)
                    trans.Rollback();

                string detail = null;
                // Only for a DbUpdateException are the entities run through data-annotation
                // validation, and the resulting JSON is passed as extra detail to
                // ManagerException.Throw.
                if (ex is DbUpdateException)
                    detail = ContextDetails<T>(entities);
                Trace.TraceError(ex.ToString());
                ManagerException.Throw<Exception, LocalStorageException>(MethodBase.GetCurrentMethod(), ex, detail);
            }
            finally
            {
                // The null-conditional calls cover a GetContext that threw before context was
                // assigned.
                if (!PERSISTENT_ENABLED)
                {
                    context?.DisposeConnection();
                    context?.Dispose();
                }
            }
        }

        /// <summary>
        /// Inserts through the change tracker on every provider; the inner finally releases the
        /// context even when SaveChanges fails, and the outer catch then reports the error.
        /// </summary>
        public void SaveRegister<T>(IList<T> entities, Guid identityWorkId) where T : BaseEntity
        {
            try
            {

                var context = GetContext<T>(identityWorkId);

                try
                {
                    ClearTracking<T>(context);

                    context.AddRange(entities);
                    context.SaveChanges();
                }
                finally
                {
                    if (!PERSISTENT_ENABLED)
                    {
                        context.DisposeConnection();
                        context.Dispose();
                    }
                }

            }
            catch (Exception ex)
            {
                string detail = null;
                if (ex is DbUpdateException)
                    detail = ContextDetails<T>(entities);
                Trace.TraceError(ex.ToString());
                ManagerException.Throw<Exception, LocalStorageException>(MethodBase.GetCurrentMethod(), ex, detail);
            }
        }

        public async Task SaveRegisterAsync<T>(IList<T> entities, Guid identityWorkId) where T : BaseEntity
        {
            try
            {
                var context = GetContext<T>(identityWorkId);
                try
                {
                    ClearTracking<T>(context);
                    context.AddRange(entities);                    
                    await context.SaveChangesAsync();
                }
                finally
                {
                    if (!PERSISTENT_ENABLED)
                    {
                        context.DisposeConnection();
                        context.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                string detail = null;
                if (ex is DbUpdateException)
                    detail = ContextDetails<T>(entities);
                Trace.TraceError(ex.ToString());
                // Unlike the synchronous version, this call passes the number 1 as an extra
                // argument to ManagerException.Throw, before the detail text.
                ManagerException.Throw<Exception, LocalStorageException>(MethodBase.GetCurrentMethod(), ex, 1, detail);
            }
        }

        /// <summary>
        /// Update counterpart of BulkSaveRegister, with the same transaction ownership and disposal
        /// rules but using BulkUpdate and UpdateRange.
        /// </summary>
        public void BulkUpdateEntities<T>(IList<T> entities, Guid identityWorkId) where T : BaseEntity
        {
            IDbContextTransaction trans = null;
            DbContext context = null;
            try
            {
                context = GetContext<T>(identityWorkId);

                if (context.Database.IsSqlServer())
                {
                    if (context.Database.CurrentTransaction == null)
                        trans = context.Database.BeginTransaction();

                    context.BulkUpdate(entities);

                    if (trans != null)
                        trans.Commit();
                }
                else
                {
                    ClearTracking<T>(context);
                    context.UpdateRange(entities);
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                if (trans != null)
                    trans.Rollback();

                string detail = null;
                if (ex is DbUpdateException)
                    detail = ContextDetails<T>(entities);
                Trace.TraceError(ex.ToString());
                ManagerException.Throw<Exception, LocalStorageException>(MethodBase.GetCurrentMethod(), ex, detail);
            }
            finally
            {
                if (!PERSISTENT_ENABLED)
                {
                    context?.DisposeConnection();
                    context?.Dispose();
                }
            }
        }

        /// <summary>
        /// Marks each entity as modified with UpdateRange and saves, after detaching any tracked
        /// instances of T from a reused context.
        /// </summary>
        public void UpdateEntities<T>(IList<T> entities, Guid identityWorkId) where T : BaseEntity
        {
            try
            {
                var context = GetContext<T>(identityWorkId);
                try
                {
                    ClearTracking<T>(context);

                    context.UpdateRange(entities);
                    context.SaveChanges();
                }
                finally
                {
                    if (!PERSISTENT_ENABLED)
                    {
                        context.DisposeConnection();
                        context.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                string detail = null;
                if (ex is DbUpdateException)
                    detail = ContextDetails<T>(entities);
                Trace.TraceError(ex.ToString());
                ManagerException.Throw<Exception, LocalStorageException>(MethodBase.GetCurrentMethod(), ex, detail);
            }
        }

        public async Task UpdateEntitiesAsync<T>(IList<T> entities, Guid identityWorkId) where T : BaseEntity
        {
            try
            {
                var context = GetContext<T>(identityWorkId);
                try
                {
                    ClearTracking<T>(context);

                    context.UpdateRange(entities);
                    await context.SaveChangesAsync();
                }
                finally
                {
                    if (!PERSISTENT_ENABLED)
                    {
                        context.DisposeConnection();
                        context.Dispose();
                    }
                }

            }
            catch (Exception ex)
            {
                string detail = null;
                if (ex is DbUpdateException)
                    detail = ContextDetails<T>(entities);
                Trace.TraceError(ex.ToString());
                // As with SaveRegisterAsync, an extra number is passed to ManagerException.Throw,
                // here 2.
                ManagerException.Throw<Exception, LocalStorageException>(MethodBase.GetCurrentMethod(), ex, 2, detail);
            }
        }

        public void DeleteEntities<T>(object objectDelete) where T : class
        {
        }


        /// <summary>
        /// Counts the Active rows of T that also match expLambda; the context is always released in
        /// the finally, and errors are traced and handed to ManagerException.Throw.
        /// </summary>
        public int GetCount<T>(System.Linq.Expressions.Expression<Func<T, bool>> expLambda, Guid identityWorkId = default(Guid)) where T : BaseEntity
        {

            int count = 0;

            try
            {
                var context = GetContext<T>(identityWorkId);

                try
                {
                    if (expLambda != null)
                    {
                        // The company filter applies only when an identity is given and T derives
                        // from IdentityCatalogEntity or DataEntityBase; the query is cast to
                        // ICompanyData so it can compare company, then cast back to T to apply
                        // expLambda.
                        if (identityWorkId != Guid.Empty && (typeof(T).IsSubclassOf(typeof(IdentityCatalogEntity)) || typeof(T).IsSubclassOf(typeof(DataEntityBase))))
                        {
                            count = context.Set<T>()
                                .Where(p => p.Active).Cast<ICompanyData>().Where(p => p.company == identityWorkId).Cast<T>().Count(expLambda);
                        }
                        else
                        {
                            count = context.Set<T>()
                                .Where(p => p.Active).Count(expLambda);
                        }
                    }
                    else
                    {
                        // With no expression, every Active row is counted and no company filter is
                        // applied, even when an identity is given.
                        count = context.Set<T>()
                        .Where(p => p.Active).Count();
                    }

                }
                finally
                {
                    if (!PERSISTENT_ENABLED)
                    {
                        context.DisposeConnection();
                        context.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                ManagerException.Throw<Exception, LocalStorageException>(MethodBase.GetCurrentMethod(), ex);
            }

            // count starts at 0, so if ManagerException.Throw returns instead of throwing, 0 is
            // what the caller gets.
            return count;


        }

        /// <summary>
        /// Builds a DataTable with one column per public property of type, in the order
        /// GetProperties returns them, and one row per item with the values in that same order, so
        /// the table matches the column layout the stored procedure's table type is expected to
        /// have.
        /// </summary>
        static DataTable CreateDataTable(IList list, Type type)
        {
            var itemType = type;
            var meberInfo = itemType.GetProperties();
            var dtuMembers = new DataTable();

            foreach (var prop in meberInfo)
            {
                // Nullable property types are unwrapped, so an int? property becomes an int
                // column, because a DataColumn cannot be declared with a Nullable type.
                dtuMembers.Columns.Add(new DataColumn(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType));
            }

            foreach (var item in list)
            {
                var values = new object[meberInfo.Length];
                for (int i = 0; i < meberInfo.Length; i++)
                {
                    values[i] = meberInfo[i].GetValue(item);
                }
                dtuMembers.Rows.Add(values);
            }

            return dtuMembers;
        }

        /// <summary>
        /// Maps each reader row to a new T built with its parameterless constructor, reading every
        /// public property from the column of the same name.
        /// </summary>
        static List<T> DataReaderMapToList<T>(IDataReader dr)
        {
            List<T> list = new List<T>();
            T obj = default(T);
            var props = typeof(T).GetProperties();
            while (dr.Read())
            {
                obj = Activator.CreateInstance<T>();
                foreach (PropertyInfo prop in props)
                {
                    // A DBNull value leaves the property at its default; a property with no column
                    // of that name makes the reader indexer throw, so every property of T needs a
                    // matching result column.
                    if (!object.Equals(dr[prop.Name], DBNull.Value))
                    {
                        prop.SetValue(obj, dr[prop.Name], null);
                    }
                }
                list.Add(obj);
            }
            return list;
        }

        /// <summary>
        /// Runs a stored procedure named after the element type of toExecute, passing the list
        /// found in its first item as a table-valued parameter, and returns each result row mapped
        /// to U and serialized to JSON.
        /// </summary>
        public ObjectQueryResultEntities ExecuteSPReturn<T, U>(List<T> toExecute, Guid identityWorkId) where T : class where U : class
        {
            var result = new ObjectQueryResultEntities();
            try
            {
                // Para saber que tipo de dato es cada objeto
                var one = toExecute.FirstOrDefault();
                // Only the first item is read, and an empty list leaves one null, so the failure
                // ends up in the catch below as a LocalStorageException.
                Type theType = one.GetType();
                IList<PropertyInfo> props = new List<PropertyInfo>(theType.GetProperties());

                // Every property of the first item is read in turn and each one overwrites these
                // two variables, so the last property returned decides the table; every property
                // must hold a generic list, or GetGenericArguments()[0] fails.
                object theList = null;
                Type internalListType = null;

                // Sacamos los propertys del modelo a ejecutar(debe de tener solo las propiedades que quieres cargar)
                foreach (PropertyInfo prop in props)
                {
                    // Obtenemos la List de objetos que se mandaron
                    theList = prop.GetValue(one, null);
                    // Obtenemos el tipo del objeto que contiene la List
                    internalListType = theList.GetType().GetGenericArguments()[0];
                }

                // This connection comes straight from ConnectionManager and is closed by the using
                // block, independent of any EF context.
                using (var connection = GetConnection<T>(identityWorkId))
                {
                    if (connection.State != ConnectionState.Open) connection.Open();

                    // For example, if T is named A and its list holds items of type B, the
                    // procedure A is called with a parameter @B whose table type is also named B.
                    using (var command = new SqlCommand(toExecute.GetType().GetGenericArguments()[0].Name, connection))
                    {
                        command.CommandType = CommandType.StoredProcedure;

                        var param = new SqlParameter();
                        param.ParameterName = "@" + internalListType.Name;
                        param.SqlDbType = SqlDbType.Structured;
                        param.TypeName = internalListType.Name;
                        param.Value = CreateDataTable(theList as IList, internalListType);

                        command.Parameters.Add(param);
                        using (var reader = command.ExecuteReader())
                        {
                            // Each result row becomes a U through DataReaderMapToList and is then
                            // stored as a JSON string in ResultEntities.
                            List<U> query = DataReaderMapToList<U>(reader);
                            result.ResultEntities = new List<string>();
                            // Recorremos los resultados para serializarlos
                            foreach (U elemento in query)
                            {
                                result.ResultEntities.Add(JsonSerializer.SerializeObject(elemento));
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure, from reflection, the connection or the procedure, is rethrown as a
                // LocalStorageException with an empty code and the original as inner exception.
                throw new LocalStorageException("", "No se pudo ejecutar el SP", ex);
            }

            return result;
        }

        void SetContextConfiguration(DbContext context)
        {

        }

        void SetContextConfigurationOperation(DbContext context)
        {
        }

        /// <summary>
        /// Returns the first Active entity that matches expLambda, with the requested navigation
        /// paths loaded, or null when nothing matches; GetContext is called before the try, so its
        /// errors reach the caller unwrapped.
        /// </summary>
        public T GetEntity<T>(System.Linq.Expressions.Expression<Func<T, bool>> expLambda, String[] objectsToInclude = null, Guid identityWorkId = default(Guid)) where T : BaseEntity
        {
            T result;
            var context = GetContext<T>(identityWorkId);

            try
            {
                IQueryable<T> query = null;
                
                if (expLambda != null)
                {
                    // Unlike GetCount and GetEntities, the company filter here does not check for
                    // an empty identity, so with Guid.Empty only rows whose company equals
                    // Guid.Empty can match.
                    if (typeof(T).IsSubclassOf(typeof(IdentityCatalogEntity)) || typeof(T).IsSubclassOf(typeof(DataEntityBase)))
                    {
                        query = context.Set<T>().AsNoTracking().Where(p => p.Active).Cast<ICompanyData>().Where(p => p.company == identityWorkId).Cast<T>().Where(expLambda);
                    }
                    else
                    {
                        query = context.Set<T>().AsNoTracking().Where(p => p.Active).Where(expLambda);
                    }
                        
                }
                else
                {
                    query = context.Set<T>().AsNoTracking().Where(p => p.Active);
                }

                // Inlcuimos los objetos de navegadión que necesitemos
                if (objectsToInclude != null)
                {
                    var queryParam = objectsToInclude.ToList();

                    // Each string is passed to the string overload of Include, so a dotted path
                    // such as "Parent.Children" loads nested navigations.
                    queryParam.ForEach((x) => query = query.Include(x).AsNoTracking());
                }

                // No ordering is applied, so when several rows match, which one comes first
                // depends on the database.
                result = query.AsNoTracking().FirstOrDefault();

            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                ManagerException.Throw<Exception, LocalStorageException>(MethodBase.GetCurrentMethod(), ex);
                result = null;
            }
            finally
            {
                if (!PERSISTENT_ENABLED)
                {
                    context.DisposeConnection();
                    context.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns one page of Active rows of T that match expLambda, optionally with includes and
        /// ordering; expLambda must not be null, because Queryable.Where rejects a null predicate.
        /// </summary>
        public List<T> GetEntities<T>(System.Linq.Expressions.Expression<Func<T, bool>> expLambda, PagingParams pagingParams, String[] objectToInclude = null, List<OrderParams> orderParams = null, Guid identityWorkId = default(Guid)) where T : BaseEntity
        {
            var context = GetContext<T>(identityWorkId);

            // Creamos las variables que se pueden modificar en loas params
            if (pagingParams.PageNumber > 0)
                pagingParams.PageNumber--;
            else
                pagingParams.PageNumber = 0;

            // PageNumber is taken as 1-based and made 0-based by decrementing it on pagingParams
            // itself, with 0 or below meaning the first page; for example, PageNumber 3 and
            // PageSize 20 give skip 40 and take 20, and PageSize 0 becomes 500.
            if (pagingParams.PageSize == 0)
                pagingParams.PageSize = MAXNUMBERROWS;

            // A negative page size is refused with code 411; this check sits outside the try,
            // after the context was obtained.
            if (pagingParams.PageSize < 0)
                throw new LocalStorageException("GetEntities", "Los valores de paginación deben ser mayor a 0", 411);

            int skipPage = pagingParams.PageNumber * pagingParams.PageSize;
            int takePage = pagingParams.PageSize;
            try
            {
                IQueryable<T> query = null;
                // Inicializamos los filtros
                if (identityWorkId != Guid.Empty)
                {
                    if (typeof(T).IsSubclassOf(typeof(IdentityCatalogEntity)) || typeof(T).IsSubclassOf(typeof(DataEntityBase)))
                    {
                        query = context.Set<T>().AsNoTracking().Where(p => p.Active).Cast<ICompanyData>().Where(p => p.company == identityWorkId).Cast<T>().Where(expLambda);
                    }
                    else
                    {
                        query = context.Set<T>().AsNoTracking().Where(p => p.Active).Where(expLambda);
                    }
                }
                else
                {
                    query = context.Set<T>().AsNoTracking().Where(p => p.Active).Where(expLambda).AsNoTracking();
                }
                

                // Inlcuimos los objetos de navegadión que necesitemos
                if (objectToInclude != null)
                {
                    var queryParam = objectToInclude.ToList();

                    queryParam.ForEach((x) => query = query.Include(x).AsNoTracking());
                }
                // Incluimos el order
                if (orderParams != null)
                {
                    // With an empty order list, OrderBy falls back to ID ascending, and with a
                    // null list no ordering is applied, so the page contents are not stable across
                    // calls.
                    query = OrderBy(query, orderParams);
                }
                // Skip
                if (skipPage > 0)
                {
                    query = query.Skip(skipPage);
                }

                // Comenzamos la consulta
                return query.Take(takePage).AsNoTracking().ToList();
                
            }
            finally
            {
                if (!PERSISTENT_ENABLED)
                {
                    context.DisposeConnection();
                    context.Dispose();
                }
            }
        }

        /// <summary>
        /// Async form of GetEntities with the same paging, filtering, include and ordering rules;
        /// only the final ToListAsync is awaited, and the finally runs after it completes.
        /// </summary>
        public async Task<List<T>> GetEntitiesAsync<T>(System.Linq.Expressions.Expression<Func<T, bool>> expLambda, PagingParams pagingParams, String[] objectToInclude = null, List<OrderParams> orderParams = null, Guid identityWorkId = default(Guid)) where T : BaseEntity
        {
            var context = GetContext<T>(identityWorkId);

            // Creamos las variables que se pueden modificar en loas params
            if (pagingParams.PageNumber > 0)
                pagingParams.PageNumber--;
            else
                pagingParams.PageNumber = 0;

            if (pagingParams.PageSize == 0)
                pagingParams.PageSize = MAXNUMBERROWS;

            if (pagingParams.PageSize < 0)
                throw new LocalStorageException("GetEntities", "Los valores de paginación deben ser mayor a 0", 411);

            int skipPage = pagingParams.PageNumber * pagingParams.PageSize;
            int takePage = pagingParams.PageSize;
            try
            {
                IQueryable<T> query = null;
                // Inicializamos los filtros
                if (identityWorkId != Guid.Empty)
                {
                    if (typeof(T).IsSubclassOf(typeof(IdentityCatalogEntity)) || typeof(T).IsSubclassOf(typeof(DataEntityBase)))
                    {
                        query = context.Set<T>().AsNoTracking().Where(p => p.Active).Cast<ICompanyData>().Where(p => p.company == identityWorkId).Cast<T>().Where(expLambda);
                    }
                    else
                    {
                        query = context.Set<T>().AsNoTracking().Where(p => p.Active).Where(expLambda);
                    }
                }
                else
                {
                    query = context.Set<T>().AsNoTracking().Where(p => p.Active).Where(expLambda).AsNoTracking();
                }


                // Inlcuimos los objetos de navegadión que necesitemos
                if (objectToInclude != null)
                {
                    var queryParam = objectToInclude.ToList();

                    queryParam.ForEach((x) => query = query.Include(x).AsNoTracking());
                }
                // Incluimos el order
                if (orderParams != null)
                {
                    query = OrderBy(query, orderParams);
                }
                // Skip
                if (skipPage > 0)
                {
                    query = query.Skip(skipPage);
                }

                // Comenzamos la consulta
                return await query.Take(takePage).AsNoTracking().ToListAsync();

            }
            finally
            {
                if (!PERSISTENT_ENABLED)
                {
                    context.DisposeConnection();
                    context.Dispose();
                }
            }
        }
        /// <summary>
        /// Applies the given sort keys in list order, so the first key is the main sort and each
        /// later key only breaks ties.
        /// </summary>
        IQueryable<T> OrderBy<T>(IQueryable<T> query, List<OrderParams> OrderParamsList)
        {
            var theQuery = query;
            // Only the local variable is replaced, so the caller's empty list stays empty.
            if (OrderParamsList.Count == 0)
            {
                // Para que ordene por ID si no se lo mandos
                OrderParamsList = new List<OrderParams>() { new OrderParams("ID", true) };
            }


            // The first order is built with OrderBy and each later one is added with ThenBy.
            foreach (var param in OrderParamsList)
            {
                // The reference check against the original query means that if the first key names
                // no member and OrderBy returns the query unchanged, the next key is still applied
                // with OrderBy rather than ThenBy, which needs an already ordered query.
                theQuery = OrderBy(theQuery, param.Property, param.Ascending, theQuery == query ? "OrderBy" : "ThenBy");
            }

            return theQuery;
        }
        /// <summary>
        /// This builds a call to Queryable.OrderBy or OrderByDescending (or, given "ThenBy",
        /// ThenBy or ThenByDescending) for a member named at runtime. If the name is not a
        /// property or field of T, the query comes back as it was.
        /// </summary>
        IQueryable<T> OrderBy<T>(IQueryable<T> query, string propertyName, bool ascending, string method = "OrderBy")
        {
            try
            {
                var type = typeof(T);
                var parameter = Expression.Parameter(type);
                var property = Expression.PropertyOrField(parameter, propertyName);
                var propExpression = Expression.Lambda(property, parameter);
                var resultType = new Type[] { type, property.Type };
                // For example, propertyName "Name" of type string with ascending false and method
                // "ThenBy" builds a call to Queryable.ThenByDescending<T, string>(query, p =>
                // p.Name).
                var resultMethod = ascending ? method : method + "Descending";
                MethodCallExpression result = Expression.Call(typeof(Queryable), resultMethod, resultType, query.Expression,
                    Expression.Quote(propExpression));
                return query.Provider.CreateQuery<T>(result);
            }
            catch
            {
                // Error de devolver el mismo query en el order
                return query;
            }
        }

        /// <summary>
        /// Runs data-annotation validation on each entity and returns a JSON list of the failures,
        /// each paired with the entity's ID value when T has an ID property, or null when every
        /// entity passes.
        /// </summary>
        private static string ContextDetails<T>(IList<T> entities) where T : class
        {
            PropertyInfo idProperty = typeof(T).GetProperty("ID");
            var listDetails = new List<object>();

            foreach (var ent in entities)
            {
                List<System.ComponentModel.DataAnnotations.ValidationResult> validationResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
                System.ComponentModel.DataAnnotations.ValidationContext validationContext = new System.ComponentModel.DataAnnotations.ValidationContext(ent, serviceProvider: null, items: null);

                // validateAllProperties true checks every attribute, not just Required; for
                // example, three entities with one invalid give a one-entry list.
                bool isValid = System.ComponentModel.DataAnnotations.Validator.TryValidateObject(ent, validationContext, validationResults, validateAllProperties: true);
                if (!isValid)
                {
                    if (idProperty == null)
                        listDetails.Add(validationResults);
                    else
                        listDetails.Add(new { id = idProperty.GetValue(ent), validationResults = validationResults });
                }
            }

            return listDetails.Any() ? JsonSerializer.SerializeObject(listDetails) : null;
        }

        /// <summary>
        /// All four overloads refuse to run without persistence, since a transaction only makes
        /// sense on a connection that outlives a single call, and they pass the arguments straight
        /// to ConnectionManager.
        /// </summary>
        public SqlTransaction BeginTransaction<T>(Guid identityWorkID)
        {
            if (!PERSISTENT_ENABLED)
                throw new NotSupportedException("I need to enable persistence for transactionality");

            return connectionManager.BeginTransaction<T>(identityWorkID);
        }

        public SqlTransaction BeginTransaction<T>(Guid identityWorkID, string transactionName)
        {
            if (!PERSISTENT_ENABLED)
                throw new NotSupportedException("I need to enable persistence for transactionality");

            return connectionManager.BeginTransaction<T>(identityWorkID, transactionName);
        }

        public SqlTransaction BeginTransaction<T>(Guid identityWorkID, IsolationLevel iso, string transactionName)
        {
            if (!PERSISTENT_ENABLED)
                throw new NotSupportedException("I need to enable persistence for transactionality");

            return connectionManager.BeginTransaction<T>(identityWorkID, iso, transactionName);
        }

        public SqlTransaction BeginTransaction<T>(Guid identityWorkID, IsolationLevel iso)
        {
            if (!PERSISTENT_ENABLED)
                throw new NotSupportedException("I need to enable persistence for transactionality");

            return connectionManager.BeginTransaction<T>(identityWorkID, iso);
        }
        /// <summary>
        /// Takes the connection string from a new connection, removes "Enlist=false;" and appends a
        /// 500-second timeout, the same number as TIMEOUT; an empty string is returned unchanged.
        /// </summary>
        [Obsolete("Utilizar GetConnection")]
        public string GetConnectionString<T>(Guid identityWorkId)
        {
            var connectionString = string.Empty;
            connectionString = GetConnection<T>(identityWorkId).ConnectionString;

            if (!string.IsNullOrEmpty(connectionString))
            {
                connectionString = connectionString.Replace("Enlist=false;", string.Empty);
                connectionString += "Connection Timeout=500;";
            }
            return connectionString;
        }

        /// <summary>
        /// Every connection in this class, both for contexts and for stored procedures, comes from
        /// this single call.
        /// </summary>
        public SqlConnection GetConnection<T>(Guid identityWorkID)
        {
            return connectionManager.GetConnection<T>(identityWorkID);
        }

        void ClearTracking<T>(DbContext context) where T : class
        {
            // The entries are copied with ToList before their state changes, so the tracker
            // collection is not modified while it is being enumerated.
            context.ChangeTracker.Entries<T>().ToList().ForEach(d => d.State = EntityState.Detached);
        }

        void ClearTracking(DbContext context)
        {
            context.ChangeTracker.Entries().ToList().ForEach(d => d.State = EntityState.Detached);
        }

        /// <summary>
        /// Each cached context is disposed in its own try so one failure does not stop the rest,
        /// and the ConnectionManager is disposed last.
        /// </summary>
        public void Dispose()
        {
            if (contextRecicler != null)
                foreach (var context in contextRecicler)
                {
                    try
                    {
                        context.Value?.Dispose();
                    }
                    catch { }
                }

            connectionManager?.Dispose();
        }


    }
}
