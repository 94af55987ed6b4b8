/*
 * Points CommonServiceLocator at MVVM Light's SimpleIoc container and registers MainViewModel, so
 * views that bind to Main get the instance the container resolves.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace SamplePlayer.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// <para>
    /// See http://www.mvvmlight.net
    /// </para>
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // Must run before Main is read, because ServiceLocator.Current has no provider until
            // this call; SimpleIoc hands back one cached instance per type, so every binding
            // shares the same MainViewModel.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<MainViewModel>();
        }

        /// <summary>
        /// Gets the Main property.
        /// </summary>
        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        /// <summary>
        /// Cleans up all the resources.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
