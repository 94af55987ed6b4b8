/*
 * Runs ffmpeg.exe from a given folder as a child process with its standard input redirected, so
 * raw audio bytes can be streamed to it as they are captured. The constructor starts the process
 * at once. Data writes each block to the process input, and Close flushes and closes that input to
 * mark end of input, then releases the Process object.
 */
using static EW.Enums;
using SamplePlayer.Services.IOServices;
using System;
using System.Diagnostics;
using System.IO;

namespace SamplePlayer.NAudio.Capture
{
    public class CaptureProcess : IDisposable
    {
        private Process process;
        private bool disposedValue;

        /// <summary>
        /// Raw byte stream of the child's standard input, set once the process starts and cleared
        /// by Close.
        /// </summary>
        public Stream ffmpegIn;
        public CaptureProcess( string inputArgs, string outputArgs, string programFolder)
        {
            StartProcess(inputArgs, outputArgs, programFolder);
        }

        public void StartProcess(string inputArgs, string outputArgs, string programFolder)
        {
            // The executable path is programFolder plus ffmpeg.exe, and the arguments are the
            // input and output argument strings joined by one space. Shell execution must be off
            // for input redirection to work.
            process = new Process()
            {
                StartInfo =
                {
                FileName = programFolder + @"\ffmpeg.exe",
                Arguments = inputArgs + " " + outputArgs,
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true

                }
            };
            // Without EnableRaisingEvents the Process class never raises Exited.
            process.EnableRaisingEvents = true;
            process.Exited += new EventHandler(ProcessExited);
            process.Start();
            // The base stream is used so binary samples pass through unchanged rather than through
            // the text writer.
            ffmpegIn = process.StandardInput.BaseStream;

        }

        public void Data(byte[] readBuffer)
        {
            ffmpegIn.Write(readBuffer, 0, readBuffer.Length);
        }

        public void StopProcess()
        {
        }

        private void ProcessExited(object sender, EventArgs e)
        {
            try
            {
                new FileService();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closing the input tells ffmpeg no more data will arrive so it can finish the file.
        /// Errors are swallowed so Dispose still runs.
        /// </summary>
        public void Close()
        {
            try
            {
                ffmpegIn.Flush();
                ffmpegIn.Close();
                ffmpegIn = null;
            }
            catch (Exception)
            {
            }
            Dispose();
        }

        /// <summary>
        /// Disposing the Process object releases its handle; it does not end the child process.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (process != null)
                    {
                        process.Dispose();
                        process = null;
                    }
                }
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
