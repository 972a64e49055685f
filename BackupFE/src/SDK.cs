/*
 * Declares the native entry points that Main calls and the two return codes it compares against.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace BackupFE
{
    class SDK
    {
        public const int SUCCESS = 1;
        public const int FAILURE = 0;

        // Externas de propósito general.
        [DllImport("KERNEL32")] public static extern int SetCurrentDirectory(string pPtrDirActual);

        // Externas para SDK "MGW_SDK.DLL"
        [DllImport("CAC600.dll")] public static extern int fRespaldarCarpeta( int aIdSistema, string aCarpetaOrigen, string aCarpetaDestino, bool aReempazar); 

        [DllImport("MGW_SDK.DLL")] public static extern int fSetNombrePAQ(string aNombrePAQ);
        /// <summary>
        /// Writes the text for an error number into the caller's StringBuilder, with Longitud given
        /// as its capacity.
        /// </summary>
        [DllImport("MGW_SDK.dll")] public static extern void fError(int NumeroError, StringBuilder Mensaje, int Longitud);
    }
}
