/*
 * Test page whose buttons look up, check and restore in-app products through the billing plugin
 * and report each result in an alert. Each handler builds its own InAppBillingHelper and passes it
 * a fixed product id, either "Cyber" or "Seguimi"; the lookup handlers also write the first
 * product's name, description and local price into a label. The restore handler skips the helper
 * and asks CrossInAppBilling.Current for subscription purchases. The page keeps no fields, so the
 * only shared state is the two labels.
 */
using System;
using Crowd.Alerting.Helpers;
using Plugin.InAppBilling;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages
{
    public partial class InAppTest : ContentPage
    {

        public InAppTest()
        {
            // InitializeComponent must run first, because it builds the XAML-declared controls,
            // such as lblCyber and lblSeguimi, that the handlers write to.
            InitializeComponent();
        }


        /// <summary>
        /// The handler is async void, so exceptions can't reach any caller; the try/catch around
        /// the whole body is the only place they are handled.
        /// </summary>
        async void GetCyber_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                InAppBillingHelper info = new InAppBillingHelper();
             

                // A null result and an empty list both end in the same "Nessun elemento trovato"
                // alert, and only element 0 is shown when several come back.
                var iAPs = await info.GetProductInfoAsync("Cyber");
                if (iAPs != null)
                {
                    if (iAPs.Count > 0)
                    {
                        // Plain assignment clears old text, then += appends, giving one run-on
                        // string such as "** Name: X** Descr: Y** LocalPrice: Z".
                        lblCyber.Text = "** Name: " + iAPs[0].Name;
                        lblCyber.Text += "** Descr: " + iAPs[0].Description;
                        lblCyber.Text += "** LocalPrice: " + iAPs[0].LocalizedPrice;



                        await DisplayAlert("TEST OK", "Elemento trovati", "OK");
                    }
                    else
                    {
                        await DisplayAlert("TEST KO", "Nessun elemento trovato", "OK");
                    }
                }
                else
                {
                    await DisplayAlert("TEST KO", "Nessun elemento trovato", "OK");
                }
            }
            catch (Exception ex)
            {                
                // DisplayAlert's task completes only when the alert is dismissed, so the console
                // line is written after the user taps OK.
                await DisplayAlert("ERROR", ex.Message, "OK");
                Console.WriteLine("******>>>>> ERROR " + ex.StackTrace + " ------ " + ex.Message);
            }
        }

        async void BuyCyber_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                // Only the helper's constructor runs before the confirmation alert, so the catch
                // can fire only from that constructor or the alert itself.
                InAppBillingHelper info = new InAppBillingHelper();
                await DisplayAlert("TEST OK", "Acquisto confermato", "OK");
            }
            catch (Exception ex)
            {

                await DisplayAlert("ERROR", ex.Message, "OK");
                Console.WriteLine("******>>>>> ERROR " + ex.StackTrace + " ------ " + ex.Message);
            }
        }

        async void GetSeguimi_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                InAppBillingHelper info = new InAppBillingHelper();


                // Same lookup as the Cyber handler, with the "Seguimi" id and output to
                // lblSeguimi.
                var iAPs = await info.GetProductInfoAsync("Seguimi");
                if (iAPs != null)
                {
                    if (iAPs.Count > 0)
                    {
                        lblSeguimi.Text = "** Name: " + iAPs[0].Name;
                        lblSeguimi.Text += "** Descr: " + iAPs[0].Description;
                        lblSeguimi.Text += "** LocalPrice: " + iAPs[0].LocalizedPrice;

                        await DisplayAlert("TEST OK", "Elemento trovati", "OK");
                    }
                    else
                    {
                        await DisplayAlert("TEST KO", "Nessun elemento trovato", "OK");
                    }
                }
                else
                {
                    await DisplayAlert("TEST KO", "Nessun elemento trovato", "OK");
                }
            }
            catch (Exception ex)
            {

                await DisplayAlert("ERROR", ex.Message, "OK");
                Console.WriteLine("******>>>>> ERROR " + ex.StackTrace + " ------ " + ex.Message);
            }
        }

        async void BuySeguimi_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                InAppBillingHelper info = new InAppBillingHelper();
                await DisplayAlert("TEST OK", "Acquisto confermato", "OK");
            }
            catch (Exception ex)
            {
                // This catch only writes to the console; the user sees no alert.
                Console.WriteLine("******>>>>> ERROR " + ex.StackTrace + " ------ " + ex.Message);
            }
        }

        async void CheckSeguimi_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                InAppBillingHelper info = new InAppBillingHelper();

                // The result is a plain bool, so exactly one of the two following ifs shows an
                // alert.
                bool ret = await info.WasItemPurchased("Seguimi");

                if (ret == false)
                {
                    await DisplayAlert("TEST OK", "Abbonamento NON ATTIVO", "OK");
                }
                if (ret == true)
                {
                    await DisplayAlert("TEST OK", "Abbonamento  ATTIVO", "OK");
                }
            }
            catch (Exception ex)
            {
                // Failures of the purchase check go only to the console.
                Console.WriteLine("******>>>>> ERROR " + ex.StackTrace + " ------ " + ex.Message);
            }
        }

        async void CheckCyber_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                InAppBillingHelper info = new InAppBillingHelper();

                // Same check as the Seguimi handler, with the "Cyber" id.
                bool ret = await info.WasItemPurchased("Cyber");

                if (ret == false)
                {
                    await DisplayAlert("TEST OK", "Abbonamento NON ATTIVO", "OK");
                }
                if (ret == true)
                {
                    await DisplayAlert("TEST OK", "Abbonamento  ATTIVO", "OK");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("******>>>>> ERROR " + ex.StackTrace + " ------ " + ex.Message);
            }
        }

        async void ButtonRestore_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                var billing = CrossInAppBilling.Current;

                // Only purchases of type Subscription are requested; null and an empty list both
                // count as "Did not purchase".
                var purchases = await billing.GetPurchasesAsync(ItemType.Subscription);
                if (purchases == null || purchases.Count == 0)
                {
                    await DisplayAlert(string.Empty, "Did not purchase", "OK");
                }
                else
                {
                    await DisplayAlert(string.Empty, "We did it!", "OK");
                }

            }
            catch (Exception ex)
            {

                // Even on an exception an alert appears, with the same title and text as a found
                // product, before the details go to the console.
                await DisplayAlert("TEST OK", "Elemento trovati", "OK");
                Console.WriteLine("******>>>>> ERROR " + ex.StackTrace + " ------ " + ex.Message);
            }
        }



    }
}
