/*
 * Lays out a grouped collection as a vertically scrolling list in which each group shows a header
 * view followed by a grid of its members. Assigning ItemsSource fires ItemsChanged. It treats
 * every element of the source as an ICollection and builds the header from HeaderTemplate and the
 * member cells from ItemTemplate, through the overridable ViewForHeader and ViewFor. It stacks all
 * of them in one StackLayout that replaces Content. The templates and ItemForRow are read only at
 * that moment, so they need to be set before ItemsSource.
 */
using System;
using System.Collections;
using Xamarin.Forms;

namespace Crowd.Alerting.Controls
{
	public class GridItemView : ScrollView
    {
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(GridItemView), null);
		public DataTemplate ItemTemplate
		{
			get { return (DataTemplate)GetValue(ItemTemplateProperty); }
			set { SetValue(ItemTemplateProperty, value); }
		}

        public static readonly BindableProperty HeaderTemplateProperty =
            BindableProperty.Create(nameof(HeaderTemplate), typeof(DataTemplate), typeof(GridItemView), null);
        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(ICollection), typeof(GridItemView), null, propertyChanged: ItemsChanged);
        public ICollection ItemsSource
		{
			get { return (ICollection)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public static readonly BindableProperty ItemForRowProperty =
			BindableProperty.Create(nameof(ItemForRow), typeof(int), typeof(GridItemView), null);
        /// <summary>
        /// Sets the column count of each group's grid. Changing it alone does not rebuild the
        /// layout, since only ItemsSource has a change callback.
        /// </summary>
        public int ItemForRow
		{
			get { return (int)GetValue(ItemForRowProperty); }
			set { SetValue(ItemForRowProperty, value); }
		}

        public GridItemView()
        {
            Orientation = ScrollOrientation.Vertical;
        }

		/// <summary>
		/// Inflates ItemTemplate for one member and binds it to that member. The template may yield
		/// a View, or a ViewCell whose View is unwrapped. Returns null when no ItemTemplate is set.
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

        /// <summary>
        /// Inflates HeaderTemplate the same way ViewFor does, with the whole group as the binding
        /// context.
        /// </summary>
        protected virtual View ViewForHeader(object item)
        {
            View view = null;
            if (HeaderTemplate != null)
            {
                var content = HeaderTemplate.CreateContent();
                view = (content is View) ? content as View : (content as ViewCell).View;
                view.BindingContext = item;
            }
            return view;
        }

        static void ItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            GridItemView grid;
            if ((grid = bindable as GridItemView) == null)
            {
                return;
            }

            var stack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // A null or empty source returns before Content is assigned, so the layout built
            // earlier stays on screen.
            ICollection items;
            if ((items = (ICollection)newValue) == null)
            {
                return;
            }

            if (items.Count == 0)
            {
                return;
            }

            foreach (var item in items)
            {
                // The header comes first, then the group element is cast to ICollection to
                // enumerate its members.
                stack.Children.Add(grid.ViewForHeader(item));
                var _grid = new Grid();
                for (int i = 0; i < grid.ItemForRow; i++)
                {
                    _grid.ColumnDefinitions.Add(new ColumnDefinition());
                }

                // Rows are rounded up so a partial last row still gets a definition. For example,
                // 7 members with ItemForRow 3 give Ceiling(2.33) = 3 rows.
                double numberOfRows = Math.Ceiling((float)((ICollection)item).Count / (float)grid.ItemForRow);

                for (int i = 0; i < numberOfRows; i++)
                {
                    _grid.RowDefinitions?.Add(new RowDefinition { Height = GridLength.Auto });
                }

                int n = 0;
                foreach (var _item in (ICollection)item)
                {
                    // Members fill left to right, then down. With ItemForRow 3, member index 5
                    // lands in column 5 % 3 = 2, row Floor(5 / 3) = 1.
                    var column = n % grid.ItemForRow;
                    var row = (int)Math.Floor((float)n / (float)grid.ItemForRow);
                    _grid.Children?.Add(grid.ViewFor(_item), column, row);
                    n++;
                }
                stack.Children.Add(_grid);
            }

            grid.Content = stack;
        }
    }
}
