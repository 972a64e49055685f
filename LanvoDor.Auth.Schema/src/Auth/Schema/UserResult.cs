/*
 * Plain holder for a user's ID, email and names, with no logic.
 */
using System;

namespace LanvoDor.Auth.Schema
{
    public class UserResult
    {
        public Guid ID { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string SecondLastName { get; set; }
    }
}
