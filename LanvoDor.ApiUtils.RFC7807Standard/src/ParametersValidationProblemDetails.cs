/*
 * Extends ProblemDetails with a list of per-parameter errors, taken either ready-made or converted
 * from DataAnnotations validation results; every constructor here leaves Detail null.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace LanvoDor.ApiUtils.RFC7807Standard
{
    public class ParametersValidationProblemDetails : ProblemDetails
    {
        public List<InvalidParams> InvalidParams { get; set; }

        public ParametersValidationProblemDetails()
        {
        }

        public ParametersValidationProblemDetails(string type, int status, string title, List<InvalidParams> invalidParams)
            : base(type, status, title, null)
        {
            InvalidParams = invalidParams;
        }

        public ParametersValidationProblemDetails(string type, int status, string title, List<ValidationResult> valResult)
            : base(type, status, title, null)
        {
            // Each result becomes one entry named after its first member name, or null when it
            // lists none; a result with members Email and Confirm gives the Name "Email".
            InvalidParams = valResult.Select(r => new InvalidParams(r.MemberNames.FirstOrDefault(), r.ErrorMessage)).ToList();
        }

        /// <summary>
        /// Reached only when an instance is passed, since four-argument calls bind to the overload
        /// above.
        /// </summary>
        public ParametersValidationProblemDetails(string type, int status, string title, List<InvalidParams> invalidParams, string instance = null)
            : base(type, status, title, null, instance)
        {
            InvalidParams = invalidParams;
        }
    }
}
