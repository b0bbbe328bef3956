/*
 * Declares starting, stopping and requesting location, with results raised through the
 * LocationUpdated event.
 */
using System;

namespace Crowd.Alerting.Interface
{
    public interface ILocationManager
    {
        event EventHandler<LocationResult> LocationUpdated;
        void StartStopTracking(bool startTracking);
        void StartStopTrackingBackground();
        void RequestLocation();
    }
}
