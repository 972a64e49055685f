/*
 * Groups a company's cloud backups under a product identified from a name. The constructor matches
 * the lowercased name against keywords, sets the product ID and looks up its display name through
 * ProductsID.GetProductName. It then loads the product image from an embedded resource into
 * Picture and creates empty backup collections. TotalStorageSize is summed from CloudBackups on
 * each read, while CloudBackupsAsync is a separate blocking collection that the sum does not
 * include.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations.Schema;
using System.Reflection;
using System.IO;

namespace QuabeTix.Backup.Schema
{
    [DataContract]
    public class CloudBackupCompany
    {
        /// <summary>
        /// Keywords are tested in order and the first match wins, so a name containing both
        /// "comercial" and "factura" is treated as comercial. Matching is a case-insensitive
        /// substring test done through ToLower. A name matching no keyword throws, and a null name
        /// throws a NullReferenceException at the first ToLower. The name itself is not stored, so
        /// CompanyName stays unset.
        /// </summary>
        public CloudBackupCompany(string name)
        {
            if (name.ToLower().Contains("contabilidad"))
            {
                ProductID = Guid.Parse("A8DCA8B9-D656-425C-A5B2-CFCDD9A1259D");
                ProductName = ProductsID.GetProductName("A8DCA8B9-D656-425C-A5B2-CFCDD9A1259D");
                string resourceName = "QuabeTix.Backup.Schema.images.producto-contabilidad.png";
                Picture = this.getStreamFromResourceName(resourceName);
            }
            else if (name.ToLower().Contains("comercial"))
            {
                ProductID = Guid.Parse("38F8AE8E-002F-437B-A784-8D36F4BDC5A0");
                ProductName = ProductsID.GetProductName("38F8AE8E-002F-437B-A784-8D36F4BDC5A0");
                string resourceName = "QuabeTix.Backup.Schema.images.producto-comercial.png";
                Picture = this.getStreamFromResourceName(resourceName);
            }
            else if (name.ToLower().Contains("nomina") || name.ToLower().Contains("nómina"))
            {
                ProductID = Guid.Parse("56BFFC14-1C2E-42E2-A826-31886DDAECB9");
                ProductName = ProductsID.GetProductName("56BFFC14-1C2E-42E2-A826-31886DDAECB9");
                string resourceName = "QuabeTix.Backup.Schema.images.producto-nominas.png";
                Picture = this.getStreamFromResourceName(resourceName);
            }
            else if (name.ToLower().Contains("factura"))
            {
                ProductID = Guid.Parse("ECE35D47-2BC1-4482-BB41-A1E39D5C1676");
                ProductName = ProductsID.GetProductName("ECE35D47-2BC1-4482-BB41-A1E39D5C1676");
                string resourceName = "QuabeTix.Backup.Schema.images.britevex-facturacion.png";
                Picture = this.getStreamFromResourceName(resourceName);
            }
            else if (name.ToLower().Contains("adminpaq"))
            {
                ProductID = Guid.Parse("ECE35D47-2BC1-4482-BB41-A1E39D5C1677");
                ProductName = ProductsID.GetProductName("ECE35D47-2BC1-4482-BB41-A1E39D5C1677");
                string resourceName = "QuabeTix.Backup.Schema.images.britevex-adminpaq.png";
                Picture = this.getStreamFromResourceName(resourceName);
            }
            else if (name.ToLower().Contains("theotherfile"))
            {
                ProductID = Guid.Parse("e66012e2-4398-44a1-8009-eaa11cd32183");
                ProductName = ProductsID.GetProductName("e66012e2-4398-44a1-8009-eaa11cd32183");
                // This branch reuses the image of the "factura" branch.
                string resourceName = "QuabeTix.Backup.Schema.images.britevex-facturacion.png";
                Picture = this.getStreamFromResourceName(resourceName);
            }
            else if (name.ToLower().Contains("generales"))
            {
                ProductID = Guid.Parse("64ce27fa-a622-4662-88ae-989a6d443668");
                ProductName = ProductsID.GetProductName("64ce27fa-a622-4662-88ae-989a6d443668");
                string resourceName = "QuabeTix.Backup.Schema.images.producto-bdgenerales.png";
                Picture = this.getStreamFromResourceName(resourceName);
            }
            else
            {
                throw new Exception("No es un producto válido");
            }
            // Only reached when a keyword matched. Both collections start empty, so
            // TotalStorageSize starts at zero.
            CloudBackups = new List<CloudBackup>();
            CloudBackupsAsync = new BlockingCollection<CloudBackup>();
        }

        [DataMember]
        public string CompanyName { get; set; }
        [DataMember]
        public Guid ProductID { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        string _guiddsl;
        [DataMember]
        public string GUIDDSL
        {
            // A null value, or Guid.Empty's text in any letter case, reads back as an empty
            // string. Anything else is returned as stored.
            get
            {
                if (_guiddsl == null) return String.Empty;
                if (_guiddsl.ToLower() == Guid.Empty.ToString().ToLower()) return String.Empty;
                return _guiddsl;
            }
            set
            {
                _guiddsl = value;
            }
        }
        /// <summary>
        /// Recomputed on every read as the sum of all backups. Any value assigned is ignored.
        /// </summary>
        [DataMember]
        public decimal TotalStorageSize
        {
            get
            {
                return CloudBackups.Sum(p => p.StorageSize);
            }
            // The empty private setter lets the property be written during deserialization while
            // the written value is discarded.
            private set { }
        }
        [DataMember]
        public List<CloudBackup> CloudBackups { get; set; }
        [DataMember]
        public BlockingCollection<CloudBackup> CloudBackupsAsync { get; set; }

        [IgnoreDataMember]
        [NotMapped]
        public Byte[] Picture { get; set; }
        /// <summary>
        /// Copies a manifest resource of this assembly into a byte array. GetManifestResourceStream
        /// returns null for an unknown name, so a missing resource makes CopyTo throw and the
        /// constructor fails.
        /// </summary>
        private Byte[] getStreamFromResourceName(String resourceName)
        {
            Byte[] result = null;
            using (Stream _stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                using (var ms = new MemoryStream())
                {
                    _stream.CopyTo(ms);
                    result = ms.ToArray();
                }
            }
            return result;
        }
    }
}
