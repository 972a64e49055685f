using System;
using System.Collections.Generic;

namespace QuabeTix.Backup.Core.Utils
{
    /// <summary>
    /// Define la estructura de parametros base para la llamda de la creacion del file sestem
    /// </summary>
    /// 
    public class FileSystemRegister
    {
        /// <summary>
        /// Nombre del producto
        /// </summary>
        public string InstallerName { get; set; }
        /// <summary>
        /// Descripcion del producto
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Nombre usado en el registro
        /// </summary>
        public string RegistryName { get; set; }
        /// <summary>
        /// Orden de aparision en el file system
        /// </summary>
        public int InstallationOrder { get; set; }
        /// <summary>
        /// Version del producto
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// Lita de extensiones o rutas valor a escribir
        /// </summary>
        public string Paths { get; set; }
        /// <summary>
        /// formato de la lista de ptahts
        /// </summary>
        public string formats { get; set; }
    }
    /// <summary>
    /// Holds the list of product entries; products never starts null but a caller may set it to
    /// null.
    /// </summary>
    public class CreateFileSystemParams
    {
        private List<FileSystemRegister> _products;

        public CreateFileSystemParams()
        {
            // An empty list means no products will be written.
            _products = new List<FileSystemRegister>();
        }

        /// <summary>
        /// Lista de ptahs combinados para la generacion del file system
        /// </summary>
        public List<FileSystemRegister> products { get { return _products; } set { _products = value; } }
    }
}
