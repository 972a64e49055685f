/*
 * Holds error message texts as internal constants, so only code in this assembly can read them.
 */
namespace LanvoDor.Identity.Client
{
    public class ErrorClientConstants
    {
        internal const string QUERYSTRATEGYERROR = "No existe un tipo de query para el tipo especificado.";
        internal const string NOTAVAILABLEFUNCTION = "El metodo no esta disponible tipo especificado.";
    }
}
