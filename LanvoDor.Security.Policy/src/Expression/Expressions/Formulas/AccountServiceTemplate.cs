using System;
using System.Collections.Generic;

namespace LanvoDor.Security.Policy.Expression.Expressions.Formulas
{
    // Esta clase simula la estructura que tendra el servicio de control de usuarios para las políticas.
    public class AccountServiceTemplate
    {
        /// <summary>
        /// Always returns an empty list regardless of Type, so callers see no roles for any
        /// identity.
        /// </summary>
        public List<Guid> GetRoleToIdentity(string Type)
        {
            return new List<Guid>();
        }
    }
}
