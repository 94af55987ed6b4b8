/*
 * Contract to register a serial number and key, returning a Registration; also declares Dispose.
 */
using Models;

namespace DAL.Interfaces
{
    public interface IRegisterRepository
    {
        Registration Register(string serialNumber, string registrationKey);
        void Dispose();
    }
}
