using System;
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    /// <summary>
    /// One document of an AdminPAQ company, read from its dBase files.
    /// </summary>
    public class AdminPAQDetail
    {
        public string Id { get; set; }
        public string Serie { get; set; }
        public int Folio { get; set; }
        public DateTime Fecha { get; set; }
        public string Nombre { get; set; }
        public string Estatus { get; set; }
        public string Total { get; set; }
        public string Documento { get; set; }
    }
    /// <summary>
    /// One document of an invoicing company, read from its dBase files.
    /// </summary>
    public class FacturaDetail
    {
        public string Id { get; set; }
        public string Serie { get; set; }
        public int Folio { get; set; }
        public DateTime Fecha { get; set; }
        public string Nombre { get; set; }
        public string Estatus { get; set; }
        public string Total { get; set; }
        public string Documento { get; set; }
    }
    /// <summary>
    /// One accounting entry (póliza) of a company.
    /// </summary>
    public class ContaDetails : BaseEntity
    {
        [DataMember]
        public int Ejercicio { get; set; }
        [DataMember]
        public string Fecha { get; set; }
        [DataMember]
        public int Periodo { get; set; }
        [DataMember]
        public string Tipo { get; set; }
        [DataMember]
        public int Numero { get; set; }
        [DataMember]
        public string Concepto { get; set; }
        [DataMember]
        public string Sistema { get; set; }
    }
    /// <summary>
    /// Last bank reconciliation of an account.
    /// </summary>
    public class Conciliaciones : BaseEntity
    {
        [DataMember]
        public string Cuenta { get; set; }
        [DataMember]
        public string Nombre { get; set; }
        [DataMember]
        public string UltimaConciliacion { get; set; }
    }
    /// <summary>
    /// One company database of Comercial Start/Pro as the product lists it: DBEngine "1" is an
    /// Access file at DataSource, any other a SQL Server catalog.
    /// </summary>
    public class ComercialSPDB
    {
        public string DBEngine { get; set; }
        public string DataSource { get; set; }
        public string InitialCatalog { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
    }
    /// <summary>
    /// Entry of CompanyModel's list; nothing reads or writes its members yet.
    /// </summary>
    [DataContract]
    public class CompanyInfo
    {
    }
}
