/*
 * Holds the onboarding steps, the current Position and the title. PreBtnVisible is computed from
 * Position and is true for every step after the first, so the Position setter also raises its
 * change.
 */
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Request;
using Crowd.Alerting.Services;

using Newtonsoft.Json;

using System.Collections.Generic;

using Xamarin.Forms;

namespace Crowd.Alerting.ViewModels
{
	public class OnboardingViewModel : BaseViewModel
	{
        private List<AppOnboarding> onboardingsStepList;
        public List<AppOnboarding> OnboardingsStepList
        {
            get { return onboardingsStepList; }
            set { SetPropertyChanged(ref onboardingsStepList, value); }
        }

        private int position;
        public int Position
        {
            get { return position; }
            // Raising PreBtnVisible here is what shows the back button on moving from step 0 to 1
            // and hides it on returning to 0.
            set { SetPropertyChanged(ref position, value);
                  SetPropertyChanged("PreBtnVisible"); }
        }

        private string titleOnBoarding;
        public string TitleOnBoarding
        {
            get { return titleOnBoarding; }
            set { SetPropertyChanged(ref titleOnBoarding, value); }
        }

        public bool PreBtnVisible
        {
            get
            {
                return Position > 0;
            }
        }
    }
}
