/*
 * Contract to load the selected Soundcard and save it, returning bool.
 */
using Models;

namespace DAL.Interfaces
{
    public interface ISoundcardRepository
    {
        Soundcard GetSelectedSoundcard();
        bool SaveSelectedSoundcard(Soundcard Soundcard);
    }
}
