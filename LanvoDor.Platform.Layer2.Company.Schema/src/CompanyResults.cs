/*
 * Holds one row of company instance data as settable properties: the instance with its resource,
 * service and application, plus status and inactivation details.
 */
using System;

namespace LanvoDor.Platform.Layer2.Company.Schema
{
    public class CompanyResults
    {
        public Guid InstanceID { get; set; }

        public Guid ResourceID { get; set; }

        public Guid ServiceID { get; set; }

        public string ServiceName { get; set; }

        public string InstanceName { get; set; }

        public Guid AppID { get; set; }

        public string AppName { get; set; }

        public string RFC { get; set; }

        public int StatusID { get; set; }

        /// <summary>
        /// These three fields and RemainingDays are nullable, so null means no value was set.
        /// </summary>
        public DateTime? InactiveDate { get; set; }

        public Guid? InactiveIdentityID { get; set; }

        public string InactiveIdentityName { get; set; }

        public int? RemainingDays { get; set; }
    }
}
