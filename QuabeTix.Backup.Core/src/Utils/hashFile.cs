namespace QuabeTix.Backup.Core.Utils
{
    /// <summary>
    /// One file's hash entry; every field is a string and none is checked.
    /// </summary>
    public class hashFile
    {
        /// <summary>
        /// Nombre del primer hash
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// Path del archivo
        /// </summary>
        public string path { get; set; }
        /// <summary>
        /// hash a comparar
        /// </summary>
        public string hash { get; set; }
        /// <summary>
        /// PATH del archivo en caso de no ser diferente
        /// </summary>
        public string pathName { get; set; }
    }

    /// <summary>
    /// Same fields as hashFile plus the comparison result. diference is a string rather than a
    /// bool, so callers must agree on its text, such as "True" or "False".
    /// </summary>
    public class hashFileCompare
    {
        /// <summary>
        /// Nombre del primer hash
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// Path del archivo
        /// </summary>
        public string path { get; set; }
        /// <summary>
        /// hash a comparar
        /// </summary>
        public string hash { get; set; }
        /// <summary>
        /// PATH del archivo en caso de no ser diferente
        /// </summary>
        public string pathName { get; set; }

        /// <summary>
        /// True: Los hash son diferentes, False: Son iguales
        /// </summary>
        public string diference { get; set; }
    }
}
