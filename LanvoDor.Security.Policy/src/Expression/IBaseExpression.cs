/*
 * Contract for policy expression handlers: ValidateExpression checks objects against a policy, and
 * ExecuteExpression returns a computed result.
 */
using LanvoDor.Security.Policy.Schema;
using System.Collections.Generic;


namespace LanvoDor.Security.Policy.Expression
{
    public interface IBaseExpression
    {
        void ValidateExpression(List<ValidateRequiredObjects> objectsToValidateList, Schema.Policy policy);

        object ExecuteExpression(List<ValidateRequiredObjects> objectsToValidateList, Schema.Policy policy);
    }
}
