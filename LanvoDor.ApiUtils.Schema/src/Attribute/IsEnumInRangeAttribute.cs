using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LanvoDor.ApiUtils.Schema.Attribute
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class IsEnumInRangeAttribute : ValidationAttribute
    {
        private const string ERRORMESSAGE = "is not in range.";

        public bool AllowEmptyStrings { get; set; } = false;

        public IsEnumInRangeAttribute() : base() { }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // a null value is not checked here; a number cast to the enum
            // that matches no named member fails here.
            if (value == null)
                return ValidationResult.Success;
            if (!Enum.IsDefined(value.GetType(), value))
                return new ValidationResult($"{validationContext.DisplayName} is not in range.", new List<string> { validationContext.DisplayName });

            return null;
        }
    }
}
