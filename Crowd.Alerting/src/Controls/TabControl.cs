using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Crowd.Alerting.Controls
{
    /// <summary>
    /// Row of tabs, one equal column per item of ItemsSource, each built from ItemTemplate with
    /// the item as its BindingContext. Tapping a tab makes its item ItemSelected, and the boolean
    /// property named by SelectionIndicator is set on the selected item and cleared on the others.
    /// With IsButton the tabs only act as buttons: a tap does not change the selection.
    /// </summary>
    public class TabControl : Grid
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(TabControl), null,
            propertyChanged: (bindable, oldValue, newValue) => ((TabControl)bindable).ItemsSourceChanged(oldValue as IEnumerable, newValue as IEnumerable));

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(TabControl), null,
            propertyChanged: (bindable, oldValue, newValue) => ((TabControl)bindable).Populate());

        public static readonly BindableProperty ItemSelectedProperty = BindableProperty.Create(
            nameof(ItemSelected), typeof(object), typeof(TabControl), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((TabControl)bindable).MarkSelection());

        public static readonly BindableProperty SelectionIndicatorProperty = BindableProperty.Create(
            nameof(SelectionIndicator), typeof(string), typeof(TabControl), "IsSelected",
            propertyChanged: (bindable, oldValue, newValue) => ((TabControl)bindable).MarkSelection());

        public static readonly BindableProperty IsButtonProperty = BindableProperty.Create(
            nameof(IsButton), typeof(bool), typeof(TabControl), false);

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public object ItemSelected
        {
            get { return GetValue(ItemSelectedProperty); }
            set { SetValue(ItemSelectedProperty, value); }
        }

        public string SelectionIndicator
        {
            get { return (string)GetValue(SelectionIndicatorProperty); }
            set { SetValue(SelectionIndicatorProperty, value); }
        }

        public bool IsButton
        {
            get { return (bool)GetValue(IsButtonProperty); }
            set { SetValue(IsButtonProperty, value); }
        }

        public TabControl()
        {
            ColumnSpacing = 0;
            RowSpacing = 0;
        }

        void ItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= CollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += CollectionChanged;
            Populate();
            // The tab flagged by the indicator opens first, otherwise the first tab.
            var items = newValue?.Cast<object>().ToList();
            if (items != null && !items.Contains(ItemSelected))
                ItemSelected = items.FirstOrDefault(IsMarked) ?? items.FirstOrDefault();
        }

        void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Populate();
        }

        void Populate()
        {
            Children.Clear();
            ColumnDefinitions.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;
            var column = 0;
            foreach (var item in ItemsSource)
            {
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                var content = template.CreateContent();
                var view = content is ViewCell cell ? cell.View : content as View;
                if (view == null)
                    continue;
                view.BindingContext = item;
                var tap = new TapGestureRecognizer();
                tap.Tapped += (sender, e) =>
                {
                    if (!IsButton)
                        ItemSelected = item;
                };
                view.GestureRecognizers.Add(tap);
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                Children.Add(view, column++, 0);
            }
        }

        bool IsMarked(object item)
        {
            var property = string.IsNullOrEmpty(SelectionIndicator) ? null : item?.GetType().GetProperty(SelectionIndicator);
            return property != null && property.GetValue(item) is bool marked && marked;
        }

        void MarkSelection()
        {
            if (ItemsSource == null || string.IsNullOrEmpty(SelectionIndicator) || ItemSelected == null)
                return;
            foreach (var item in ItemsSource)
            {
                var property = item?.GetType().GetProperty(SelectionIndicator);
                if (property != null && property.PropertyType == typeof(bool) && property.CanWrite)
                    property.SetValue(item, Equals(item, ItemSelected));
            }
        }
    }
}
