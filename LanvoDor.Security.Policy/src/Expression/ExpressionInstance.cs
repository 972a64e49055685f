/*
 * Turns an integer type code into a new expression object. It casts the code to
 * PolicyEnums.ExpressionType and invokes the matching factory from a static table, so every call
 * returns its own instance.
 */
using LanvoDor.Security.Policy.ManageException;
using LanvoDor.Security.Policy.Schema;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace LanvoDor.Security.Policy.Expression
{
    public class ExpressionInstance
    {
        /// <summary>
        /// Adding an entry here is all CreateInstance needs to support another expression type.
        /// </summary>
        private static Dictionary<PolicyEnums.ExpressionType, Func<IBaseExpression>> _avaliableExpressions = new Dictionary<PolicyEnums.ExpressionType, Func<IBaseExpression>>
        {
            {PolicyEnums.ExpressionType.Formula, () => new Formula() },
            {PolicyEnums.ExpressionType.Linq, () => new Linq() },
            {PolicyEnums.ExpressionType.Regular, () => new Regular() }
        };

        public static IBaseExpression CreateInstance(int expressionType)
        {
            try
            {
                var expressionInstance = _avaliableExpressions[(PolicyEnums.ExpressionType)expressionType];

                return expressionInstance();
            }
            catch (Exception ex)
            {
                // A code with no table entry, such as 99, makes the indexer throw
                // KeyNotFoundException. That error, like any failing constructor, is rethrown as a
                // PolicyException naming this method.
                throw new PolicyException(MethodInfo.GetCurrentMethod().Name, $"La instancia {expressionType} no pudo ser creada correctamente.", ex);
            }
        }
    }
}
