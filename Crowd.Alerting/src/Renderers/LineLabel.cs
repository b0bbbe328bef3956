/*
 * Subclass of Label that declares no members of its own.
 */
using Xamarin.Forms;

namespace Crowd.Alerting.Renderers
{
    public class LineLabel : Label
    {
    }
}
