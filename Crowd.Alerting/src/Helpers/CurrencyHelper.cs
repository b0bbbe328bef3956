using System;
using System.Globalization;

namespace Crowd.Alerting.Helpers
{
    public static class CurrencyHelper
    {
        /// <summary>
        /// Returns the symbol of the first specific culture whose region uses the given ISO code,
        /// e.g. "EUR" gives the symbol of the first euro region listed; returns null when none
        /// matches. A null code throws.
        /// </summary>
        public static string GetCurrencySymbol(string code)
        {
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                var region = new RegionInfo(culture.Name);
                if (region.ISOCurrencySymbol == code.ToUpper())
                    return region.CurrencySymbol;
            }
            return null;
        }
    }
}
