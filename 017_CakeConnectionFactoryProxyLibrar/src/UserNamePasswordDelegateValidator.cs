/*
 * Adapts a userName and password predicate into a WCF UserNamePasswordValidator. A null user name
 * or password throws ArgumentNullException, the predicate runs under a lock on the delegate, and a
 * false result throws SecurityTokenException.
 */
using System;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;

namespace Cake.ConnectionFactory.Proxy.Library.Service
{
    public sealed class UserNamePasswordDelegateValidator : UserNamePasswordValidator
    {
        readonly Func<string, string, bool> _validation;
        public UserNamePasswordDelegateValidator(Func<string, string, bool> validation)
        {
            _validation = validation;
        }
        public override void Validate(string userName, string password)
        {
            bool result = false;

            if (userName == null || password == null)
            {
                throw new ArgumentNullException();
            }

            lock (this._validation)
            {
                result = this._validation != null && this._validation(userName, password);
            }

            if (!result)
            {
               // The same message covers an unknown user name and a wrong password.
               throw new SecurityTokenException("Unknown Username or Password");
            }
        }
    }
}
