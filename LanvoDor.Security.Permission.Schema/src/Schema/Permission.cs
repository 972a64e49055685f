namespace LanvoDor.Security.Permission.Schema {
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System;
    using LanvoDor.Common.Base.Schema.Parameters.Base;


	#region Parameters csharp

	/// <summary>
	///  Son los parametros necesarios para eliminar los permisos.
	/// </summary>
	[Serializable]
	[DataContract]
	public class DeletePermissionParams: IdentityWorkParams
	{
		/// <summary>
		/// Lista de IDs de permisos a eliminar
		/// </summary>
		[DataMember]
		public List<Guid> PermissionIDs { get; set; }
	}
	/// <summary>
	/// Son los parametros necesarios para obtener la lista de permisos
	/// </summary>
	[Serializable]
	[DataContract]
	public class GetPermissionListResult
	{
		/// <summary>
		/// Lista de permisos solicitados
		/// </summary>
		[DataMember]
		public List<Permission> Permissions { get; set; }
	}
	/// <summary>
	/// Son los parametros necesarios para obtener los permisos
	/// </summary>
	[Serializable]
	[DataContract]
	public class GetPermissionParams: IdentityWorkParams
	{
		/// <summary>
		/// ID del permiso a consultar
		/// </summary>
		[DataMember]
		public Guid PermissionID { get; set; }
	}
	/// <summary>
	/// Resultado de la consulta de un permiso
	/// </summary>
	[Serializable]
	[DataContract]
	public class GetPermissionResult
	{
		/// <summary>
		/// Permiso consultado
		/// </summary>
		[DataMember]
		public Permission Permission { get; set; }
	}
	/// <summary>
	///  Son los parametros necesarios para la creación de uno o varios permisos.
	/// </summary>
	[Serializable]
	[DataContract]
	public class PermissionParams: IdentityWorkParams
	{
		/// <summary>
		/// Lista de permisos a insertar
		/// </summary>
		[DataMember]
		public List<Permission> PermissionList { get; set; }
	}
	/// <summary>
	///  Son los parametros necesarios para actualizar uno o varios permisos.
	/// </summary>
	[Serializable]
	[DataContract]
	public class UpdatePermissionParams: IdentityWorkParams
	{
		/// <summary>
		/// Contructor vacio
		/// </summary>
		public UpdatePermissionParams()
		{
			
		}
		/// <summary>
		/// Constructor que recibe un objeto del tipo UpdatePermissionAttributes
		/// </summary>
		/// <param name="permissionList"></param>
		/// <param name="identityWorkID"></param>
		public UpdatePermissionParams(List<UpdatePermissionAttributes> permissionList, Guid identityWorkID)
		{
			// Sets the inherited IdentityWorkID. The list is stored by reference, not copied, so
			// later changes to the caller's list show up here.
			IdentityWorkID = identityWorkID;
			// A null list is accepted as is, with no check.
			PermissionList = permissionList;
		}
		/// <summary>
		/// Lista de permisos a actualizar
		/// </summary>
		[DataMember]
		public List<UpdatePermissionAttributes> PermissionList { get; set; }
	}

	/// <summary>
	/// Son los parametros necesarios para actualizar un permiso.
	/// </summary>
	[Serializable]
	[DataContract]
	public class UpdatePermissionAttributes : UpdateCatalogParams
	{
		/// <summary>
		/// Tipo de permiso No.1(General, No.2(Modulo 3(Funcionalidad)
		/// </summary>
		[DataMember]
		public int PermissionTypeID { get; set; }
	}

	#endregion

	#region Parameters csharp

	/// <summary>
	/// Son los parametros de respuesta al guardar una relación
	/// </summary>
	[DataContract]
	public class RelationshipResultParams
    {
        /// <summary>
        /// El objetoController que va a ser donde se guarde table.  ya sea CategoryID, ResourceID o RoleID
        /// </summary>
        [DataMember]
        public Guid ObjectId { get; set; }
        /// <summary>
        /// Excepción ocurrida al guardar la relación.
        /// </summary> 
        [DataMember]
        public string ExceptionObject { get; set; }
	}
	/// <summary>
	/// Son los parametros necesarios para crear las relaciones de Permisos por recurso
	/// </summary>
	[DataContract]
	public class ResourceServicePermissionParams : GettingPermissionsBase
	{
        /// <summary>
        /// ID del recurso con el que se relacionaran los permisos
        /// </summary>
		[DataMember]
        public Guid ResourceID;
        /// <summary>
        /// Tipo de recurso con el que se relacionaran los permisos
        /// </summary>
        [DataMember]
        public int ResourceType;
        /// <summary>
        /// Lista de permisos a relacionar con el recurso
        /// </summary>
        [DataMember]
        public List<PermissionToRelateParams> PermissionsToRelate;
	}
	/// <summary>
	/// Son los parametros necesarios para crear las relaciones de roles con permisos
	/// </summary>
	[DataContract]
	public class RoleServicePermissionParams : IdentityWorkParams
	{
		//Identidad dueña del registro
		[DataMember]
		public Guid OwnerIdentityID { get; set; }
		//ID del rol 
		[DataMember]
		public Guid RoleID { get; set; }
		//ID del servicio
		[DataMember]
		public Guid ServiceID { get; set; }
		//Lista de permisos a relacionar con el rol
		[DataMember]
		public List<PermissionToRelateParams> PermissionsToRelate { get; set; }
	}
	/// <summary>
	/// Son los parametros necesarios para la relacion y eliminacion de relaciones servicios permisos.
	/// </summary>
	[DataContract]
	public class PermissionToRelateParams
	{
        /// <summary>
        /// ID del permiso a relacionar con el recurso
        /// </summary>
        [DataMember]
		public Guid PermissionID { get; set; }
        /// <summary>
        /// Fecha limite del permiso por relacion en el recurso
        /// Null significa que el permiso es ilimitado
        /// </summary>
		[DataMember]
        public DateTime? DueDate { get; set; }
        /// <summary>
        /// El estado de la relacion 
        /// </summary>
		[DataMember]
		public PermissionEnums.Status StatusID { get; set; }
        /// <summary>
        /// Si el permiso es denegado o no
        /// </summary>
        [DataMember]
        public bool? isDenied { get; set; }
	}

	#endregion

}
