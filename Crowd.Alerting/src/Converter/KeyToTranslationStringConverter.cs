using System;
using System.Globalization;
using Crowd.Alerting.Helpers;
using Xamarin.Forms;

namespace Crowd.Alerting.Converter
{
	public class KeyToTranslationStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The parameter is used as the key when present; otherwise the bound value is itself
			// looked up as a key.
			if (parameter != null && !String.IsNullOrEmpty(parameter.ToString()))
			{
				var imgId = parameter.ToString();
				return Language.GetStringByKey(imgId);
			}
			else if (value != null && !String.IsNullOrEmpty(value.ToString()))
			{
				return Language.GetStringByKey(value.ToString());
			}
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
	}
}
