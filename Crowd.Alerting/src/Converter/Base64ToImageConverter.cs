using System;
using System.Globalization;
using Xamarin.Forms;
using System.IO;

namespace Crowd.Alerting.Converter
{
	public class Base64ToImageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null) {
				
				string imageCategory = value.ToString();

				if (!String.IsNullOrEmpty(imageCategory))
				{
					// Text that is not valid base64 makes FromBase64String throw here.
					byte[] imageCategory64 = System.Convert.FromBase64String(imageCategory);
					return ImageSource.FromStream(() =>
					{
						// The stream factory may be called more than once, so each call wraps the
						// same bytes in a new stream.
						return new MemoryStream(imageCategory64);
					});
				}
			}

			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
	}
}
