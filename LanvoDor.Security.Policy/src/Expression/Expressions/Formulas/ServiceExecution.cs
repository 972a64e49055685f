/*
 * Calls an external REST service on behalf of a policy formula. It first logs in by posting
 * credentials from configuration as JSON to LoginService under the ACSService address. The
 * AccessToken AuthorizationHeader from that response becomes the token for a second call to the
 * requested URI. Any failure along the way goes to ManagerException.Throw together with the full
 * exception text.
 */
using LanvoDor.Common.Config;
using LanvoDor.Common.ManageException;
using LanvoDor.Common.Proxy;
using LanvoDor.Security.Policy.Expression.Expressions.Formulas;
using LanvoDor.Security.Policy.ManageException;
using LanvoDor.Security.Policy.Schema;
using System;
using System.Linq;
using System.Reflection;

namespace LanvoDor.Security.Policy.Expression.Expressions.Formulas
{
    public static class ServiceExecution
    {
        public static object ExecuteService(ServiceExecutionParams serviceExecutionParams)
        {
            string resultFromService = null;
            try
            {
                string username = ConfigManager.GetValue("serviceUsername");
                string password = ConfigManager.GetValue("servicePassword");
                string acsServiceAddress = ConfigManager.GetValue("ACSService");
                var credentials = new 
                {
                    Credentials = new
                    {
                        Username = username,
                        Password = password
                    }
                };

                // The address setting is joined by plain concatenation, so it must end with a path
                // separator for LoginService to form a valid URI.
                var tokenFromservice = ServiceHelper.CallRestServiceTransactions(Format.Json, RestMethod.POST, String.Empty, new Uri(acsServiceAddress + "LoginService"), Guid.NewGuid(), credentials);
                dynamic objectResultFormService = Common.Library.Public.JsonSerializer.DeserializeObject<dynamic>(tokenFromservice);
                string token = objectResultFormService.AccessToken.AuthorizationHeader;
                // An empty parameter collection is sent as null; a null collection makes Any
                // throw, and the catch reports that like any other failure.
                var callServiceParams = new CallServiceParams(token, new Uri(serviceExecutionParams.UriString), Guid.Empty, serviceExecutionParams.parameters.Any()? serviceExecutionParams.parameters : null);
                resultFromService = ServiceHelper.CallRestService(callServiceParams);
            }
            catch (Exception e)
            {
                string message = $"{"Error en la ejecución del servicio."}: {e.ToString()}";
                ManagerException.Throw<PolicyException>(MethodInfo.GetCurrentMethod(), message, ExceptionConstants.POLICYERRORCODE);
            }
            return resultFromService;
        }
    }
}
