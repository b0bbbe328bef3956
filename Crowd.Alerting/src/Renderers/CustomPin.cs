/*
 * Pairs a map Pin with an Id and two strings CustomMap compares.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Crowd.Alerting.Renderers
{
    public class CustomPin
    {
        public Pin Pin { get; set; }
        public string Id { get; set; }
        public string b64PinImage { get; set; }
        public string pinReliability { get; set; }

    }

}
