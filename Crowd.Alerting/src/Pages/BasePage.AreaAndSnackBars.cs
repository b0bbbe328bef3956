/*
 * Builds and drives a status overlay that sits inside MonitoredAreaView on every page derived from
 * this base page. The overlay has three stacked panels: a monitored-area banner, a horizontally
 * scrolling row of group services, and a tappable working-shift toggle.
 * ManageMonitoredAreaAppereance creates all three panels and stores them in fields, so it has to
 * run before the Show, Hide and View methods, which only change visibility, text and heights.
 * Banner height and text come from App.currentMonitored and App.ReducedAreaMonitorata, which this
 * code both reads and writes. Two snackbar helpers open SnackBarView and close it once after a
 * fixed delay.
 */
using Crowd.Alerting.Controls;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Services;
using Crowd.Alerting.ViewModels;
using Plugin.Connectivity;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Crowd.Alerting.Pages
{
	/// <summary>
	/// The base page.
	/// </summary>
	public partial class BasePage<T> : MainBaseContentPage where T : BaseViewModel, new()
	{
		/// <summary>
		/// Manage Monitored AreaAppereance
		/// </summary>
		public void ManageMonitoredAreaAppereance()
		{
			AbsoluteLayout.SetLayoutFlags(MonitoredAreaView, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(MonitoredAreaView, new Rectangle(0, 0, App.ScreenWidth, AbsoluteLayout.AutoSize));

			var mainStack = new StackLayout
			{
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			layoutMonitoredArea = new StackLayout
			{
				IsVisible = false,
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0
			};

			// The reduced banner has a fixed height of 30. Otherwise the height grows with the
			// number of '§'-separated areas in App.currentMonitored: "A§B§C" has 3 parts, so 38 +
			// 18 * 3 = 92.
			if (App.ReducedAreaMonitorata)
			{
				layoutMonitoredArea.HeightRequest = 30;
			}
			else
			{
				var splittedArea = App.currentMonitored.Split('§');
				layoutMonitoredArea.HeightRequest = 38 + (18 * splittedArea.Length);
			}

			layoutMonitoredArea.WidthRequest = App.ScreenWidth;
			layoutMonitoredArea.BackgroundColor = Constants.LightBlue.MultiplyAlpha(0.9);
			AbsoluteLayout.SetLayoutFlags(layoutMonitoredArea, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional);

			labelMonitoredArea = new Label
			{
				Style = AppStyles.Label_White_MEDIUM_Left_Normal,
				Text = " "
			};

			// The label height follows the same rule as the banner, so the label fills the whole
			// coloured band.
			if (App.ReducedAreaMonitorata)
			{
				labelMonitoredArea.HeightRequest = 30;
			}
			else
			{
				var splittedArea = App.currentMonitored.Split('§');
				labelMonitoredArea.HeightRequest = 38 + (18 * splittedArea.Length);
			}

			labelMonitoredArea.Margin = new Thickness(0, 5, 0, 5);
			labelMonitoredArea.VerticalOptions = LayoutOptions.StartAndExpand;
			labelMonitoredArea.HorizontalOptions = LayoutOptions.CenterAndExpand;

			var imageSignal = new IconSVG
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand,
				HeightRequest = 40,
				WidthRequest = 40,
				ResourceId = "icon_areaMonitorata.svg",
				Margin = new Thickness(5, 5, 5, 5)
			};

			var gridContent = new Grid
			{
				Padding = 0,
				BackgroundColor = Constants.Transparent,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowDefinitions = new RowDefinitionCollection()
				{
					new RowDefinition { Height = GridLength.Auto },
				},
				ColumnDefinitions = new ColumnDefinitionCollection()
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Auto }
				},
			};

			gridContent.Children.Add(imageSignal, 0, 0);
			gridContent.Children.Add(labelMonitoredArea, 1, 0);
			layoutMonitoredArea.Children.Add(gridContent);

			layoutGroupService = new StackLayout
			{
				IsVisible = false,
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0,
				HeightRequest = 65
			};

			ScrollView svServices = new ScrollView()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = ScrollOrientation.Horizontal,
			};

			var liServices = new RepeaterView()
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				HeightRequest = 30,
				Margin = new Thickness(0, 5, 0, 5),
				ItemTemplate = new DataTemplate(() =>
				{
					var st = new StackLayout()
					{
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.StartAndExpand,
						Orientation = StackOrientation.Vertical,
						Margin = new Thickness(5, 0, 5, 0),
					};

					var tapGesture = new TapGestureRecognizer();
					// The recognizer is on the StackLayout, so the tap sender's BindingContext is
					// the bound GroupServiceList item.
					tapGesture.Tapped += GroupSevice_Click;
					st.GestureRecognizers.Add(tapGesture);

					var lbl = new Label()
					{
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						TextColor = Constants.DarkGreen,
						TextTransform = TextTransform.Uppercase,
						FontSize = 12,
						FontAttributes = FontAttributes.Bold,
						LineBreakMode = LineBreakMode.WordWrap,
						HorizontalTextAlignment = TextAlignment.Center
					};

					lbl.SetBinding(Label.TextProperty, "Title");

					var frame = new Frame()
					{
						HorizontalOptions = LayoutOptions.StartAndExpand,
						VerticalOptions = LayoutOptions.StartAndExpand,
						Content = lbl,
						HeightRequest = 30,
						WidthRequest = 90,
						CornerRadius = 20,
						BackgroundColor = Color.White,
						Padding = 10,
						Opacity = 0.9
					};

					st.Children.Add(frame);

					return st;
				}),
			};

			// Items come from GroupServiceList on the page's BindingContext, so the row is empty
			// until that list exists.
			liServices.SetBinding(RepeaterView.ItemsSourceProperty, "GroupServiceList");

			svServices.Content = liServices;

			layoutGroupService.Children.Add(svServices);

			layoutIsWorkingShifts = new StackLayout
			{
				IsVisible = false,
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0,
				HeightRequest = 70,
				WidthRequest = App.ScreenWidth,
				BackgroundColor = Constants.RealLightGreen.MultiplyAlpha(0.9)
			};

			AbsoluteLayout.SetLayoutFlags(layoutIsWorkingShifts, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional);

			var tgr = new TapGestureRecognizer();
			// Each tap asks to flip the current App.IsWorking value. The flip only takes effect if
			// the server call succeeds.
			tgr.Tapped += async (o, e) => await ChangeIsWorkingModeCertifiedUser(!App.IsWorking);
			layoutIsWorkingShifts.GestureRecognizers.Add(tgr);
			
			labelIsWorkingShifts = new Label
			{
				Style = AppStyles.Label_White_MEDIUMBIG_Center_Normal,
				BackgroundColor = Constants.Transparent,
				Text = "",
				HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(10, 5, 10, 5),
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			layoutIsWorkingShifts.Children.Add(labelIsWorkingShifts);

			mainStack.Children.Add(layoutMonitoredArea);
			mainStack.Children.Add(layoutGroupService);
			mainStack.Children.Add(layoutIsWorkingShifts);

			// Once Content is assigned, the panels' IsVisible flags control what this container
			// shows.
			MonitoredAreaView.Margin = new Thickness(5, 82, 5, 0);
			MonitoredAreaView.BackgroundColor = Constants.Transparent;
			MonitoredAreaView.Content = mainStack;
		}

		/// <summary>
		/// Ignores taps whose binding context is not an AppGroupService. For a valid service it
		/// opens the request page, and the callback shows a "sent" message.
		/// </summary>
		public void GroupSevice_Click(object sender, EventArgs e)
		{
			var item = sender as View;
			var content = item?.BindingContext as AppGroupService;

			if (content != null)
			{
				App.DoRequestServicePage(content, new EventHandler((s, args) => {
					ShowMessage(Language.GetStringByKey("DETAIL_REQUEST_SERVICE_RSSent"), false, "");
				}));
			}
		}

		/// <summary>
		/// Always makes the outer container visible, even when the service row is being hidden.
		/// </summary>
		public void ViewLayoutGroupService(bool toView)
		{
			MonitoredAreaView.IsVisible = true;
			layoutGroupService.IsVisible = toView;
		}

		/// <summary>
		/// With more than one '§'-separated area, the banner uses the multi-area formatter and
		/// stores the full string in App.currentMonitored. With a single area it resets the
		/// background, formats message + "§" + area, and stores only that area.
		/// </summary>
		public async void ShowMonitoredArea(string message, string Area, string additionalInfo, string linkToOpen)
		{
			MonitoredAreaView.IsVisible = true;
			layoutMonitoredArea.IsVisible = true;

			if (!string.IsNullOrEmpty(Area))
			{
				labelMonitoredArea.Style = AppStyles.Label_White_MEDIUM_Left_Normal;

				var splittedArea = Area.Split('§');

				if (splittedArea.Length > 1)
				{
					labelMonitoredArea.FormattedText = Language.GetFormattedStringByStringMulti(message, Area, true);
					App.currentMonitored = Area;
				}
				else
				{
					if (Area.Split('|').Length > 1)
					{
						layoutMonitoredArea.BackgroundColor = Constants.LightBlue.MultiplyAlpha(0.9);
						labelMonitoredArea.FormattedText = Language.GetFormattedStringByString(message + "§" + splittedArea[0], true);
						App.currentMonitored = splittedArea[0];
					}
					else
					{
						layoutMonitoredArea.BackgroundColor = Constants.LightBlue.MultiplyAlpha(0.9);
						labelMonitoredArea.FormattedText = Language.GetFormattedStringByString(message + "§" + splittedArea[0], true);
						App.currentMonitored = splittedArea[0];
					}
				}

				// position counts the text lines used to size the banner. One more is added when
				// additionalInfo is present. For example, "X§Y" with extra info gives 3, so the
				// height is 38 + 18 * 3 = 92.
				int position = splittedArea.Length;

				position = position == 0 ? 1 : position;

				if (!string.IsNullOrEmpty(additionalInfo))
				{
					position += 1;

					labelMonitoredArea.FormattedText.Spans.Add(new Span { Text = Environment.NewLine });
					// additionalInfo is a language key, not display text. It is resolved with
					// GetStringByKey and added on a new line.
					labelMonitoredArea.FormattedText.Spans.Add(new Span { Text = Language.GetStringByKey(additionalInfo) });
				}

				// The banner opens only the current area's link.
				layoutMonitoredArea.GestureRecognizers.Clear();
				// With no link, the banner stays without a tap action after the clear.
				if (!string.IsNullOrEmpty(linkToOpen))
				{
					var tgr = new TapGestureRecognizer();
					tgr.Tapped += (o,e) => Device.OpenUri(new Uri(linkToOpen));
					layoutMonitoredArea.GestureRecognizers.Add(tgr);
				}

				layoutMonitoredArea.HeightRequest = 38 + (18 * position);
				labelMonitoredArea.HeightRequest = 38 + (18 * position);

			}
			else
			{
				// An empty area clears the stored value and shows the message as plain text. The
				// heights and tap action from the previous call stay as they were.
				App.currentMonitored = "";
				labelMonitoredArea.Text = message;
			}
		}

		public async void HideMonitoredArea()
		{
			// Clearing ReducedAreaMonitorata means the next panel build sizes the banner from the
			// area count instead of the fixed 30.
			App.currentMonitored = "";
			App.ReducedAreaMonitorata = false;
			layoutMonitoredArea.IsVisible = false;
			labelMonitoredArea.Text = " ";

			// The shared container is hidden only when none of the three panels is still visible.
			if (!layoutIsWorkingShifts.IsVisible && !layoutMonitoredArea.IsVisible && !layoutGroupService.IsVisible)
			{
				MonitoredAreaView.IsVisible = false;
			}
		}

		/// <summary>
		/// Shows the loader around the server call. App.IsWorking and the label change only when
		/// SetCertifiedUsersIsWorking returns true; a false result leaves both as they were.
		/// </summary>
		public async Task ChangeIsWorkingModeCertifiedUser(bool isWorking)
		{
			ShowLoader();

			if (await ViewModel.SetCertifiedUsersIsWorking(isWorking))
			{
				App.IsWorking = isWorking;
				ShowIsWorkingShifts();
			}

			HideLoader();
		}

		/// <summary>
		/// Picks the active or inactive formatted text from the current App.IsWorking value, and
		/// makes both the panel and the container visible.
		/// </summary>
		public void ShowIsWorkingShifts()
		{
			MonitoredAreaView.IsVisible = true;
			layoutIsWorkingShifts.IsVisible = true;
			labelIsWorkingShifts.FormattedText = App.IsWorking ? Language.GetFormattedStringByKey("IsWorkingShifts_ACTIVE") : Language.GetFormattedStringByKey("IsWorkingShifts_INACTIVE");
		}



		/// <summary>
		/// Fills the create-alert text with placeHolder and closes the snackbar after 10 seconds.
		/// </summary>
		public void ShowSnackBarAlert(string placeHolder)
		{
			SnackBarView.Open(string.Format(Language.GetStringByKey("Lbl_Snackbar_CreateAlert"), placeHolder));

			Device.StartTimer(new TimeSpan(0, 0, 10), () =>
			{
				Device.BeginInvokeOnMainThread(() => {
					SnackBarView.Close();
				});

				// Returning false stops the timer, so the close runs once.
				return false;
			});
		}

		/// <summary>
		/// Shows the message as given and closes the snackbar after 5 seconds.
		/// </summary>
		public void ShowSnackBarGeneric(string message)
		{
			SnackBarView.Open(message);

			Device.StartTimer(new TimeSpan(0, 0, 5), () =>
			{
				// The close is sent to the main thread because it changes UI elements.
				Device.BeginInvokeOnMainThread(() => {
					SnackBarView.Close();
				});

				return false;
			});
		}
	}
}
