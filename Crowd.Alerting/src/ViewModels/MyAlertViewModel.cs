/*
 * Loads the user's own alerts page by page through ApiService and appends each page to
 * MyAlertList. The list's count becomes the skip offset for the next request, and
 * ViewLoadMoreAlert turns false once that count equals the server's Total.
 */
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Request;
using Crowd.Alerting.Services;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Crowd.Alerting.ViewModels
{
	public class MyAlertViewModel : BaseViewModel
	{
        /// <summary>
        /// Number of alerts already loaded, sent as the skip offset; it starts at 0, so the first
        /// call fetches from the beginning.
        /// </summary>
        int NJumpElementAlert;

        private List<AppAlert> myAlertList;
        public List<AppAlert> MyAlertList
        {
            get { return myAlertList; }
            set { SetPropertyChanged(ref myAlertList, value); }
        }

        private bool viewLoadMoreAlert = true;
        public bool ViewLoadMoreAlert
        {
            get { return viewLoadMoreAlert; }
            set { SetPropertyChanged(ref viewLoadMoreAlert, value); }
        }

        public async Task GetMyAlertPaged()
        {        
            using (var service = new ApiService())
            {
                var response = await service.GetMyAlertPaged(new AlertPostGetMyAlert_IN()
                {
                    NJumpElement = NJumpElementAlert,
                });

                if (response != null)
                {
                    // The first page is assigned as it is. Later pages are concatenated into a new
                    // list, which goes through the setter and raises a change; 20 loaded plus a
                    // page of 20 gives 40.
                    if (MyAlertList == null)
                        MyAlertList = response.Data.AlertList;
                    else
                        MyAlertList = MyAlertList.ToList().Concat(response.Data.AlertList.ToList()).ToList();

                    // If the server sends no Total, the load-more flag keeps its previous value.
                    if (response.Data.Total.HasValue)
                        ViewLoadMoreAlert = MyAlertList.Count == response.Data.Total.Value ? false : true;
                }
            }

            // The offset moves only when something has been loaded, so an empty or null first
            // response leaves it at 0.
            if (MyAlertList != null && MyAlertList.Count > 0)
                NJumpElementAlert = MyAlertList.Count;
        }
    }
}
