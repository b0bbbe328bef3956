using System;
using Xamarin.Forms;

namespace Crowd.Alerting.Controls
{
    /// <summary>
    /// Horizontal progress bar StrokeWidth high: a BackColor track filled from the left, with a
    /// FrontColorFrom to FrontColorTo gradient, in proportion to Progress out of ProgressLimit2 (the
    /// end of the bar). A thin mark shows where ProgressLimit1 lies. UseRoundedBorders rounds the
    /// ends.
    /// </summary>
    public class GradientBar : ContentView
    {
        public static readonly BindableProperty BackColorProperty = BindableProperty.Create(
            nameof(BackColor), typeof(Color), typeof(GradientBar), Color.Gray, propertyChanged: Redraw);

        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(
            nameof(StrokeWidth), typeof(double), typeof(GradientBar), 10.0, propertyChanged: Redraw);

        public static readonly BindableProperty FrontColorFromProperty = BindableProperty.Create(
            nameof(FrontColorFrom), typeof(Color), typeof(GradientBar), Color.Green, propertyChanged: Redraw);

        public static readonly BindableProperty FrontColorToProperty = BindableProperty.Create(
            nameof(FrontColorTo), typeof(Color), typeof(GradientBar), Color.Green, propertyChanged: Redraw);

        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(
            nameof(Progress), typeof(double), typeof(GradientBar), 0.0, propertyChanged: Redraw);

        public static readonly BindableProperty ProgressLimit1Property = BindableProperty.Create(
            nameof(ProgressLimit1), typeof(double), typeof(GradientBar), 0.0, propertyChanged: Redraw);

        public static readonly BindableProperty ProgressLimit2Property = BindableProperty.Create(
            nameof(ProgressLimit2), typeof(double), typeof(GradientBar), 0.0, propertyChanged: Redraw);

        public static readonly BindableProperty UseRoundedBordersProperty = BindableProperty.Create(
            nameof(UseRoundedBorders), typeof(bool), typeof(GradientBar), false, propertyChanged: Redraw);

        public Color BackColor { get => (Color)GetValue(BackColorProperty); set => SetValue(BackColorProperty, value); }
        public double StrokeWidth { get => (double)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }
        public Color FrontColorFrom { get => (Color)GetValue(FrontColorFromProperty); set => SetValue(FrontColorFromProperty, value); }
        public Color FrontColorTo { get => (Color)GetValue(FrontColorToProperty); set => SetValue(FrontColorToProperty, value); }
        public double Progress { get => (double)GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }
        public double ProgressLimit1 { get => (double)GetValue(ProgressLimit1Property); set => SetValue(ProgressLimit1Property, value); }
        public double ProgressLimit2 { get => (double)GetValue(ProgressLimit2Property); set => SetValue(ProgressLimit2Property, value); }
        public bool UseRoundedBorders { get => (bool)GetValue(UseRoundedBordersProperty); set => SetValue(UseRoundedBordersProperty, value); }

        readonly Grid track = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
        readonly Grid markLayer = new Grid { ColumnSpacing = 0, RowSpacing = 0, InputTransparent = true };
        readonly BoxView back = new BoxView();
        readonly BoxView front = new BoxView();
        readonly BoxView mark = new BoxView { Color = Color.White, WidthRequest = 2, HorizontalOptions = LayoutOptions.End };

        public GradientBar()
        {
            // Two columns split at the progress: the gradient fills the first; the mark sits at
            // the end of the first column of its own layer, split at ProgressLimit1.
            track.ColumnDefinitions.Add(new ColumnDefinition());
            track.ColumnDefinitions.Add(new ColumnDefinition());
            markLayer.ColumnDefinitions.Add(new ColumnDefinition());
            markLayer.ColumnDefinitions.Add(new ColumnDefinition());
            track.Children.Add(back, 0, 2, 0, 1);
            track.Children.Add(front, 0, 0);
            markLayer.Children.Add(mark, 0, 0);
            track.Children.Add(markLayer, 0, 2, 0, 1);
            Content = track;
            Redraw();
        }

        static void Redraw(BindableObject bindable, object oldValue, object newValue)
        {
            ((GradientBar)bindable).Redraw();
        }

        /// <summary>
        /// Share of the bar (0 to 1) a value takes: the value over ProgressLimit2.
        /// </summary>
        double Fraction(double value)
        {
            if (ProgressLimit2 <= 0)
                return 0;
            return Math.Max(0, Math.Min(1, value / ProgressLimit2));
        }

        void Redraw()
        {
            var progress = Fraction(Progress);
            var limit1 = Fraction(ProgressLimit1);
            var radius = UseRoundedBorders ? (float)(StrokeWidth / 2) : 0;

            track.HeightRequest = StrokeWidth;
            back.Color = BackColor;
            back.CornerRadius = radius;
            front.CornerRadius = radius;
            front.Background = new LinearGradientBrush(new GradientStopCollection
            {
                new GradientStop(FrontColorFrom, 0),
                new GradientStop(FrontColorTo, 1)
            }, new Point(0, 0), new Point(1, 0));
            front.IsVisible = progress > 0;
            mark.IsVisible = limit1 > 0 && limit1 < 1;
            track.ColumnDefinitions[0].Width = new GridLength(progress, GridUnitType.Star);
            track.ColumnDefinitions[1].Width = new GridLength(1 - progress, GridUnitType.Star);
            markLayer.ColumnDefinitions[0].Width = new GridLength(limit1, GridUnitType.Star);
            markLayer.ColumnDefinitions[1].Width = new GridLength(1 - limit1, GridUnitType.Star);
        }
    }
}
