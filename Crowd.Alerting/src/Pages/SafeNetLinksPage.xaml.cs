/*
 * Shows the links between the logged-in user and other users, split into links the user heads and
 * links where the user is followed, along with monitoring configurations whose user typologies can
 * be added or removed. On construction the page copies the app-wide config list into the view
 * model, then fetches links on the main thread while a loader shows. Add, approve, refuse and
 * remove actions call the view model and, on success, either reload the links or rebuild the
 * config collection from App.MonitoringConfigsCertUser, which keeps that static list and the
 * screen in step. tmpLinks keeps the last fetched links and is handed to App.MonitoringLinks when
 * the page disappears, together with a background refresh of enabled monitoring configs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Crowd.Alerting.Interface;
using Crowd.Alerting.Models;
using Crowd.Alerting.Models.Monitoring;
using Crowd.Alerting.Services;
using Crowd.Alerting.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Crowd.Alerting.Pages.UtilityView;
using System.Threading.Tasks;
using Crowd.Alerting.Helpers;
using static Crowd.Alerting.ViewModels.SafenetLinksViewModel;
using Plugin.Permissions.Abstractions;
using static Crowd.Alerting.Models.Monitoring.MonitoringServiceResponse;

namespace Crowd.Alerting.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SafeNetLinksPage : BaseContentPage
    {
        /// <summary>
        /// Binding context of the page; the handlers replace its collections with new
        /// ObservableCollection instances rather than editing them, so the bound lists pick up each
        /// change.
        /// </summary>
        SafenetLinksViewModel viewModel;
        /// <summary>
        /// ID of the configuration whose add-typology popup was last opened;
        /// BtnAddUserTypology_Clicked sets it and BtnRealAddUserTypology_Clicked reads it, and it
        /// stays 0 until a popup is first opened.
        /// </summary>
        int CurrentIdMonitoringConf = 0;
        /// <summary>
        /// Last result of GetSafenetLinks; it is null until a fetch returns a list.
        /// </summary>
        List<SafeNetLink> tmpLinks;

        public SafeNetLinksPage()
        {
            viewModel = new SafenetLinksViewModel();
            InitializeComponent();
            // Item templates are assigned after InitializeComponent, because the list controls are
            // created by that call.
            lstFollowed.ItemTemplate = CreateFollowedUserTemplate();
            lstFollower.ItemTemplate = CreateLinkItemTemplate();
            lstConfig.ItemTemplate = CreateConfigItemTemplate();
            // From here on the field and the binding context refer to the same instance, which
            // every handler below updates.
            BindingContext = viewModel = new SafenetLinksViewModel();

            // Loading is queued on the main thread, so the constructor returns at once while the
            // loader and collections are still changed from the UI thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                LoaderView.IsVisible = true;
                await LoadAllConfigs();
                LoaderView.IsVisible = false;
            });
        }

        private async Task LoadAllConfigs()
        {
            // The early-alarm section is made visible only when the app-wide list has at least one
            // config; otherwise the view model collection is not replaced here.
            if (App.MonitoringConfigsCertUser != null && App.MonitoringConfigsCertUser.Any())
            {
                viewModel.MonitoringConfigCertUsers = new ObservableCollection<MonitoringConfigCertUser>(App.MonitoringConfigsCertUser);

                slConfigEarlyAlarm.IsVisible = true;
            }
            // Links are loaded whether or not any configs exist.
            await LoadInfoSafeNetLinks();
        }

        private async Task LoadInfoSafeNetLinks()
        {
            tmpLinks = await viewModel.GetSafenetLinks();

            // When the fetch returns null, the collections shown before are kept.
            if (tmpLinks != null)
            {
                // Guid.Parse throws FormatException if the stored user ID is not a GUID.
                Guid idUser = Guid.Parse(Settings.UserLoggedIn.ID);

                // A link counts as followed when the user is its UserIDHead and as a follower
                // entry when the user is its UserIdFollowed; a link matching both lands in both
                // lists.
                viewModel.SafeNetLinkFollowed = new ObservableCollection<SafeNetLink>(
                    tmpLinks.Where(x => x.UserIDHead == idUser));

                viewModel.SafeNetLinkFollower = new ObservableCollection<SafeNetLink>(
                    tmpLinks.Where(x => x.UserIdFollowed == idUser));
            }
        }

        /// <summary>
        /// The stored request is what BtnApproveLink_Clicked and BtnRefuseLink_Clicked act on
        /// through its ID.
        /// </summary>
        private void ViewPopup(SafeNetLink linkRequest)
        {
            viewModel.LinkRequest = linkRequest;
            PopupApprove.IsVisible = true;
            Settings.LastPush = null;
        }

        private async void BtnAddUserTypology_Clicked(object sender, EventArgs e)
        {
            // Only a tap whose binding context is a config row opens the popup; any other sender
            // does nothing.
            MonitoringConfigCertUser monitoringConfCertUser = (sender as View)?.BindingContext as MonitoringConfigCertUser;

            if (monitoringConfCertUser != null)
            {
                // The popup is made visible before the fade so the animation runs on a shown
                // element.
                PopUpAddTypology.IsVisible = true;
                CurrentIdMonitoringConf = monitoringConfCertUser.ID;
                await PopUpAddTypology.FadeTo(1, Constants.SPEED_ANIMATION, Easing.Linear);
            }
        }

        private async void BtnRealAddUserTypology_Clicked(object sender, EventArgs e)
        {
            // Placeholders are reset to black first, so red marks left by an earlier attempt
            // clear.
            txtMinute.PlaceholderColor =
                txtSeconds.PlaceholderColor =
                txtTypologyName.PlaceholderColor = Color.Black;

            MonitoringConfigUserTypologyApp monitoringConfigUserTyp = new MonitoringConfigUserTypologyApp();

            // At least one of minutes or seconds and the typology name must be filled in;
            // otherwise the outer else marks the missing fields red.
            if (!string.IsNullOrEmpty(txtMinute.Text) || !string.IsNullOrEmpty(txtSeconds.Text))
            {
                if (!string.IsNullOrEmpty(txtTypologyName.Text))
                {
                    // Minutes and seconds are folded into one count of seconds, with an empty
                    // field counting as zero. For example 2 minutes and 30 seconds give 2 * 60 +
                    // 30 = 150. Text that is not a whole number is cleared and marked in red.
                    if (!int.TryParse(string.IsNullOrEmpty(txtMinute.Text) ? "0" : txtMinute.Text, out int minutes) |
                        !int.TryParse(string.IsNullOrEmpty(txtSeconds.Text) ? "0" : txtSeconds.Text, out int seconds))
                    {
                        txtMinute.Text = txtSeconds.Text = null;
                        txtMinute.PlaceholderColor = txtSeconds.PlaceholderColor = Color.Red;
                        return;
                    }
                    // Both TryParse calls ran because the single |, unlike ||, evaluates both
                    // sides. TryParse accepts a leading minus sign, so a negative value passes and
                    // lowers the total.
                    monitoringConfigUserTyp.RequestTime = minutes * 60 + seconds;

                    monitoringConfigUserTyp.Name = txtTypologyName.Text;

                    // A null result leaves the popup open with the entered text.
                    List<MonitoringConfigUserTypologyApp> lstData =
                        await viewModel.AddUserTypology(CurrentIdMonitoringConf,
                        monitoringConfigUserTyp.Name,
                        monitoringConfigUserTyp.RequestTime);

                    if (lstData != null)
                    {
                        // The returned list replaces the typologies of the matching config in the
                        // app-wide list, and the view model collection is then rebuilt from that
                        // list.
                        App.MonitoringConfigsCertUser.FirstOrDefault(x => x.ID == CurrentIdMonitoringConf).UserTypology = lstData;

                        viewModel.MonitoringConfigCertUsers = new ObservableCollection<MonitoringConfigCertUser>(App.MonitoringConfigsCertUser);

                        // The popup is hidden directly here, without the fade used by the close
                        // button.
                        PopUpAddTypology.IsVisible = false;
                        txtMinute.Text = txtSeconds.Text = txtTypologyName.Text = null;
                    }
                }
                else
                {
                    txtTypologyName.PlaceholderColor = Color.Red;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(txtMinute.Text) && string.IsNullOrEmpty(txtSeconds.Text))
                {
                    txtMinute.PlaceholderColor = txtSeconds.PlaceholderColor = Color.Red;
                }

                // The name is checked separately, so a missing time and a missing name are both
                // flagged in one attempt.
                if (string.IsNullOrEmpty(txtTypologyName.Text))
                    txtTypologyName.PlaceholderColor = Color.Red;
            }
        }

        private async void ClosePopupTypology_Clicked(object sender, EventArgs e)
        {
            // Hidden before the fade, so the fade itself is not seen, but opacity ends at 0 ready
            // for the next FadeTo(1).
            PopUpAddTypology.IsVisible = false;
            await PopUpAddTypology.FadeTo(0, Constants.SPEED_ANIMATION, Easing.Linear);
        }

        private async void DeleteTypology_Tapped(object sender, EventArgs e)
        {
            var bindingContext = (sender as View)?.BindingContext;
            if (bindingContext is MonitoringConfigUserTypologyApp item)
            {
                var answer = await DisplayAlert("1SAFE",
                        Language.GetStringByKey("SETTINGS_MONITORING_RemoveUTypology_MSG"),
                        Language.GetStringByKey("MEX_AlertConfirmYES"),
                        Language.GetStringByKey("MEX_AlertConfirmCancel"));

                if (answer)
                {
                    // The loader stays up during the server call and is hidden whether or not the
                    // removal succeeds.
                    LoaderView.IsVisible = true;

                    if (await viewModel.RemoveUserTypology(item.ID))
                    {
                        // The owning config is found by searching every config's typologies for
                        // the removed ID.
                        var mnConfUserTypology = App.MonitoringConfigsCertUser
                            .FirstOrDefault(x => x.UserTypology
                            .Any(y => y.ID == item.ID));

                        // Remove matches by Equals, which by default means the tapped item must be
                        // the same object held in that list.
                        if (mnConfUserTypology != null)
                            mnConfUserTypology.UserTypology.Remove(item);

                        viewModel.MonitoringConfigCertUsers =
                            new ObservableCollection<MonitoringConfigCertUser>(App.MonitoringConfigsCertUser);
                    }

                    LoaderView.IsVisible = false;
                }
            }
        }

        private async void BtnAddFollowed_Clicked(object sender, EventArgs e)
        {
            PopUpAdd.IsVisible = true;
            await PopUpAdd.FadeTo(1, Constants.SPEED_ANIMATION, Easing.Linear);
        }

        private void FollowerItem_Tapped(object sender, EventArgs e)
        {
            SafeNetLink linkRequest = (sender as View)?.BindingContext as SafeNetLink;
            if (linkRequest != null)
            {
                // Only links whose Status string differs from APPROVED open the approve popup;
                // taps on approved follower links are ignored.
                if (linkRequest.Status != SafeNetLink.StatusValues.APPROVED.ToString())
                    ViewPopup(linkRequest);
            }
        }

        private async void BtnRequestFollowUser_Clicked(object sender, EventArgs e)
        {
            // The number must be non-empty and contain a '+' anywhere; otherwise a generic error
            // label shows and nothing is sent.
            if (!string.IsNullOrEmpty(txtAddPhone.Text) && txtAddPhone.Text.Contains("+"))
            {
                LoaderView.IsVisible = true;

                // The result is null, an empty string on success, or the name of an ErrorAddLink
                // value; on null only the loader is hidden and the typed text stays.
                string error = await viewModel.AddSafeNetLinks(txtAddPhone.Text);
                if (error != null)
                {
                    // The field is cleared for every non-null result, errors included.
                    txtAddPhone.Text = "";

                    // Success closes the popup, hides any earlier error and reloads both link
                    // lists.
                    if (error == "")
                    {
                        PopUpAdd.IsVisible = false;
                        lblErrorAdd.IsVisible = false;

                        await LoadInfoSafeNetLinks();
                    }

                    else if (error == ErrorAddLink.ALREADY_LINKED.ToString())
                    {
                        lblErrorAdd.IsVisible = true;
                        lblErrorAdd.Text = Language.GetStringByKey("SAFENetLink_ERROR_ALREADY_LINKED");
                    }
                    else if (error == ErrorAddLink.EXCEPTION_ERROR.ToString())
                    {
                        lblErrorAdd.IsVisible = true;
                        lblErrorAdd.Text = Language.GetStringByKey("SAFENetLink_ERROR_EXCEPTION_ERROR");
                    }
                    else if (error == ErrorAddLink.SAME_USER.ToString())
                    {
                        lblErrorAdd.IsVisible = true;
                        lblErrorAdd.Text = Language.GetStringByKey("SAFENetLink_ERROR_SAME_USER");
                    }
                    else if (error == ErrorAddLink.USER_NOT_FOUND.ToString())
                    {
                        lblErrorAdd.IsVisible = true;
                        lblErrorAdd.Text = Language.GetStringByKey("SAFENetLink_ERROR_USER_NOT_FOUND");

                    }
                    else if (error == ErrorAddLink.MULTIPLE_USERS_MATCH.ToString())
                    {
                        lblErrorAdd.IsVisible = true;
                        lblErrorAdd.Text = Language.GetStringByKey("SAFENetLink_ERROR_MULTIPLE_USERS_MATCH");

                    }
                }
                LoaderView.IsVisible = false;
            }
            else
            {
                lblErrorAdd.IsVisible = true;
                lblErrorAdd.Text = Language.GetStringByKey("SafenetLinks_lblErrorAdd");
            }
        }

        private async void DeleteFollowed_Tapped(object sender, EventArgs e)
        {
            View view = sender as View;
            if (view?.BindingContext is SafeNetLink item)
            {
                var answer = await DisplayAlert("1SAFE",
                    Language.GetStringByKey("SafenetLinks_AlertRemoveAssociation"),
                    Language.GetStringByKey("MEX_AlertConfirmYES"),
                    Language.GetStringByKey("MEX_AlertConfirmCancel"));

                if (answer)
                {
                    LoaderView.IsVisible = true;

                    // The link is removed by its ID, and the lists are reloaded only when the view
                    // model reports success.
                    if (await viewModel.RemoveSafeNetLink(item.ID))
                    {
                        await LoadInfoSafeNetLinks();
                    }

                    LoaderView.IsVisible = false;
                }
            }
        }

        private async void DeleteFollower_Tapped(object sender, EventArgs e)
        {
            var view = (sender as View)?.BindingContext;

            if (view is SafeNetLink item)
            {
                var answer = await DisplayAlert("1SAFE",
                    Language.GetStringByKey("SafenetLinks_AlertRemoveAssociation"),
                    Language.GetStringByKey("MEX_AlertConfirmYES"),
                    Language.GetStringByKey("MEX_AlertConfirmCancel"));

                if (answer)
                {
                    LoaderView.IsVisible = true;

                    // Same flow as DeleteFollowed_Tapped: confirm, remove by ID, reload on
                    // success.
                    if (await viewModel.RemoveSafeNetLink(item.ID))
                    {
                        await LoadInfoSafeNetLinks();
                    }

                    LoaderView.IsVisible = false;
                }
            }
        }

        private async void ClosePopup_Clicked(object sender, EventArgs e)
        {
            PopUpAdd.IsVisible = false;
            await PopUpAdd.FadeTo(0, Constants.SPEED_ANIMATION, Easing.Linear);
        }

        void BackButton_Tapped(object sender, EventArgs eventArgs)
        {
            // The pop task is not awaited, so the handler returns before navigation ends.
            Navigation.PopAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            // Pops the page itself and reports the press as handled, so no other back navigation
            // runs.
            Navigation.PopAsync();
            return true;
        }

        private async void BtnRefuseLink_Clicked(object sender, EventArgs e)
        {
            // LinkRequest was set by ViewPopup; the popup closes whether or not the refusal
            // succeeds.
            if (await viewModel.RefuseSafenetLinks(viewModel.LinkRequest.ID))
            {
                await LoadInfoSafeNetLinks();
            }
            PopupApprove.IsVisible = false;
        }

        private async void ImageContacts_Tapped(object sender, EventArgs e)
        {
            // Contacts are read only once the permission check passes.
            if (await GPSHelper.CheckPermissions(Permission.Contacts, true))
            {
                List<PhoneContact> phoneContacts = await DependencyService.Get<IUserContactsService>().GetAllContact();

                if (phoneContacts != null && phoneContacts.Any())
                {
                    // The prefix is the one whose LangCode matches the current language; with no
                    // match, no contact page opens.
                    PhonePrefix phonePrefix =
                        App.AllPhonePrefixes.FirstOrDefault(x =>
                        x.LangCode == Settings.LanguageDesc);

                    if (phonePrefix != null)
                    {
                        string prefix = phonePrefix.PhonePrefix1;

                        // Numbers shorter than 9 characters are dropped, counting spaces and any
                        // '+'.
                        phoneContacts = phoneContacts.Where(x =>
                            x.Number.Length >= 9)
                            .ToList();

                        // A number without a leading '+' gets the prefix in front before spaces
                        // are removed, so '123 456 789' becomes the prefix followed by
                        // '123456789'.
                        phoneContacts.ForEach(x =>
                        {
                            if (!x.Number.StartsWith("+"))
                                x.Number = (prefix + x.Number).Replace(" ", "").Trim();
                            else
                                x.Number = x.Number.Replace(" ", "").Trim();
                        });

                        ContactListPage pageContact = new ContactListPage(phoneContacts);
                        // The handler is attached before the modal is pushed so a selection is
                        // never missed; this page does not pop the modal itself.
                        pageContact.ContactSelected += PageContact_ContactSelected;
                        await Navigation.PushModalAsync(pageContact);
                    }
                }
            }
        }

        private void PageContact_ContactSelected(object sender, PhoneContact e)
        {
            // The selected number replaces whatever was typed.
            txtAddPhone.Text = e.Number;
        }

        private async void BtnApproveLink_Clicked(object sender, EventArgs e)
        {
            // LinkRequest was set by ViewPopup; the popup closes whether or not the approval
            // succeeds.
            if (await viewModel.ApproveSafeNetLink(viewModel.LinkRequest.ID))
            {
                await LoadInfoSafeNetLinks();
            }
            PopupApprove.IsVisible = false;
        }

        protected override void OnDisappearing()
        {
            // Runs on a thread-pool thread without being awaited, so the page leaves at once while
            // the refresh continues.
            Task.Run(async () =>
            {
                ServiceRequest_GetEnabledMonitoring enabledMonitoring =
                await MonitoringViewModel.GetEnabledMonitoring(Settings.LastValidLatitude.ToString() ?? "", Settings.LastValidLongitude.ToString() ?? "");

                // App.MonitoringConfigs is replaced only when the response carries at least one
                // config; otherwise the previous configs stay.
                if (enabledMonitoring != null && enabledMonitoring.Configs != null && enabledMonitoring.Configs.Any())
                {
                    App.MonitoringConfigs = enabledMonitoring.Configs;
                }

                // Hands the last fetched links to the app, which is null if no fetch has returned
                // a list.
                App.MonitoringLinks = tmpLinks;
            });

            base.OnDisappearing();
        }
    }
}
