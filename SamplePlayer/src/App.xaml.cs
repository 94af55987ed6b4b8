/*
 * Sets explicit shutdown mode, so closing windows never ends the application unless code calls
 * Shutdown.
 */
using System.Windows;
using GalaSoft.MvvmLight.Threading;

namespace SamplePlayer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;
        }
    }
}
