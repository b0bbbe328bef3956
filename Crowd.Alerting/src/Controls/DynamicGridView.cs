/*
 * A vertical ScrollView that lays out ItemsSource as a grid with ItemForRow columns, building one
 * view per item from ItemTemplate. Each time ItemsSource is set, ItemsChanged drops the current
 * content and builds a new Grid: equal-width columns, enough auto-height rows, then each item
 * placed left to right and top to bottom. Setting ItemTemplate or ItemForRow on its own does not
 * rebuild the grid.
 */
using System;
using System.Collections;
using Xamarin.Forms;

namespace Crowd.Alerting.Controls
{
    public class DynamicGridView : ScrollView
    {
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(DynamicGridView), default(DataTemplate), BindingMode.OneWay);

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
          nameof(ItemsSource), typeof(ICollection), typeof(DynamicGridView), default(ICollection), BindingMode.OneWay, propertyChanged: ItemsChanged);

        public static readonly BindableProperty ItemForRowProperty = BindableProperty.Create(
            nameof(ItemForRow), typeof(int), typeof(DynamicGridView), null, BindingMode.OneWay);

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public ICollection ItemsSource
        {
            get => (ICollection)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int ItemForRow
        {
            get => (int)GetValue(ItemForRowProperty);
            set => SetValue(ItemForRowProperty, value);
        }

        public DynamicGridView()
        {
            Orientation = ScrollOrientation.Vertical;
        }

        /// <summary>
        /// Accepts a template whose content is either a View or a ViewCell, and unwraps the cell's
        /// View. Without a template it returns null. The item becomes the view's BindingContext.
        /// </summary>
        protected virtual View ViewFor(object item)
        {
            View returnView = null;

            if (ItemTemplate != null)
            {
                var content = ItemTemplate.CreateContent();
                returnView = content is View ? content as View : ((ViewCell)content).View;
                returnView.BindingContext = item;
            }

            return returnView;
        }

        private static void ItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = bindable as DynamicGridView;

            if (self == null)
            {
                return;
            }

            ICollection value = (ICollection)newValue;

            // A null or empty source shows nothing.
            self.Content = null;
            if (value == null)
            {
                return;
            }

            if (value.Count == 0)
            {
                return;
            }

            Grid grid = new Grid();

            // A new ColumnDefinition defaults to a star width, so the columns split the width
            // equally.
            for (int rowItemIndex = 0; rowItemIndex < self.ItemForRow; rowItemIndex++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
            }

            // Rounds up so that a partly filled last row still gets a row: 7 items at 3 per row
            // give ceil(2.33) = 3 rows.
            double rowCount = Math.Ceiling((float)value.Count / (float)self.ItemForRow);

            for (int gridLine = 0; gridLine < rowCount; gridLine++)
            {
                grid.RowDefinitions?.Add(new RowDefinition { Height = GridLength.Auto });
            }

            int line = 0;

            foreach (var item in value)
            {
                // Add(view, left, top) takes the column first. With 3 per row, item 4 lands in
                // column 1, row 1.
                int column = line % self.ItemForRow;
                // Item 7 with 3 per row gives floor(7/3) = 2, which is the third row.
                int row = (int)Math.Floor((float)line / (float)self.ItemForRow);
                View newView = self.ViewFor(item);
                grid.Children?.Add(newView, column, row);
                // A single item spans every column, so it fills the full width instead of one
                // column.
                if (value.Count == 1)
                {
                    Grid.SetColumnSpan(newView, self.ItemForRow);
                }
                line++;
            }

            // Content is assigned only after the grid has been fully built.
            self.Content = grid;
        }
    }
}
