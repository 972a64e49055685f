/*
 * Names one rejected parameter and the reason it was rejected;
 * ParametersValidationProblemDetails.InvalidParams holds a list of these.
 */
using System;

namespace LanvoDor.ApiUtils.RFC7807Standard
{
    public class InvalidParams
    {
        public String Name { get; set; }
        public String Reason { get; set; }

        public InvalidParams() { }

        public InvalidParams(String name, String reason)
        {
            Name = name;
            Reason = reason;
        }
    }
}
