namespace LanvoDor.Common.Proxy
{
    /// <summary>
    /// The platform parts' name for the core's REST helper, QuabeTix.Backup.Core.Utils.ServiceHelper
    /// (built in this library). Format and RestMethod are the core's enums, named by the platform
    /// parts through aliases in their project files.
    /// </summary>
    public class ServiceHelper : QuabeTix.Backup.Core.Utils.ServiceHelper
    {
    }
}
