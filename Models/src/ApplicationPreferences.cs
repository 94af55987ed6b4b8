/*
 * Plain settable holder for four integer bank and preset step settings, with no change
 * notification.
 */
namespace Models
{
    public class ApplicationPreferences
    {
        public int BankInc { get; set; }

        public int BankDec { get; set; }

        public int PresetInc { get; set; }

        public int PresetDec { get; set; }
    }

}
