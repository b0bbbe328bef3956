/*
 * Point of interest on a map. Longitude and Latitude are decimal while Distance is a double, so
 * mixing them needs an explicit conversion. IDGroup and InsertDate are nullable and may be absent.
 */
using System;

namespace Crowd.Alerting.Models
{
    public class POIMap
    {
        public Guid ID { get; set; }

        public String ImagePath { get; set; }

        public String ImageBase64 { get; set; }

        public string NameTypology { get; set; }

        public int Quantity { get; set; }

        public Guid? IDGroup { get; set; }

        public string Description { get; set; }

        public decimal Longitude { get; set; }

        public decimal Latitude { get; set; }

        public double Distance { get; set; }

        public bool Imported { get; set; }

        public DateTime? InsertDate { get; set; }
    }
}
