/*
 * Evaluates policy trees against objects the caller supplies, either only validating them or
 * collecting computed results. Each public entry point first makes sure the shared static manager
 * exists. It then obtains a Policy by ID, by ID and component, from file content or as given, and
 * for the first three checks that it exists and is not inactive. EvaluatePolicy walks the tree
 * depth-first through EvaluateExpression, evaluating child policies before their parent's own
 * expression. Failures are gathered into one PolicyException list that is thrown once the walk
 * ends; in Result mode each expression's outcome comes back tagged with its policy ID.
 */
using LanvoDor.Common.Config;
using LanvoDor.Common.ManageException;
using LanvoDor.Security.Policy.Expression;
using LanvoDor.Security.Policy.ManageException;
using LanvoDor.Security.Policy.Manager;
using LanvoDor.Security.Policy.Repository;
using LanvoDor.Security.Policy.Schema;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static LanvoDor.Common.Library.Public.Cache.CacheManagerFactory;

namespace LanvoDor.Security.Policy.Client
{
    public class PoliciesEvaluator
    {
        #region Variables.
        /// <summary>
        /// Shared by every call on every thread; SetDefaultManager builds it lazily unless
        /// SetManager has supplied one first.
        /// </summary>
        private static IPolicyManager _manager;
        /// <summary>
        /// Read once in the static constructor; it stays null when reading the
        /// PolicyConnectionString setting throws, and is passed to the default blob repository
        /// either way.
        /// </summary>
        private static string _policyConnectionString;
        #endregion

        #region Constructor
        static PoliciesEvaluator()
        {
            _manager = null;
            try
            {
                _policyConnectionString = ConfigManager.GetValue("PolicyConnectionString");
            }
            catch
            {
            }
        }

        #endregion

        #region Métodos.
        /// <summary>
        /// Builds the default manager, an XMLPolicyManager over a MemoryPolicyCache and a blob
        /// repository, only while none is set. Because it checks for null, SetManager(null) makes
        /// the next call fall back to the default again.
        /// </summary>
        private static void SetDefaultManager()
        {
            if (_manager == null)
            {
                _manager = new XMLPolicyManager(new Cache.MemoryPolicyCache(), new PolicAzureBlobRepository(_policyConnectionString));
            }
        }

        /// <summary>
        /// Replaces the shared manager for all later calls; calling it before any evaluation means
        /// the default manager is never built.
        /// </summary>
        public static void SetManager(IPolicyManager manager)
        {
            _manager = manager;
        }

        #region ValidatePolicy
        /// <summary>
        /// Validation mode returns nothing: success is simply the absence of an exception, and the
        /// ExecuteAll value stored on the policy decides whether child loops stop at the first
        /// failure.
        /// </summary>
        public static void ValidatePolicy(List<ValidateRequiredObjects> objectsToValidateList, Guid policyID)
        {
            SetDefaultManager();
            var policy = GetPolicy(policyID);
            var polictyException = new PolicyException();
            EvaluatePolicy(objectsToValidateList, policy, PolicyEnums.PolicyType.OnlyEvaluate, polictyException);
        }
        /// <summary>
        /// Overrides ExecuteAll on the fetched policy before evaluation, which decides whether the
        /// root's own child loop and its direct children's loops stop after the first failing
        /// child; deeper levels use the values their parents carry.
        /// </summary>
        public static void ValidatePolicy(List<ValidateRequiredObjects> objectsToValidateList, Guid policyID, bool executeAll = true)
        {
            SetDefaultManager();
            var policy = GetPolicy(policyID);
            policy.ExecuteAll = executeAll;
            var polictyException = new PolicyException();
            EvaluatePolicy(objectsToValidateList, policy, PolicyEnums.PolicyType.OnlyEvaluate, polictyException);
        }

        /// <summary>
        /// The component is passed to the manager together with the ID, and the manager decides how
        /// it affects the lookup.
        /// </summary>
        public static void ValidatePolicy(List<ValidateRequiredObjects> objectsToValidateList, Guid policyID, string component)
        {
            SetDefaultManager();
            var policy = GetPolicy(policyID, component);
            var polictyException = new PolicyException();
            EvaluatePolicy(objectsToValidateList, policy, PolicyEnums.PolicyType.OnlyEvaluate, polictyException);
        }

        public static void ValidatePolicy(List<ValidateRequiredObjects> objectsToValidateList, Guid policyID, string component, bool executeAll = true)
        {
            SetDefaultManager();
            var policy = GetPolicy(policyID, component);
            policy.ExecuteAll = executeAll;
            var polictyException = new PolicyException();
            EvaluatePolicy(objectsToValidateList, policy, PolicyEnums.PolicyType.OnlyEvaluate, polictyException);
        }

        /// <summary>
        /// Evaluates the given object directly, without the existence and inactive-status checks
        /// that the ID and file-content overloads get through GetPolicy.
        /// </summary>
        public static void ValidatePolicy(List<ValidateRequiredObjects> objectsToValidateList, Schema.Policy policy)
        {
            SetDefaultManager();
            var polictyException = new PolicyException();
            EvaluatePolicy(objectsToValidateList, policy, PolicyEnums.PolicyType.OnlyEvaluate, polictyException);
        }

