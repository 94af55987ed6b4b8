/*
 * Reads the current peak levels from the recording device's meter into a Meter object for display.
 * The first read that throws shows one error box and latches StoppedOnError. After that, every
 * call hands back the meter it was given, unchanged.
 */
using Models;
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Windows;

namespace SamplePlayer.Services.MeterServices
{
    class MeterService
    {
        #region Properties
        private float capturedMeterValue_L, capturedMeterValue_R;
        public bool StoppedOnError = false;
        #endregion

        #region Constructors
        public MeterService() : base()
        {
        }
        #endregion

        #region Methods
        public Meter GetMeter()
        {
            return new Meter();
        }
        /// <summary>
        /// Copies the peak values of channels 0 and 1 into Left and Right; a device with one meter
        /// channel shows channel 0 on both. It returns null when the recorder, its device or the
        /// device's meter is missing, unlike the error path, which returns the meter as given.
        /// </summary>
        public Meter GetLevels(Meter meter, Recorder recorder)
        {
            if (StoppedOnError ) { return meter; }
            try
            {
                if (recorder == null) { return null; }
                if (recorder.MMDevice == null) { return null; }
                if (recorder.MMDevice.AudioMeterInformation == null) {  return null; }

                capturedMeterValue_L = recorder.MMDevice.AudioMeterInformation.PeakValues[0];
                capturedMeterValue_R = recorder.MMDevice.AudioMeterInformation.PeakValues.Count > 1 ? recorder.MMDevice.AudioMeterInformation.PeakValues[1] : capturedMeterValue_L;
                meter.Left = capturedMeterValue_L;
                meter.Right = capturedMeterValue_R;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Errors occured on the selected soundcard.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                // Nothing in this class clears this flag, so every later call returns before
                // touching the device.
                StoppedOnError = true;
                Console.WriteLine(ex);
            }
            return meter;
        }
        #endregion

        #region Events
        #endregion
    }
}
