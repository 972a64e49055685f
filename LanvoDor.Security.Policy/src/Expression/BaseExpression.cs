using LanvoDor.Security.Policy.ManageException;
using LanvoDor.Security.Policy.Schema;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic;
using System.Linq.Expressions;
using System.Reflection;
using LanvoDor.Common.Config;
using LanvoDor.Common.ManageException;

namespace LanvoDor.Security.Policy.Expression
{
    /// <summary>
    /// Evaluates a policy's Dynamic LINQ expression against objects supplied by the caller. Derived
    /// types may override validation and execution.
    /// </summary>
    public abstract class BaseExpression
    {
        protected BaseExpression()
        {

        }

        /// <summary>
        /// Evaluar una expresión con los datos recibidos.
        /// </summary>
        /// <param name="objectsToValidateList">Objetos que se evaluarán</param>
        /// <param name="policy">Política cuya expresión se evaluará</param>
        private object EvaluateExpression(List<ValidateRequiredObjects> objectsToValidateList, Schema.Policy policy)
        {
            if (policy == null)
            {
                throw new ArgumentNullException(nameof(policy));
            }

            // Creates one lambda parameter per object, in list order, named by TypeName. The
            // expression refers to the objects by those names.
            List<ParameterExpression> parameterList = new List<ParameterExpression>();

            foreach (ValidateRequiredObjects item in objectsToValidateList)
            {
                parameterList.Add(System.Linq.Expressions.Expression.Parameter(item.Type, item.TypeName));
            }

            // A null result type lets the parser infer it from the expression. Parsing and
            // compiling repeat on every call.
            LambdaExpression exp = System.Linq.Dynamic.DynamicExpression.ParseLambda(parameterList.ToArray(), null, policy.Expression);
            // Arguments must follow the same order as parameterList. DynamicInvoke wraps
            // exceptions raised inside the expression in TargetInvocationException.
            var result = exp.Compile().DynamicInvoke(objectsToValidateList.Select(p => p.ConvertedObject).ToArray());

            return result;
        }

        /// <summary>
        /// Evaluar una expresión con los datos recibidos.
        /// </summary>
        /// <param name="objectsToValidateList">Objetos que se validaran</param>
        /// <param name="policy">Política que se validará</param>
        public virtual void ValidateExpression(List<ValidateRequiredObjects> objectsToValidateList, Schema.Policy policy)
        {
            object result = null;
            try
            {
                result = EvaluateExpression(objectsToValidateList, policy);
            }
            catch (Exception ex)
            {
                // policy may still be null here, because the null check runs inside the try.
                string policyExpressionMessage = policy == null ? "null" : policy.Expression;

                ManagerException
                        .Throw<PolicyException>(MethodBase.GetCurrentMethod(), string.Format("{0} {1}. Error: {2}", ExceptionConstants.INVALID_EXPRESSION,
                        policyExpressionMessage, ex.ToString()), ExceptionConstants.POLICYERRORCODE);
            }

            // The result must be exactly bool. Any other type, even one convertible to bool,
            // raises BOOLEAN_INVALID_TYPE.
            if (!result.GetType().Equals(typeof(Boolean)))
            {
                ManagerException.Throw<PolicyException>(MethodBase.GetCurrentMethod(), string.Format(ExceptionConstants.BOOLEAN_INVALID_TYPE, policy.Expression), ExceptionConstants.POLICYERRORCODE);
            }
            else
            {
                // false means the policy rejected the supplied objects.
                if (!Convert.ToBoolean(result))
                {
                    ManagerException.Throw<PolicyException>(MethodBase.GetCurrentMethod(), string.Format(ExceptionConstants.INVALID_POLICY, policy.Expression), ExceptionConstants.POLICYERRORCODE);
                }
            }
        }

        /// <summary>
        /// Evaluar una expresión con los datos recibidos.
        /// </summary>
        /// <param name="objectsToValidateList">Objetos que se validaran</param>
        /// <param name="policy">Política que se validará</param>
        public virtual object ExecuteExpression(List<ValidateRequiredObjects> objectsToValidateList, Schema.Policy policy)
        {
            object result = null;
            try
            {
                result = EvaluateExpression(objectsToValidateList, policy);
            }
            catch (Exception ex)
            {
                string policyExpressionMessage = policy == null ? "null" : policy.Expression;

                // Unlike ValidateExpression, only ex.Message is included here, not the full
                // exception text and stack trace.
                ManagerException
                        .Throw<PolicyException>(MethodBase.GetCurrentMethod(), string.Format("{0} {1}. {2}", ExceptionConstants.INVALID_EXPRESSION,
                        policyExpressionMessage, ex.Message), ExceptionConstants.POLICYERRORCODE);
            }

            // The value is returned with no type check and may be of any type the expression
            // yields.
            return result;
        }
    }
}
