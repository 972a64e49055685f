using LanvoDor.Common.Base.Schema;

namespace LanvoDor.Common.Library.Public.Factory
{
    /// <summary>
    /// A repository of one entity type, handed out by the factory as a plug-in.
    /// </summary>
    public interface IRepository3<T> where T : BaseEntity
    {
    }
}
