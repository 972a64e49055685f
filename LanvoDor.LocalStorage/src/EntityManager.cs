using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;

using LanvoDor.Common.Base.Schema;
using LanvoDor.Common.Base.Schema.Parameters.Base;

using LanvoDor.Common.ManageException;

using LanvoDor.Common.Library.Public;
using LanvoDor.Storage.Schema.Parameters.Entities;
using LanvoDor.Storage.Schema.Parameters.Entities.Manager;
using LanvoDor.LocalStorage.ManageException;
using System.Data.SqlClient;
using System.Data;

namespace LanvoDor.LocalStorage
{
    /// <summary>
    /// Wraps an EF-based manager and adds checks before each write. Create, update and delete all
    /// validate and stamp the entities first, then hand them to the manager. Disposing this object
    /// disposes the manager.
    /// </summary>
    public class EntityManager : IDisposable
    {
        /// <summary>
        /// Capa de Acceso a  datos por defecto - Entity Framework
        ///</summary>
        private EFManager efManager = null;

        /// <summary>
        /// constructor para el manager con generico
        /// </summary>
        /// <param name="context"></param>
        public EntityManager(DbContext context)
        {
            efManager = new EFManager(context);
        }

        public EntityManager(Type context)
        {
            efManager = new EFManager(context);
        }

        /// <summary>
        /// constructor para el manager que puede habilitar seguimiento 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="enablePesistent"></param>
        public EntityManager(DbContext context, bool enablePesistent)
        {
            efManager = new EFManager(context, enablePesistent);
        }

        /// <summary>
        /// constructor para el manager que puede habilitar seguimiento 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="enablePesistent"></param>
        public EntityManager(Type context, bool enablePesistent)
        {
            efManager = new EFManager(context, enablePesistent);
        }

        /// <summary>Obtiene contexto actual segun la entidad por generico, en caso de no encontrarse el contexto se obtendra un exception.</summary>
        /// <typeparam name="T">The type parameter.</typeparam>
        /// <param name="identityWorkID">.</param>
        /// <returns></returns>
        public DbContext GetContext<T>(Guid identityWorkID)
        {
            return efManager.GetContext<T>(identityWorkID);
        }

        /// <summary>
        /// Obtiene contexto actual segun la entidad y contexto por generico, en caso de no encontrarse el contexto se obtendra un exception..
        /// </summary>
        /// <typeparam name="T">The type parameter.</typeparam>
        /// <typeparam name="U">The type parameter.</typeparam>
        /// <param name="identityWorkID">The identity work id.</param>
        /// <returns></returns>
        public DbContext GetContext<T, U>(Guid identityWorkID)
            where U : DbContext
        {
            // The cast to U throws InvalidCastException when the context found for T is not a U.
            // This gives callers a typed check, although the return type is still DbContext.
            return (DbContext)((U)efManager.GetContext<T>(identityWorkID));
        }

        public SqlConnection GetConnection<T>(Guid identityWorkID)
        {
            return efManager.GetConnection<T>(identityWorkID);
        }

        /// <summary>Obtiene el connectionString actual segun la entidad y contexto por generico, en caso de no encontrarse el contexto se obtendra un exception..</summary>
        /// <typeparam name="T">The type parameter.</typeparam>
        /// <param name="identityWorkID">The identity work id.</param>
        /// <returns></returns>
        [Obsolete("Utilizar GetConnection")]
        public string GetConnectionString<T>(Guid identityWorkID)
        {
            return efManager.GetConnectionString<T>(identityWorkID);
        }

        /// <summary>
        /// Starts the transaction (context).
        /// </summary>
        /// <typeparam name="T">El tipo para obtener el contexto</typeparam>
        /// <param name="identityWorkID">The identity work id.
        /// Iniciar la transacción.
        /// </param>
        public SqlTransaction BeginTransaction<T>(Guid identityWorkID)
        {
            return efManager.BeginTransaction<T>(identityWorkID);
        }

        /// <summary>
        /// Starts the transaction (context).
        /// </summary>
        /// <typeparam name="T">The type of the t.</typeparam>
        /// <param name="identityWorkID">The identity work id.</param>
        /// <param name="transactionName">nombre de la transacción</param>
        /// <returns></returns>
        public SqlTransaction BeginTransaction<T>(Guid identityWorkID, string transactionName)
        {
            return efManager.BeginTransaction<T>(identityWorkID, transactionName);
        }

