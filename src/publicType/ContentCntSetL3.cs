/*
 * Exposes an integer array of option selections as a bindable property, routing each assignment
 * through the shared notification helper.
 */
using Newtonsoft.Json;

namespace publicType
{
    public class ContentCntSetL3 : ViewModelBase
    {
        private int[] _OptSelectArray;
        public int[] OptSelectArray
        {
            get { return _OptSelectArray; }
            set
            {
                NotifyPropertyChangedExtension.MutateVerbose(this, ref _OptSelectArray, value, RaisePropertyChanged());
            }
        }
    }
}
