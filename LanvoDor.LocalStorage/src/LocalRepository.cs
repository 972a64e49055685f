/*
 * A generic repository for entity type T over DbContext type V that hands most of its work to one
 * EntityManager created from a context type. The constructors only choose which context type and
 * persistence flag go to InitManager; a context instance passed in is used only for its runtime
 * type and is not kept. Write methods wrap their lists in create, update or delete parameter
 * objects stamped with the identity work id and the entity type's namespace as PluginId. Query
 * methods build paging and ordering objects, and ExecuteSPReturn turns the manager's JSON strings
 * into typed results. Dispose releases the manager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LanvoDor.Common.Base.Schema;
using LanvoDor.Common.Base.Schema.Parameters.Base;
using LanvoDor.Common.Library.Public;
using LanvoDor.Common.Library.Public.Factory;
using LanvoDor.Storage.Schema.Parameters.Entities;
using LanvoDor.Storage.Schema.Parameters.Entities.Manager;
using Microsoft.EntityFrameworkCore;


namespace LanvoDor.LocalStorage
{
    /// <summary>
    /// Se adiciona en el Startup Configure el repositorio que se inyectara.
    /// En el caso de ser un plugin no es necesario, se genera la linea para su instanciación.
    /// </summary>
    public sealed class LocalRepository<T, V> : IRepository3<T>, IPluggin, IDisposable where T : BaseEntity where V : DbContext
    {
        /// <summary>
        /// Context type given to EntityManager; it is V itself, the runtime type of a passed
        /// context, or any Type a caller supplies, which is not checked against V here.
        /// </summary>
        private Type _contextType;
        /// <summary>
        /// The repository's only collaborator, created once per instance by InitManager and
        /// disposed by this repository's Dispose.
        /// </summary>
        private EntityManager entityManager;

        public LocalRepository()
        {
            // The parameterless form uses V as the context type and the default, non-persistent
            // manager.
            _contextType = typeof(V);
            InitManager();
        }

        public LocalRepository(Type contextType)
        {
            // No check ties contextType to V, so GetContext can later fail its cast to V if the
            // manager returns a context that is not a V.
            _contextType = contextType;
            InitManager();
        }

        public LocalRepository(V context)
        {
            // Only the type is taken: a subclass of V passed here makes the manager work with the
            // subclass type, and the instance itself is discarded.
            _contextType = context.GetType();
            InitManager();
        }

        public LocalRepository(bool enablePesistent)
        {
            _contextType = typeof(V);
            // The flag goes straight to the EntityManager constructor; what long-lived means is
            // decided there.
            InitManager(enablePesistent);
        }

        /// <summary>
        /// Constructor generico, en caso de poderse ejecutarse en un plugin
        /// </summary>
        /// <param name="enablePesistent">Indica si sera una instancia de larga de duración</param>
        public LocalRepository(V context, bool enablePesistent)
        {
            _contextType = context.GetType();
            InitManager(enablePesistent);
        }

        /// <summary>
        /// Constructor generico, en caso de poderse ejecutarse en un plugin
        /// </summary>
        /// <param name="enablePesistent">Indica si sera larga de duración</param>
        public LocalRepository(Type contextType, bool enablePesistent)
        {
            _contextType = contextType;
            InitManager(enablePesistent);
        }

        /// <summary>
        /// The runtime class name, so for this generic class it reads "LocalRepository`2"; it
        /// differs from the namespace-based PluginId put in the create, update and delete
        /// parameters.
        /// </summary>
        public string PluginID => GetType().Name;

        public void Create(List<T> objectsToCreate, Guid identityWorkID = default(Guid))
        {
            // When identityWorkID is omitted it is Guid.Empty, and that value is passed on
            // unchanged.
            entityManager.Create(GetCreateParams<T>(objectsToCreate, identityWorkID));
        }

        public void Create<U>(List<U> objectsToCreate, Guid identityWorkID = default(Guid)) where U : BaseEntity
        {
            // U lets the same context write an entity type other than T; PluginId then comes from
            // U's namespace, not T's.
            entityManager.Create(GetCreateParams<U>(objectsToCreate, identityWorkID));
        }

        public async Task CreateAsync(List<T> objectsToCreate, Guid identityWorkID = default(Guid))
        {
            await entityManager.CreateAsync(GetCreateParams<T>(objectsToCreate, identityWorkID));
        }

        /// <summary>
        /// The used-space figure is computed by the manager for entity type T and the given
        /// identity.
        /// </summary>
        public Decimal GetUsedSpace(Guid identityWorkID) => entityManager.GetUsedSpace<T>(identityWorkID);

        public void BulkCreate<U>(List<U> objectsToCreate, Guid identityWorkID = default(Guid)) where U : BaseEntity
        {
            // Builds the same parameters as Create but calls the manager's bulk entry point; the
            // two differ only in which manager method runs.
            entityManager.BulkCreate(GetCreateParams<U>(objectsToCreate, identityWorkID));
        }

        public void BulkCreate(List<T> objectsToCreate, Guid identityWorkID = default(Guid))
        {
                entityManager.BulkCreate(GetCreateParams<T>(objectsToCreate, identityWorkID));
        }


        public void Update(List<T> objectsToUpdate, Guid identityWorkID = default(Guid))
        {
            // Update shares the pattern of Create: the list and identity are wrapped by
            // GetUpdateParams and forwarded.
            entityManager.Update(GetUpdateParams<T>(objectsToUpdate, identityWorkID));
        }

        public async Task UpdateAsync(List<T> objectsToUpdate, Guid identityWorkID = default(Guid))
        {
            await entityManager.UpdateAsync(GetUpdateParams<T>(objectsToUpdate, identityWorkID));
        }

        public void Update<U>(List<U> objectsToUpdate, Guid identityWorkID = default(Guid)) where U : BaseEntity
        {
            entityManager.Update(GetUpdateParams<U>(objectsToUpdate, identityWorkID));
        }

        public async Task UpdateAsync<U>(List<U> objectsToUpdate, Guid identityWorkID = default(Guid)) where U : BaseEntity
        {
            await entityManager.UpdateAsync(GetUpdateParams<U>(objectsToUpdate, identityWorkID));
        }

        public void BulkUpdate(List<T> objectsToUpdate, Guid identityWorkID = default(Guid))
        {
            // Bulk form of Update with identical parameters; only the manager method differs.
            entityManager.BulkUpdate(GetUpdateParams<T>(objectsToUpdate, identityWorkID));
        }

        public void BulkUpdate<U>(List<U> objectsToUpdate, Guid identityWorkID = default(Guid)) where U : BaseEntity
        {
            entityManager.BulkUpdate(GetUpdateParams<U>(objectsToUpdate, identityWorkID));
        }

        public void Delete(List<Guid> objectsToDelete, Guid identityWorkID = default(Guid))
        {
            // Deletion is by id only; the type argument selects both the manager's entity type and
            // the PluginId namespace.
            entityManager.Delete<T>(GetDeleteParams<T>(objectsToDelete, identityWorkID));
        }

        public void Delete<U>(List<Guid> objectsToDelete, Guid identityWorkID = default(Guid)) where U : BaseEntity
        {
            entityManager.Delete<U>(GetDeleteParams<U>(objectsToDelete, identityWorkID));
        }

        public async Task DeleteAsync(List<Guid> objectsToDelete, Guid identityWorkID = default(Guid))
        {
            await entityManager.DeleteAsync<T>(GetDeleteParams<T>(objectsToDelete, identityWorkID));
        }

        public async Task DeleteAsync<U>(List<Guid> objectsToDelete, Guid identityWorkID = default(Guid)) where U : BaseEntity
        {
            await entityManager.DeleteAsync<U>(GetDeleteParams<U>(objectsToDelete, identityWorkID));
        }


        public void BulkDelete(List<Guid> objectsToDelete, Guid identityWorkID = default(Guid))
        {
            // Bulk form of Delete with the same id-based parameters.
            entityManager.BulkDelete<T>(GetDeleteParams<T>(objectsToDelete, identityWorkID));
        }
        public void BulkDelete<U>(List<Guid> objectsToDelete, Guid identityWorkID = default(Guid)) where U : BaseEntity
        {
            entityManager.BulkDelete<U>(GetDeleteParams<U>(objectsToDelete, identityWorkID));
        }

        /// <summary>
        /// Ejecutar el procedimiento que se indique el el método que crea que instancia la clase procedureParameters
        /// </summary>
        /// <typeparam name="U">Clase externa que contiene los parametros de nuestro procedimiento</typeparam>
        /// <typeparam name="X">Clase externa que regreso el procedimiento</typeparam>
        public List<X> ExecuteSPReturn<U, X>(List<U> procedureParameters, Guid identityWorkID = default(Guid)) where U : class where X : class
        {
            // Copied into a local and passed on unchanged.
            var identity = identityWorkID;
            var result = new List<X>();
            // The manager returns the rows as JSON strings in ResultEntities rather than as typed
            // objects.
            var listJsonStrings = entityManager.ExecuteSPReturn<U, X>(procedureParameters, identity);
            // Each string becomes one X, in the order returned; an empty ResultEntities gives an
            // empty list, not null.
            foreach (var jsonResult in listJsonStrings.ResultEntities)
            {
                // Uses the JsonSerializer helper's DeserializeObject, so the JSON shape must match
                // X's members.
                result.Add(JsonSerializer.DeserializeObject<X>(jsonResult));
            }
            return result;
        }

        public List<T> Find(Expression<Func<T, bool>> predicate, string[] objectsToInclude = null, int pageNumber = 0, int pageSize = 0, List<OrderParams> orderParamsList = null, Guid identityWorkID = default(Guid))
        {
            var identity = identityWorkID;
            // pageNumber and pageSize go into PagingParams unchanged, so their defaults of 0 reach
            // the manager as 0; null includes and a null order list are also passed through,
            // unlike FindAll which replaces a null order list.
            var result =
                entityManager.GetEntities(predicate, new PagingParams { PageNumber = pageNumber, PageSize = pageSize }, objectsToInclude, orderParamsList, identityWorkID);

            return result;
        }

        public async Task<List<T>> FindAsync(Expression<Func<T, bool>> predicate, string[] objectsToInclude = null, int pageNumber = 0, int pageSize = 0, List<OrderParams> orderParamsList = null, Guid identityWorkID = default(Guid))
        {
            var identityParse = identityWorkID;
            var result =
                await entityManager.GetEntitiesAsync(predicate, new PagingParams { PageNumber = pageNumber, PageSize = pageSize }, objectsToInclude, orderParamsList, identityWorkID);

            return result;
        }

        public List<U> Find<U>(Expression<Func<U, bool>> predicate, string[] objectsToInclude = null, int pageNumber = 0, int pageSize = 0, List<OrderParams> orderParamsList = null, Guid identityWorkID = default(Guid)) where U : BaseEntity
        {
            var identity = identityWorkID;
            var result =
                entityManager.GetEntities(predicate, new PagingParams { PageSize = pageSize, PageNumber = pageNumber }, objectsToInclude, orderParamsList, identityWorkID);

            return result;
        }

        public async Task<List<U>> FindAsync<U>(Expression<Func<U, bool>> predicate, string[] objectsToInclude = null, int pageNumber = 0, int pageSize = 0, List<OrderParams> orderParamsList = null, Guid identityWorkID = default(Guid)) where U : BaseEntity
        {
            var identityParse = identityWorkID;
            var result =
                await entityManager.GetEntitiesAsync(predicate, new PagingParams { PageSize = pageSize, PageNumber = pageNumber }, objectsToInclude, orderParamsList, identityWorkID);

            return result;
        }

        public List<T> FindAll(string[] objectsToInclude = null, int pageNumber = 0, int pageSize = 0, List<OrderParams> orderParamsList = null, Guid identityWorkID = default(Guid))
        {
            var identity = identityWorkID;
            // The entity is named to the manager by typeof(T).FullName in TypeObject as well as by
            // the generic argument of GetAll.
            var type = typeof(T).FullName;
            var queryObject = new GetAllEntityRelationParamsPage
            {
                TypeObject = type,
                EntityIncludes = objectsToInclude,
                PageSize = pageSize,
                PageNumber = pageNumber,
                OrderParamsList = orderParamsList == null ? new List<OrderParams>() : orderParamsList,
                IdentityWorkID = identity
            };

            // Without a predicate, every row of T, subject to paging, is requested.
            var collection = entityManager.GetAll<T>(queryObject);


            return collection;
        }

        public async Task<List<T>> FindAllAsync(string[] objectsToInclude = null, int pageNumber = 0, int pageSize = 0, List<OrderParams> orderParamsList = null, Guid identityWorkID = default(Guid))
        {
            var identityParse = identityWorkID;
            var objectType = typeof(T).FullName;
            // Builds the same query object as FindAll and awaits GetAllAsync.
            var queryObject = new GetAllEntityRelationParamsPage
            {
                TypeObject = objectType,
                EntityIncludes = objectsToInclude,
                PageSize = pageSize,
                PageNumber = pageNumber,
                OrderParamsList = orderParamsList == null ? new List<OrderParams>() : orderParamsList,
                IdentityWorkID = identityParse
            };

            var collection = await entityManager.GetAllAsync<T>(queryObject);

            return collection;
        }

        public List<U> FindAll<U>(string[] objectsToInclude = null, int pageNumber = 0, int pageSize = 0, List<OrderParams> orderParamsList = null, Guid identityWorkID = default(Guid)) where U : BaseEntity
        {
            var identity = identityWorkID;
            // Same as FindAll but named by U's full type name, letting one repository list any
            // BaseEntity type its context holds.
            var type = typeof(U).FullName;
            var queryObject = new GetAllEntityRelationParamsPage
            {
                TypeObject = type,
                EntityIncludes = objectsToInclude,
                PageSize = pageSize,
                PageNumber = pageNumber,
                OrderParamsList = orderParamsList == null ? new List<OrderParams>() : orderParamsList,
                IdentityWorkID = identity
            };

            var collection = entityManager.GetAll<U>(queryObject);

            return collection;
        }

        public async Task<List<U>> FindAllAsync<U>(string[] objectsToInclude = null, int pageNumber = 0, int pageSize = 0, List<OrderParams> orderParamsList = null, Guid identityWorkID = default(Guid)) where U : BaseEntity
        {
            var identityParse = identityWorkID;
            var objectType = typeof(U).FullName;
            // Async counterpart of FindAll<U> with the same null-ordering replacement.
            var queryObject = new GetAllEntityRelationParamsPage
            {
                TypeObject = objectType,
                EntityIncludes = objectsToInclude,
                PageSize = pageSize,
                PageNumber = pageNumber,
                OrderParamsList = orderParamsList == null ? new List<OrderParams>() : orderParamsList,
                IdentityWorkID = identityParse
            };

            var collection = await entityManager.GetAllAsync<U>(queryObject);

            return collection;
        }


        /// <summary>
        /// Regresa el conteo de registros que cumplan con las condiciones de búsqueda
        /// </summary>
        /// <param name="predicate">Predicado de búsqueda</param>
        public int GetCount(Expression<Func<T, bool>> predicate, Guid identityWorkID = default(Guid))
        {
            // The predicate goes to the manager unchanged, so the count uses the same filter Find
            // would but ignores paging and includes.
            var result = entityManager.GetCount(predicate, identityWorkID);
            return result;
        }

        /// <summary>
        /// The Ids argument is copied into GetEntitiesByIdParams together with the type, includes,
        /// paging, ordering and identity. The result is keyed by Guid.
        /// </summary>
        public Dictionary<Guid, T> GetByIds(List<Guid> Ids, string[] objectsToInclude = null, int pageNumber = 0, int pageSize = 0, List<OrderParams> orderParamsList = null, Guid identityWorkID = default(Guid))
        {
            // Paging and ordering are sent with the id list too, so a page size smaller than the
            // id count can leave requested ids out of the result.
            var identity = identityWorkID;
            var type = typeof(T).FullName;
            var queryObject = new GetEntitiesByIdParams
            {
                Ids = Ids,
                TypeObject = type,
                EntityIncludes = objectsToInclude,
                PageSize = pageSize,
                PageNumber = pageNumber,
                OrderParamsList = orderParamsList == null ? new List<OrderParams>() : orderParamsList,
                IdentityWorkID = identity
            };

            // Returned as a dictionary keyed by Guid, so each id maps to at most one entity; an id
            // with no match is simply absent.
            var objects = entityManager.GetByIDs<T>(queryObject);

            return objects;
        }

        /// <summary>
        /// Same request as GetByIds; Ids is likewise placed in the parameters.
        /// </summary>
        public async Task<Dictionary<Guid, T>> GetByIdsAsync(List<Guid> Ids, string[] objectsToInclude = null, int pageNumber = 0, int pageSize = 0, List<OrderParams> orderParamsList = null, Guid identityWorkID = default(Guid))
        {
            var identityParse = identityWorkID;
            var objectType = typeof(T).FullName;
            // Builds the same object as GetByIds, naming the type in objectType, and awaits the
            // async lookup.
            var queryObject = new GetEntitiesByIdParams
            {
                Ids = Ids,
                TypeObject = objectType,
                EntityIncludes = objectsToInclude,
                PageSize = pageSize,
                PageNumber = pageNumber,
                OrderParamsList = orderParamsList == null ? new List<OrderParams>() : orderParamsList,
                IdentityWorkID = identityParse
            };

            var collection = await entityManager.GetByIDsAsync<T>(queryObject);

            return collection;
        }

        /// <summary>
        /// Obtiene el string de conexión previamente configurado para la entidad o el plugin correspondiente.
        /// </summary>
        [Obsolete("Utilizar GetConnection")]
        public string GetConnectionString(Guid identityWorkID)
        {
            // Resolved per entity type T and identity; the Obsolete attribute points callers to
            // GetConnection, which returns a SqlConnection instead of a string.
            var result = entityManager.GetConnectionString<T>(identityWorkID);
            return result;
        }

        public SqlConnection GetConnection(Guid identityWorkID)
        {
            // The connection is resolved for T and the identity work id; which database that means
            // is decided inside the manager.
            return entityManager.GetConnection<T>(identityWorkID);
        }


        public SqlTransaction BeginTransaction(Guid identityWorkID)
        {
            // Each BeginTransaction overload forwards to the matching manager overload for T; they
            // differ only in optional name and isolation level.
            return entityManager.BeginTransaction<T>(identityWorkID);
        }

        public SqlTransaction BeginTransaction(Guid identityWorkID, string transactionName)
        {
            return entityManager.BeginTransaction<T>(identityWorkID, transactionName);
        }

        public SqlTransaction BeginTransaction(Guid identityWorkID, IsolationLevel iso, string transactionName)
        {
            // Both isolation level and name are forwarded, so named transactions can also set
            // their isolation.
            return entityManager.BeginTransaction<T>(identityWorkID, iso, transactionName);
        }

        public SqlTransaction BeginTransaction(Guid identityWorkID, IsolationLevel iso)
        {
            return entityManager.BeginTransaction<T>(identityWorkID, iso);
        }

        /// <summary>
        /// Regresa el contexto 
        /// </summary>
        public V GetContext(Guid identityWorkID)
        {
            // Casts the manager's DbContext to V; if the context type given at construction is not
            // V or a subclass of it, this throws InvalidCastException.
            return (V)entityManager.GetContext<T>(identityWorkID);
        }


        public DbContext GetContextGeneric(Guid identityWorkID) 
        {
            // Returns the same context without the cast to V, so it works whatever context type
            // the repository was built with.
            return entityManager.GetContext<T>(identityWorkID);
        }

        private void InitManager(bool enablePesistent = false)
        {
            // Called exactly once from each constructor, so every repository owns its own manager;
            // enablePesistent defaults to false when a constructor omits it.
            entityManager = new EntityManager(_contextType, enablePesistent);
        }

        /// <summary>
        /// Static helper shared by Create and BulkCreate; PluginId is the entity type's namespace,
        /// so an entity in namespace A.B is tagged "A.B", and a type in the global namespace gives
        /// null.
        /// </summary>
        private static CreateEntityGenericParams<U> GetCreateParams<U>(List<U> objectsToCreate, Guid identityWorkID = default(Guid)) where U : BaseEntity
        {
            var identity = identityWorkID;

            return new CreateEntityGenericParams<U>
            {
                Entities = objectsToCreate,
                IdentityWorkID = identity,
                PluginId = typeof(U).Namespace
            };
        }

        private static UpdateEntityGenericParams<U> GetUpdateParams<U>(List<U> objectsToUpdate, Guid identityWorkID = default(Guid)) where U : BaseEntity
        {
            var identity = identityWorkID;

            // Same shape as the create parameters, using the update parameter type.
            return new UpdateEntityGenericParams<U>
            {
                Entities = objectsToUpdate,
                IdentityWorkID = identity,
               PluginId = typeof(U).Namespace
            };
        }

        private static DeleteEntityGenericParams GetDeleteParams<U>(List<Guid> objectsToDelete, Guid identityWorkID = default(Guid)) where U : BaseEntity
        {
            var identity = identityWorkID;
            // Non-generic parameters: U affects only PluginId, while the entity type itself is
            // passed to the manager as the generic argument of Delete.
            return new DeleteEntityGenericParams
            {
                PluginId = typeof(U).Namespace,
                Ids = objectsToDelete,
                IdentityWorkID = identity
            };
        }

        #region IDisposable
        public void Dispose()
        {       
            // Disposes the owned manager; InitManager is private and runs only from constructors,
            // so any call after Dispose reaches the disposed manager.
            entityManager?.Dispose();
        }
        #endregion
    }
}
