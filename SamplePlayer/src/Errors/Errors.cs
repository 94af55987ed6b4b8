/*
 * Error codes for recording; NO_ERROR, value 0, means nothing failed.
 */
namespace SamplePlayer.Errors
{
    public class Errors
    {
        public enum ERR : int
        {
            NO_ERROR,
            RECORD_DEVICE_NOT_FOUND,
            RECORD_GENERAL_ERROR
        }
    }
}
