/*
 * One catalog entry with Points, a Typology string and an optional IdModule. PercentagePoint and
 * DiffPercentagePoint are Xamarin.Forms GridLength values that can be used directly as grid row or
 * column sizes.
 */
using System;

namespace Crowd.Alerting.Models
{
    public class GameGetMyInfoCatalog
    {
        public int ID { get; set; }

        public string Title { get; set; }

        public int Points { get; set; }

        public string Typology { get; set; }

        public Int32? IdModule { get; set; }

        public Boolean CanBeBuyed { get; set; }

        public Xamarin.Forms.GridLength PercentagePoint { get; set; }

        public Xamarin.Forms.GridLength DiffPercentagePoint { get; set; }

        public enum TypologyValues
        {
            Others = 0,
            Module = 1
        }
    }
}
