// Stand-in for the Serialize.Linq package (ExpressionNode, ToExpressionNode, ToBooleanExpression),
// which no registry serves. A LINQ predicate becomes a tree of plain nodes that any serializer can
// write as JSON or XML, and the tree becomes the same predicate again. Parts of the predicate that
// do not depend on its parameters (captured variables, lists) are evaluated and travel as values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;

namespace Serialize.Linq.Nodes
{
    [DataContract]
    public class ExpressionNode
    {
        [DataMember] public ExpressionType NodeType { get; set; }
        /// <summary>Assembly-qualified name of the expression's type.</summary>
        [DataMember] public string Type { get; set; }
        /// <summary>Parameter or member name.</summary>
        [DataMember] public string Name { get; set; }
        /// <summary>Type that declares the member or method.</summary>
        [DataMember] public string DeclaringType { get; set; }
        [DataMember] public string[] GenericArguments { get; set; }
        [DataMember] public string[] ParameterTypes { get; set; }
        /// <summary>Operand, member owner, method target or lambda body.</summary>
        [DataMember] public ExpressionNode Operand { get; set; }
        [DataMember] public ExpressionNode Left { get; set; }
        [DataMember] public ExpressionNode Right { get; set; }
        /// <summary>Method arguments, or a lambda's parameters.</summary>
        [DataMember] public List<ExpressionNode> Arguments { get; set; }
        /// <summary>A constant's value, as JSON.</summary>
        [DataMember] public string Value { get; set; }

        public Expression<Func<T, bool>> ToBooleanExpression<T>()
        {
            return (Expression<Func<T, bool>>)ToExpression();
        }

        public Expression ToExpression()
        {
            return ToExpression(new Dictionary<string, ParameterExpression>());
        }

        private Expression ToExpression(Dictionary<string, ParameterExpression> scope)
        {
            var type = System.Type.GetType(Type, true);
            switch (NodeType)
            {
                case ExpressionType.Constant:
                    return Expression.Constant(Value == null ? null : JToken.Parse(Value).ToObject(type), type);
                case ExpressionType.Parameter:
                    return scope[Name];
                case ExpressionType.Lambda:
                    var inner = new Dictionary<string, ParameterExpression>(scope);
                    var parameters = Arguments.Select(a => Expression.Parameter(System.Type.GetType(a.Type, true), a.Name)).ToList();
                    parameters.ForEach(p => inner[p.Name] = p);
                    return Expression.Lambda(type, Operand.ToExpression(inner), parameters);
                case ExpressionType.MemberAccess:
                    var owner = System.Type.GetType(DeclaringType, true);
                    var member = owner.GetMember(Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).First();
                    return Expression.MakeMemberAccess(Operand?.ToExpression(scope), member);
                case ExpressionType.Call:
                    return Expression.Call(Operand?.ToExpression(scope), FindMethod(), Arguments.Select(a => a.ToExpression(scope)));
                case ExpressionType.Quote:
                    return Expression.Quote(Operand.ToExpression(scope));
                default:
                    if (Left != null)
                        return Expression.MakeBinary(NodeType, Left.ToExpression(scope), Right.ToExpression(scope));
                    if (Operand != null)
                        return Expression.MakeUnary(NodeType, Operand.ToExpression(scope), type);
                    throw new NotSupportedException($"Expression node {NodeType} is not supported.");
            }
        }

        private MethodInfo FindMethod()
        {
            var genericArguments = (GenericArguments ?? new string[0]).Select(t => System.Type.GetType(t, true)).ToArray();
            foreach (var candidate in System.Type.GetType(DeclaringType, true).GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static))
            {
                if (candidate.Name != Name || candidate.GetGenericArguments().Length != genericArguments.Length || candidate.GetParameters().Length != ParameterTypes.Length)
                    continue;
                var method = genericArguments.Length > 0 ? candidate.MakeGenericMethod(genericArguments) : candidate;
                if (method.GetParameters().Select(p => p.ParameterType.AssemblyQualifiedName).SequenceEqual(ParameterTypes))
                    return method;
            }
            throw new MissingMethodException(DeclaringType, Name);
        }
    }
}
