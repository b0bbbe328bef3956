using System;
using System.Linq;
using System.Reflection;
using Crowd.Alerting.Interface;
using Crowd.Alerting.Services;
using Xamarin.Forms;

namespace Crowd.Alerting.Helpers
{
	public class Language
	{
		static string language;

		public static string Locale()
		{
			var deviceCulture = DependencyService.Get<ILocale>().GetCurrent();
			return deviceCulture;
		}

		/// <summary>
		/// Return human readable translation by Key
		/// </summary>
		/// <param name="key">Unique Key</param>
		/// <returns></returns>
		public static FormattedString GetFormattedStringByKey(string key)
		{
			if (App.Translations != null)
			{
				if (App.Translations.Count > 0)
				{
					// The first entry with a matching key wins, so duplicate keys after it are
					// never shown.
					var content = App.Translations.Where(x => x.LabelKey == key).FirstOrDefault();
					if (content != null)
					{
						var formattedString = new FormattedString();

						// Each '§' becomes a line break between spans, so "A§B" gives spans "A",
						// newline, "B" with no trailing newline.
						var arrContent = content.LabelValue.Split('§');
						int max = arrContent.Length;
						int cnt = 1;
						foreach (var item in arrContent)
						{
							var spanItem = new Span();
							spanItem.Text = item;
							formattedString.Spans.Add(spanItem);

							if (cnt < max)
							{
								var spanItemNext = new Span();
								spanItemNext.Text = Environment.NewLine;
								formattedString.Spans.Add(spanItemNext);
							}
							cnt++;
						}

						return formattedString;
					}
					else
					{
						//append on error missing translator string
						var formattedString = new FormattedString();
						// A missing key renders as the key wrapped in ### so the gap is visible on
						// screen.
						formattedString = "###" + key + "###";
						return formattedString;
					}
				}
				else
				{
					//append on error missing translator string
					var formattedString = new FormattedString();
					// An empty translation list is treated the same as a null one and shows the
					// offline marker.
					formattedString = "##OFFLINE##";
					return formattedString;
				}
			}
			else
			{
				//append on error missing translator string
				var formattedString = new FormattedString();
				formattedString = "##OFFLINE##";
				return formattedString;
			}
		}

		/// <summary>
		/// Return human readable translation by Key
		/// </summary>
		/// <param name="key">Unique Key</param>
		/// <returns></returns>
		public static string GetStringByKey(string key)
		{
			if (App.Translations != null)
			{
				if (App.Translations.Count > 0)
				{
					var content = App.Translations.Where(x => x.LabelKey == key).FirstOrDefault();
					if (content != null)
					{

						// Here '§' becomes a space rather than a line break, since a plain string
						// cannot hold spans.
						return content.LabelValue.Replace("§", " ");
					}
					else
					{
						//append on error missing translator string
						var formattedString = string.Empty;
						// Outside a debugger a missing key gives an empty string, so untranslated
						// labels simply disappear in release runs.
						if (System.Diagnostics.Debugger.IsAttached)
						{
							formattedString = "###" + key + "###";
						}
						return formattedString;
					}
				}
				else
				{
					//append on error missing translator string
					var formattedString = string.Empty;
					formattedString = "##OFFLINE##";
					return formattedString;
				}
			}
			else
			{
				//append on error missing translator string
				var formattedString = string.Empty;
				formattedString = "##OFFLINE##";
				return formattedString;
			}
		}

		/// <summary>
		/// Return human readable translation by Key
		/// </summary>
		/// <param name="key">Unique Key</param>
		/// <returns></returns>
		public static string GetStringWithCharByString(string key)
		{
			if (App.Translations != null)
			{
				if (App.Translations.Count > 0)
				{
					var content = App.Translations.Where(x => x.LabelKey == key).FirstOrDefault();
					if (content != null)
					{
						// The value keeps its '§' separators so the caller can split it later.
						return content.LabelValue;
					}
					else
					{
						//append on error missing translator string
						var formattedString = string.Empty;
						formattedString = "###" + key + "###";
						return formattedString;
					}
				}
				else
				{
					//append on error missing translator string
					var formattedString = string.Empty;
					formattedString = "##OFFLINE##";
					return formattedString;
				}
			}
			else
			{
				//append on error missing translator string
				var formattedString = string.Empty;
				formattedString = "##OFFLINE##";
				return formattedString;
			}
		}

		/// <summary>
		/// Return a simple string without NON visible char
		/// NO Translations
		/// </summary>
		/// <param name="text">Any text containt '§'</param>
		/// <returns>Human readable</returns>
		public static string RemoveCharUselessByString(string text)
		{
			// Null input returns null instead of throwing.
			return text?.Replace("§", " ");
		}

