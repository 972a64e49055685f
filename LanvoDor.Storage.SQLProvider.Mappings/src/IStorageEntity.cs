namespace LanvoDor.Storage.Base.Entities
{
    /// <summary>
    /// A mapping context of the storage's own entities (metadata, statuses), as opposed to an
    /// application's.
    /// </summary>
    public interface IStorageEntity
    {
    }
}
