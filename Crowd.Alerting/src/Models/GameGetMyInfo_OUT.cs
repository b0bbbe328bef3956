/*
 * Pairs a Points total with its Catalogs; HaveSomePoints is false for zero and negative totals.
 */
using System;
using System.Collections.Generic;

namespace Crowd.Alerting.Models
{
    public class GameGetMyInfo_OUT
    {
        public int Points { get; set; }

        public List<GameGetMyInfoCatalog> Catalogs { get; set; }

        public Boolean HaveSomePoints
        {
            get { return Points > 0; }
        }
    }
}
