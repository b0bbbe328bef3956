/*
 * Event data carrying the map Position reported by CustomMap.OnTap.
 */
using System;
using Xamarin.Forms.Maps;

namespace Crowd.Alerting.Renderers
{
    public class TapEventArgs : EventArgs
    {
        public Position Position { get; set; }
    }
}
