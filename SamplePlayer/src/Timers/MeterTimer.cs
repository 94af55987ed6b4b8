/*
 * Polls meter levels on a DispatcherTimer every 100 milliseconds, starting as soon as it is
 * constructed. Each tick passes the held meter and recorder to MeterService.GetLevels and keeps
 * the meter it returns for the next tick. Dispose stops the timer and clears the meter reference
 * that the tick handler checks before doing any work.
 */
using SamplePlayer.Services.MeterServices;
using System;
using System.Windows.Threading;

namespace SamplePlayer.Timers
{
    /// <summary>
    /// Summary description for MeterTimer
    /// </summary>
    public class MeterTimer : IDisposable
    {
        DispatcherTimer tmrMeters = new DispatcherTimer();
        MeterService meterService;
        Models.Meter _meter;
        Models.Recorder _recorder;

        public MeterTimer(Models.Meter meter, Models.Recorder recorder)
        {
            this._meter = meter;
            this._recorder = recorder;
            this.meterService = new MeterService();
            this.StartTimer();
        }

        public void StartTimer()
        {
            // Each call attaches the handler again, so calling StartTimer after StopTimer makes
            // every tick run MetersTimer_Tick once per StartTimer call made.
            this.tmrMeters.Tick += new EventHandler(MetersTimer_Tick);
            this.tmrMeters.Interval = new TimeSpan(0, 0, 0, 0, 100); // Set the delay to 100 milliseconds.
            this.tmrMeters.Start();
        }

        void MetersTimer_Tick(object sender, EventArgs e)
        {
            if (_meter != null)
            {
                // Replacing _meter with the returned object means the next tick works on whatever
                // GetLevels hands back; a null return skips all later polling.
                _meter = this.meterService.GetLevels(_meter, _recorder);
            }
        }

        public void StopTimer()
        {
            this.tmrMeters.Stop();
        }

        #region IDisposable Support

        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    //Kill off our timers!
                    if (tmrMeters != null)
                    {
                        tmrMeters.Stop();

                        // Once this field is null, StartTimer and StopTimer throw, so neither may
                        // be called after Dispose.
                        tmrMeters = null;
                    }

                    //Set those objects to null!
                    if (_meter != null)
                        _meter = null;

                    if (_recorder != null)
                        _recorder = null;

                    if(meterService != null)
                    {
                        meterService = null;
                    }
                }

                disposedValue = true;
            }
        }
       
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
           GC.SuppressFinalize(this);
        }
        #endregion
    }
}
