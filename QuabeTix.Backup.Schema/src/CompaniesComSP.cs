/*
 * Plain record of a business entity's ID, official name and RFC.
 */
using System;

namespace QuabeTix.Backup.Schema
{
    public class CompaniesComSP
    {
        public String BusinessEntityID { get; set; }
        public String OfficialName { get; set; }
        public String RFC { get; set; }
    }
}
