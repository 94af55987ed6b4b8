/*
 * Holds a left and right level for one indexed meter, and raises PropertyChanged on each setter so
 * bound level displays refresh.
 */
using GalaSoft.MvvmLight;

namespace Models
{
    public class Meter : ObservableObject
    {
        private int index;
        private float left;
        private float right;

        public Meter()
        {
        }

        /// <summary>
        /// Copies the private fields of another Meter directly, so no notifications fire. There is
        /// no null check, so a null argument throws NullReferenceException.
        /// </summary>
        public Meter(Meter meter)
        {
            index = meter.index;
            left = meter.left;
            right = meter.right;
        }

        public int Index
        {
            get => index;
            set
            {
                index = value;
                RaisePropertyChanged(() => Index);
            }
        }

        public float Left
        {
            get => left;
            set
            {
                left = value;
                RaisePropertyChanged(() => Left);
            }
        }

        public float Right
        {
            get => right;
            set
            {
                right = value;
                RaisePropertyChanged(() => Right);
            }
        }
    }
}
