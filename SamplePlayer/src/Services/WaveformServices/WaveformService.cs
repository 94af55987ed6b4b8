/*
 * Draws a sample's stereo waveform into two 50-pixel-high bitmaps saved beside the audio file, and
 * loads such images back for WPF display. RenderWaveform_lines reads the audio with NAudio one
 * twentieth of a second at a time and turns each block's peak into a vertical pair of points per
 * channel. BuildWaveforms draws those points and saves them to the paths from GetWaveformPaths,
 * which FilesExist also uses to check that both images are present. CancelDrawingWaveform sets a
 * flag that the read loop checks before each block.
 */
using Models;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Media.Imaging;

namespace SamplePlayer.Services.WaveformServices
{
    public class WaveformService : IWaveformService
    {
        AudioFileReader reader;
        bool IsCanceled;

        public WaveformService()
        {
        }

        public bool FilesExist(string SampleLocation)
        {
            
            // Checked before GetWaveformPaths, which returns null for an empty path and would
            // otherwise be indexed here.
            if (SampleLocation == "") { return false; }

            string[] paths = GetWaveformPaths(SampleLocation);

            if(paths[0] == null || paths[1] == null) { return false; }

            if (!System.IO.File.Exists(paths[0]) || !System.IO.File.Exists(paths[1])) { return false; }

            return true;
        }

        public void BuildWaveforms(string SampleLocation)
        {

            // Get the waveform lines
            WaveformLine lines = RenderWaveform_lines(SampleLocation);

            // The early returns in RenderWaveform_lines hand back a fresh WaveformLine without
            // assigning Left or Right, and then nothing is drawn or saved.
            if(lines.Left == null || lines.Right == null) { return; }

            // Create a bitmap to hold the Left channel
            Bitmap img_left = new Bitmap(lines.Left.Count/ 2, 50, PixelFormat.Format32bppArgb);
            // Create a Graphics object out of the bitmap and clear it
            Graphics graphics_left = Graphics.FromImage(img_left);
            graphics_left.Clear(Color.SteelBlue);

            // Create a bitmap to hold the Right channel
            Bitmap img_right = new Bitmap(lines.Right.Count/ 2, 50, PixelFormat.Format32bppArgb);
            // Create a Graphics object out of the bitmap and clear it
            Graphics graphics_right = Graphics.FromImage(img_right);
            graphics_right.Clear(Color.SteelBlue);

            // Create Pen for drawing Left Channel
            Pen linePen_left = new Pen(Color.Blue);
            // Create Pen for drawing Right Channel
            Pen linePen_right = new Pen(Color.Red);

            // Draw the waveline lists for Left and Right
            graphics_left.DrawLines(linePen_left, lines.Left.ToArray());
            graphics_right.DrawLines(linePen_right, lines.Right.ToArray());

            //save the graphics (image) to a file
            string[] paths = GetWaveformPaths(SampleLocation);

            img_left.Save(paths[0], ImageFormat.Bmp);
            img_right.Save(paths[1], ImageFormat.Bmp);

            if(img_left != null) { img_left.Dispose(); }
            if (img_right != null) { img_right.Dispose(); }
            if (linePen_left != null) { linePen_left.Dispose(); }
            if (linePen_right != null) { linePen_right.Dispose(); }
        }

        public string[] GetWaveformPaths(string SampleLocation)
        {
            // An empty location yields null rather than an array, so callers must check before
            // indexing.
            if(SampleLocation == "") { return null;  }


            string directory = System.IO.Path.GetDirectoryName(SampleLocation);

            // For example Samples\kick.wav gives Samples\kick_L.bmp and Samples\kick_R.bmp; only
            // the extension is dropped from the name.
            string filePath_Left = System.IO.Path.GetFileNameWithoutExtension(SampleLocation) + "_L" + ".bmp";
            string filePath_Right = System.IO.Path.GetFileNameWithoutExtension(SampleLocation) + "_R" + ".bmp";


            string[] AbsolutePaths_Left = { directory, filePath_Left };
            string[] AbsolutePaths_Right = { directory, filePath_Right };

            string[] returnPaths = { System.IO.Path.Combine(AbsolutePaths_Left), System.IO.Path.Combine(AbsolutePaths_Right) };

            return returnPaths;
        }

