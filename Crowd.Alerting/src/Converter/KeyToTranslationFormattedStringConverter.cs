using System;
using System.Globalization;
using Crowd.Alerting.Helpers;
using Xamarin.Forms;

namespace Crowd.Alerting.Converter
{
	public class KeyToTranslationFormattedStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A non-empty converter parameter is treated as a translation key and wins over the
			// bound value; otherwise the value is formatted directly with its '§' separators.
			if (parameter != null && !String.IsNullOrEmpty(parameter.ToString()))
			{
				var imgId = parameter.ToString();
				return Language.GetFormattedStringByKey(imgId);
			}
			else if (value != null && !String.IsNullOrEmpty(value.ToString()))
			{
				return Language.GetFormattedStringByString(value.ToString());
			}
			return parameter;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
	}
}
