/*
 * Plain data holders for the general databases. DBGeneral carries one database's names, a backup
 * flag, schedule text, a limit string and two nullable sizes, so null is kept apart from zero.
 * DBGeneralDescription groups a list of them under a name and picture bytes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    public class DBGeneral
    {
        public string DataBase { get; set; }
        public string Empresas { get; set; }
        public string Usuarios { get; set; }
        public string Perfiles { get; set; }
        public bool GenerateBackup { get; set; }
        public string SchedulerDate { get; set; }
        public string BackupsLimitNumber { get; set; }
        public decimal? SizeCompanyDB { get; set; }
        public decimal? SizeADDDB { get; set; }
    }
    public class DBGeneralDescription
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public byte[] Picture { get; set; }

        [DataMember]
        public List<DBGeneral> dBGenerals { get; set; }
        public DBGeneralDescription()
        {

        }
    }
}
