/*
 * Mutable company record combining identity, database and connection settings, backup scheduling
 * values, per-product detail objects and database sizes. GUIDDSL reads as an empty string when it
 * is unset or equal to Guid.Empty's text, and Clone returns a shallow copy.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    [DataContract]
    public class Company:BaseEntity, ICloneable
    {
        public Company() { }
        private string _guiddsl;
        /// <summary>
        /// The getter returns string.Empty for null or for Guid.Empty's text, compared
        /// case-insensitively. The stored value itself is never altered.
        /// </summary>
        public string GUIDDSL 
        {
            get 
            {
                if (_guiddsl != null)
                {
                    if ((_guiddsl.ToLower()) == Guid.Empty.ToString().ToLower()) return string.Empty;
                    return _guiddsl;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                _guiddsl = value;
            }
        }
        public string ModulosIntegrados { get; set; }
        public string VersionBDD { get; set; }
        public string RFC { get; set; }
        public string HomoClave { get; set; }
        public string FechaConstitucion { get; set; }
        public string Name { get; set; }
        public string Alias { get; set; }
        public string DirectoryBase { get; set; }
        public string ADDInterface { get; set; }
        public Boolean GenerateBackup { get; set; }
        public Guid ProductID { get; set; }
        public String DB_DocumentsMetadata { get; set; }
        public String DB_DocumentsContent { get; set; }
        public String DB_OthersMetadata { get; set; }
        public String DB_OthersContent { get; set; }

        public String Server { get; set; }
        public String Instance { get; set; }
        public String User { get; set; }
        public String Password { get; set; }
        /// <summary>
        /// The scheduling time and the backup limit are kept as strings, so callers must parse
        /// them.
        /// </summary>
        public String timeexecute { get; set; }
        public String backupsLimitNumber { get; set; }
        public Int32 IdParams { get; set; }
        public Byte[] Picture { get; set; }

        public ContaCompanyDetail ContaCompanyDtl { get; set; }
        public NominaCompanyDetail NominaCompanyDtl { get; set; }
        public PremiumCompanyDetail PremiumCompanyDtl { get; set; }
        public TimeSpan Hour { get; set; }
        /// <summary>
        /// Nullable, so a size can be absent rather than zero.
        /// </summary>
        public decimal? SizeCompanyDB { get; set; }
        public decimal? SizeADDDB { get; set; }

        /// <summary>
        /// MemberwiseClone copies fields one level deep. The clone shares the Picture array and the
        /// detail objects with the original, so changes to them affect both, while strings and
        /// value fields are independent.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
