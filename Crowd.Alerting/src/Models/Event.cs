/*
 * Event model bound to the UI through BaseNotify. CurrentCount is the only property set through
 * SetPropertyChanged with a backing field. All the other properties are plain auto-properties.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Crowd.Alerting.Models
{
    public class Event : BaseNotify
    {
        public int ID { get; set; }
        public Guid GroupID { get; set; }
        public string Name { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public TimeSpan TimeFrom { get; set; }
        public TimeSpan TimeTo { get; set; }
        public string Logo { get; set; }
        public string PolygonStr { get; set; }
        public double Limit1 { get; set; }
        public double Limit2 { get; set; }
        public double Area { get; set; }
        public Boolean Enable { get; set; }


        private int currentCount;

        public int CurrentCount
        {
            get { return currentCount; }
            set
            {
                SetPropertyChanged(ref currentCount, value);
            }
        }
        /// <summary>
        /// Stays null until assigned and, unlike CurrentCount, is a plain auto-property.
        /// </summary>
        public DateTime? LastUpdateCount { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
    }
}