		/// <summary>
		/// Return a simple string without NON visible char
		/// NO Translations
		/// </summary>
		/// <param name="textNOTformat">Any text containt '§'</param>
		/// <returns>Human readable</returns>
		public static FormattedString GetFormattedStringByString(string textNOTformat, bool forceBold = false)
		{
			var formattedString = new FormattedString();
			if (!String.IsNullOrEmpty(textNOTformat))
			{
				var arrContent = textNOTformat.Split('§');
				int max = arrContent.Length;
				int cnt = 1;
				foreach (var item in arrContent)
				{
					var spanItem = new Span();
					spanItem.Text = item;
					if (forceBold)
					{
						// With forceBold, every even segment (second, fourth, ...) is bold and
						// larger, so text is read as alternating label and value pairs.
						if (cnt % 2 == 0)
						{
							spanItem.FontSize = Constants.MediumBig;
							spanItem.FontAttributes = FontAttributes.Bold;
						}
					}
					formattedString.Spans.Add(spanItem);

					if (cnt < max)
					{
						var spanItemNext = new Span();
						spanItemNext.Text = Environment.NewLine;
						formattedString.Spans.Add(spanItemNext);
					}
					if (forceBold)
					{
						// After each odd segment an extra small-font newline adds a narrow gap
						// before the bold segment that follows.
						if (cnt % 2 != 0)
						{
							var spanItemNext = new Span();
							spanItemNext.Text = Environment.NewLine;
							spanItemNext.FontSize = Constants.VeryExtraSmall;
							formattedString.Spans.Add(spanItemNext);
						}
					}

					cnt++;
				}
			}

			return formattedString;
		}

		public static FormattedString GetFormattedStringByStringMulti(string textNOTformat,
			string txtToSPlitWithColors, bool forceBold)
		{
			var formattedString = new FormattedString();
			if (!String.IsNullOrEmpty(textNOTformat))
			{
				var arrContent = textNOTformat.Split('§');
				int max = arrContent.Length;
				int cnt = 1;
				foreach (var item in arrContent)
				{
					var spanItem = new Span();
					spanItem.Text = item;
					formattedString.Spans.Add(spanItem);

					if (cnt < max)
					{
						var spanItemNext = new Span();
						spanItemNext.Text = Environment.NewLine;
						formattedString.Spans.Add(spanItemNext);
					}

					cnt++;
				}
			}
			// The second text is set off by a full newline and a small-font newline, then each '§'
			// segment is shown; for a "text|other" segment only the part before the first '|' is
			// displayed.
			if (!String.IsNullOrEmpty(txtToSPlitWithColors))
			{
				var spanItemNext = new Span();
				spanItemNext.Text = Environment.NewLine;
				formattedString.Spans.Add(spanItemNext);
				spanItemNext = new Span();
				spanItemNext.Text = Environment.NewLine;
				spanItemNext.FontSize = Constants.VeryExtraSmall;
				formattedString.Spans.Add(spanItemNext);
				var arrContent = txtToSPlitWithColors.Split('§');
				int max = arrContent.Length;
				int cnt = 1;
				foreach (var item in arrContent)
				{
					var arrContentInternal = item.Split('|');
					if (arrContentInternal.Length > 1)
					{
						var spanItem = new Span();
						spanItem.Text = arrContentInternal[0];
						if (forceBold)
						{
							spanItem.FontSize = Constants.MediumBig;
							spanItem.FontAttributes = FontAttributes.Bold;
						}
						formattedString.Spans.Add(spanItem);

						if (cnt < max)
						{
							var spanItemNoPar = new Span();
							spanItemNoPar.Text = Environment.NewLine;
							formattedString.Spans.Add(spanItemNoPar);
						}
					}
					else
					{
						var spanItem = new Span();
						if (forceBold)
						{
							spanItem.FontSize = Constants.MediumBig;
							spanItem.FontAttributes = FontAttributes.Bold;
						}
						spanItem.Text = item;
						formattedString.Spans.Add(spanItem);

						if (cnt < max)
						{
							var spanItemNewLine = new Span();
							spanItemNewLine.Text = Environment.NewLine;
							formattedString.Spans.Add(spanItemNewLine);
						}
					}

					cnt++;
				}
			}

			return formattedString;
		}


		/// <summary>
		/// Return a simple string without NON visible char
		/// NO Translations
		/// </summary>
		/// <param name="textNOTformat">Any text containt '§'</param>
		/// <returns>Human readable</returns>
		public static string GetStringWithoutCharByString(string textNOTformat)
		{
			// Unlike RemoveCharUselessByString, this throws on null input.
			return textNOTformat.Replace('§', ' ');

		}

		public static string Localize(string key)
		{
			var locale = Locale();

			var assembly = typeof(Language).GetTypeInfo().Assembly;
			// Resources are read from a fixed resource name in this assembly; a key with no value
			// falls back to the key itself.
			var resX = new System.Resources.ResourceManager("EasyNurse.Resources.AppResources", assembly);
			var result = resX.GetString(key, new System.Globalization.CultureInfo(locale));

			if (string.IsNullOrEmpty(result))
			{
				result = key;
			}

			return result;
		}

		public static void SetLanguage()
		{
			var locale = Locale();

			// Only the first two letters of the device culture matter; any unlisted language falls
			// back to "IT".
			if (locale.ToLower().StartsWith("it"))
			{
				locale = "IT";
			}
			else if (locale.ToLower().StartsWith("en"))
			{
				locale = "ENG";
			}
			else if (locale.ToLower().StartsWith("es"))
			{
				locale = "ES";
			}
			else if (locale.ToLower().StartsWith("fr"))
			{
				locale = "FR";
			}
			else if (locale.ToLower().StartsWith("de"))
			{
				locale = "DE";
			}
			else
			{
				locale = "IT";
			}

			// The result is stored only in the private field and is not returned.
			language = locale;
		}
	}
}
