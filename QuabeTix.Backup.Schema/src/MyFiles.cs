/*
 * Two plain file records. OtherFilesWrite pairs a path with a size string. MyFiles describes one
 * file row with its name, MD5 text, image bytes, inner file count, date and time fields and status
 * strings.
 */
using System;

namespace QuabeTix.Backup.Schema
{
    public class OtherFilesWrite 
    {
        public string FilePath { get; set; }
        public string Size { get; set; }
    }
    public class MyFiles 
    {
        public string Archivo { get; set; }
        public string MD5 { get; set; }
        public byte[] Picture { get; set; }
        public int CountFilesInside { get; set; }
        public string Fecha { get; set; }
        public DateTime MostrarFecha { get; set; }
        public TimeSpan Hora { get; set; }
        public string Respaldado { get; set; }
        public string Actualizar { get; set; }
        public string Eliminar { get; set; }
        public string size { get; set; }
        public bool MultipleFiles { get; set; }
    }
}