        public WaveformLine RenderWaveform_lines(string sampleLocation)
        {

            WaveformLine renderedWaveform = new WaveformLine();

            List<System.Drawing.Point> waveformLeftPoints = new List<System.Drawing.Point>();
            List<System.Drawing.Point> waveformRightPoints = new List<System.Drawing.Point>();

            // A missing file returns a WaveformLine with no lists assigned, which BuildWaveforms
            // treats as nothing to draw.
            if (!System.IO.File.Exists(sampleLocation))
            {
                return renderedWaveform;
            }

            // A cancel ends only the render it reached, so each render starts uncancelled.
            IsCanceled = false;
            int xPosition = 0;
            // The centre line of the 50-pixel-high image; a peak of 1.0 reaches from y 50 up to y
            // 0.
            int yOffsetPosition = 25;

            try
            {
                using (reader = new AudioFileReader(sampleLocation))
                {

                    double soundLength = reader.TotalTime.TotalMilliseconds;
                    var frameLength = 0;

                    try
                    {
                        // Interleaved floats for one twentieth of a second, rounded down to whole
                        // pairs: 44100 Hz stereo gives 88200 / 20 = 4410 values per read (44100 Hz
                        // mono 2204), and each read becomes one x column.
                        frameLength = (reader.WaveFormat.SampleRate * reader.WaveFormat.Channels) / 40 * 2;
                    }
                    catch (Exception)
                    {
                        throw;
                    }


                    float[] frameContainer = new float[frameLength];
                    float[] frameContainerLeft = new float[frameLength];
                    float[] frameContainerRight = new float[frameLength];

                    int samplesRead = 0;

                    do
                    {
                        // A cancelled render returns an empty WaveformLine; the next render clears
                        // the flag again.
                        if (IsCanceled)
                        {
                            return new WaveformLine();
                        }
                        try
                        {
                            // Read returns how many floats it filled; 0 at end of file ends the
                            // loop, and a read error returns an empty result.
                            samplesRead = reader.Read(frameContainer, 0, frameLength);
                        }
                        catch (Exception error)
                        {
                            string str = error.ToString();
                            return new WaveformLine();
                        }

                        if (samplesRead > 0)
                        {

                            for (int i = 0; i < frameLength; i += 2)
                            {

                                frameContainerLeft[i / 2] = frameContainer[i];
                                frameContainerRight[i / 2] = frameContainer[i + 1];
                            }

                            var maxLeft = frameContainerLeft.Take((samplesRead + 1) / 2).Max();
                            var maxRight = frameContainerRight.Take((samplesRead + 1) / 2).Max();

                            // Each block becomes a vertical stroke at xPosition: a peak of 0.5
                            // gives (int)(0.5 * 25) = 12, so the points sit at y 37 and y 13
                            // around the centre 25.
                            waveformLeftPoints.Add(new System.Drawing.Point(xPosition, yOffsetPosition + (int)(maxLeft * yOffsetPosition)));
                            waveformLeftPoints.Add(new System.Drawing.Point(xPosition, yOffsetPosition - (int)(maxLeft * yOffsetPosition)));
                            waveformRightPoints.Add(new System.Drawing.Point(xPosition, yOffsetPosition + (int)(maxRight * yOffsetPosition)));
                            waveformRightPoints.Add(new System.Drawing.Point(xPosition, yOffsetPosition - (int)(maxRight * yOffsetPosition)));

                            xPosition += 1;
                        }


                    } while (samplesRead > 0 && !IsCanceled);

                    if (IsCanceled)
                    {
                        return new WaveformLine();
                    }

                    renderedWaveform.Left = waveformLeftPoints;
                    renderedWaveform.Right = waveformRightPoints;
                }


                return renderedWaveform;
            }
            catch (Exception)
            {
                // Any failure while opening or reading the file, such as an unsupported format,
                // yields an empty WaveformLine instead of an exception.
                return new WaveformLine();
            }
        }

        public void CancelDrawingWaveform()
        {
            // The loop in RenderWaveform_lines reads this flag before each block, so a render in
            // progress stops at its next block boundary.
            IsCanceled = true;
        }

        public BitmapImage GetBitmapImageFromFile(string filePath)
        {
            BitmapImage bitmapImage = new BitmapImage();

            try
            {
                var stream = System.IO.File.OpenRead(filePath);
                bitmapImage.BeginInit();
                // OnLoad decodes the whole image during EndInit, which lets the stream be closed
                // right afterwards without the bitmap file staying open.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = stream;
                bitmapImage.EndInit();
                stream.Close();
                stream.Dispose();
            }
            catch (Exception)
            {
            }

            // On any failure this is the BitmapImage created above, left uninitialised rather than
            // null.
            return bitmapImage;
        }
    }
}
