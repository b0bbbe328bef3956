using System;
using System.Linq;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.ViewModels;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages
{
    /// <summary>
    /// The tutorial steps of one function (functionKey; "GENERAL" for the app's own tour), one
    /// step at a time. Shown modally.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingPage : BaseContentPage
    {
        OnboardingViewModel ViewModel;

        public OnboardingPage(string title, string functionKey)
        {
            InitializeComponent();
            BindingContext = ViewModel = new OnboardingViewModel();
            ViewModel.TitleOnBoarding = string.IsNullOrEmpty(title) ? Language.GetStringByKey("MENU_Tutorial") : title;
            ViewModel.OnboardingsStepList = App.OnBoardingSteps?.Where(x => x.FunctionalityKey == functionKey).OrderBy(x => x.StepOrder).ToList()
                                            ?? new System.Collections.Generic.List<Models.AppOnboarding>();
            ViewModel.Position = 0;
            SetNextText();
            ViewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "Position")
                    SetNextText();
            };
        }

        bool IsLastStep => ViewModel.Position >= ViewModel.OnboardingsStepList.Count - 1;

        /// <summary>
        /// The last step's button closes the tutorial.
        /// </summary>
        void SetNextText()
        {
            btnNext.Text = Language.GetStringByKey(IsLastStep ? "ONBOARDING_Close" : "ONBOARDING_Next");
        }

        private void Previous_Clicked(object sender, EventArgs e)
        {
            if (ViewModel.Position > 0)
                ViewModel.Position--;
        }

        private void Next_Clicked(object sender, EventArgs e)
        {
            if (IsLastStep)
                Navigation.PopModalAsync();
            else
                ViewModel.Position++;
        }

        private void Close_Tapped(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }
    }
}
