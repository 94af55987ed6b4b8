/*
 * Contract to load AuthenticationInfo and save it, returning success as bool.
 */
using Models;

namespace DAL.Interfaces
{
    public interface IAuthenticationRepository
    {
        AuthenticationInfo GetAuthenticationInfo();
        bool SaveAuthenticationInfo(AuthenticationInfo info);
    }
}
