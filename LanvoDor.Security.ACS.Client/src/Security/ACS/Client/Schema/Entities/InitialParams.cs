using System;

namespace LanvoDor.Security.ACS.Client.Schema.Entities
{
    /// <summary>
    /// Parámetros iniciales de inicialización del cliente de ACS
    /// </summary>
    [Obsolete("Se conserva esta clase por motivos de compatiblidad de versiones anteriores de ACS")]
    public class InitialParams
    {
        /// <summary>
        /// The value is kept only so older callers still compile. The ACSClient constructor that
        /// accepts this class ignores it.
        /// </summary>
        private Guid uniqueApplicationID;
        /// <summary>
        /// CONSTRUCTOR
        /// Inicializa la instancia del cliente de Auth
        /// </summary>
        /// <param name="_uniqueApplicationID">ID de la aplicación para el servidor de Auth</param>
        public InitialParams(Guid _uniqueApplicationID)
        {            
            this.uniqueApplicationID = _uniqueApplicationID;
        }
        /// <summary>
        /// Define el ID de la aplicación que use el servidor de Auth para saber que módulos de Auth se van a ejecutar
        /// </summary>
        public Guid UniqueApplicationID { get { return this.uniqueApplicationID; } }
    }
}
