namespace Crowd.Alerting.Helpers
{
    public static class ErrorHelper
    {
        /// <summary>
        /// Maps server error codes to localized messages; any other code, including null, gives an
        /// empty string.
        /// </summary>
        public static string GetErrorMessage(string code)
        {
            switch (code)
            {
                case "033":
                    return Crowd.Alerting.Helpers.Language.GetStringByKey("ERR_VOUCHER_USED");
                case "032":
                    return Crowd.Alerting.Helpers.Language.GetStringByKey("ERR_VOUCHER_NOTFOUND");
                case "031":
                    return Crowd.Alerting.Helpers.Language.GetStringByKey("ERR_NOUSER");
            }
            return "";
        }
    }
}
