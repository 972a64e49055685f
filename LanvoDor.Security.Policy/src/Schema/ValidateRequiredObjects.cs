using System;
using System.Linq;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Policy.Schema
{
    [Serializable]
    [DataContract]
    public class ValidateRequiredObjects
    {
        /// <summary>
        /// Type, ConvertedObject and TypeName all dereference Object, so it must be set before any
        /// of them is read. They have no setter, so only Object and TypeNameOptional are data members.
        /// </summary>
        [DataMember]
        public object Object { get; set; }

        /// <summary>
        /// Obtiene el tipo del objeto
        /// </summary>
        public Type Type { get { return this.Object.GetType(); } }

        /// <summary>
        /// Obtiene el nombre opcional del objeto
        /// </summary>
        [DataMember]
        public string TypeNameOptional { get; set; }

        /// <summary>
        /// Obtiene el objeto convertido o mismo objeto
        /// </summary>
        public object ConvertedObject { get { return Convert.ChangeType(Object, Type); } }

        /// <summary>
        /// Obtiene el nombre para poner dentro de la política de validación
        /// </summary>
        public string TypeName
        {
            // This is the lambda parameter name the expression uses. For example, int gives
            // @Int32, List<Order> gives @Orders, and a non-System type Order gives Order.
            get
            {
                string versionExpression = string.Empty;
                if (string.IsNullOrEmpty(TypeNameOptional))
                {
                    if (Type.FullName.StartsWith("System."))
                    {
                        if (Type.FullName.StartsWith("System.Collections"))
                            versionExpression = string.Format("@{0}", Type.GetGenericArguments().FirstOrDefault().Name + "s");
                        else
                            versionExpression = string.Format("@{0}", Type.Name);
                    }
                    else
                    {
                        versionExpression = string.Format("{0}", Type.Name);
                    }
                }
                else
                {
                    // Used verbatim, so it must match the name written in the policy expression.
                    versionExpression = TypeNameOptional;
                }
                return versionExpression;
            }
        }
    }
}
