/*
 * Groups data for one view: a product list with a single product name, and a company alias with a
 * company details list and a single CompanyDetails.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace QuabeTix.Backup.Schema
{
    public class InterfaceSchema
    {
        public List<Product> ProductsList { get; set; }
        public string productName { get; set; }
        public string companyAlias { get; set; }
        public List<CompanyDetails> CompaniesDetailsList { get; set; }
        public CompanyDetails CompanyDetails { get; set; }

    }

}
