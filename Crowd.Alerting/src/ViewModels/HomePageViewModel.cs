namespace Crowd.Alerting.ViewModels
{
    /// <summary>
    /// View model of HomePage and FullScreenImagePage; the pages read everything else from
    /// Settings and Session.
    /// </summary>
    public class HomePageViewModel : BaseViewModel
    {
    }
}
