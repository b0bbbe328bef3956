using System.Collections.Generic;
using System.ComponentModel;

namespace Crowd.Alerting
{
    public partial class BaseNotify
    {
        /// <summary>
        /// Stores the value and raises PropertyChanged through the given handler, only when the
        /// value actually changes.
        /// </summary>
        public static bool SetProperty<T>(PropertyChangedEventHandler handler, object sender, ref T currentValue, T newValue, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(currentValue, newValue))
                return false;

            currentValue = newValue;
            handler?.Invoke(sender, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
