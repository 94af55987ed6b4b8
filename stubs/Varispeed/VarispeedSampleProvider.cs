/*
 * Stand-in for the outside Varispeed library, which no package registry serves: only the members
 * that AudioPlaybackManagerService calls. It hands the real work to the SoundTouch library through
 * SoundTouch's C interface: PlaybackPitch is SoundTouch's rate (pitch and speed together) and
 * PlaybackTempo its tempo (speed alone). On Windows the SoundTouch C interface DLL sits beside the
 * program as SoundTouchDll.dll; on Debian it is libSoundTouchDll.so (libsoundtouch-dev).
 */
using System;
using System.Runtime.InteropServices;
using NAudio.Wave;
using Varispeed.SoundTouch;

namespace Varispeed
{
    public class VarispeedSampleProvider : ISampleProvider, IDisposable
    {
        private readonly ISampleProvider source;
        private readonly float[] readBuffer;
        private readonly float[] receiveBuffer;
        private IntPtr handle;
        private bool sourceEnded;

        public VarispeedSampleProvider(ISampleProvider source, int readDurationMilliseconds, SoundTouchProfile profile)
        {
            this.source = source;
            int channels = source.WaveFormat.Channels;
            int frames = source.WaveFormat.SampleRate * readDurationMilliseconds / 1000;
            readBuffer = new float[frames * channels];
            receiveBuffer = new float[frames * channels];
            handle = SoundTouchNative.soundtouch_createInstance();
            SoundTouchNative.soundtouch_setChannels(handle, (uint)channels);
            SoundTouchNative.soundtouch_setSampleRate(handle, (uint)source.WaveFormat.SampleRate);
            profile.Apply(handle);
        }

        public WaveFormat WaveFormat => source.WaveFormat;

        public float PlaybackPitch
        {
            set { SoundTouchNative.soundtouch_setRate(handle, value); }
        }

        public float PlaybackTempo
        {
            set { SoundTouchNative.soundtouch_setTempo(handle, value); }
        }

        public int Read(float[] buffer, int offset, int count)
        {
            int channels = WaveFormat.Channels;
            int written = 0;
            while (written < count)
            {
                int wanted = Math.Min((count - written) / channels, receiveBuffer.Length / channels);
                if (wanted == 0) break;
                int received = (int)SoundTouchNative.soundtouch_receiveSamples(handle, receiveBuffer, (uint)wanted);
                if (received > 0)
                {
                    Array.Copy(receiveBuffer, 0, buffer, offset + written, received * channels);
                    written += received * channels;
                    continue;
                }
                if (sourceEnded) break;
                int read = source.Read(readBuffer, 0, readBuffer.Length);
                if (read > 0)
                {
                    SoundTouchNative.soundtouch_putSamples(handle, readBuffer, (uint)(read / channels));
                }
                else
                {
                    // The source is done: push out what SoundTouch still holds.
                    SoundTouchNative.soundtouch_flush(handle);
                    sourceEnded = true;
                }
            }
            return written;
        }

        public void Dispose()
        {
            if (handle != IntPtr.Zero)
            {
                SoundTouchNative.soundtouch_destroyInstance(handle);
                handle = IntPtr.Zero;
            }
        }
    }
}

namespace Varispeed.SoundTouch
{
    public class SoundTouchProfile
    {
        private readonly bool speech;
        private readonly bool useAntiAliasFilter;
        private readonly bool useQuickSeek;

        public SoundTouchProfile(bool speech, bool useAntiAliasFilter, bool useQuickSeek)
        {
            this.speech = speech;
            this.useAntiAliasFilter = useAntiAliasFilter;
            this.useQuickSeek = useQuickSeek;
        }

        internal void Apply(IntPtr handle)
        {
            SoundTouchNative.soundtouch_setSetting(handle, SoundTouchNative.SETTING_USE_AA_FILTER, useAntiAliasFilter ? 1 : 0);
            SoundTouchNative.soundtouch_setSetting(handle, SoundTouchNative.SETTING_USE_QUICKSEEK, useQuickSeek ? 1 : 0);
            if (speech)
            {
                // Shorter processing windows suit speech better than SoundTouch's music defaults.
                SoundTouchNative.soundtouch_setSetting(handle, SoundTouchNative.SETTING_SEQUENCE_MS, 40);
                SoundTouchNative.soundtouch_setSetting(handle, SoundTouchNative.SETTING_SEEKWINDOW_MS, 15);
                SoundTouchNative.soundtouch_setSetting(handle, SoundTouchNative.SETTING_OVERLAP_MS, 8);
            }
        }
    }

    internal static class SoundTouchNative
    {
        private const string Library = "SoundTouchDll";
        internal const int SETTING_USE_AA_FILTER = 0;
        internal const int SETTING_USE_QUICKSEEK = 2;
        internal const int SETTING_SEQUENCE_MS = 3;
        internal const int SETTING_SEEKWINDOW_MS = 4;
        internal const int SETTING_OVERLAP_MS = 5;

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr soundtouch_createInstance();
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void soundtouch_destroyInstance(IntPtr handle);
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void soundtouch_setRate(IntPtr handle, float newRate);
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void soundtouch_setTempo(IntPtr handle, float newTempo);
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void soundtouch_setChannels(IntPtr handle, uint numChannels);
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void soundtouch_setSampleRate(IntPtr handle, uint sampleRate);
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void soundtouch_flush(IntPtr handle);
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void soundtouch_putSamples(IntPtr handle, float[] samples, uint numSamples);
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint soundtouch_receiveSamples(IntPtr handle, float[] outBuffer, uint maxSamples);
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int soundtouch_setSetting(IntPtr handle, int settingId, int value);
    }
}
