/*
 * A checkbox built on a Grid, whose tap handler flips IsChecked and then raises ChangeValue with
 * the tap's sender and arguments. IsChecked is a two-way bindable property, so a tap also updates
 * the bound source.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Runtime.CompilerServices;

namespace Crowd.Alerting.Controls
{
    public partial class CustomCheckbox : Grid
    {
        #region Properties

        public static readonly BindableProperty IsCheckedProperty =
			BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CustomCheckbox), false, BindingMode.TwoWay,
		                            propertyChanging: (bindable, oldValue, newValue) => {
			((CustomCheckbox)bindable).IsChecked = (bool)newValue;
		});

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set
            {
                SetValue(IsCheckedProperty, value);
                OnPropertyChanged(nameof(this.IsChecked));
            }
        }


        public delegate void ChangeValueHandler(object sender, EventArgs e);
        public event ChangeValueHandler ChangeValue;

        #endregion

        public CustomCheckbox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The value is toggled before ChangeValue is raised, so handlers already see the new
        /// IsChecked value.
        /// </summary>
        private void CheckTapped(object sender, EventArgs e)
        {
            IsChecked = !IsChecked;

            ChangeValue?.Invoke(sender, e);
        }
    }
}
