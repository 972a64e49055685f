/*
 * One key and value pair, both marked Required for validation.
 */
using System.ComponentModel.DataAnnotations;

namespace LanvoDor.Session.Schema
{
    public class AttributeParams
    {
        [Required]
        public string Key;

        [Required]
        public string Value;
    }
}
