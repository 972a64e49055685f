using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore.Metadata;
using QuabeTix.Backup.Core.Context;
using QuabeTix.Backup.Schema;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml;

namespace QuabeTix.Backup.Core
{
    /// <summary>
    /// Imports a migrated XML file into the local store: the file holds a list of one of the
    /// store's data contract records in that contract's form (for example
    /// ArrayOfBitacoraScheduler), and the records are added as they are read.
    /// </summary>
    public class ImportXMLManager : IImportXMLManager
    {
        private ITrackingUtil _trackingUtil;

        public ImportXMLManager(ITrackingUtil trackingUtil)
        {
            _trackingUtil = trackingUtil;
        }

        /// <summary>
        /// The root element picks a single entity type, so only the first matching list is imported
        /// and the rest of the stream is never read.
        /// </summary>
        public async Task<IActionResult> Process(Stream streamFile, string fileName)
        {
            // Only XML and serialization errors become BadRequest here; other exceptions,
            // including those raised while saving, reach the caller.
            try
            {
                using (BackupContext context = new BackupContext())
                using (XmlReader reader = XmlReader.Create(streamFile))
                {
                    // MoveToContent skips the declaration and whitespace so that IsStartObject
                    // sees the root element.
                    reader.MoveToContent();
                    // Only types that carry DataContract themselves, not through inheritance, are
                    // tried, and the first match wins.
                    foreach (IEntityType entityType in context.Model.GetEntityTypes().Where(e => e.ClrType.IsDefined(typeof(DataContractAttribute), false)))
                    {
                        // The expected root is the list contract, for example
                        // ArrayOfBitacoraScheduler for List<BitacoraScheduler>.
                        DataContractSerializer serializer = new DataContractSerializer(typeof(List<>).MakeGenericType(entityType.ClrType));
                        if (serializer.IsStartObject(reader))
                        {
                            IList records = (IList)serializer.ReadObject(reader);
                            // The records are added as new rows.
                            context.AddRange(records.Cast<object>());
                            await context.SaveChangesAsync();
                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, $"Se importaron {records.Count} registros del archivo {fileName}.", string.Empty));
                            return new OkObjectResult(records.Count);
                        }
                    }
                }
                // This is reached when no tried type matches the root element, including when
                // there are no types to try.
                return new BadRequestObjectResult($"El archivo {fileName} no contiene registros que se puedan importar.");
            }
            catch (Exception ex) when (ex is XmlException || ex is SerializationException)
            {
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
                return new BadRequestObjectResult($"El archivo {fileName} no es un XML válido: {ex.Message}");
            }
        }
    }
}
