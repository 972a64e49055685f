/*
 * Include names Repository and Status, the same strings ConstantsTag defines.
 */
namespace LanvoDor.Storage.Schema.Parameters.Repositories
{
    public class Constants
    {
        public const string REPOSITORY_NAME_INCLUDE = "Repository";
        public const string STATUS_NAME_INCLUDE = "Status";
    }
}
