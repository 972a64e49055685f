using System;

namespace LanvoDor.Layer2.Users.Schema
{
    /// <summary>
    /// Resultado de la búsqueda de compañías
    /// </summary>
    public class CompanyResults
    {
        /// <summary>
        /// Id de compañía
        /// </summary>
        public Guid InstanceID { get; set; }

        /// <summary>
        /// Identificador del servicio
        /// </summary>
        public Guid ServiceID { get; set; }

        /// <summary>
        /// Nombre del servicio
        /// </summary>
        public String ServiceName { get; set; }

        /// <summary>
        /// Nombre de la instancia
        /// </summary>
        public String InstanceName { get; set; }

        /// <summary>
        /// Rfc del resultado
        /// </summary>
        public string RFC { get; set; }

        /// <summary>
        /// Id de grupo de conexiones
        /// </summary>
        public Guid CompanyID { get; set; }
    }

    /// <summary>
    /// Resultado en la confirmación de un email
    /// </summary>
    public class ConfirmResult
    {
        /// <summary>
        /// Constructor por omisión
        /// </summary>
        public ConfirmResult()
        {
        }

        /// <summary>
        /// Creación por parámetro
        /// </summary>
        /// <param name="name">Nombre de usuario</param>
        /// <param name="lastName">Apellido paterno</param>
        /// <param name="secondLastName">Apellido materno</param>
        /// <param name="userName">Cuenta de usuario</param>
        public ConfirmResult(string name, string lastName, string secondLastName, string userName)
        {
            // Values are stored as given, including null.
            this.Name = name;
            this.LastName = lastName;
            this.SecondLastName = secondLastName;
            this.UserName = userName;
        }

        /// <summary>
        /// Nombre del usuario
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Apellido paterno del usuario
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Apellido materno del usuario
        /// </summary>
        public string SecondLastName { get; set; }

        /// <summary>
        /// Cuenta del usuario
        /// </summary>
        public string UserName { get; set; }
    }
}
