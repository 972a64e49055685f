using System;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Client.Schema
{
    //No se inicializa Datacontract debido a  que se deserializa o serializa en un DataMember
    //el cual implica que el elemento sea DataContract o se inicializa el constructor para serializar
    public class PermissionToAssign
    {
        /// <summary>
        /// Identificador del permiso
        /// </summary>
        /// <value>
        /// Identificador del permiso
        /// </value>
        public Guid PermissionID;

        /// <summary>
        /// Fecha de expiración del permiso
        /// </summary>
        /// <value>
        /// Fecha de expiración del permiso
        /// </value>
        public DateTime? DueDate;

        /// <summary>
        /// Indica si el permiso es negado
        /// </summary>
        public bool? isDenied;

        /// <summary>
        /// Estatus del Permiso
        /// </summary>
        public int StatusID;
    }
}
