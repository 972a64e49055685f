using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace QuabeTix.Backup.Core.Context
{
    /// <summary>
    /// IRepository
    /// </summary>
    public class Repository : IRepository
    {
        /// <summary>
        /// Función para registrar productos y sus empresas en la base de datos
        /// </summary>
        /// <param name="products">Productos a registrar</param>
        /// <param name="includes">Inclusiones a realizar</param>
        /// <returns>Task</returns>
        public async Task AddOrUpdateProductsAsync(List<Product> products, string[] includes)
        {
            try
            {
                Console.WriteLine(Thread.CurrentThread.CurrentUICulture);
                // The current products are loaded once, with the given includes. Decisions about
                // new products and new companies are made against this snapshot, not against rows
                // written during this call.
                List<Product> existingProducts = await this.GetAllAsync<Product>(includes);

                await products.ForEachAsync(async product =>
                {
                    // Products are matched by ID. Only products absent from the snapshot are
                    // inserted as a whole.
                    if (!existingProducts.Any(p => p.ID == product.ID))
                    {
                        // A clone is stored so that encrypting its passwords leaves the caller's
                        // product untouched.
                        Product auxProduct = (Product)product.Clone();

                        // The product's own password is encrypted only when it has one.
                        if (!String.IsNullOrEmpty(auxProduct.Password))
                        {
                            auxProduct.Password = CryptoUtility.EncryptRijndael(auxProduct.Password, "<ENCRYPTION_KEY>");
                            auxProduct.IsEncryptedPassword = true;
                        }
                        // The company list is rebuilt and encrypted whenever the product has
                        // companies, whether or not the product itself has a password. A product
                        // without companies is added from its clone as it stands.
                        if (product.Companies != null && product.Companies.Any())
                        {
                            auxProduct.Companies = new List<Company>();

                            // Each company is cloned from the caller's object and encrypted from
                            // that object's plain password, so the caller's values stay
                            // unencrypted.
                            foreach (Company complete in product.Companies)
                            {
                                Company company = (Company)complete.Clone();
                                auxProduct.Companies.Add(company);

                                if (!String.IsNullOrEmpty(complete.Password))
                                {
                                    company.Password = CryptoUtility.EncryptRijndael(complete.Password, "<ENCRYPTION_KEY>");
                                }
                            }
                        }
                        // Each product gets its own short-lived context and save, so one product's
                        // insert is not part of another's.
                        using (BackupContext context = new())
                        {
                            await context.AddAsync(auxProduct);
                            await context.SaveChangesAsync();
                        }
                    }
                    else if (product.Companies != null && product.Companies.Any())
                    {
                        // For a product that already exists, only its companies are considered,
                        // and only when the incoming list is non-empty.
                        await product.Companies.ForEachAsync(async company =>
                        {
                            // The lookup always finds the product, because this branch runs only
                            // when the ID is in the snapshot. Companies are matched by Name, not
                            // ID, so a renamed company counts as new.
                            if (!existingProducts.FirstOrDefault(p => p.ID == product.ID).Companies.Any(p => p.Name == company.Name))
                            {
                                Company auxCompany = (Company)company.Clone();

                                if (!String.IsNullOrEmpty(auxCompany.Password))
                                {
                                    // Only the clone's password is encrypted. The caller's company
                                    // keeps its plain value.
                                    auxCompany.Password = CryptoUtility.EncryptRijndael(auxCompany.Password, "<ENCRYPTION_KEY>");
                                }

                                using (BackupContext context = new())
                                {
                                    await context.AddAsync(auxCompany);
                                    await context.SaveChangesAsync();
                                }
                            }
                        });
                    }
                });
            }
            catch (Exception error)
            {
                // Failures here are wrapped with code 021, and the original exception is kept as
                // the inner exception.
                throw new Exception("Error en la conexión a la base de datos, código 021.", error);
            }
        }

        /// <summary>
        /// Función para actualizar elementos en la base de datos
        /// </summary>
        /// <typeparam name="T">Entidad a trabajar</typeparam>
        /// <param name="toUpdate">Entidades a actualizar</param>
        /// <returns>Task</returns>
        public async Task UpdateAsync<T>(List<T> toUpdate) where T : BaseEntity
        {
            try
            {
                using (BackupContext context = new())
                {
                    // UpdateRange attaches every entity as modified, so all of their columns are
                    // written, not just the changed ones.
                    context.Set<T>().UpdateRange(toUpdate);
                    await context.SaveChangesAsync();
                }
            }
            catch (Exception error)
            {
                throw error;
            }
        }

        /// <summary>
        /// Función para borrar elementos de la base de datos
        /// </summary>
        /// <typeparam name="T">Entidadad a trabajar</typeparam>
        /// <param name="guidsToDelete">Identificadores a borrar</param>
        /// <returns>Task</returns>
        public async Task DeleteAsync<T>(List<Guid> guidsToDelete) where T : BaseEntity
        {
            try
            {
                // The entities to remove are read first by ID, so IDs that are not found are
                // simply skipped. An empty result removes nothing.
                List<T> existing = await this.GetByIdsAsync<T>(guidsToDelete, null);
                using (BackupContext context = new())
                {
                    // The read was done without tracking and in a different context, so
                    // RemoveRange attaches these instances to this context before deleting them.
                    context.RemoveRange(existing);
                    await context.SaveChangesAsync();
                }
            }
            catch (Exception error)
            {
                throw error;
            }
        }

        /// <summary>
        /// Función para agregar elementos a la base de datos
        /// </summary>
        /// <typeparam name="T">Entidad a modificar</typeparam>
        /// <param name="toAdd">Entidades a agregar entidad type</param>
        /// <returns>Task</returns>
        public async Task AddAsync<T>(List<T> toAdd) where T : BaseEntity
        {
            try
            {
                using (BackupContext context = new())
                {
                    // All entities are saved in one SaveChanges call, so they are inserted
                    // together or not at all.
                    await context.AddRangeAsync(toAdd);
                    await context.SaveChangesAsync();
                }
            }
            catch (Exception error)
            {
                // Failures are wrapped with code 023, and the original exception is kept as the
                // inner exception.
                throw new Exception("Error en la conexión a la base de datos, código 023.", error);
            }
        }

        #region QUERYS
        /// <summary>
        /// Función para conseguir elementos por identificador de la base de datos
        /// </summary>
        /// <typeparam name="T">Entidad a trabajar</typeparam>
        /// <param name="Ids">Identificadores a buscar</param>
        /// <param name="includes">Inclusiones a realizar</param>
        /// <returns>Entidades de type T</returns>
        public async Task<List<T>> GetByIdsAsync<T>(List<Guid> Ids, string[] includes) where T : BaseEntity
        {
            try
            {
                using (BackupContext context = new())
                {
                    // Ids.Contains is translated into an IN filter. The results are not tracked
                    // because the context is disposed before the caller uses them.
                    return await context.Set<T>()
                        .Where(p => Ids.Contains(p.ID))
                        .IncludeMultiple(includes)
                        .AsNoTracking()
                        .ToListAsync();
                }
            }
            catch (Exception error)
            {
                throw error;
            }
        }

        /// <summary>
        /// Función para conseguir todos los elementos de la base de datos
        /// </summary>
        /// <typeparam name="T">Entidad a trabajar</typeparam>
        /// <param name="includes">Inclusiones a realizar</param>
        /// <returns>Entidades de type T</returns>
        public async Task<List<T>> GetAllAsync<T>(string[] includes = null) where T : BaseEntity
        {
            try
            {
                using (BackupContext context = new())
                {
                    // Untracked results are returned, so any changes to them must go back through
                    // UpdateAsync.
                    return await context.Set<T>()
                        .IncludeMultiple(includes)
                        .AsNoTracking()
                        .ToListAsync();
                }
            }
            catch (Exception error)
            {
                // Failures are wrapped with code 024, and the original exception is kept as the
                // inner exception.
                throw new Exception("Error en la conexión a la base de datos, código 024.", error);
            }
        }
        #endregion
    }
}
