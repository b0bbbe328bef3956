/*
 * Lays out a flat collection as a vertically scrolling grid with ItemForRow columns. Assigning
 * ItemsSource fires ItemsChanged, which inflates one cell per element through the overridable
 * ViewFor. It places the cells row by row into a single Grid inside a StackLayout and makes that
 * the new Content. The template and column count are read only at that moment, so they need to be
 * set before ItemsSource.
 */
using System;
using System.Collections;
using Xamarin.Forms;

namespace Crowd.Alerting.Controls
{
	public class GridView : ScrollView
    {
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(GridView), null);
		public DataTemplate ItemTemplate
		{
			get { return (DataTemplate)GetValue(ItemTemplateProperty); }
			set { SetValue(ItemTemplateProperty, value); }
		}

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(ICollection), typeof(GridView), null, propertyChanged: ItemsChanged);
        public ICollection ItemsSource
		{
			get { return (ICollection)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public static readonly BindableProperty ItemForRowProperty =
			BindableProperty.Create(nameof(ItemForRow), typeof(int), typeof(GridView), null);
        public int ItemForRow
		{
			get { return (int)GetValue(ItemForRowProperty); }
			set { SetValue(ItemForRowProperty, value); }
		}

        public GridView()
        {
			Orientation = ScrollOrientation.Vertical;
        }

		/// <summary>
		/// Builds one cell from ItemTemplate, accepting a View or unwrapping a ViewCell, and binds
		/// it to the item. Returns null when no template is set.
		/// </summary>
		protected virtual View ViewFor(object item)
		{
			View view = null;
			if (ItemTemplate != null)
			{
				var content = ItemTemplate.CreateContent();
                view = (content is View) ? content as View : (content as ViewCell).View;
				view.BindingContext = item;
			}
            return view;
		}

        static void ItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            GridView grid;
            if ((grid = bindable as GridView) == null)
            {
                return;
            }

            var stack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // A null or empty source returns early and leaves the current Content untouched.
            ICollection items;
			if ((items = (ICollection)newValue) == null)
            {
                return;
            }

            if (items.Count == 0)
            {
                return;
            }

            var _grid = new Grid();

    		//Create Rows and Columns
            for (int i = 0; i < grid.ItemForRow; i++)
        	{
            	_grid.ColumnDefinitions.Add(new ColumnDefinition());
        	}

            // Rounded up so the last partial row gets a definition. For example, 10 items over 4
            // columns give Ceiling(2.5) = 3 auto-height rows.
            double numberOfRows = Math.Ceiling((float)items.Count / (float)grid.ItemForRow);
			
			for (int i = 0; i < numberOfRows; i++)
        	{
            	_grid.RowDefinitions?.Add(new RowDefinition { Height = GridLength.Auto });
            }

            int n = 0;
            foreach (var item in items)
            {
				// Placement is row-major: item 6 with 4 columns goes to column 6 % 4 = 2, row
				// Floor(6 / 4) = 1.
				var column = n % grid.ItemForRow;
				var row = (int)Math.Floor((float)n / (float)grid.ItemForRow);
				_grid.Children?.Add(grid.ViewFor(item), column, row);
				n++;
            }

            stack.Children.Add(_grid);

            grid.Content = stack;
        }
    }
}
