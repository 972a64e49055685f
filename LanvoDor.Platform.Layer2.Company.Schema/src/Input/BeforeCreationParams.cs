/*
 * Carries the RFC, name and license service checked before a company is created; the
 * three-argument constructor copies its arguments into the properties.
 */
using System;

namespace LanvoDor.Platform.Layer2.Company.Schema.Input
{
    public class BeforeCreationParams
    {
        public string RFC { get; set; }

        public string Name { get; set; }

        public Guid LicenseServiceID { get; set; }

        public BeforeCreationParams()
        {
        }

        public BeforeCreationParams(string rfc, string name, Guid licenseServiceid)
        {
            RFC = rfc;
            Name = name;
            LicenseServiceID = licenseServiceid;
        }
    }
}
