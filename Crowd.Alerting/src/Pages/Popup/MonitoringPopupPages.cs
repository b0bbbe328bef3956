using Xamarin.Forms;

namespace Crowd.Alerting.Pages.Popup
{
    /// <summary>
    /// Popup page choosing the gender filter of a monitoring setup (MonitoringSetupPage holds one).
    /// </summary>
    public class FilterGenderPopupPage : ContentPage
    {
    }

    /// <summary>
    /// Popup page choosing the age range of a monitoring setup (MonitoringSetupPage holds one).
    /// </summary>
    public class RangeAgePopupPage : ContentPage
    {
    }

    /// <summary>
    /// Popup page asking for the permissions a monitoring setup needs (MonitoringSetupPage holds
    /// one).
    /// </summary>
    public class PermissionsPopupPage : ContentPage
    {
    }
}
