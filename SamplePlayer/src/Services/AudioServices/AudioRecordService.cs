/*
 * Monitors a soundcard's input, records it into a fixed working folder and drives level meters.
 * The constructor does all setup in order: it builds the working Source, makes sure its folder
 * exists, gets a Recorder for the soundcard and that Source, starts input monitoring, then starts
 * the meter timer, which reads from the same Recorder. After that, OnRecordStateChanged starts or
 * stops writing to disk. StopMeter and StartMeters pause and restart the meters without touching
 * monitoring.
 */
using System;
using System.IO;

using Models;
using SamplePlayer.Services.IOServices;
using SamplePlayer.Services.SoundcardServices;

using SamplePlayer.NAudio.Capture;
using SamplePlayer.Timers;
using static EW.Enums;

namespace SamplePlayer.Services.AudioServices
{
    public class AudioRecordService : IDisposable
    {
        /// <summary>
        /// Shared by the monitor, the meter timer and every take; StartRecording rewrites its
        /// details before each recording.
        /// </summary>
        private Recorder _recorder;
        private Source _workingSource;
        private Soundcard _soundcard;

        /// <summary>
        /// Created with the service so that monitoring can start inside the constructor; it also
        /// performs Record and Stop.
        /// </summary>
        private NAudioRecordService recordService_NAudio = new NAudioRecordService();

        private CreateFolderService createFolderService;

        private FileService fileService;
        private MeterTimer meterTimer;

        private Meter _meter;

        public AudioRecordService(Soundcard soundcard, Meter meter)
        {
            _soundcard = soundcard;
            _meter = meter;

            // Create Source
            _workingSource = new Source
            {
                SaveName = "~EW_Working",
                SaveExtension = "wav",
                SaveToFolder = @"C:\EW_WorkingFolder"
            };

            // The folder check below runs on every construction, so the working folder need not
            // exist beforehand, and an existing folder is left as it is.
            createFolderService = new CreateFolderService();
            fileService = new FileService();

            // Create the folder to save file IF it does not exist
            if (!Directory.Exists(_workingSource.SaveToFolder))
                createFolderService.CreateFolder(_workingSource.SaveToFolder);

            // Get the _recorder for monitoring
            NAudioGetRecorderService getRecorder_NAudio = new NAudioGetRecorderService();
            // The recorder must exist before monitoring and the meter timer start, because both
            // are handed this same instance.
            _recorder = getRecorder_NAudio.GetRecorder(_soundcard, _workingSource);

            // Start monitoring the _recorder
            recordService_NAudio.StartRecordMonitor(_recorder);

            // Start the Meter Timer
            meterTimer = new MeterTimer(_meter, _recorder);
        }

        /// <summary>
        /// A true state starts a take and false stops it; the start's error code is returned.
        /// Other RECORD_TYPE values do nothing, and so does a call after Dispose has cleared
        /// _workingSource; both return NO_ERROR.
        /// </summary>
        public Errors.Errors.ERR OnRecordStateChanged(bool state, RECORD_TYPE record_type)
        {
            if (_workingSource == null)
                return Errors.Errors.ERR.NO_ERROR;

            if (record_type == RECORD_TYPE.SOURCE)
            {
                Errors.Errors.ERR err = Errors.Errors.ERR.NO_ERROR;

                if (state == true)
                    err = StartRecording();
                else
                    StopRecording();
                return err;
            }
            return Errors.Errors.ERR.NO_ERROR;
        }

        private Errors.Errors.ERR StartRecording()
        {
            // FileExistCheck gets the folder, base name and extension, and returns the name
            // without extension that this take uses; the extension is appended again below.
            string fileName = fileService.FileExistCheck(_workingSource.SaveToFolder, _workingSource.SaveName, _workingSource.SaveExtension);

            _recorder.details.FileName = (fileName + "." + _workingSource.SaveExtension);
            _recorder.details.FileExtension = _workingSource.SaveExtension;
            _recorder.details.SampleRate = _workingSource.SampleRate;
            _recorder.details.BitsPerSample = _workingSource.Bit_wav;
            _recorder.details.BitRate_MPEG = _workingSource.BitRate_MPEG;

            // Build the 'full' file path for screen display
            string SaveFilePath = _workingSource.SaveToFolder + @"\" + fileName + "." + _workingSource.SaveExtension;
            // FilePath joins folder, name and extension with a backslash. For example, a returned
            // name of ~EW_Working gives C:\EW_WorkingFolder\~EW_Working.wav.
            _recorder.details.FilePath = SaveFilePath;
            _recorder.details.FolderPath = _workingSource.SaveToFolder;

            // Time stamp
            _recorder.details.TimeStamp_Record = DateTime.Now;

            _recorder.details.Channel_mode = _workingSource.ChannelMode;

            // Every detail above must be set before this call, because Record reads them from the
            // recorder; its error code is the method's result.
            return recordService_NAudio.Record(_recorder);
        }

        private void StopRecording()
        {
            recordService_NAudio.Stop();
        }

        /// <summary>
        /// Stops only the meter timer while monitoring keeps running; StartMeters later builds a
        /// new timer on the same meter and recorder.
        /// </summary>
        public void StopMeter()
        {
            meterTimer.StopTimer();
        }

        public void StartMeters()
        {
            // The previous timer is released so only one polls the recorder.
            meterTimer?.Dispose();
            meterTimer = new MeterTimer(_meter, _recorder);
        }

        #region IDisposable Support

        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Only the meter timer and the NAudio record service are disposed; the other fields are
        /// just released. disposedValue makes repeat calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (meterTimer != null)
                    {
                        meterTimer.Dispose();
                        meterTimer = null;
                    }
                    if (recordService_NAudio != null)
                    {
                        recordService_NAudio.Dispose();
                        recordService_NAudio = null;
                    }
                    if (_recorder != null)
                        _recorder = null;

                    if (_workingSource != null)
                        _workingSource = null;

                    if (_soundcard != null)
                        _soundcard = null;

                    if (createFolderService != null)
                        createFolderService = null;

                    if (fileService != null)
                        fileService = null;

                    if (_meter != null)
                        _meter = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support
    }
}
