// Stand-in for the System.Linq.Dynamic package's DynamicExpression, which no registry serves: it
// hands the parsing of a Dynamic LINQ expression over to the served System.Linq.Dynamic.Core.
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;

namespace System.Linq.Dynamic
{
    public static class DynamicExpression
    {
        /// <summary>
        /// A lambda over the given parameters whose body is the expression text; resultType null
        /// takes the body's own type.
        /// </summary>
        public static LambdaExpression ParseLambda(ParameterExpression[] parameters, Type resultType, string expression, params object[] values)
        {
            return DynamicExpressionParser.ParseLambda(parameters, resultType, expression, values);
        }
    }
}
