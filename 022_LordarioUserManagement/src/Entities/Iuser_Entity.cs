/*
 * Storage contract for one user record: credentials as password and salt strings, the role as a
 * plain int and three DateTimeOffset timestamps.
 */
using System;
namespace Lordario.UserManagement.Entities
{
    public interface Iuser_entity
    {
        DateTimeOffset creation_date
        {
            get;
            set;
        }

        string email
        {
            get;
            set;
        }

        DateTimeOffset last_activity_date
        {
            get;
            set;
        }

        DateTimeOffset last_login_date
        {
            get;
            set;
        }

        /// <summary>
        /// The data source looks up roles and filters user lists by this key, not by username.
        /// </summary>
        string partition_key
        {
            get;
            set;
        }

        string password
        {
            get;
            set;
        }

        int role
        {
            get;
            set;
        }

        string salt
        {
            get;
            set;
        }

        string username
        {
            get;
            set;
        }
    }
}
