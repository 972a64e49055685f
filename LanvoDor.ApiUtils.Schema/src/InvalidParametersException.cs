/*
 * Exception whose message is "Invalid" followed by the object name, carrying the failed validation
 * results, or null when none are given.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LanvoDor.ApiUtils.Schema
{
    public class InvalidParametersException : Exception
    {
        public List<ValidationResult> ValidationResult { get; set; }

        public InvalidParametersException(string objName, List<ValidationResult> validations = null) : base($"Invalid {objName}")
        {
            this.ValidationResult = validations;
        }
    }
}
