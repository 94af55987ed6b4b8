/*
 * Sets MVVM Light's SimpleIoc as the common service locator, registers MainViewModel in it and
 * exposes that instance as Main.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace Models.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<MainViewModel>();

        }

        public MainViewModel Main
        {
            get
            {
                // SimpleIoc creates the instance on first request and returns that same instance
                // on later calls.
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public static void Cleanup()
        {
            
        }
    }
}
