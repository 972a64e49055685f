namespace QuabeTix.Backup.Core.Context
{
    /// <summary>
    /// A query with its includes, as IncludeMultiple hands it to its delegate.
    /// </summary>
    public interface IIncludable
    {
    }

    /// <summary>
    /// Includes on an entity, to which Include adds one more.
    /// </summary>
    /// <typeparam name="TEntity">Entidad a operar</typeparam>
    public interface IIncludable<out TEntity> : IIncludable
    {
    }

    /// <summary>
    /// Includes whose last navigation is TProperty, from which ThenInclude continues.
    /// </summary>
    /// <typeparam name="TEntity">Entidad a operar</typeparam>
    /// <typeparam name="TProperty">Propiedad incluida</typeparam>
    public interface IIncludable<out TEntity, out TProperty> : IIncludable<TEntity>
    {
    }
}
