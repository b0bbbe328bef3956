using System.Windows.Input;
using Xamarin.Forms;

namespace Crowd.Alerting.Controls
{
    /// <summary>
    /// Image that runs its Action command when tapped.
    /// </summary>
    public class ImageButton : Image
    {
        public static readonly BindableProperty ActionProperty = BindableProperty.Create(
            nameof(Action), typeof(ICommand), typeof(ImageButton), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ImageButton)bindable).tap.Command = (ICommand)newValue);

        readonly TapGestureRecognizer tap = new TapGestureRecognizer();

        public ICommand Action
        {
            get { return (ICommand)GetValue(ActionProperty); }
            set { SetValue(ActionProperty, value); }
        }

        public ImageButton()
        {
            // The tap goes to Action only once one is given.
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Action) && Action != null && !GestureRecognizers.Contains(tap))
                    GestureRecognizers.Add(tap);
            };
        }
    }
}
