/*
 * Builds diagonal two-stop gradient brushes that serve as colours. Each gradient runs from the
 * top-left corner to the bottom-right corner of the area it paints. Every call returns a new brush
 * that isn't frozen, so a caller can change it without affecting brushes returned by other calls.
 */
using GalaSoft.MvvmLight.Ioc;
using SamplePlayer.Services.SystemServices;
using System.Windows.Media;

namespace SamplePlayer.Services.BrushServices
{
    public class BrushService
    {
        /// <summary>
        /// The second stop sits at offset 0.5, so yellow blends into goldenrod over the first half
        /// of the diagonal and goldenrod fills the rest solid.
        /// </summary>
        public LinearGradientBrush GradientGoldenRod()
        {
            LinearGradientBrush lgb = new LinearGradientBrush();
            lgb.StartPoint = new System.Windows.Point(0, 0);
            lgb.EndPoint = new System.Windows.Point(1, 1);
            GradientStop gs1 = new GradientStop();
            gs1.Color = Colors.Yellow;
            gs1.Offset = 0.0;
            lgb.GradientStops.Add(gs1);

            GradientStop gs2 = new GradientStop();
            gs2.Color = Colors.Goldenrod;
            gs2.Offset = 0.5;
            lgb.GradientStops.Add(gs2);

            return lgb;
        }
        /// <summary>
        /// Same geometry and stops as GradientGoldenRod, from yellow to orange.
        /// </summary>
        public LinearGradientBrush GradientOrange()
        {
            LinearGradientBrush lgb = new LinearGradientBrush();
            lgb.StartPoint = new System.Windows.Point(0, 0);
            lgb.EndPoint = new System.Windows.Point(1, 1);
            GradientStop gs1 = new GradientStop();
            gs1.Color = Colors.Yellow;
            gs1.Offset = 0.0;
            lgb.GradientStops.Add(gs1);

            GradientStop gs2 = new GradientStop();
            gs2.Color = Colors.Orange;
            gs2.Offset = 0.5;
            lgb.GradientStops.Add(gs2);

            return lgb;
        }
        /// <summary>
        /// Light green blends to light sea green by the middle, which then fills the second half.
        /// </summary>
        public LinearGradientBrush GradientLightGreen()
        {
            LinearGradientBrush lgb = new LinearGradientBrush();
            lgb.StartPoint = new System.Windows.Point(0, 0);
            lgb.EndPoint = new System.Windows.Point(1, 1);
            GradientStop gs1 = new GradientStop();
            gs1.Color = Colors.LightGreen;
            gs1.Offset = 0.0;
            lgb.GradientStops.Add(gs1);

            GradientStop gs2 = new GradientStop();
            gs2.Color = Colors.LightSeaGreen;
            gs2.Offset = 0.5;
            lgb.GradientStops.Add(gs2);

            return lgb;
        }
        /// <summary>
        /// Light coral blends to orange red by the middle, using the same geometry as the others.
        /// </summary>
        public LinearGradientBrush GradientLightRed()
        {
            LinearGradientBrush lgb = new LinearGradientBrush();
            lgb.StartPoint = new System.Windows.Point(0, 0);
            lgb.EndPoint = new System.Windows.Point(1, 1);
            GradientStop gs1 = new GradientStop();
            gs1.Color = Colors.LightCoral;
            gs1.Offset = 0.0;
            lgb.GradientStops.Add(gs1);

            GradientStop gs2 = new GradientStop();
            gs2.Color = Colors.OrangeRed;
            gs2.Offset = 0.5;
            lgb.GradientStops.Add(gs2);

            return lgb;
        }
        /// <summary>
        /// Uses the same yellow and orange stops at 0 and 0.5 as GradientOrange.
        /// </summary>
        public LinearGradientBrush GradientBlack()
        {
            LinearGradientBrush lgb = new LinearGradientBrush();
            lgb.StartPoint = new System.Windows.Point(0, 0);
            lgb.EndPoint = new System.Windows.Point(1, 1);
            GradientStop gs1 = new GradientStop();
            gs1.Color = Colors.Yellow;
            gs1.Offset = 0.0;
            lgb.GradientStops.Add(gs1);

            GradientStop gs2 = new GradientStop();
            gs2.Color = Colors.Orange;
            gs2.Offset = 0.5;
            lgb.GradientStops.Add(gs2);

            return lgb;
        }
    }
}