        /// <summary>
        /// Sets ExecuteAll on the caller's own Policy object, so the changed value stays on it
        /// after this call returns.
        /// </summary>
        public static void ValidatePolicy(List<ValidateRequiredObjects> objectsToValidateList, Schema.Policy policy, bool executeAll = true)
        {
            SetDefaultManager();
            policy.ExecuteAll = executeAll;
            var polictyException = new PolicyException();
            EvaluatePolicy(objectsToValidateList, policy, PolicyEnums.PolicyType.OnlyEvaluate, polictyException);
        }

        /// <summary>
        /// The manager parses the file content, and the result is then checked like a fetched
        /// policy.
        /// </summary>
        public static void ValidatePolicy(List<ValidateRequiredObjects> objectsToValidateList, string policyFileContent)
        {
            SetDefaultManager();
            var policy = GetPolicy(policyFileContent);
            var polictyException = new PolicyException();
            EvaluatePolicy(objectsToValidateList, policy, PolicyEnums.PolicyType.OnlyEvaluate, polictyException);
        }

        public static void ValidatePolicy(List<ValidateRequiredObjects> objectsToValidateList, string policyFileContent, bool executeAll = true)
        {
            SetDefaultManager();
            var policy = GetPolicy(policyFileContent);
            policy.ExecuteAll = executeAll;
            var polictyException = new PolicyException();
            EvaluatePolicy(objectsToValidateList, policy, PolicyEnums.PolicyType.OnlyEvaluate, polictyException);
        }
        #endregion

        #region ExecutePolicy
        /// <summary>
        /// Result mode returns one ObjectToReturn per evaluated expression, in depth-first order
        /// with children ahead of their parent, or throws when any expression failed.
        /// </summary>
        public static List<ObjectToReturn> ExecutePolicy(List<ValidateRequiredObjects> objectsToValidateList, Guid policyID)
        {
            SetDefaultManager();
            var policy = GetPolicy(policyID);
            var polictyException = new PolicyException();
            return EvaluatePolicy(objectsToValidateList, policy, PolicyEnums.PolicyType.Result, polictyException);
        }

        public static List<ObjectToReturn> ExecutePolicy(List<ValidateRequiredObjects> objectsToValidateList, Guid policyID, string component)
        {
            SetDefaultManager();
            var policy = GetPolicy(policyID, component);
            var polictyException = new PolicyException();
            return EvaluatePolicy(objectsToValidateList, policy, PolicyEnums.PolicyType.Result, polictyException);
        }

        public static List<ObjectToReturn> ExecutePolicy(List<ValidateRequiredObjects> objectsToValidateList, Schema.Policy policy)
        {
            SetDefaultManager();
            var polictyException = new PolicyException();
            return EvaluatePolicy(objectsToValidateList, policy, PolicyEnums.PolicyType.Result, polictyException);
        }

        public static List<ObjectToReturn> ExecutePolicy(List<ValidateRequiredObjects> objectsToValidateList, string policyFileContent)
        {
            SetDefaultManager();
            var policy = GetPolicy(policyFileContent);
            var polictyException = new PolicyException();
            return EvaluatePolicy(objectsToValidateList, policy, PolicyEnums.PolicyType.Result, polictyException);
        }
        #endregion

        #region GetPolicy
        /// <summary>
        /// Each GetPolicy overload asks the shared manager and then passes the result through
        /// ValidatePolicyObject before returning it.
        /// </summary>
        public static Schema.Policy GetPolicy(Guid policyID)
        {
            SetDefaultManager();
            var policy = _manager.GetPolicy(policyID);
            ValidatePolicyObject(policy, policyID);
            return policy;
        }
        public static Schema.Policy GetPolicy(Guid policyID, string component)
        {
            SetDefaultManager();
            var policy = _manager.GetPolicy(policyID, component);
            ValidatePolicyObject(policy, policyID);
            return policy;
        }

