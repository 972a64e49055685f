namespace LanvoDor.Security.Policy.Schema
{
    public class PolicyEnums
    {
        /// <summary>
        /// These numeric values are what Policy's int ID fields hold, so keep them stable.
        /// </summary>
        public enum Category { common = 1, Identity = 2, Licensing = 3, Security = 4, Storage = 5, Test = 6, tracking = 7, Queue = 8 }

        public enum ExpressionType { Linq = 1, Regular = 2, Formula = 3 }

        public enum PolicyType { OnlyEvaluate = 1, Result = 2 }

        public enum Status { Active = 1, Inactive = 2 }
    }
}
