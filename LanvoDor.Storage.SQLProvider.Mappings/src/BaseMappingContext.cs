using LanvoDor.Common.Library.Public.Factory;
using LanvoDor.Common.ManageException;
using LanvoDor.LocalStorage.ManageException;
using LanvoDor.Storage.Schema.Parameters.Entities;
using LanvoDor.Storage.Schema.Parameters.Entities.Manager;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace LanvoDor.Storage.SQLProvider.Mappings
{
    /// <summary>
    /// Mapping definition to execute queries in BD
    /// </summary>
    public partial class BaseMappingContext : DbContext
    {
        private Assembly _assembly;
        const string _storedProcedureSuffix= "ProgrammabilityProvider";
        string _extensionPathDefault = "LanvoDor.Storage.ProgrammabilityProvider";

        /// <summary>
        /// Constructor to inject a connection string
        /// </summary>
        /// <param name="conexion">Connection string</param>
        /// <param name="assembly">Assembly where are the mappings.</param>
        public BaseMappingContext(string conexion, Assembly assembly)
        {
            _connectionString = conexion;
            _assembly = assembly;
        }

        public BaseMappingContext(DbConnection conexion, Assembly assembly)
        {            
            _connection = conexion;
            _assembly = assembly;
        }

        /// <summary>
        /// Constructor to inject a connection string
        /// </summary>
        /// <param name="conexion">Connection string</param>
        /// <param name="assembly">Assembly where are the mappings.</param>
        /// <param name="type">Type of entity to load from assembly</param>
        public BaseMappingContext(string conexion, Assembly assembly, string type)
        {
            _connectionString = conexion;
            _assembly = assembly;
            LoadTypeFromAssembly(type);
        }

        public BaseMappingContext(DbConnection conexion, Assembly assembly, string type)
        {
            _connection = conexion;
            _assembly = assembly;
            LoadTypeFromAssembly(type);
        }

        public void Create<T>(List<T> createObject)
        {
        }

        public void Create(List<object> createObject)
        {
        }

        public List<T> Get<T>(GetEntityGenericParams expressionObject)
        {
            return InvokeGeneric<List<T>>("GetEntity", new[] { typeof(T) }, expressionObject);
        }

        public List<TResult> GetList<T, TResult>(Func<T, bool> expressionObject, Func<T, TResult> select) where T : class
        {
            return new List<TResult>();
        }

        public List<T> GetList<T>(GetEntityGenericParams expressionObject)
        {
            return InvokeGeneric<List<T>>("GetEntities", new[] { typeof(T) }, expressionObject);
        }

        public int GetCount<T>(GetEntityGenericParams expressionObject)
        {
            return 0;
        }

        public List<T> Get<T>(GetEntityGenericParams2<T> entitySearch)
        {
            return new List<T>();
        }

        public List<T> GetSimple<T>(GetEntityGenericParams2<T> entitySearch)
        {
            return new List<T>();
        }

        public List<T> GetList<T>(GetEntityGenericParams2<T> entitiesSearch)
        {
            return new List<T>();
        }

        public int GetCount<T>(GetEntityGenericParams2<T> getCountEntity)
        {
            return 0;
        }

        public void Update<T>(List<T> objectUpdate)
        {
        }

        /// <summary>
        /// Update entities by query
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="queryUpdate">Object with a where query and the values to update</param>
        public void UpdateQuery<T>(UpdateQueryGenericParams<T> queryUpdate) where T : LanvoDor.Common.Base.Schema.BaseEntity, new()
        {
            return;
        }

        /// <summary>
        /// Delete the entity from database
        /// </summary>
        /// <param name="objectDelete">List in the iterator sequence elements.</param>
        public void Delete<T>(DeleteEntityGenericParams objectDelete) where T : LanvoDor.Common.Base.Schema.BaseEntity, new()
        {
            return;
        }

        /// <summary>
        /// Change to the status to delete in database
        /// </summary>
        /// <param name="objectDelete">List in the iterator sequence elements.</param>
        public void LogicalDelete<T>(DeleteEntityGenericParams objectDelete) where T : LanvoDor.Common.Base.Schema.BaseEntity, new()
        {
            return;
        }

        /// <summary>
        /// Change to the status to delete in database
        /// </summary>
        /// <param name="objectDelete">List in the iterator sequence elements.</param>
        public void LogicalDelete<T>(DeleteQueryGenericParams objectDelete) where T : LanvoDor.Common.Base.Schema.BaseEntity, new()
        {
            return;
        }

        /// <summary>
        /// Method generic to execute SP and calling a store procedure able to return a object
        /// </summary>
        /// <param name="procedureParameters">Contains spname and values of SP</param>
        /// <returns>object</returns>
        public ObjectQueryResultEntities ExecuteStoredProcedure(BaseEntityRelationParams procedureParameters)
        {
            string name = string.Empty;
          
            // TypeObject holds one type name, or two separated by '/'. The first is the procedure
            // type and the optional second is the result type, for example
            // "A.OrdersProgrammabilityProvider.Run/A.OrdersProgrammabilityProvider.RunResult".
            string[] parameters = procedureParameters.TypeObject.Split('/');

            string _typeSP = parameters[0];

            string _typeSP2 = "";

            // Configured folder where extension libraries are looked up. Every library path built
            // below must stay inside it.
            string path = FactoryConfigurationDefault.GetDefaultPath();

            // The returned library path replaces name, so the value passed in is never used.
            name = ValidateSuffix(name, _typeSP, path);

            Type type1 = GetTypeFromSpecificAssembly(_typeSP, name);

            // With two segments the result type is resolved and the return handler's output is
            // returned. With one segment the procedure runs through ExecuteSP and an empty result
            // is returned.
            if (parameters.Length > 1)
            {
                _typeSP2 = parameters[1];

                // The result type may live in a different library from the procedure type, so its
                // path is worked out separately.
                name = ValidateSuffix(name, _typeSP2, path);
                Type type2 = GetTypeFromSpecificAssembly(_typeSP2, name);

                return InvokeGeneric<ObjectQueryResultEntities>("ExecuteSPReturn", new[] { type1, type2 }, procedureParameters);
                
            }
            else
            {
                InvokeGeneric("ExecuteSP", new[] { type1 }, procedureParameters);

                return new ObjectQueryResultEntities();
            }
        }

        /// <summary>
        /// Method to load the types of objects that come from an assembly
        /// </summary>
        /// <param name="typeObject">Full name of type object</param>
        private void LoadTypeFromAssembly(string typeObject)
        {
            // This only checks that the name exists in the mapping assembly. An unknown name is
            // reported through ManagerException as an ObjectException.
            Type typeFromAssembly = _assembly.GetType(typeObject);

            if (typeFromAssembly == null)
            {
                string exceptionFormat = String.Format("El tipo de objeto: {0} no existe.", typeObject);
                ManagerException.Throw<ObjectException>(MethodBase.GetCurrentMethod(), exceptionFormat, null, true);
            }
        }

        /// <summary>
        /// Method to load the types of objects that come from an assembly
        /// </summary>
        /// <param name="typeObject">Full name of type object</param>
        ///  <param name="name">Assemlby extension name</param>
        private Type GetTypeFromSpecificAssembly(string typeObject, string name)
        {
            // LoadFrom takes a file path, and loading the same path again returns the already
            // loaded assembly. A missing file fails here, before the type lookup.
            Assembly assembly = Assembly.LoadFrom(name);

            Type typeFromAssembly = assembly.GetType(typeObject);

            if (typeFromAssembly == null)
            {
                string exceptionFormat = String.Format("El tipo de objeto: {0} no existe.", typeObject);
                ManagerException.Throw<ObjectException>(MethodBase.GetCurrentMethod(), exceptionFormat, null, true);
            }

            return typeFromAssembly;
        }

        /// <summary>
        /// Get type object to search assembly from type complete name
        /// </summary>
        /// <param name="typeSP">Type store procedure configured</param>
        static string GetType(string typeSP)
        {
            // Keeps everything up to and including the last occurrence of the suffix, for example
            // "A.OrdersProgrammabilityProvider.Run" becomes "A.OrdersProgrammabilityProvider".
            // Callers only pass names that contain the suffix, so LastIndexOf is never -1.
            return typeSP.Substring(0, typeSP.LastIndexOf(_storedProcedureSuffix) + _storedProcedureSuffix.Length);
        }
        /// <summary>
        /// Combine path with assembly name
        /// </summary>
        /// <param name="namespaceParamSP">name space path</param>
        /// <param name="path">directio path</param>
        static string CombinePath(string namespaceParamSP, string path)
        {
            var combine= Path.Combine(path, $"{ namespaceParamSP}.dll");

            // An empty path means the current directory. The trailing separator stops "C:\ext"
            // from matching "C:\extras\...".
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            string fullPath = Path.GetFullPath(combine);
            // The library name comes from configured type text and could contain ".." segments.
            // The resolved file must stay under the base folder.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                string exceptionFormat = String.Format("El tipo de objeto: {0} no existe.", namespaceParamSP);
                ManagerException.Throw<ObjectException>(MethodBase.GetCurrentMethod(), exceptionFormat, null, true);
                return null;
            }

            // The combined path is returned rather than the full path, so a relative base stays
            // relative.
            return combine;
        }

        string ValidateSuffix(string extensionPath, string _typeSP, string path)
        {
            //look for suffix
            if (_typeSP.Contains(_storedProcedureSuffix))
            {
                //if it is a total path entity extension
                string namespaceParamSP = GetType(_typeSP);
                extensionPath = CombinePath(namespaceParamSP, path);
            }
            else
            {
                //else default programmabilityprovider path
                extensionPath = CombinePath(_extensionPathDefault, path);       
            }

            return extensionPath;
        }

        /// <summary>
        /// Method to merge entities with data from database
        /// </summary>
        /// <param name="listToMerge">List to be merged</param>
        public void Merge<T>(List<T> listToMerge)
        {
        }
    }
}
