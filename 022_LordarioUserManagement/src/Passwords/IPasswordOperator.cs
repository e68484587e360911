/*
 * Contract for producing salts and encoding passwords with a salt.
 */
namespace Lordario.UserManagement.Passwords
{
    public interface IPasswordOperator
    {
        void Dispose();
        string EncodePassword(string password, string salt);
        string GenerateSalt();
    }
}
