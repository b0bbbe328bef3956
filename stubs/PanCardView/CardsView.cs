// Stand-in for PanCardView (CardsView), not served; the XAML names the assembly PanCardView.
// CardsView shows one item of ItemsSource at a time, built from ItemTemplate; SelectedIndex says
// which, and a swipe (the phone host's move) changes it. CarouselView is the carousel flavour of it.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace PanCardView
{
    public class CardsView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CardsView), null,
            propertyChanged: (b, o, n) => ((CardsView)b).OnItemsSourceChanged(o as INotifyCollectionChanged, n as INotifyCollectionChanged));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CardsView), null,
            propertyChanged: (b, o, n) => ((CardsView)b).ShowCurrent());
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CardsView), 0,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((CardsView)b).ShowCurrent());
        public static readonly BindableProperty IsCyclicalProperty = BindableProperty.Create(nameof(IsCyclical), typeof(bool), typeof(CardsView), false);
        public static readonly BindableProperty IsOnlyForwardDirectionProperty = BindableProperty.Create(nameof(IsOnlyForwardDirection), typeof(bool), typeof(CardsView), false);
        public static readonly BindableProperty IsPanInteractionEnabledProperty = BindableProperty.Create(nameof(IsPanInteractionEnabled), typeof(bool), typeof(CardsView), true);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public bool IsCyclical
        {
            get => (bool)GetValue(IsCyclicalProperty);
            set => SetValue(IsCyclicalProperty, value);
        }

        public bool IsOnlyForwardDirection
        {
            get => (bool)GetValue(IsOnlyForwardDirectionProperty);
            set => SetValue(IsOnlyForwardDirectionProperty, value);
        }

        public bool IsPanInteractionEnabled
        {
            get => (bool)GetValue(IsPanInteractionEnabledProperty);
            set => SetValue(IsPanInteractionEnabledProperty, value);
        }

        public object SelectedItem => Items.ElementAtOrDefault(SelectedIndex);

        object[] Items => ItemsSource?.Cast<object>().ToArray() ?? new object[0];

        /// <summary>A pan by the user: to the next card (forward) or the previous one.</summary>
        public bool Swipe(bool forward)
        {
            var count = Items.Length;
            if (!IsPanInteractionEnabled || count == 0 || (!forward && IsOnlyForwardDirection))
                return false;
            var index = SelectedIndex + (forward ? 1 : -1);
            if (index < 0 || index >= count)
            {
                if (!IsCyclical)
                    return false;
                index = (index + count) % count;
            }
            SelectedIndex = index;
            return true;
        }

        void OnItemsSourceChanged(INotifyCollectionChanged oldItems, INotifyCollectionChanged newItems)
        {
            if (oldItems != null)
                oldItems.CollectionChanged -= OnItemsChanged;
            if (newItems != null)
                newItems.CollectionChanged += OnItemsChanged;
            ShowCurrent();
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowCurrent();

        void ShowCurrent()
        {
            var item = SelectedItem;
            if (item == null || ItemTemplate == null)
            {
                Content = null;
                return;
            }
            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            var view = template.CreateContent() as View;
            if (view != null)
                view.BindingContext = item;
            Content = view;
        }
    }

    public class CarouselView : CardsView
    {
    }
}

namespace PanCardView.Controls
{
    /// <summary>The dots under a CardsView, one per item, the current one marked.</summary>
    public class IndicatorsControl : Label
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(IndicatorsControl), 0,
            propertyChanged: (b, o, n) => ((IndicatorsControl)b).Draw());
        public static readonly BindableProperty ItemsCountProperty = BindableProperty.Create(nameof(ItemsCount), typeof(int), typeof(IndicatorsControl), 0,
            propertyChanged: (b, o, n) => ((IndicatorsControl)b).Draw());

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public int ItemsCount
        {
            get => (int)GetValue(ItemsCountProperty);
            set => SetValue(ItemsCountProperty, value);
        }

        void Draw()
        {
            Text = string.Concat(Enumerable.Range(0, ItemsCount).Select(i => i == SelectedIndex ? "●" : "○"));
        }
    }
}

namespace PanCardView.Processors
{
    /// <summary>Moves the cards of a CardsView as the user pans (named by the app's usings only).</summary>
    public interface ICardProcessor
    {
        void HandlePanChanged(View view, double xPos);
    }
}
