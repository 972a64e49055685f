/*
 * Service results reuse BaseResult unchanged and add no fields of their own.
 */
namespace LanvoDor.Security.Permission.Client.Schema
{
    public class ServiceResult : BaseResult
    {
    }
}
