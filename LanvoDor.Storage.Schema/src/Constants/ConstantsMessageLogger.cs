namespace LanvoDor.Storage.Schema.Constants
{
    /// <summary>
    /// Constantes de los mensajes que se mostraran en el registro de los eventos
    /// </summary>
    public class ConstantsMessageLogger
    {
    }
} 
