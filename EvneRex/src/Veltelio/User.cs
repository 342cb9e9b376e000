/*
 * Holds a user's id, username, full name and email address; the constructor sets all four, and
 * each stays publicly settable, so the class is sealed but not immutable.
 */
using System;

namespace Veltelio
{
    public sealed class User
    {
        public User(Guid id, string username, string fullName, string emailAddress)
        {
            Id = id;
            Username = username;
            FullName = fullName;
            EmailAddress = emailAddress;
        }

        public Guid Id { get; set; }

        public string Username { get; set; }

        public string FullName { get; set; }

        public string EmailAddress { get; set; }
    }
    
}
