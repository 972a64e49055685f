/*
 * Instance creation result plus a flag telling whether the instance was newly created.
 */
using LanvoDor.Platform.Layer2.Company.Schema;

namespace LanvoDor.CommonComponents.Client.Instances
{
    public class CreateIfNotExistsResult : InstanceCreationResult
    {
        public bool IsNewInstance { get; set; }
    }
}