        public static Schema.Policy GetPolicy(string policyFileContent)
        {
            SetDefaultManager();
            var policy = _manager.GetPolicy(policyFileContent);
            ValidatePolicyObject(policy, policy.ID);
            return policy;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Resets the error list on the passed exception so that the recursive walk can append to
        /// it. If any entry exists afterwards, including entries from children whose failure was
        /// tolerated, a new PolicyException carrying the whole list is thrown and the partial
        /// results are dropped. ExecuteAll therefore only controls whether siblings keep running,
        /// not whether the call fails.
        /// </summary>
        private static List<ObjectToReturn> EvaluatePolicy(List<ValidateRequiredObjects> objectsToValidateList, Schema.Policy policy, PolicyEnums.PolicyType policyType, PolicyException policyException)
        {
            List<ObjectToReturn> polictyResults = new List<ObjectToReturn>();
            policyException.policyExpressionExceptionList = new List<PolicyExpressionException>();
            EvaluateExpression(objectsToValidateList, ref polictyResults, policy, policyType, policyException, policy.ExecuteAll);
            if (policyException.policyExpressionExceptionList != null && policyException.policyExpressionExceptionList.Any())
            {
                throw new PolicyException
                {
                    policyExpressionExceptionList = policyException.policyExpressionExceptionList
                };
            }
            return polictyResults;
        }

        /// <summary>
        /// Depth-first evaluation of one policy node. executeAll governs this node's child loop,
        /// and isDescendant says whether a failure of this node's expression is rethrown to the
        /// parent after it has been recorded.
        /// </summary>
        private static void EvaluateExpression(List<ValidateRequiredObjects> objectsToValidateList, ref List<ObjectToReturn> PolicyResults, Schema.Policy policy, PolicyEnums.PolicyType policyType, PolicyException policyException, bool? executeAll = null, bool isDescendant = false)
        {
            List<Schema.Policy> policies = policy.PoliciesList;
            bool polcierError = false;
            if (policies != null && policies.Any())
            {
                foreach (Schema.Policy item in policies)
                {
                    try
                    {
                        // A child's loop over its own children is governed by this node's
                        // ExecuteAll rather than by the child's value; only the root's loop uses
                        // its own value.
                        EvaluateExpression(objectsToValidateList, ref PolicyResults, item, policyType, policyException, policy.ExecuteAll, true);
                    }

                    catch
                    {
                        // Only an exception thrown out of the child lands here: a child's
                        // expression failure is rethrown, while a child whose own children failed
                        // records that and returns normally.
                        polcierError = true;
                        // executeAll.Equals(null) is true when the nullable has no value, so the
                        // loop stops only for an explicit false. Example: with children A, B and
                        // C, false, and A throwing, B and C are never evaluated.
                        if (!executeAll.Equals(null) && executeAll == false)
                        {
                            break;
                        }
                    }
                }
            }
            // A failed child skips this node's own expression and records one summary entry for
            // the node. Example: if A fails under P, the list holds A's message followed by P's.
            if (polcierError)
            {
                policyException.policyExpressionExceptionList.Add(new PolicyExpressionException
                {
                    PolicyID = policy.ID,
                    Message = "La política no puede ser validada porque alguna de sus políticas tuvieron algún error."
                });
                return;
            }
            if (policy.Expression != null)
            {
                try
                {
                    // The handler is created from ExpressionTypeID; a failure while creating it is
                    // caught below and recorded like an expression failure.
                    IBaseExpression policyExpression = ExpressionInstance.CreateInstance(policy.ExpressionTypeID);
                    if (policyType == Schema.PolicyEnums.PolicyType.OnlyEvaluate)
                    {
                        policyExpression.ValidateExpression(objectsToValidateList, policy);
                    }
                    else if (policyType == Schema.PolicyEnums.PolicyType.Result)
                    {
                        var result = policyExpression.ExecuteExpression(objectsToValidateList, policy);
                        var objectToReturn = new ObjectToReturn()
                        {
                            PolicyID = policy.ID,
                            ResultToReturn = result
                        };
                        // Appended after the children's results, which gives depth-first order.
                        PolicyResults.Add(objectToReturn);
                    }
                    else
                    {
                        // Any PolicyType other than the two handled values is recorded as an error
                        // instead of being evaluated.
                        policyException.policyExpressionExceptionList.Add(new PolicyExpressionException
                        {
                            PolicyID = policy.ID,
                            Message = "El tipo de política no es válido."
                        });
                    }
                }
                catch (Exception ex)
                {
                    policyException.policyExpressionExceptionList.Add(new PolicyExpressionException
                    {
                        PolicyID = policy.ID,
                        Message = ex.Message
                    });
                    // At the top level the error is only recorded and reported by EvaluatePolicy;
                    // rethrowing with "throw ex" resets the stack trace.
                    if (isDescendant)
                    {
                        throw ex;
                    }
                }
            }
        }
        /// <summary>
        /// Checks first for a missing policy, with a message naming the requested ID, and then for
        /// inactive status; both checks go through the same helper with the policy error code.
        /// </summary>
        private static void ValidatePolicyObject(Schema.Policy policy, Guid policyID)
        {
            ValidatePolicyObjectByCondition(policy == null, MethodInfo.GetCurrentMethod().Name, $"La política: {policyID} no existe.");
            // Only StatusID Inactive (2) is rejected; all other values are accepted.
            ValidatePolicyObjectByCondition(policy.StatusID == (int)PolicyEnums.Status.Inactive, MethodInfo.GetCurrentMethod().Name, "La política se encuentra inactiva.");
        }
        /// <summary>
        /// Calls ManagerException.Throw with the message and the policy error code only when the
        /// condition holds; otherwise it returns with no effect.
        /// </summary>
        private static void ValidatePolicyObjectByCondition(bool condition, string errorTitle, string errorMessage)
        {
            if (condition)
            {
                ManagerException.Throw<PolicyException>(MethodInfo.GetCurrentMethod(), errorMessage, ExceptionConstants.POLICYERRORCODE);
            }
        }
        #endregion


        #endregion
    }
}
