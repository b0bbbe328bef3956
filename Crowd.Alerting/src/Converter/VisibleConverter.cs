using System;
using System.Globalization;
using System.Collections;
using Xamarin.Forms;

namespace Crowd.Alerting.Converter
{
	public class VisibleConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			bool retValue = false;

			if (value != null)
			{
				// Non-empty strings, positive numbers, true and non-empty collections count as
				// visible; any other non-null object is always visible.
				if (value is string)
				{
					if (!String.IsNullOrEmpty(value as string))
					{
						retValue = true;
					}
				}
				else if (value is double)
				{
					double stringValue = (double)value;
					retValue = (stringValue > 0);
				}
				else if (value is int)
				{
					int stringValue = (int)value;
					retValue = stringValue > 0;
				}
				else if (value is bool)
				{
					bool stringValue = (bool)value;
					retValue = stringValue;
				}
				else if (value is ICollection)
				{
					retValue = ((ICollection)value).Count > 0;
				}
				else
				{
					retValue = true;
				}
			}

			bool boolResult;
			// A parameter of "True" inverts the result; any other or unparseable parameter leaves
			// it as is.
			if (parameter != null && bool.TryParse(parameter.ToString(), out boolResult))
			{
				if (boolResult)
					retValue = !retValue;
			}

			return retValue;


		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
	}
}
