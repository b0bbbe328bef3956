using Xamarin.Forms;

namespace Crowd.Alerting.Controls
{
    /// <summary>
    /// Entry drawn without the platform's border or underline (a platform renderer removes it).
    /// </summary>
    public class FlatEntry : Entry
    {
    }
}
