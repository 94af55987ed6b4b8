/*
 * Empty view model that ViewModelLocator registers and serves as Main.
 */
using GalaSoft.MvvmLight;

namespace Models.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        public MainViewModel()
        {
            
        }
    }
}
