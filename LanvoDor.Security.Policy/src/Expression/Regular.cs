/*
 * ExpressionInstance returns this type for PolicyEnums.ExpressionType.Regular. Validation and
 * execution both hand the same object list and policy straight to BaseExpression, so its result is
 * the base class's result.
 */
using LanvoDor.Security.Policy.Schema;
using System.Collections.Generic;
using System.Reflection.Emit;

namespace LanvoDor.Security.Policy.Expression
{
    public class Regular : BaseExpression, IBaseExpression
    {
        public override void ValidateExpression(List<ValidateRequiredObjects> objectsToValidateList, Schema.Policy policy)
        {
            base.ValidateExpression(objectsToValidateList, policy);
        }

        public override object ExecuteExpression(List<ValidateRequiredObjects> objectsToValidateList, Schema.Policy policy)
        {
            return base.ExecuteExpression(objectsToValidateList, policy);
        }
    }
}
