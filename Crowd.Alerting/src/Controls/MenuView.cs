/*
 * Builds the localized side-menu entries for the logged-in user and runs an entry's command when
 * its label is tapped. The constructor creates the view model, stores a callback and fills the
 * menu once, so later changes to the logged-in user or to the available events are not reflected
 * in an existing instance. Each entry's command calls a static method on App or pushes a page.
 * After a tapped entry's command runs, the callback passed to the constructor is invoked.
 */
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Controls
{
    public partial class MenuView : Grid
    {
        /// <summary>
        /// Also assigned as BindingContext, so the view's bindings read MenuItems from this
        /// instance.
        /// </summary>
        MenuViewModel ViewModel;

        /// <summary>
        /// May be null; it is only invoked through the null-conditional call in the tap handler.
        /// </summary>
        Action ActionAfterClick;

        public MenuView(Action actionAfterClick)
        {
            InitializeComponent();

            BindingContext = ViewModel = new MenuViewModel();

            ActionAfterClick = actionAfterClick;

            // Runs after the view model exists, because InitMenu assigns to ViewModel.MenuItems.
            InitMenu();
        }

        /// <summary>
        /// Items are added in display order. An anonymous user gets only Tutorial, Request,
        /// Contact, Log out and Version. With no logged-in user, MenuItems is never assigned.
        /// </summary>
        void InitMenu()
        {
            var list = new List<LeftMenuItem>();

            var user = Settings.UserLoggedIn;

            if (user != null)
            {
                if (!user.IsAnonimous)
                {
                    #region MyProfile
                    list.Add(new LeftMenuItem()
                    {
                        Text = Language.GetStringByKey("MENU_MyProfile"),
                        Command = new Command(() =>
                        {
                            App.DoProfile(false);
                        })
                    });
                    #endregion 

                    #region SafeEvents
                    // Shown only when the events collection is non-null and holds at least one
                    // entry.
                    if (App.EventsAvailable != null && App.EventsAvailable.Any())
                    {
                        list.Add(new LeftMenuItem()
                        {
                            Text = Language.GetStringByKey("MENU_1SAFEEvents"),
                            Command = new Command(() =>
                            {
                                App.DoSafeEventsPage();
                            })
                        });
                    }
                    #endregion 

                    #region MyAlert
                    list.Add(new LeftMenuItem()
                    {
                        Text = Language.GetStringByKey("MENU_MyAlert"),
                        Command = new Command(() =>
                        {
                            App.DoMyAlert();
                        })
                    });
                    #endregion 
                }

                #region General on boarding
                list.Add(new LeftMenuItem()
                {
                    Text = Language.GetStringByKey("MENU_Tutorial"),
                    Command = new Command(() =>
                    {
                        App.DoGeneralOnBoarding();
                    })
                });
                #endregion 

                #region Urgency request
                list.Add(new LeftMenuItem()
                {
                    Text = Language.GetStringByKey("MENU_Request1SAFE"),
                    Command = new Command(() =>
                    {
                        App.customMapPage.CheckFor1SAFERequest();
                    })
                });
                #endregion 

                #region Contact
                list.Add(new LeftMenuItem()
                {
                    Text = Language.GetStringByKey("MENU_Contact"),
                    Command = new Command(() =>
                    {
                        // Uses this view's own Navigation, so the page is pushed onto the stack
                        // this view belongs to.
                        Navigation.PushAsync(new Pages.ContactSupportPage());
                    })
                });
                #endregion 

                #region Log out
                list.Add(new LeftMenuItem()
                {
                    Text = Language.GetStringByKey("MENU_LogOut"),
                    Command = new Command(() =>
                    {
                        App.DoLogout();
                    })
                });
                #endregion 

                #region Version
                // Has no Command, so a tap on it fails the CanExecute check in the handler and
                // does nothing.
                list.Add(new LeftMenuItem()
                {
                    Text = Language.GetStringByKey("MENU_Version") + " " + Interface.IDeviceShared.Version(),
                    IsClickable = false
                });
                #endregion 

                // The whole collection is replaced in a single assignment rather than filled item
                // by item.
                ViewModel.MenuItems = new System.Collections.ObjectModel.ObservableCollection<LeftMenuItem>(list);
            }
        }

        /// <summary>
        /// Ignores any sender that is not a Label, and any Label whose BindingContext is not a
        /// LeftMenuItem.
        /// </summary>
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (sender is Label title)
            {
                if (title.BindingContext is LeftMenuItem item)
                {
                    // For the version row, Command is null, so the expression yields null rather
                    // than true and the block is skipped.
                    if (item?.Command?.CanExecute(false) == true)
                    {
                        item?.Command.Execute(false);

                        // Invoked only after a command has actually executed, never for rows
                        // without one.
                        ActionAfterClick?.Invoke();
                    }
                }
            }
        }
    }
}
