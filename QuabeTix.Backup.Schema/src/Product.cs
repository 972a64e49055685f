/*
 * Describes one installed product with its connection, directory and configuration-file settings
 * and its companies, and builds a product from a free-text name. The constructor lowercases the
 * name and tests keyword substrings in a fixed order. It then takes the matching ID and display
 * name from ProductsID and loads a bundled PNG from the assembly's manifest resources into
 * Picture. Members marked IgnoreDataMember and NotMapped carry display data only. Clone gives a
 * shallow copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    [DataContract]
    public class Product : BaseEntity , ICloneable
    {

        /// <summary>
        /// Copies the embedded resource stream into a MemoryStream and returns its bytes, and both
        /// streams are disposed by the using blocks. The name must match a resource embedded in
        /// this assembly.
        /// </summary>
        byte[] getStreamFromResourceName(string resourceName)
        {
            byte[] response = null;

            using (System.IO.Stream stream = Assembly.GetExecutingAssembly().
                    GetManifestResourceStream(resourceName))
            {
                using (System.IO.MemoryStream ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    response = ms.ToArray();
                }
            }
            return response;
        }

        /// <summary>
        /// MemberwiseClone is shallow: the clone shares the same Companies list and Picture array
        /// with the original, so adding a company to one shows up in the other.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Calls name.ToLower(), so a null name throws NullReferenceException, and a name matching
        /// no keyword throws Exception. Order matters because the tests use Contains. "comercial
        /// start pro" is tested before "comercial", so "Comercial Start Pro" gets ComercialSPID,
        /// and any name holding an earlier keyword wins before the later tests.
        /// </summary>
        public Product(string name)
        {
            string resourceName;

            if (name.ToLower().Contains("contabilidad"))
            {
                ID = Guid.Parse(ProductsID.ContabilidadID);
                Name = ProductsID.GetProductName(ProductsID.ContabilidadID);
                resourceName = "QuabeTix.Backup.Schema.images.producto-contabilidad.png";
                Picture = getStreamFromResourceName(resourceName);
            }
            else if (name.ToLower().Contains("comercial start pro"))
            {
                ID = Guid.Parse(ProductsID.ComercialSPID);
                Name = ProductsID.GetProductName(ProductsID.ComercialSPID);
                resourceName = "QuabeTix.Backup.Schema.images.producto-comercial.png";
                Picture = getStreamFromResourceName(resourceName);
            }
            else if (name.ToLower().Contains("comercial"))
            {
                ID = Guid.Parse(ProductsID.ComercialID);
                Name = ProductsID.GetProductName(ProductsID.ComercialID);
                resourceName = "QuabeTix.Backup.Schema.images.producto-comercial.png";
                Picture = getStreamFromResourceName(resourceName);
            }
            else if (name.ToLower().Contains("nomina") || name.ToLower().Contains("nómina"))
            {
                ID = Guid.Parse(ProductsID.NominasID);
                Name = ProductsID.GetProductName(ProductsID.NominasID);
                resourceName = "QuabeTix.Backup.Schema.images.producto-nominas.png";
                Picture = getStreamFromResourceName(resourceName);
            }
            else if (name.ToLower().Contains("facturacion") || name.ToLower().Contains("factura"))
            {
                ID = Guid.Parse(ProductsID.FacturacionID);
                Name = ProductsID.GetProductName(ProductsID.FacturacionID);
                resourceName = "QuabeTix.Backup.Schema.images.britevex-facturacion.png";
                Picture = getStreamFromResourceName(resourceName);
            }
            else if (name.ToLower().Contains("adminpaq"))
            {
                ID = Guid.Parse(ProductsID.AdminPAQID);
                Name = ProductsID.GetProductName(ProductsID.AdminPAQID);
                resourceName = "QuabeTix.Backup.Schema.images.britevex-adminpaq.png";
                Picture = getStreamFromResourceName(resourceName);
            }
            else if (name.ToLower().Contains("add"))
            {
                ID = Guid.Parse(ProductsID.ADD);
                Name = ProductsID.GetProductName(ProductsID.ADD);
                resourceName = "QuabeTix.Backup.Schema.images.britevex-adminpaq.png";
                Picture = getStreamFromResourceName(resourceName);
            }
            else
            {
                throw new Exception("No es un producto válido");
            }
            // Companies is set only after a branch succeeds, so every constructed Product starts
            // with an empty, non-null list.
            this.Companies = new List<Company>();


        }

        #region Properties
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string ApplicationServerIP { get; set; }

        [DataMember]
        public string ApplicationServerDirectory { get; set; }

        [DataMember]
        public InstallationType InstallationType { get; set; }

        // Local Files
        [DataMember]
        public string DirectoryBase { get; set; }

        [DataMember]
        public string DataDirectory { get; set; }

        // SQL Server connection
        [DataMember]
        public string Server { get; set; }

        [DataMember]
        public string Instance { get; set; }

        [DataMember]
        public string User { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public bool IsEncryptedPassword { get; set; }

        [DataMember]
        public ConfigurationFileType ConfigurationFileType { get; set; }

        [DataMember]
        public string ConfigurationContentFile { get; set; }

        // Relations 
        [DataMember]
        public virtual List<Company> Companies { get; set; }

        #endregion

        #region Interface - NotMapped

        /// <summary>
        /// These display-only members are excluded from serialization by IgnoreDataMember and from
        /// database mapping by NotMapped. Picture, for example, does not survive a data-contract
        /// round trip.
        /// </summary>
        [IgnoreDataMember]
        [NotMapped]
        public byte[] Picture { get; set; }
        [IgnoreDataMember]
        [NotMapped]
        public bool ShowColumn { get; set; }

        [IgnoreDataMember]
        [NotMapped]
        public string AliasHeader { get; set; }

        [IgnoreDataMember]
        [NotMapped]
        public string ServerHeader { get; set; }

        [IgnoreDataMember]
        [NotMapped]
        public string rfcHeader { get; set; }

        [IgnoreDataMember]
        [NotMapped]
        public string CompaniesHeader { get; set; }

        #endregion
    }
}
