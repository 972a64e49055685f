/*
 * Data shapes for per-product company detail reports. CompanyDetails holds one list per product
 * family. Each family's detail class carries company and version fields plus a list of record rows
 * and a list of extra details holding the machine value and, for some families, SQL versions.
 * Classes deriving from BaseEntity inherit an ID that serialization skips, while the others are
 * plain classes without one. No list is initialized here, so each stays null until assigned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations.Schema;

namespace QuabeTix.Backup.Schema
{
    /// <summary>
    /// Aggregate with one list per product family. Any list may be null until a caller fills it.
    /// </summary>
    public class CompanyDetails:BaseEntity
    {
        [DataMember]
        public List<ContaCompanyDetail> ContaCompanyDetailsList { get; set; }
        [DataMember]
        public List<NominaCompanyDetail> NominaCompanyDetailslist { get; set; }
        [DataMember]
        public List<PremiumCompanyDetail> PremiumCompanyDetailsList { get; set; }
        [DataMember]
        public List<FacturaCompanyDetail> FacturaCompanyDetailsList { get; set; }
        [DataMember]
        public List<AdminPAQCompanyDetail> AdminPAQCompanyDetailsList { get; set; }
        [DataMember]
        public List<BDGeneralesDetail> BDGeneralesDetailList { get; set; }
    }
    /// <summary>
    /// Detail for a general database: its name, SQL version and machine, with a list of
    /// BDMovimientos rows and a list of version and machine entries.
    /// </summary>
    public class BDGeneralesDetail
    {
        public String NameBDGeneral { get; set; }
        public String VersionSQL { get; set; }
        public String Equipo { get; set; }
        public List<BDMovimientos> BDMovimientos { get; set; }
        public List<BDGeneralsDetails> BDGeneralsDetails { get; set; }
    }
    /// <summary>
    /// Unlike the neighbouring company detail classes, this one has no ProductName or SQL version
    /// field.
    /// </summary>
    public class AdminPAQCompanyDetail
    {
        public string CompanyName { get; set; }
        public string Equipo { get; set; }
        public List<AdminPAQDetail> AdminPAQDetails { get; set; }
        public List<AdminPAQExtraDetails> AdminPAQExtraDetails { get; set; }
    }
    /// <summary>
    /// Company detail without a VersionSQLADD field, whose extra details carry only Equipo.
    /// </summary>
    public class FacturaCompanyDetail
    {
        public string CompanyName { get; set; }
        public string ProductName { get; set; }
        public string VersionSQL { get; set; }
        public string Equipo { get; set; }
        public List<FacturaDetail> FacturaDetails { get; set; }
        public List<FacturaExtraDetails> FacturaExtraDetails { get; set; }
    }
    /// <summary>
    /// Company detail that adds the Cuenta, Nombre and UltimaConciliacion string fields, plus three
    /// lists: ContaDetails rows, ConciliacionesList and ContaExtraDetails.
    /// </summary>
    public class ContaCompanyDetail : BaseEntity
    {
        [DataMember]
        public string CompanyName { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public string Cuenta { get; set; }
        [DataMember]
        public string Nombre { get; set; }
        [DataMember]
        public string UltimaConciliacion { get; set; }
        [DataMember]
        public string VersionSQL { get; set; }
        [DataMember]
        public string VersionSQLADD { get; set; }
        [DataMember]
        public string Equipo { get; set; }
        /// <summary>
        /// Virtual, so a derived type can override how the rows are supplied.
        /// </summary>
        [DataMember]
        public virtual List<ContaDetails> ContaDetails { get; set; }
        [DataMember]
        public List<Conciliaciones> ConciliacionesList { get; set; }
        [DataMember]
        public List<ContaExtraDetails> ContaExtraDetails { get; set; }
    }
    /// <summary>
    /// Each of Usuarios, Perfiles and Empresas is a single string, not a collection.
    /// </summary>
    public class BDMovimientos : BaseEntity
    {
        [DataMember]
        public string Usuarios { get; set; }
        [DataMember]
        public string Perfiles { get; set; }
        [DataMember]
        public string Empresas { get; set; }
    }
    public class ContaExtraDetails:BaseEntity
    {
        [DataMember]
        public string VersionSQLADD { get; set; }
        [DataMember]
        public string VersionSQL { get; set; }
        [DataMember]
        public string Equipo { get; set; }
    }
    public class BDGeneralsDetails:BaseEntity
    {
        [DataMember]
        public string VersionSQL { get; set; }
        [DataMember]
        public string Equipo { get; set; }
    }
    /// <summary>
    /// Unlike the other extra-detail classes, this one and the next carry only Equipo and have no
    /// inherited ID.
    /// </summary>
    public class FacturaExtraDetails
    {
        public string Equipo { get; set; }
    }
    public class AdminPAQExtraDetails
    {
        public string Equipo { get; set; }
    }
    /// <summary>
    /// Company detail with NominaDetails rows and NominasExtraDetails entries for SQL versions and
    /// the machine value.
    /// </summary>
    public class NominaCompanyDetail : BaseEntity
    {
        [DataMember]
        public string CompanyName { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public string VersionSQL { get; set; }
        [DataMember]
        public string VersionSQLADD { get; set; }
        [DataMember]
        public string Equipo { get; set; }
        [DataMember]
        public List<NominaDetails> NominaDetails { get; set; }
        [DataMember]
        public List<NominasExtraDetails> NominasExtraDetails { get; set; }
    }
    /// <summary>
    /// One row per Periodo, with its label and NumeroPeriodo. Numeric totals are doubles and
    /// FechaInicio and FechaFin are strings, so any parsing or rounding is left to callers.
    /// </summary>
    public class NominaDetails : BaseEntity
    {
        [DataMember]
        public string Periodo { get; set; }
        [DataMember]
        public int NumeroPeriodo { get; set; }
        [DataMember]
        public double TotalPercepciones { get; set; }
        [DataMember]
        public double Gravado { get; set; }
        [DataMember]
        public double Excento { get; set; }
        [DataMember]
        public double TotalDeducciones { get; set; }
        [DataMember]
        public string FechaInicio { get; set; }
        [DataMember]
        public string FechaFin { get; set; }
        [DataMember]
        public double TotalPagar { get; set; }
    }
    public class NominasExtraDetails : BaseEntity
    {
        [DataMember]
        public string VersionSQLADD { get; set; }
        [DataMember]
        public string VersionSQL { get; set; }
        [DataMember]
        public string Equipo { get; set; }
    }
    /// <summary>
    /// Same layout as NominaCompanyDetail, with PremiumDetails rows in place of NominaDetails.
    /// </summary>
    public class PremiumCompanyDetail : BaseEntity
    {
        [DataMember]
        public string CompanyName { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public string VersionSQL { get; set; }
        [DataMember]
        public string VersionSQLADD { get; set; }
        [DataMember]
        public string Equipo { get; set; }
        [DataMember]
        public List<PremiumDetails> PremiumDetails { get; set; }
        [DataMember]
        public List<PremiumExtraDetails> PremiumExtraDetails { get; set; }
    }
    public class PremiumExtraDetails : BaseEntity
    {
        [DataMember]
        public string VersionSQLADD { get; set; }
        [DataMember]
        public string VersionSQL { get; set; }
        [DataMember]
        public string Equipo { get; set; }
    }
    /// <summary>
    /// One row in which Folio is a double and FechaDocumento and TimeStamp are strings, so callers
    /// convert them as needed.
    /// </summary>
    public class PremiumDetails : BaseEntity
    {
        [DataMember]
        public string FechaDocumento { get; set; }
        [DataMember]
        public string TimeStamp { get; set; }
        [DataMember]
        public string Concepto { get; set; }
        [DataMember]
        public string Serie { get; set; }
        [DataMember]
        public double Folio { get; set; }
        [DataMember]
        public string RFC { get; set; }
        [DataMember]
        public string RazonSocial { get; set; }
        [DataMember]
        public double TotalDocumento { get; set; }
        [DataMember]
        public string Estatus { get; set; }
        [DataMember]
        public string Observaciones { get; set; }
    }
}
