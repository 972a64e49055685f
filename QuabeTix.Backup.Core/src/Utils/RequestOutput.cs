using System;

namespace QuabeTix.Backup.Core.Utils
{
    /// <summary>
    /// Define la estructura de la salida de texto
    /// </summary>
    public class RequestOutput
    {
        /// <summary>
        /// Type defaults to TXT. The backing member is itself an auto-property, so the Type
        /// property just forwards to it.
        /// </summary>
        private TypeRequestOutput _type { get; set; }

        public RequestOutput()
        {
            _type = TypeRequestOutput.TXT;// por defecto txt
        }
        /// <summary>
        /// Direccion de la ruta donde se encuentra el fichero
        /// </summary>
        public string filePath { get; set; }
        /// <summary>
        /// tipo de salida de texto (file o string)
        /// </summary>
        public TypeRequestOutput Type
        {
            get { return _type; }
            // No check against filePath is made; a file output with a null path is accepted here.
            set { _type = value; }
        }
    }
}
