/*
 * Declares asynchronous lookups of installed products, general databases, schedulers, Bitacora
 * logs and file schedulers.
 */
using QuabeTix.Backup.Core.Constants;
using QuabeTix.Backup.Schema;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuabeTix.Backup.Core
{
    public interface IProductManager
    {

        /// <summary>
        /// Takes one product constants object and returns the product together with a flag;
        /// refreshDataIfExist defaults to false.
        /// </summary>
        Task<(Product product, bool DataResource)> GetInstalledProductAsync(IProductContants product, Boolean refreshDataIfExist = false);
        Task<List<DBGeneral>>GetDatabasesgenerales(List<Product> products);
        Task<List<SchedulerDate>> GetSchedulers();
        /// <summary>
        /// inclideDeleted defaults to false when the caller omits it.
        /// </summary>
        Task<List<BitacoraScheduler>> GetBitacora(bool inclideDeleted=false);
        Task<List<BitacoraSchedulerOtherFiles>> GetBitacoraOF();
        Task<List<SchedulerExecute>> GetSchedulerExecutes();
        Task<List<MyFilesScheduler>> GetMyFilesSchedulers();
        Task<Product> GetProductDataADDAsync(IProductContants product);
    }
}
