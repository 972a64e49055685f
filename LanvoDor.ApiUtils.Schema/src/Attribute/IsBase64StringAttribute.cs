/*
 * Checks during data-annotation validation that a property holds a string that
 * Convert.FromBase64String accepts. A null or empty value fails as a required field unless
 * AllowEmptyStrings is true, in which case it passes. Otherwise decoding is attempted, and a
 * FormatException becomes an error that names the property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LanvoDor.ApiUtils.Schema.Attribute
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class IsBase64StringAttribute : ValidationAttribute
    {
        private const string ERRORMESSAGE = "must be a base 64 string.";

        public bool AllowEmptyStrings { get; set; } = false;

        public IsBase64StringAttribute() : base() { }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // A non-string value becomes null here, so it is treated like an empty string.
            string tmpValue = value as string;

            if (!this.AllowEmptyStrings && string.IsNullOrEmpty(tmpValue))
                return new ValidationResult($"The {validationContext.DisplayName} field is required.", new List<string> { validationContext.DisplayName });

            // Reached with an empty value only when AllowEmptyStrings is true; null means success.
            if (string.IsNullOrEmpty(tmpValue))
                return null;

            try
            {
                // The decoded bytes are discarded; only whether decoding throws matters.
                byte[] x = Convert.FromBase64String(tmpValue);
            }
            catch (FormatException)
            {
                return new ValidationResult($"{validationContext.DisplayName} must be a base 64 string.", new List<string> { validationContext.DisplayName });
            }

            return null;
        }
    }
}
