/*
 * Base class that raises INotifyPropertyChanged events for derived types and, on Dispose, detaches
 * every subscriber from PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Crowd.Alerting
{
    public partial class BaseNotify : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public BaseNotify()
        {
        }
        /// <summary>
        /// Virtual, so an override that skips the base call leaves subscribers attached.
        /// </summary>
        public virtual void Dispose()
        {
            ClearEvents();
        }

        /// <summary>
        /// Passes the event, sender and caller name to a SetProperty helper; CallerMemberName
        /// supplies the calling property's name when omitted.
        /// </summary>
        internal bool SetPropertyChanged<T>(ref T currentValue, T newValue, [CallerMemberName] string propertyName = "")
        {
            return SetProperty(PropertyChanged, this, ref currentValue, newValue, propertyName);
        }

        internal void SetPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void ClearEvents()
        {
            // Returning early on null avoids calling GetInvocationList on an event with no
            // subscribers.
            if (PropertyChanged == null) { return; }

            // The invocation list is a snapshot array, so removing handlers while looping over it
            // is allowed.
            foreach (var d in PropertyChanged.GetInvocationList())
                PropertyChanged -= (PropertyChangedEventHandler)d;
        }
    }
}
