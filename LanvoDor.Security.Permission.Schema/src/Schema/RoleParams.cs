namespace LanvoDor.Security.Permission.Schema
{
	using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    #region csharp

	/// <summary>
	/// Son los parametros necesarios para editar el catálogo de roles.
	/// </summary>
	[DataContract]
	public class EditRoleParams: LanvoDor.Common.Base.Schema.Parameters.Base.IdentityWorkParams
	{

		/// <summary>
		/// Lista de roles a actualizar.
		/// </summary>
		[DataMember]
		public List<RoleUpdateAttributes> Roles { get; set; }
	}

    /// <summary>
    /// Son los parametros necesarios para obtener la información de un rol
    /// </summary>
    [DataContract]
    public class GetRoleInfoParams : LanvoDor.Common.Base.Schema.Parameters.Base.IdentityWorkParams
    {
        /// <summary>
        /// ID del rol a consultar. 
        /// </summary>
        [DataMember]
        public Guid RoleID { get; set; }
    }
    /// <summary>
    /// Son los parametros necesarios para obtner los roles.
    /// </summary>
    [Serializable]
	[DataContract]
	public class GetRoleParams: LanvoDor.Common.Base.Schema.Parameters.Base.IdentityWorkParams
	{
		/// <summary>
		/// Constructor vacío.
		/// </summary>
		public GetRoleParams()
		{
			
		}
		/// <summary>
		/// Contructor utilizado para actualizar parámetros
		/// </summary>
		/// <param name="nameFilter"></param>
		/// <param name="identityWork"></param>
		public GetRoleParams(string nameFilter,Guid identityWork)
		{
			// A null or empty filter is stored as given. How it is read is up to the handler.
			NameFilter = nameFilter;
            // Sets the inherited IdentityWorkID so the request carries the acting identity.
            this.IdentityWorkID = identityWork;
		}
		/// <summary>
		/// Filtro de busqueda por nombre.
		/// </summary>
		[DataMember]
		public string NameFilter { get; set; }
	}

	/// <summary>
	/// Son los parametros necesarios para guardar los roles.
	/// </summary>
	[DataContract]
	public class RolesParams: LanvoDor.Common.Base.Schema.Parameters.Base.IdentityWorkParams
	{
		/// <summary>
		/// Lista de roles a ser procesados.
		/// </summary>
		[DataMember]
		public List<Role> Roles { get; set; }
	}
	
	/// <summary>
	/// Son los parametros necesarios para la eliminar roles.
	/// </summary>
	[Serializable]
	[DataContract]
	public class RoleDeletionParams: LanvoDor.Common.Base.Schema.Parameters.Base.IdentityWorkParams
	{
		/// <summary>
		/// IDs de los roles a ser eliminados.
		/// </summary>
		[DataMember]
		public List<Guid> RoleIDs { get; set; }
	}

    /// <summary>
    /// Son los parametros de respuesta de rol.
    /// </summary>
    public class RoleParams
    {
        /// <summary>
        /// Rol.
        /// </summary>
        public Role Role { get; set; }
    }

    /// <summary>
    /// Son los atributos de los roles que se usan para editar.
    /// </summary>
    public class RoleUpdateAttributes
    {
        /// <summary>
        /// Constructor de la clase RoleUpdateAttributes.
        /// </summary>
        public RoleUpdateAttributes(){ }
        /// <summary>
        /// Constructor de la clase RoleUpdateAttributes.
        /// </summary>
        /// <param name="id">Id del rol</param>
        /// <param name="name">Nombre del rol</param>
        /// <param name="description">Descripción del rol</param>
        /// <param name="roleTypeID">Tipo del rol</param>
        /// <param name="statusID">Estado del rol</param>
        /// <param name="ownerID">Dueño del rol</param>
        public RoleUpdateAttributes(Guid id, string name, string description, int roleTypeID, int statusID, Guid ownerID)
        {
            // Copies the arguments one to one. The parameterless constructor is kept so that
            // serializers can build this type, which has no DataContract attribute.
            ID = id;
            Name = name;
            Description = description;
            RoleTypeID = roleTypeID;
            StatusID = statusID;
            // OwnerID is a non-nullable Guid, so an edit always sends some owner value, possibly
            // Guid.Empty.
            OwnerID = ownerID;
        }

        /// <summary>
        /// Id del rol a editar.
        /// </summary>
        public Guid ID { get; set; }
        /// <summary>
        /// Nombre del rol.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Descripción del rol.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Tipo del rol.
        /// </summary>
        public int RoleTypeID { get; set; }
        /// <summary>
        /// Estado del rol.
        /// </summary>
        public int StatusID { get; set; }
        /// <summary>
        /// Dueño del rol.
        /// </summary>
        public Guid OwnerID { get; set; }
    }

    /// <summary>
    /// Son los parametros necesarios para validar un rol.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RoleValidationParams : LanvoDor.Common.Base.Schema.Parameters.Base.IdentityWorkParams
    {
        /// <summary>
        /// ID del dueño del rol
        /// </summary>
        [DataMember]
        public Guid OwnerID { get; set; }
        /// <summary>
        /// ID del rol a validar
        /// </summary>
        [DataMember]
        public Guid RoleID { get; set; }
    }


    #endregion
}
