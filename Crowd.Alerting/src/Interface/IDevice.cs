/*
 * Declares device queries (scale, permissions, version, model) and a setter for the badge number.
 */
using System;

namespace Crowd.Alerting.Interface
{
    public interface IDevice
    {
        int Scale();
        bool PushAuthenticated();
        bool PositionAuthenticated();
        string Version();
        string Model();
        void SetBadgeNumber(int number);
    }
}
