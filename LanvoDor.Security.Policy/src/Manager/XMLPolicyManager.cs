using LanvoDor.Common.Config;
using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using LanvoDor.Security.Policy.Cache;
using LanvoDor.Security.Policy.ManageException;
using LanvoDor.Security.Policy.Repository;
using LanvoDor.Security.Policy.Schema;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LanvoDor.Security.Policy.Manager
{
    public class XMLPolicyManager : IPolicyManager
    {
        private static string _component;
        private const string FILE_EXTENSION = "xml";
        private IPolicyCache _cache;
        private IPolicyRepository _repository;

        /// <summary>
        /// Reads the default component once per process. A configuration error is swallowed,
        /// leaving _component null, so callers must then pass a component.
        /// </summary>
        static XMLPolicyManager()
        {
            try
            {
                _component = ConfigManager.GetValue("PolicyComponent");
            }
            catch { }
        }

        public XMLPolicyManager(IPolicyCache cache, IPolicyRepository repository)
        {
            _cache = cache;
            _repository = repository;
        }

        /// <summary>
        /// Obtener una política a través del identificador.
        /// </summary>
        public Schema.Policy GetPolicy(Guid policyID, string component = null)
        {
            Schema.Policy policy = null;

            // Only null falls back to the configured component. An empty string is kept and
            // rejected by ValidateInputParams.
            component = component == null ? _component : component;
            ValidateInputParams(policyID, component);

            // The cache is keyed by policy ID alone, so the same ID requested under another
            // component returns the cached policy.
            policy = _cache.Get(policyID);
            if (policy != null) { return policy; }

            string filePolicy = GetPolicyFile(policyID, component);
            policy = ConvertFromFile(filePolicy, policyID);

            // Reached only after ConvertFromFile succeeded, so a failed load is not cached.
            _cache.Add(policy);
            return policy;
        }

        /// <summary>
        /// Obtener una política a partir del contenido del archivo que reside en el repositorio
        /// </summary>
        public Schema.Policy GetPolicy(string filePolicy)
        {
            // No ID filter is applied here: the first policy in the file is returned.
            return ConvertFromFile(filePolicy);
        }

        /// <summary>
        /// Convertir el archivo XML a objeto policy
        /// </summary>
        private static Schema.Policy ConvertFromFile(string file, Guid? policyID = null)
        {
            IEnumerable<Schema.Policy> filterPolicies = null;
            Schema.Policy result = null;

            if (string.IsNullOrEmpty(file))
                ManagerException.Throw<PolicyException>(MethodBase.GetCurrentMethod(), "La política no existe", ExceptionConstants.POLICYERRORCODE);

            try
            {
                List<Schema.Policy> policiesFile = SerializerXml.DeserializeObject<List<Schema.Policy>>(file);
                // Where is lazy, so this filter actually runs at Any() below, outside the try.
                filterPolicies = policyID.HasValue ? policiesFile.Where(p => p.ID == policyID) : policiesFile;
            }
            catch (Exception ex)
            {
                ManagerException
                    .Throw<PolicyException>(MethodBase.GetCurrentMethod(),
                         string.Format("{0}. Detalle {1}", "Error al obtener política. El archivo de la política obtenido no corresponde a un documento XML de ArrayPolicy",
                        ex.ToString()),
                        ExceptionConstants.POLICYERRORCODE);
            }

            // Only the first matching policy is used and later duplicates are ignored. It must
            // carry an ID, a Name and a nonzero CategoryID.
            if (filterPolicies.Any())
            {
                result = filterPolicies.First();
                if (result.ID == Guid.Empty || string.IsNullOrEmpty(result.Name) || result.CategoryID == 0)
                {
                    ManagerException.Throw<PolicyException>(MethodBase.GetCurrentMethod(), ExceptionConstants.POLICY_INVALID_FORMAT, ExceptionConstants.POLICYERRORCODE);
                }
            }
            else
            {
                ManagerException.Throw<PolicyException>(MethodBase.GetCurrentMethod(), ExceptionConstants.POLICY_INVALID_FORMAT, ExceptionConstants.POLICYERRORCODE);
            }

            return result;
        }

        /// <summary>
        /// Obtener el archivo que reside en el repositorio
        /// </summary>
        private string GetPolicyFile(Guid policyID, string component)
        {
            // The blob name is the Guid in its default hyphenated lowercase form plus ".xml", e.g.
            // 00000000-0000-0000-0000-000000000001.xml.
            string fileName = string.Format("{0}.{1}", policyID.ToString(), FILE_EXTENSION);
            return _repository.Get(fileName, component);
        }

        /// <summary>
        /// Validar los parámetros de entrada
        /// </summary>
        private static void ValidateInputParams(Guid policyID, string component)
        {
            // An empty Guid is rejected before the cache or repository is touched.
            if (policyID == Guid.Empty)
            {
                ManagerException.Throw<PolicyException>(MethodBase.GetCurrentMethod(), ExceptionConstants.POLICYID_INVALID, ExceptionConstants.POLICYERRORCODE);
            }

            if (string.IsNullOrEmpty(component))
            {
                ManagerException.Throw<PolicyException>(MethodBase.GetCurrentMethod(), ExceptionConstants.COMPONENT_NOT_FOUND, ExceptionConstants.POLICYERRORCODE);
            }
        }
    }
}
