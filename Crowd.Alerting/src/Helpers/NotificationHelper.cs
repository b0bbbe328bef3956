using System.Threading.Tasks;
using Crowd.Alerting.Models;
using Crowd.Alerting.Pages;
using Crowd.Alerting.Pages.Cyberbullying;
using Crowd.Alerting.Services;
using Xamarin.Forms;

namespace Crowd.Alerting.Helpers
{
	public static class NotificationHelper
	{
		/// <summary>
		/// Opens the page for a pushed communication on the map page's navigation stack; a null
		/// response or missing data does nothing.
		/// </summary>
		public static async Task GetNotificationByIdPush(string idCommunicationGroupPush)
		{
			using (var service = new RestService())
			{
				var jsonItemResponse = await service.GetCommunicationById(idCommunicationGroupPush);

				if (jsonItemResponse != null && jsonItemResponse.DataObject != null)
				{
					// Communications of typology "CM_Cyberbullismo" open the info pill detail
					// page; every other typology opens the generic information page.
					if (jsonItemResponse.DataObject.CommunicationTypology == "CM_Cyberbullismo")
					{
						AppInformationPill apII = new AppInformationPill();
						apII.CommunicationAbstract = jsonItemResponse.DataObject.DescriptionCutted;
						apII.CommunicationBody = jsonItemResponse.DataObject.Description;
						apII.CommunicationAttachment = jsonItemResponse.DataObject.CommunicationAttachment;
						apII.CommunicationDate = jsonItemResponse.DataObject.Date;
						apII.CommunicationTitle = jsonItemResponse.DataObject.Title;
						apII.TypologyImage = jsonItemResponse.DataObject.CommunicationTypologyIcon;
						apII.TypologyKey = jsonItemResponse.DataObject.CommunicationTypology;

						await (App.customMapPage.Navigation).PushModalAsync(new InfoPillDetailPage(null, apII));
					}
					else
					{
						await (App.customMapPage.Navigation).PushModalAsync(
							new InformationPage(jsonItemResponse.DataObject.Title,
							jsonItemResponse.DataObject.Description,
							jsonItemResponse.DataObject.CommunicationAttachment));
					}

				}
			}
		}

		/// <summary>
		/// The webinar page is pushed onto the main page's stack rather than shown modally, unlike
		/// the communication pages.
		/// </summary>
		public static async Task GetWebinarByUID(string uidWebinar)
		{
			using (var service = new ApiService())
			{
				var responseWebinar = await service.GetWebinarByUid(uidWebinar);

				if (responseWebinar != null && responseWebinar.Data != null)
				{
					await App.Shared.MainPage.Navigation.PushAsync(new CyberVideoDetailPage(responseWebinar.Data));
				}
			}
		}
	}
}
