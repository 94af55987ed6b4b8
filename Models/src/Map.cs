/*
 * Plain settable pairing of a MIDI value with an owner ID.
 */
namespace Models
{
    public class Map
    {
        public int MIDIValue { get; set; }
        public long ownerID { get; set; }
    }
}
