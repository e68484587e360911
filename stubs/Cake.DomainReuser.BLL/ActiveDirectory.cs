// Stand-in for the CAKE domain layer's Active Directory part (assembly Cake.DomainReuser.BLL):
// the rule that lets a directory group sign in, and the user look-ups. Active Directory is a
// sign-in service that can't be had here: the directory finds no user. Written from the callers
// in ProxyManager (011).
using System;
using System.Collections.Generic;

namespace Cake.DomainReuser.BLL
{
    /// <summary>Members of Group in Domain may sign in.</summary>
    public class ADRule
    {
        public string Domain { get; set; }

        public string Group { get; set; }
    }

    public partial class UsersRepository
    {
        /// <summary>The account the program runs under.</summary>
        public static string GetCurrentUser()
        {
            return Environment.UserName;
        }

        public static string GetComputerName()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// The directory groups ("Domain\Group") of a directory user whose password is right, or
        /// null when the directory has no such user. No directory is reachable here: always null.
        /// </summary>
        public static IList<string> GetActiveDirectoryUserGroups(string userName, string password)
        {
            return null;
        }
    }
}
