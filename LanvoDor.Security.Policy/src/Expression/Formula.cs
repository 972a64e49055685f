/*
 * ExpressionInstance returns this type for PolicyEnums.ExpressionType.Formula, and it adds no
 * logic of its own.
 */
using LanvoDor.Security.Policy.ManageException;
using LanvoDor.Security.Policy.Schema;
using System.Collections.Generic;
using System.Reflection.Emit;

namespace LanvoDor.Security.Policy.Expression
{
    public class Formula : BaseExpression, IBaseExpression
    {
        public override void ValidateExpression(List<ValidateRequiredObjects> objectsToValidateList, Schema.Policy policy)
        {
            base.ValidateExpression(objectsToValidateList, policy);
        }

        /// <summary>
        /// Passes the list and policy unchanged to BaseExpression and returns its result as is, so
        /// a Formula evaluates exactly like the base class.
        /// </summary>
        public override object ExecuteExpression(List<ValidateRequiredObjects> objectsToValidateList, Schema.Policy policy)
        {
            return base.ExecuteExpression(objectsToValidateList, policy);
        }
    }
}