        /// <summary>
        /// Starts the transaction (context).
        /// </summary>
        /// <typeparam name="T">The type of the t.</typeparam>
        /// <param name="identityWorkID">The identity work id.</param>
        /// <param name="iso">Isolation level</param>
        /// <param name="transactionName">nombre de la transacción</param>
        /// <returns></returns>
        public SqlTransaction BeginTransaction<T>(Guid identityWorkID, IsolationLevel iso, string transactionName)
        {
            return efManager.BeginTransaction<T>(identityWorkID, iso, transactionName);
        }

        /// <summary>
        /// Starts the transaction (context).
        /// </summary>
        /// <typeparam name="T">The type of the t.</typeparam>
        /// <param name="identityWorkID">The identity work id.</param>
        /// <param name="iso">Isolation level</param>
        /// <returns></returns>
        public SqlTransaction BeginTransaction<T>(Guid identityWorkID, IsolationLevel iso)
        {
            return efManager.BeginTransaction<T>(identityWorkID, iso);
        }

        /// <summary>
        /// Obtiene el espacio usado de disco segun el contexto, esto puede lanzar una excepcion generica
        /// </summary>
        /// <typeparam name="T">The type parameter.</typeparam>
        /// <param name="identityWorkID">The identity work id.</param>
        /// <returns></returns>
        public decimal GetUsedSpace<T>(Guid identityWorkID)
        {
            // Reports the space used by the database behind T's context, in megabytes. The value
            // comes from the second column of the last row that sp_spaceused returns, with its "
            // MB" suffix removed.
            decimal usedSpaceMb = 0;

            string xfield = string.Empty;

            // The connection is disposed when the block ends, so callers never receive it. It is
            // opened only if it is not already open.
            using (SqlConnection _connection = GetConnection<T>(identityWorkID))
            {
                if (_connection.State != ConnectionState.Open)
                {
                    _connection.Open();
                }

                string sql = "sp_spaceused";
                using (SqlCommand command = new SqlCommand(sql, _connection))
                {
                    command.CommandText = sql;
                    command.CommandType = CommandType.Text;

                    SqlDataReader dataReader = command.ExecuteReader();
                    // Every row is read and each one overwrites xfield, so only the final row's
                    // column 1 is kept.
                    while (dataReader.Read())
                    {
                        xfield = dataReader[1].ToString();
                    }
                }
            }

            // The text must parse as a decimal once " MB" is removed. For example, "12.50 MB"
            // becomes 12.50. Any other format, or an empty result when no row was read, makes
            // decimal.Parse throw, and that exception is not wrapped.
            xfield = xfield.Replace(" MB", string.Empty);
            usedSpaceMb = decimal.Parse(xfield);
            return usedSpaceMb;
        }

