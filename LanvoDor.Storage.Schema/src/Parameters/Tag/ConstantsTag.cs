/*
 * Tag-side copies of the include names Status and Repository, matching Constants.
 */
namespace LanvoDor.Storage.Schema.Parameters.Tag
{
    public class ConstantsTag
    {
        public const string STATUS_NAME_INCLUDE = "Status";
        public const string REPOSITORY_NAME_INCLUDE = "Repository";
    }
}
