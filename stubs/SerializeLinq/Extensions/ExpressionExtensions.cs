// Stand-in for the Serialize.Linq package: see Nodes/ExpressionNode.cs.
using System;
using System.Linq;
using System.Linq.Expressions;
using Newtonsoft.Json;
using Serialize.Linq.Nodes;

namespace Serialize.Linq.Extensions
{
    public static class ExpressionExtensions
    {
        public static ExpressionNode ToExpressionNode(this Expression expression)
        {
            if (expression == null)
                return null;
            var node = new ExpressionNode { NodeType = expression.NodeType, Type = expression.Type.AssemblyQualifiedName };
            if (expression is ConstantExpression || (expression.NodeType != ExpressionType.Lambda && expression.NodeType != ExpressionType.Quote && !UsesParameters(expression)))
            {
                // Captured variables and everything else that does not depend on the lambda's
                // parameters travel as their value.
                var value = expression is ConstantExpression constant ? constant.Value : Expression.Lambda(expression).Compile().DynamicInvoke();
                node.NodeType = ExpressionType.Constant;
                node.Value = value == null ? null : JsonConvert.SerializeObject(value);
                return node;
            }
            switch (expression)
            {
                case ParameterExpression parameter:
                    node.Name = parameter.Name;
                    break;
                case LambdaExpression lambda:
                    node.Operand = lambda.Body.ToExpressionNode();
                    node.Arguments = lambda.Parameters.Select(p => new ExpressionNode { NodeType = ExpressionType.Parameter, Type = p.Type.AssemblyQualifiedName, Name = p.Name }).ToList();
                    break;
                case MemberExpression member:
                    node.Name = member.Member.Name;
                    node.DeclaringType = member.Member.DeclaringType.AssemblyQualifiedName;
                    node.Operand = member.Expression.ToExpressionNode();
                    break;
                case MethodCallExpression call:
                    node.Name = call.Method.Name;
                    node.DeclaringType = call.Method.DeclaringType.AssemblyQualifiedName;
                    node.GenericArguments = call.Method.IsGenericMethod ? call.Method.GetGenericArguments().Select(t => t.AssemblyQualifiedName).ToArray() : null;
                    node.ParameterTypes = call.Method.GetParameters().Select(p => p.ParameterType.AssemblyQualifiedName).ToArray();
                    node.Operand = call.Object.ToExpressionNode();
                    node.Arguments = call.Arguments.Select(a => a.ToExpressionNode()).ToList();
                    break;
                case BinaryExpression binary:
                    node.Left = binary.Left.ToExpressionNode();
                    node.Right = binary.Right.ToExpressionNode();
                    break;
                case UnaryExpression unary:
                    node.Operand = unary.Operand.ToExpressionNode();
                    break;
                default:
                    // Other expression kinds, such as conditional, new, new array and member init,
                    // throw here, whereas Serialize.Linq converts them.
                    throw new NotSupportedException($"Expression {expression.NodeType} is not supported.");
            }
            return node;
        }

        private static bool UsesParameters(Expression expression)
        {
            var finder = new ParameterFinder();
            finder.Visit(expression);
            return finder.Found;
        }

        private sealed class ParameterFinder : ExpressionVisitor
        {
            public bool Found { get; private set; }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                Found = true;
                return node;
            }
        }
    }
}
