/*
 * Builds a list of tappable radio rows from a list of strings and tracks which single row is
 * selected. SetOptions rebuilds the rows, and tapping a row writes that row's index into Selected.
 * The Selected setter then updates each row's image and raises DidChangeHandler.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Crowd.Alerting.Controls
{
    public class CustomRadio : StackLayout
    {
        List<string> Options;
        class RadioCell : StackLayout
        {
            public Image Image;
            public Label Label;

            bool _IsSelected;
            /// <summary>
            /// Setting the flag also swaps the image source, so the picture always follows the
            /// state.
            /// </summary>
            public bool IsSelected { get { return _IsSelected; } set{ _IsSelected = value; Image.Source = value ? ImageON : ImageOFF; } }

            string ImageON = "radio_on";
            string ImageOFF = "radio_off";

            public RadioCell(string ImageON = "radio_on", string ImageOFF = "radio_off")
            {
                this.ImageON = ImageON;
                this.ImageOFF = ImageOFF;

                Orientation = StackOrientation.Horizontal;
                VerticalOptions = LayoutOptions.StartAndExpand;
                HorizontalOptions = LayoutOptions.FillAndExpand;
                Spacing = 10;

                Image = new Image();
                Image.Source = ImageOFF;
                Children.Add(Image);

                Label = new Label();
                Label.TextColor = Services.Constants.Blue;
                Children.Add(Label);
            }
        }

        public event EventHandler DidChangeHandler;

        public string ImageON = "radio_on";
        public string ImageOFF = "radio_off";

        public CustomRadio()
        {

        }

        public void SetOptions(List<string> Options)
        {
            this.Options = Options;

            Children.Clear();

            // Null leaves no rows, so Selected then reads -1.
            if (Options == null)
                return;
            
            foreach (var option in Options)
            {
                var cell = new RadioCell();
                cell.Label.Text = option;
                Children.Add(cell);

                var tap = new TapGestureRecognizer();
                tap.Tapped += (ss, e) =>
                {
                    // The index is looked up at tap time, so it follows the cell's current
                    // position among the children.
                    Selected = Children.IndexOf(cell);
                };

                cell.GestureRecognizers.Add(tap);
            }
        }

        /// <summary>
        /// The getter returns the index of the first selected row, or -1 when none is selected. The
        /// casts in both accessors rely on every child being a RadioCell, which SetOptions keeps by
        /// clearing the rows first.
        /// </summary>
        public int Selected { get { foreach (RadioCell child in Children) if(child.IsSelected) return Children.IndexOf(child); return -1; } set {
                // At most one row matches value. A value outside 0 to count-1, such as -1,
                // deselects every row.
                foreach (RadioCell child in Children)
                    child.IsSelected = Children.IndexOf(child) == value;

                // The event fires on every set, even when the index is unchanged.
                if (DidChangeHandler != null)
                    DidChangeHandler(this, EventArgs.Empty);
            } }
    }
}
