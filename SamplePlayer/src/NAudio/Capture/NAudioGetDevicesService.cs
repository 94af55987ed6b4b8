/*
 * Declares an empty service that holds no state and whose constructor does nothing.
 */
using NAudio.CoreAudioApi;
using System.Windows;
using Varispeed;
using NAudio.Wave;

namespace SamplePlayer.NAudio.Capture
{
    public class NAudioGetDevicesService
    {
        public NAudioGetDevicesService()
        {

        }
    }
}
