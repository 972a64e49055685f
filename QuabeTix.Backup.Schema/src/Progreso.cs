/*
 * Data shapes for licensed apps. Each App carries service and license IDs, role and expiry flags,
 * activation and expiration dates, and a list of Feature entries. Each Feature has a limit, an
 * applied amount and an unlimited flag.
 */
using System;
using System.Collections.Generic;

namespace QuabeTix.Backup.Schema
{
    public class Feature
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public double Limit { get; set; }
        public double Applied { get; set; }
        public bool Unlimited { get; set; }
    }

    public class App
    {
        public string AppID { get; set; }
        public string AppName { get; set; }
        public string ServiceID { get; set; }
        public string ServiceName { get; set; }
        public string LicenseServiceID { get; set; }
        public bool HasManagerRole { get; set; }
        public bool IsExpired { get; set; }
        public bool IsMainAppService { get; set; }
        public DateTime ExpirationDate { get; set; }
        public DateTime ActivationDate { get; set; }
        public List<Feature> Features { get; set; }
    }
}
