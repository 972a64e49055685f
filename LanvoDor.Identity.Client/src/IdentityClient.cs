using LanvoDor.Common.Base.Schema;
using LanvoDor.Common.Library.Public;
using LanvoDor.Identity.Client.API_Caller;
using LanvoDor.Identity.Client.Schema;
using LanvoDor.Identity.ManageException;
using LanvoDor.Identity.Schema;
using Serialize.Linq.Extensions;
using Serialize.Linq.Nodes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace LanvoDor.Identity.Client
{
    public class IdentityClient
    {
        private string authorizationHeader;
        private string uriIdentities;
        private IAPICaller _caller;
        private string _identityHost;

        private Uri uriCreate;
        private Uri uriGetIdentity;
        private Uri uriGetRelationships;
        private Uri uriUpdateRelationship;
        private Uri uriAddRelationship;
        private Uri uriCreateServiceIdentity;
        private Uri uriUpdateIdentity;
        private Uri uriUpdateEmail;

        public IdentityClient(IAPICaller caller, string identityHost, string authorizationHeader)
        {
            _caller = caller;
            _identityHost = identityHost;

            uriCreate = new Uri(new Uri(identityHost), "api/Identity/Create");
            uriGetIdentity = new Uri(new Uri(identityHost), "api/identity/Get");
            uriGetRelationships = new Uri(new Uri(identityHost), "api/identity/GetRelatedIdentities");
            uriUpdateRelationship = new Uri(new Uri(identityHost), "api/identity/ChangeRelationshipStatus");
            uriAddRelationship = new Uri(new Uri(identityHost), "api/identity/AddRelationship");
            uriCreateServiceIdentity = new Uri(new Uri(identityHost), "api/identity/CreateServiceIdentity");
            uriUpdateIdentity = new Uri(new Uri(identityHost), "api/identity/Update");
            uriUpdateEmail = new Uri(new Uri(identityHost), "api/identity/UpdateEmail");

            this.authorizationHeader = authorizationHeader;
        }

        /// <summary>
        /// Creates a manager for the Identities module.
        /// </summary>
        /// <param name="identityHost">Host of Identity module</param>
        /// <param name="authorizationHeader">Authorization header of the comunity or applications that uses the module.</param>
        public IdentityClient(string identityHost, string authorizationHeader)
        {
            _caller = new ServiceHelperCaller();
            _identityHost = identityHost;

            uriCreate = new Uri(new Uri(identityHost), "api/Identity/Create");
            uriGetIdentity = new Uri(new Uri(identityHost), "api/identity/Get");
            uriGetRelationships = new Uri(new Uri(identityHost), "api/identity/GetRelatedIdentities");
            uriUpdateRelationship = new Uri(new Uri(identityHost), "api/identity/ChangeRelationshipStatus");
            uriAddRelationship = new Uri(new Uri(identityHost), "api/identity/AddRelationship");
            uriCreateServiceIdentity = new Uri(new Uri(identityHost), "api/identity/CreateServiceIdentity");
            uriUpdateIdentity = new Uri(new Uri(identityHost), "api/identity/Update");
            uriUpdateEmail = new Uri(new Uri(identityHost), "api/identity/UpdateEmail");
            
            this.authorizationHeader = authorizationHeader;
        }

        /// <summary>
        /// Creates given RFC as a new company with Legal Person type, and the same RFC for BusinessName
        /// </summary>
        /// <param name="rfc">RFC to company creation</param>
        public Guid CreateCompany(string rfc, Guid? transactionID = null)
        {
            // Hyphens and spaces are stripped only for the length check and type choice; Code and
            // BusinessName below still receive the RFC exactly as passed in.
            var rfcD = rfc.Replace("-", string.Empty).Replace(" ", string.Empty);

            // A cleaned RFC of 12 characters maps to company type 2 and one of 13 to type 1; any
            // other length throws IdentityException 920010 before any call is made.
            if (rfcD.Length < 12 || rfcD.Length > 13)
            {
                ManageException.IdentityException ex = new ManageException.IdentityException(920010, MethodBase.GetCurrentMethod(), "La logintud del RFC debe ser 12 caracteres para persona moral o 13 para persona física"); 
                throw ex;
            }

            // CountryID is always 1 here. CompanyTypeID comes from the cleaned length, e.g.
            // "ABC-010101-XY1" becomes 12 characters and gets type 2.
            var company = new Identity.Schema.Company
            {
                Code = rfc,
                CountryID = 1,
                CompanyTypeID = rfcD.Length == 12 ? 2 : 1,
                BusinessName = rfc
            };
            // The server is told the concrete type by its full name, so the type's namespace and
            // name must match what the service expects.
            var identityParams = new IdentityParams(JsonSerializer.SerializeObject(company), typeof(Identity.Schema.Company).FullName);
            var guidStrResult = CallService(uriCreate, identityParams, transactionID);

            // The service answers with the new identity's Guid serialized as JSON.
            return JsonSerializer.DeserializeObject<Guid>(guidStrResult);
        }

        /// <summary>
        /// Creates given RFC as a new company with aditional info
        /// </summary>
        /// <param name="rfc">RFC to company creation</param>
        /// <param name="compType">Type for new Company</param>
        public Guid CreateCompany(string rfc, IdentityConstants.CompanyType compType, Guid? transactionID = null)
        {
            // No RFC cleanup or length check happens here; the caller's compType is trusted as
            // given and sent as an int.
            var company = new Identity.Schema.Company
            {
                Code = rfc,
                CountryID = 1,
                BusinessName = rfc,
                CompanyTypeID = (int)compType
            };
            var identityParams = new IdentityParams(JsonSerializer.SerializeObject(company), typeof(Identity.Schema.Company).FullName);
            var guidStrResult = CallService(uriCreate, identityParams, transactionID);
            return JsonSerializer.DeserializeObject<Guid>(guidStrResult);
        }

        /// <summary>
        /// Obtains identities by expression and identity type.
        /// </summary>
        /// <param name="getParams">Parameters for the query.</param>
        /// <returns>Returns identities by given parameters</returns>
        public IdentitiesGetResult Get(GetIdentityParams getParams)
        {
            var getParamsIdentity = new GetIdentitiesByExpressionParams();
            getParamsIdentity.SerializedExpression = getParams.Expression;
            getParamsIdentity.IdentityType = getParams.Type;

            // A null response body would make searchResults null and the next line would throw
            // NullReferenceException.
            var searchResults = JsonSerializer.DeserializeObjectNewtonsoft<IdentitiesSearchResult>(CallService(uriGetIdentity, getParamsIdentity));
            var getResult = new IdentitiesGetResult();
            getResult.IdentitiesResult = searchResults.ResultIdentities;
            return getResult;
        }

        /// <summary>
        /// Takes an already serialized expression plus the type's full name, and returns the raw
        /// search result whose ResultIdentities is still JSON.
        /// </summary>
        public IdentitiesSearchResult Get(string expression, string type)
        {
            var getParamsIdentity = new GetIdentitiesByExpressionParams();
            getParamsIdentity.SerializedExpression = expression;
            getParamsIdentity.IdentityType = type;

            var searchResults = JsonSerializer.DeserializeObjectNewtonsoft<IdentitiesSearchResult>(CallService(uriGetIdentity, getParamsIdentity));
            return searchResults;
        }

        /// <summary>
        /// Obtain companies identified by RFC list
        /// </summary>
        /// <param name="codeList">List of RFCs to search.</param>
        /// <returns>Returns list of companies will codes identified</returns>
        public List<Identity.Schema.Company> GetByCode(List<string> codeList)
        {
            // Codes are upper-cased on both sides so matching ignores case; a null entry in
            // codeList, or a null Code in the expression, throws.
            codeList = codeList.Select(i => i.ToUpper()).ToList();
            // The lambda captures codeList, so the list's values are serialized into the
            // expression node and evaluated by the service, not locally.
            Expression<Func<Identity.Schema.Company, bool>> searchExpression = c => codeList.Contains(c.Code.ToUpper());
            // Serialize.Linq turns the expression into a node tree so it can travel as JSON; the
            // server must deserialize it against the same Company type.
            var expStr = JsonSerializer.SerializeObjectNewtonsoft(searchExpression.ToExpressionNode());
            var type = typeof(Identity.Schema.Company).FullName;

            var searchResultStr = Get(expStr, type);
            // ResultIdentities holds a JSON array that is parsed a second time into typed
            // companies.
            var searchResult = JsonSerializer.DeserializeObjectNewtonsoft<List<Identity.Schema.Company>>(searchResultStr.ResultIdentities);

            return searchResult;
        }

        /// <summary>
        /// Obtain list of items identified by list of guids
        /// </summary>
        /// <typeparam name="T">Type of object an derived from identity</typeparam>
        /// <param name="idList">List of guids to search</param>
        /// <returns>List of items identified in list ID</returns>
        public List<T> GetByID<T>(List<Guid> idList) where T : Identity.Schema.Identity
        {
            // The captured idList goes into the serialized expression; an empty list gives a query
            // that matches nothing.
            Expression<Func<T, bool>> searchExpression = q => idList.Contains(q.ID);
            var expStr = JsonSerializer.SerializeObjectNewtonsoft(searchExpression.ToExpressionNode());
            // The full name of T selects which identity type the service searches, so T must be a
            // type the service knows.
            var type = typeof(T).FullName;

            var searchResultStr = Get(expStr, type);
            var searchResult = JsonSerializer.DeserializeObjectNewtonsoft<List<T>>(searchResultStr.ResultIdentities);

            return searchResult;
        }

        /// <summary>
        /// Gets relationships given an identity.
        /// </summary>
        /// <param name="relationshipParams">Parameters to get relationships indicates nature of the search.</param>
        /// <returns>List of relationship identified to the identity given.</returns>
        public List<RelationshipResult> GetRelatedIdentities(GetRelationshipParams relationshipParams)
        {
            var identityGetRelationshipParams = new IdentityRelationshipsParams();
            identityGetRelationshipParams.Hierarchy = relationshipParams.HierarchySearch;
            identityGetRelationshipParams.Identity = relationshipParams.IdentityID;
            identityGetRelationshipParams.Type = relationshipParams.Type;
            identityGetRelationshipParams.IdentityRelationshipStatusID = relationshipParams.IdentityRelationshipStatusID;

            var resultValue = CallService(uriGetRelationships, identityGetRelationshipParams);
            var resultRelationships = JsonSerializer.DeserializeObject<List<RelationshipResult>>(resultValue);

            return resultRelationships;
        }

        /// <summary>
        /// The ints are cast straight to the enums with no range check, so undefined values reach
        /// the service unchanged.
        /// </summary>
        public List<IdentityRelationshipsResult> GetRelatedIdentities(Guid identityID, int hierarchySearch, int type, int? identityRelationshipStatusID)
        {
            var identityGetRelationshipParams = new IdentityRelationshipsParams();
            identityGetRelationshipParams.Hierarchy = (GetIdentityRelationshipsEnum.Hierarchy)hierarchySearch;
            identityGetRelationshipParams.Identity = identityID;
            identityGetRelationshipParams.Type = (Identity.Schema.GetIdentityRelationshipsEnum.Type)type;
            identityGetRelationshipParams.IdentityRelationshipStatusID = identityRelationshipStatusID;

            var resultValue = CallService(uriGetRelationships, identityGetRelationshipParams);
            var resultRelationships = JsonSerializer.DeserializeObject<List<IdentityRelationshipsResult>>(resultValue);

            return resultRelationships;
        }

        /// <summary>
        /// Changes the status of a relationship.
        /// </summary>
        /// <param name="changeRelationshipStatusParams">Parameters to change the status of a relationship</param>
        public void ChangeRelationshipStatus(List<ChangeRelationshipStatusParams> changeRelationshipStatusParams)
        {
            CallService(uriUpdateRelationship, changeRelationshipStatusParams);
        }

        /// <summary>
        /// Wraps a single change in a one-element list because the endpoint always takes a list.
        /// </summary>
        public void ChangeRelationshipStatus(Guid relationshipID, int statusToChange)
        {
            var changeRelationshipStatusParams = new ChangeRelationshipStatusParams();
            changeRelationshipStatusParams.RelationshipID = relationshipID;
            changeRelationshipStatusParams.StatusToChange = statusToChange;
            var changeList = new List<ChangeRelationshipStatusParams>() { changeRelationshipStatusParams };
            CallService(uriUpdateRelationship, changeList);
        }

        /// <summary>
        /// Adds relationship between identities.
        /// </summary>
        /// <param name="relationshipParams">Parameters to create relationships</param>
        public void AddRelationship(RelationshipParams relationshipParams)
        {
            CallService(uriAddRelationship, relationshipParams);
        }

        /// <summary>
        /// Adds relationship between identities.
        /// </summary>
        /// <param name="sourceIdentity">Identity that will be related to [targetIdentities]</param>
        /// <param name="targetIdentities">List of identities that will be related to [sourceIdentity]</param>
        public void AddRelationship(Guid sourceIdentity, List<Guid> targetIdentities)
        {
            var relationshipParams = new RelationshipParams(sourceIdentity, targetIdentities);
            CallService(uriAddRelationship, relationshipParams);
        }

        public ServiceIdentityResult CreateServiceIdentity(CreateServiceIdentityParams saveServiceIdentityParams)
        {
            return JsonSerializer.DeserializeObjectNewtonsoft<ServiceIdentityResult>(CallService(uriCreateServiceIdentity, saveServiceIdentityParams));
        }

        public ServiceIdentityResult CreateServiceIdentity(string username, string description, string pass)
        {
            var identity = new CreateServiceIdentityParams(username, description, pass);
            return JsonSerializer.DeserializeObjectNewtonsoft<ServiceIdentityResult>(CallService(uriCreateServiceIdentity, identity));
        }

        /// <summary>
        /// Updates the properties of an Identity.
        /// </summary>
        /// <param name="user">User with the identity to be updated with the corresponding properties of the object.</param>
        public void Update(Identity.Schema.User user)
        {
            // Type.ToString gives the same full name that FullName gives for non-generic types
            // such as User.
            var identParams = new IdentityParams(JsonSerializer.SerializeObject(user), typeof(Identity.Schema.User).ToString());
            CallService(uriUpdateIdentity, identParams);
        }

        /// <summary>
        /// Updates the properties of an Identity.
        /// </summary>
        /// <param name="company">Company with the identity to be updated with the corresponding properties of the object.</param>
        public void Update(Identity.Schema.Company company)
        {
            var identParams = new IdentityParams(JsonSerializer.SerializeObject(company), typeof(Identity.Schema.Company).ToString());
            CallService(uriUpdateIdentity, identParams);
        }

        /// <summary>
        /// Updates the Email property of an Identity.
        /// </summary>
        /// <param name="identityID">Identity to be updated</param>
        public void UpdateEmail(Guid identityID, string email)
        {
            var editemailParams = new EditEmailParams(identityID, email);
            CallService(uriUpdateEmail, editemailParams);
        }

        /// <summary>
        /// Every request gets a transaction ID; when none is passed a fresh Guid is made, so calls
        /// without one cannot be correlated. The payload is always wrapped in a one-element object
        /// array.
        /// </summary>
        private string CallService(Uri url, object objectSend, Guid? transactionID = null)
        {
            return _caller.CallPostService(transactionID ?? Guid.NewGuid(), authorizationHeader, url, new object[] { objectSend });

        }
    }
}
