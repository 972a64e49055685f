/*
 * Holds the single-letter prefixes that GetVoucherType matches case-insensitively against a
 * voucher's type attribute, and the enum it returns.
 */
namespace QuabeTix.DynamicUtils
{
    public class VoucherTypeConstant
    {
        public const string INCOME_KEY = "i";
        public const string OUTCOME_KEY = "e";
        public const string PAYROLL_KEY = "n";
        public const string PAYMENT_KEY = "p";
    }

    public enum VoucherTypeEnum
    {
        Income = 1,
        Outcome = 2,
        Payroll = 3,
        Payment = 4,
        /// <summary>
        /// Returned when the type attribute starts with none of the four prefixes.
        /// </summary>
        Other = 5
    }
}