        /// <summary>
        /// Crea bulk sin validar object.
        /// </summary>
        /// <typeparam name="T">.</typeparam>
        /// <param name="createObject">Obtener la entidad utilizando los parámetros establecidos.</param>
        /// <exception cref="BaseException"></exception>
        /// <exception cref="Exception">Se produce un error al obtener la entidad</exception>
        public void BulkCreate<T>(CreateEntityGenericParams<T> createObject) where T : LanvoDor.Common.Base.Schema.BaseEntity
        {
            try
            {
                // Validation and stamping run before the bulk save. A failed company or
                // description check throws before anything is written.
                PreviousCreate(createObject);
                efManager.BulkSaveRegister<T>(createObject.Entities, createObject.IdentityWorkID);
            }
            catch (BaseException)
            {
                // BaseException passes through unchanged, so errors that were already classified
                // keep their code. Any other exception is wrapped into a BaseException.
                throw;
            }
            catch (Exception ex)
            {
                ManagerException.Throw<Exception, BaseException>(MethodInfo.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Crear una entidad
        /// </summary>
        /// <typeparam name="T">.</typeparam>
        /// <param name="createObject">Obtener la entidad utilizando los parámetros establecidos.</param>
        /// <exception cref="BaseException"></exception>
        /// <exception cref="Exception">Se produce un error al obtener la entidad</exception>
        public void Create<T>(CreateEntityGenericParams<T> createObject) where T : LanvoDor.Common.Base.Schema.BaseEntity
        {
            try
            {
                // Same order as BulkCreate: company and catalog checks first, then the timestamp,
                // Active and CreationDate defaults, then the save.
                PreviousCreate(createObject);
                efManager.SaveRegister<T>(createObject.Entities, createObject.IdentityWorkID);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ManagerException.Throw<Exception, BaseException>(MethodInfo.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Crear una entidad asincrono
        /// </summary>
        /// <typeparam name="T">.</typeparam>
        /// <param name="createObject">Obtener la entidad utilizando los parámetros establecidos.</param>
        /// <exception cref="BaseException"></exception>
        /// <exception cref="Exception">Se produce un error al obtener la entidad</exception>
        public async Task CreateAsync<T>(CreateEntityGenericParams<T> createObject) where T : LanvoDor.Common.Base.Schema.BaseEntity
        {
            try
            {
                PreviousCreate(createObject);
                await efManager.SaveRegisterAsync<T>(createObject.Entities, createObject.IdentityWorkID);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The last argument to ManagerException.Throw differs between methods (1, 2, 208,
                // 209). It is passed through as given.
                ManagerException.Throw<Exception, BaseException>(MethodInfo.GetCurrentMethod(), ex, 1);
            }
        }

        ///<summary>Interactuar con procedimientos almacenados bulk que tienen la responsabilidad de actualizar los registros cuyos identificadores se proporcionan.</summary>
        /// <typeparam name="T">Tipo parametro generico</typeparam>
        /// <param name="objectDelete">Recupera la entidad usando los parámetros establecidos.</param>
        /// <exception cref="BaseException">El registro proporcionado no existe</exception>
        /// <exception cref="Exception">Se produce un error al eliminar la entidad</exception>
        public void BulkDelete<T>(DeleteEntityGenericParams objectDelete) where T : LanvoDor.Common.Base.Schema.BaseEntity
        {
            try
            {
                // Delete is a soft delete. The stored rows are loaded, marked inactive, and saved
                // back through an update, so no row is physically removed.
                var provEntities = PreviousDelete<T>(objectDelete);
                // If any requested ID is missing, PreviousDelete throws, and no row in the batch
                // is updated.
                efManager.BulkUpdateEntities<T>(provEntities, objectDelete.IdentityWorkID);
            }
            catch (BaseException e)
            {
                throw e;
            }
            catch (Exception ex)
            {
                ManagerException.Throw<Exception, BaseException>(MethodInfo.GetCurrentMethod(), ex, 209);
            }
        }

        ///<summary>Interactuar con procedimientos almacenados que tienen la responsabilidad de actualizar los registros cuyos identificadores se proporcionan.</summary>
        /// <typeparam name="T">Tipo parametro generico</typeparam>
        /// <param name="objectDelete">Recupera la entidad usando los parámetros establecidos.</param>
        /// <exception cref="BaseException">El registro proporcionado no existe</exception>
        /// <exception cref="Exception">Se produce un error al eliminar la entidad</exception>
        public void Delete<T>(DeleteEntityGenericParams objectDelete) where T : LanvoDor.Common.Base.Schema.BaseEntity
        {
            try
            {
                // Loading happens before stamping. An unknown ID stops the whole delete before any
                // entity is changed.
                var provEntities = PreviousDelete<T>(objectDelete);
                efManager.UpdateEntities<T>(provEntities, objectDelete.IdentityWorkID);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ManagerException.Throw<Exception, BaseException>(MethodInfo.GetCurrentMethod(), ex, 209);
            }
        }


        ///<summary>Interactuar asincronamente con procedimientos almacenados que tienen la responsabilidad de actualizar los registros cuyos identificadores se proporcionan.</summary>
        /// <typeparam name="T">Tipo parametro generico</typeparam>
        /// <param name="objectDelete">Recupera la entidad usando los parámetros establecidos.</param>
        /// <exception cref="BaseException">El registro proporcionado no existe</exception>
        /// <exception cref="Exception">Se produce un error al eliminar la entidad</exception>
        public async Task DeleteAsync<T>(DeleteEntityGenericParams objectDelete) where T : LanvoDor.Common.Base.Schema.BaseEntity
        {
            try
            {
                var entities = PreviousDelete<T>(objectDelete);
                await efManager.UpdateEntitiesAsync<T>(entities, objectDelete.IdentityWorkID);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ManagerException.Throw<Exception, BaseException>(MethodInfo.GetCurrentMethod(), ex, 209);
            }
        }

        ///<summary>Actualiza la entidad según los rubros modificados.</summary>
        /// <typeparam name="T">Tipo parametro generico</typeparam>
        /// <param name="objectUpdate">Recupera la entidad usando los parámetros establecidos.</param>
        /// <exception cref="BaseException">El registro proporcionado no existe</exception>
        /// <exception cref="Exception">Se produce un error al eliminar la entidad</exception>
        public void BulkUpdate<T>(UpdateEntityGenericParams<T> objectUpdate) where T : LanvoDor.Common.Base.Schema.BaseEntity
        {
            try
            {
                // The entities are first checked to exist by ID. The loaded copies only supply the
                // stored CreationDate, and the caller's entities are the ones saved.
                PreviousUpdate(objectUpdate);
                efManager.BulkUpdateEntities<T>(objectUpdate.Entities, objectUpdate.IdentityWorkID);
            }
            catch (BaseException e)
            {
                throw e;
            }
            catch (Exception ex)
            {
                ManagerException.Throw<Exception, BaseException>(MethodInfo.GetCurrentMethod(), ex);
            }
        }

        ///<summary>Actualiza la entidad según los rubros modificados.</summary>
        /// <typeparam name="T">Tipo parametro generico</typeparam>
        /// <param name="objectUpdate">Recupera la entidad usando los parámetros establecidos.</param>
        /// <exception cref="BaseException">El registro proporcionado no existe</exception>
        /// <exception cref="Exception">Se produce un error al eliminar la entidad</exception>
        public void Update<T>(UpdateEntityGenericParams<T> objectUpdate) where T : LanvoDor.Common.Base.Schema.BaseEntity
        {
            try
            {
                // Update reuses the create stamping. It sets Active to true, clears DeleteDate,
                // and keeps the stored CreationDate on catalog entities. Updating a
                // soft-deleted record therefore reactivates it.
                PreviousUpdate(objectUpdate);
                efManager.UpdateEntities<T>(objectUpdate.Entities, objectUpdate.IdentityWorkID);
            }
            catch (BaseException e)
            {
                throw e;
            }
            catch (Exception ex)
            {
                ManagerException.Throw<Exception, BaseException>(MethodInfo.GetCurrentMethod(), ex);
            }
        }

        ///<summary>Actualiza la entidad según los rubros modificados.</summary>
        /// <typeparam name="T">Tipo parametro generico</typeparam>
        /// <param name="objectUpdate">Recupera la entidad usando los parámetros establecidos.</param>
        /// <exception cref="BaseException">El registro proporcionado no existe</exception>
        /// <exception cref="Exception">Se produce un error al eliminar la entidad</exception>
        public async Task UpdateAsync<T>(UpdateEntityGenericParams<T> objectUpdate) where T : LanvoDor.Common.Base.Schema.BaseEntity
        {
            try
            {
                PreviousUpdate(objectUpdate);
                await efManager.UpdateEntitiesAsync<T>(objectUpdate.Entities, objectUpdate.IdentityWorkID);
            }
            catch (BaseException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                ManagerException.Throw<Exception, BaseException>(MethodInfo.GetCurrentMethod(), ex, 2);
            }
        }

        /// <summary>
        /// Obtiene las entidades con los criterios de búsqueda seleccionados.
        /// </summary>
        /// <typeparam name="T">.</typeparam>
        /// <param name="expressionQuery">y los criterios se filtran.</param>
        /// <param name="pagingParams">params de paginación.</param>
        /// <param name="objectsToInclude"></param>
        /// <param name="orderParams"></param>
        /// <param name="identityWorkid">Objetos que están incluido.</param>
        /// <returns>Devuelve la entidad filtrada usando los parámetros establecidos</returns>
        public List<T> GetEntities<T>(Expression<Func<T, bool>> expressionQuery, PagingParams pagingParams = null, string[] objectsToInclude = null, List<OrderParams> orderParams = null, Guid identityWorkid = new Guid()) where T : LanvoDor.Common.Base.Schema.BaseEntity
        {
            return efManager.GetEntities<T>(expressionQuery, pagingParams, objectsToInclude, orderParams, identityWorkid);
        }

        public async Task<List<T>> GetEntitiesAsync<T>(Expression<Func<T, bool>> expressionQuery, PagingParams pagingParams = null, string[] objectsToInclude = null, List<OrderParams> orderParams = null, Guid identityWorkid = new Guid()) where T : LanvoDor.Common.Base.Schema.BaseEntity
        {
            return await efManager.GetEntitiesAsync<T>(expressionQuery, pagingParams, objectsToInclude, orderParams, identityWorkid);
        }

        /// <summary>Obtiene todas las entidades.</summary>
        /// <typeparam name="T">.</typeparam>
        /// <param name="allEntitySearch">.</param>
        /// <returns></returns>
        /// <exception cref="BaseException">error</exception>
        /// <exception cref="Exception">Se produce un error al eliminar la entidad</exception>
        public List<T> GetAll<T>(GetAllEntityRelationParamsPage allEntitySearch) where T : LanvoDor.Common.Base.Schema.BaseEntity
        {
            var provEntities = new List<T>();
            try
            {
                // p => p.Equals(p) is true for every row. It stands in for "no filter", so only
                // paging, includes and ordering limit the result.
                Expression<Func<T, bool>> expressionQuery = p => p.Equals(p);
                provEntities = efManager.GetEntities(expressionQuery,
                                  new PagingParams { PageNumber = allEntitySearch.PageNumber, PageSize = allEntitySearch.PageSize },
                                  allEntitySearch.EntityIncludes,
                                  allEntitySearch.OrderParamsList, allEntitySearch.IdentityWorkID);
            }
            catch (BaseException e)
            {
                throw e;
            }
            catch (Exception exApp)
            {
                // Non-BaseException errors while reading are wrapped with code 208. The caller
                // gets either the list or an exception, never a partial list.
                ManagerException.Throw<Exception, BaseException>(MethodInfo.GetCurrentMethod(), exApp, 208);
            }
            return provEntities;
        }

        /// <summary>Obtiene todas las entidades asincrono.</summary>
        /// <typeparam name="T">.</typeparam>
        /// <param name="allEntitySearch">.</param>
        /// <returns></returns>
        /// <exception cref="BaseException">error</exception>
        /// <exception cref="Exception">Se produce un error al eliminar la entidad</exception>
        public async Task<List<T>> GetAllAsync<T>(GetAllEntityRelationParamsPage allEntitySearch) where T : BaseEntity
        {
            var provEntities = new List<T>();
            try
            {
                Expression<Func<T, bool>> expressionQuery = p => p.Equals(p);
                provEntities = await efManager.GetEntitiesAsync(expressionQuery,
                                         new PagingParams { PageNumber = allEntitySearch.PageNumber, PageSize = allEntitySearch.PageSize },
                                         allEntitySearch.EntityIncludes,
                                         allEntitySearch.OrderParamsList, allEntitySearch.IdentityWorkID);
            }
            catch (BaseException e)
            {
                throw e;
            }
            catch (Exception exApp)
            {
                ManagerException.Throw<Exception, BaseException>(MethodInfo.GetCurrentMethod(), exApp, 208);
            }
            return provEntities;
        }

        /// <summary>
        /// Obtener el número de la entidad utilizando la consulta de expresiones.
        /// </summary>
        /// <typeparam name="T">.</typeparam>
        /// <param name="expressionQuery">Expresión lambda que permite la discriminación de los datos por el método utilizado.</param>
        /// <param name="identityWorkId"></param>
        /// <returns></returns>
        /// <exception cref="BaseException">ya que existe un error.</exception>
        /// <exception cref="Exception">Se produce un error al eliminar la entidad</exception>
        public int GetCount<T>(Expression<Func<T, bool>> expressionQuery, Guid identityWorkId = new Guid()) where T : LanvoDor.Common.Base.Schema.BaseEntity
        {
            var totalElements = 0;
            try
            {
                totalElements = efManager.GetCount(expressionQuery, identityWorkId);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ManagerException.Throw<Exception, BaseException>(MethodInfo.GetCurrentMethod(), ex);
            }

            return totalElements;
        }

        /// <summary>
        /// Execute stored procedure.
        /// </summary>
        /// <typeparam name="U">classs store procedure</typeparam>
        /// <typeparam name="X">class retorno store procedure</typeparam>
        /// <param name="storeprocedureParams">lista de parámetros store procedure</param>
        /// <param name="identityWorkID">identity whose connection runs the procedure</param>
        /// <returns></returns>
        public ObjectQueryResultEntities ExecuteSPReturn<U, X>(List<U> storeprocedureParams, Guid identityWorkID = default(Guid)) where X : class where U : class
        {
            var parameters = efManager.ExecuteSPReturn<U, X>(storeprocedureParams, identityWorkID);

            return parameters;
        }

        public Dictionary<Guid, T> GetByIDs<T>(GetEntitiesByIdParams parameters) where T : BaseEntity
        {
            var provEntities = new List<T>();

            try
            {
                var list = parameters.Ids;
                // The ID list is captured in the expression, so EF translates it into an IN
                // filter. Paging still applies, so a page smaller than the ID count returns only
                // part of the matches.
                Expression<Func<T, bool>> expressionQuery = p => list.Contains(p.ID);
                provEntities = efManager.GetEntities<T>(expressionQuery,
                    new PagingParams { PageSize = parameters.PageSize, PageNumber = parameters.PageNumber },
                    parameters.EntityIncludes,
                    parameters.OrderParamsList, parameters.IdentityWorkID);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception exApp)
            {
                ManagerException.Throw<Exception, LocalStorageException>(MethodInfo.GetCurrentMethod(), exApp, 208);
            }
            // The result is keyed by ID. IDs with no matching row are simply absent from the
            // dictionary, and no error is raised. An empty ID list gives an empty dictionary.
            return provEntities.ToDictionary(x => x.ID, x => x);
        }

        /// <summary>
        /// Obtiene las entidades usando el valor del ID
        /// </summary>
        /// <returns>Diccionario con la clave ID y la entidad</returns>
        public async Task<Dictionary<Guid, T>> GetByIDsAsync<T>(GetEntitiesByIdParams parameters) where T : BaseEntity
        {
            var provEntities = new List<T>();

            try
            {
                var list = parameters.Ids;
                Expression<Func<T, bool>> expressionQuery = p => list.Contains(p.ID);
                provEntities = await efManager.GetEntitiesAsync<T>(expressionQuery,
                    new PagingParams { PageSize = parameters.PageSize, PageNumber = parameters.PageNumber },
                    parameters.EntityIncludes,
                    parameters.OrderParamsList, parameters.IdentityWorkID);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception exApp)
            {
                ManagerException.Throw<Exception, LocalStorageException>(MethodInfo.GetCurrentMethod(), exApp, 208);
            }
            return provEntities.ToDictionary(x => x.ID, x => x);
        }

        private void PreviousCreate<T>(CreateEntityGenericParams<T> createObject) where T : LanvoDor.Common.Base.Schema.BaseEntity
        {
            // One timestamp is taken for the whole batch. Every entity, including nested included
            // entities, gets the same Timestamp and CreationDate.
            var timeStamp = DateTime.UtcNow;
            // Company ownership is checked before description rules. A batch that fails both
            // checks reports the company error.
            ValidateEntitiesApp(createObject.Entities, createObject.IdentityWorkID);
            ValidateCatalogFields(createObject.Entities, createObject.IdentityWorkID);
            SetPropertiesBaseEntityCreate(timeStamp, createObject.Entities);
            // Nested entities are stamped after the top-level ones. Related BaseEntity objects
            // saved with the graph get the same defaults as their parents.
            ValidateIncludesCreate(timeStamp, createObject.Entities);
        }

        private void PreviousUpdate<T>(UpdateEntityGenericParams<T> objectUpdate) where T : LanvoDor.Common.Base.Schema.BaseEntity
        {
            // This verifies existence and throws on any missing ID. The stored entities keep the
            // original CreationDate.
            var storedEntities = GetEntitesToUpdate<T>(objectUpdate.Entities.Select(x => x.ID).ToList(), objectUpdate.IdentityWorkID).ToDictionary(x => x.ID, x => x);
            // The timestamp is taken after the existence query, so it reflects the time the entity
            // was stamped, not the time of the lookup.
            var timeStamp = DateTime.UtcNow;
            ValidateEntitiesApp(objectUpdate.Entities, objectUpdate.IdentityWorkID);
            ValidateCatalogFields(objectUpdate.Entities, objectUpdate.IdentityWorkID);
            SetPropertiesBaseEntityCreate(timeStamp, objectUpdate.Entities);
            foreach (var entity in objectUpdate.Entities.OfType<CatalogEntity>())
            {
                if (storedEntities.TryGetValue(entity.ID, out var stored) && stored is CatalogEntity storedCatalog)
                {
                    entity.CreationDate = storedCatalog.CreationDate;
                }
            }
        }

        private List<T> PreviousDelete<T>(DeleteEntityGenericParams objectDelete) where T : LanvoDor.Common.Base.Schema.BaseEntity
        {
            // The entities returned here are the ones later saved. The caller never supplies
            // entity bodies for a delete, only IDs.
            List<T> provEntities = GetEntitesToUpdate<T>(objectDelete.Ids, objectDelete.IdentityWorkID);
            var timeStamp = DateTime.UtcNow;
            SetPropertiesBaseEntityDelete(timeStamp, provEntities);

            return provEntities;
        }

        private bool IsBaseEntityObject(Type tipo) {
            return tipo.IsSubclassOf(typeof(CatalogEntity)) || tipo.IsSubclassOf(typeof(BaseEntity));
        }

        /// <summary>
        /// Walks every non-null property value of each entity. Values that are BaseEntity objects
        /// are stamped as new (Active true, DeleteDate null, Timestamp and, for catalogs,
        /// CreationDate) and then walked in turn, so the whole reachable graph is visited.
        /// Collection-typed properties are not BaseEntity, so their items are not walked here.
        /// </summary>
        private void ValidateIncludesCreate<T>(DateTime timeStamp, IList<T> listObjType)
        {
            ValidateIncludesCreate(timeStamp, listObjType, new List<object>());
        }

        private void ValidateIncludesCreate<T>(DateTime timeStamp, IList<T> listObjType, List<object> visited)
        {
            foreach (var objType in listObjType)
            {
                visited.Add(objType);
                var properties = objType.GetType().GetProperties();
                // Calling GetValue on every public property includes indexers or getters that
                // throw. Any such exception propagates and ends up wrapped by the calling method.
                var objectsInclude = properties.Select(p => p.GetValue(objType)).Where(p => p != null).ToList();
                foreach (var objectInclude in objectsInclude)
                {

                    ValidateIsCatalog(objectInclude.GetType().GetProperties());
                    if (objectInclude is BaseEntity baseEntity && !visited.Any(v => ReferenceEquals(v, baseEntity)))
                    {
                        if (baseEntity is CatalogEntity catalogEntity)
                        {
                            catalogEntity.CreationDate = timeStamp;
                        }
                        baseEntity.Timestamp = timeStamp;
                        baseEntity.DeleteDate = null;
                        baseEntity.Active = true;
                        var lista = new List<BaseEntity>();
                        lista.Add(baseEntity);
                        ValidateIncludesCreate(timeStamp, lista, visited);
                    }
                }
            }
        }

        [Obsolete]
        private void ValidateIsCatalog(PropertyInfo[] properties)
        {
            // This check has no effect: the branch body is empty, so the call never changes state
            // or throws.
            if (properties != null && properties.Where(p => (p != null && p.Name == "ID" && p.PropertyType == typeof(int))).Any())
            {
            }
        }

        /// <summary>
        /// Coloca las properties por default de la entidad BaseEntity (Timestamp)
        /// </summary>
        /// <typeparam name="T">.</typeparam>
        /// <param name="timeStamp">time stamp.</param>
        /// <param name="entitiesBag">entities bag.</param>
        private void SetPropertiesBaseEntityCreate<T>(DateTime timeStamp, IList<T> entitiesBag)
        {
            // Entities are stamped in parallel. Each element is touched by exactly one worker, and
            // all of them receive the same timestamp value. Elements that are not BaseEntity are
            // left untouched.
            entitiesBag.AsParallel().ForAll(obj =>
            {
                if (obj is BaseEntity objBase)
                {
                    objBase.DeleteDate = null;
                    objBase.Timestamp = timeStamp;
                    objBase.Active = true;
                    // Only CatalogEntity carries a CreationDate, so plain BaseEntity objects keep
                    // only Timestamp, Active and DeleteDate.
                    if (obj is CatalogEntity objCat)
                    {
                        objCat.CreationDate = timeStamp;
                    }
                }
            });
        }

        /// <summary>
        /// Validate entities app.
        /// </summary>
        /// <typeparam name="T">.</typeparam>
        /// <param name="entities">The entities.</param>
        /// <param name="identityWorkID">The identity work id.</param>
        private void ValidateEntitiesApp<T>(List<T> entities, Guid identityWorkID)
        {
            // IsSubclassOf is false when T is exactly IdentityCatalogEntity or DataEntityBase.
            // Only strictly derived types are checked.
            if (typeof(T).IsSubclassOf(typeof(IdentityCatalogEntity)) || typeof(T).IsSubclassOf(typeof(DataEntityBase)))//Cualquiera de las clases bases de los catálogos, esto para que valide que el registro corresponda a la empresa
            {
                // Entities that do not implement ICompanyData are silently skipped. Every one that
                // does must have company equal to identityWorkID, or the whole batch is rejected.
                var values = entities.ToList().OfType<ICompanyData>().ToList();
                var listView = values.Where(p => p.company != identityWorkID).ToList();
                if (listView.Any())
                {
                    // The message lists every mismatched company value, duplicates included,
                    // serialized as JSON.
                    var mensaje = $"La identidad de trabajo {identityWorkID.ToString()} no corresponde con la compañia {JsonSerializer.SerializeObject(listView.Select(p => p.company).ToList())}";
                    ManagerException.Throw<LocalStorageException>(MethodInfo.GetCurrentMethod(), mensaje, (int)LocalStorageTypeException.IncorrectCompany);
                }
            }
        }

        /// <summary>
        /// Validates the pagination params
        /// </summary>
        /// <typeparam name="T">.</typeparam>
        /// <param name="entitySearch">The entities ag.</param>
        private void ValidateGetPagingParamas<T>(GetEntityGenericParams entitySearch)
        {
            // Zero is accepted for both PageNumber and PageSize. Only negative values are
            // rejected.
            if (entitySearch.PageNumber < 0 || entitySearch.PageSize < 0)
            {
                ManagerException.Throw<LocalStorageException>(MethodInfo.GetCurrentMethod(), $"Los valores de paginación deben ser mayor a 0{entitySearch.PageNumber} {entitySearch.PageSize}", (int)LocalStorageTypeException.DefaultPaginationValues);
            }
        }

        /// <summary>
        /// Validate entities app.
        /// </summary>
        /// <typeparam name="T">.</typeparam>
        /// <param name="entities">The entities.</param>
        /// <param name="identityWorkID">The identity work id.</param>
        private void ValidateCatalogFields<T>(List<T> entities, Guid identityWorkID)
        {
            // Applies only to types derived from CatalogEntity. A Description of up to 250
            // characters passes, 251 or more fails, and null always fails. A single bad item
            // rejects the whole list.
            if (typeof(T).IsSubclassOf(typeof(CatalogEntity)))
            {
                var values = entities.ToList().OfType<CatalogEntity>().ToList();
                var listView = values.Where(p => p.Description == null || p.Description.Length > 250).ToList();
                if (listView.Any())
                {
                    var mensaje = $"La descripción no puede ser null ni mayor a 250 caracteres";
                    ManagerException.Throw<LocalStorageException>(MethodInfo.GetCurrentMethod(), mensaje, (int)LocalStorageTypeException.CatalogDefaulData);
                }
            }
        }

        /// <summary>
        /// Coloca las properties por default de la entidad BaseEntity (Timestamp)
        /// </summary>
        /// <typeparam name="T">.</typeparam>
        /// <param name="timeStamp">time stamp.</param>
        /// <param name="listObject">list object.</param>
        private void SetPropertiesBaseEntityDelete<T>(DateTime timeStamp, IList<T> listObject) where T : LanvoDor.Common.Base.Schema.BaseEntity
        {
            // A null list is ignored rather than treated as an error.
            if (listObject == null) return;
            // Soft-delete stamp: the row stays in storage with Active false, and DeleteDate equals
            // Timestamp, so both record the same moment.
            listObject.AsParallel().ForAll(objBase =>
            {
                objBase.Timestamp = timeStamp;
                objBase.Active = false;
                objBase.DeleteDate = timeStamp;
            });
        }

        /// <summary>
        /// Loads the entities whose IDs are listed and requires every ID to be found. With three
        /// IDs, PageSize is 4 and PageNumber is 0. The one spare slot means a fourth row returned
        /// by the query would also make the counts differ and throw.
        /// </summary>
        private List<T> GetEntitesToUpdate<T>(IEnumerable<Guid> listToFind, Guid IdentityWorkID) where T : LanvoDor.Common.Base.Schema.BaseEntity
        {
            Expression<Func<T, bool>> expressionQuery = r => listToFind.Contains(r.ID);
            // The enumerable is counted here and again below, so listToFind must yield the same
            // items each time it is enumerated.
            var lenghEntityToUpdate = listToFind.Count();
            var updateEntities = new List<T>();
            updateEntities = GetEntities<T>(expressionQuery,
            new PagingParams { PageNumber = 0, PageSize = lenghEntityToUpdate + 1 }, null, null, IdentityWorkID);

            // The comparison uses the raw count, so a repeated ID (for example the same Guid
            // twice) makes the expected count exceed the rows found, and the call throws. An empty
            // list gives a PageSize of 1, zero rows, equal counts and an empty result.
            if (updateEntities.Count != listToFind.Count())
            {
                // When nothing at all matched, a general "not found" error with a distinct code is
                // thrown instead of a per-ID one.
                if (!updateEntities.Any())
                {
                    ManagerException.Throw<LocalStorageException>(MethodInfo.GetCurrentMethod(), $"Los registros proporcionados no existen.", (int)LocalStorageTypeException.NotCompareCountRegister);
                }
                // The missing IDs are the requested IDs minus the found ones. They are sent as
                // JSON in the extra argument of the exception.
                var registersNotFound = listToFind.Except(updateEntities.Select(p => p.ID).ToList());
                ManagerException.Throw<LocalStorageException>(MethodInfo.GetCurrentMethod(), $"El registro {registersNotFound} no existe.", (int)LocalStorageTypeException.RegisterDeletedNotExist, JsonSerializer.SerializeObject(registersNotFound));
            }
            return updateEntities;
        }

        public void Dispose()
        {
            efManager?.Dispose();
        }
    }
}
