using System.Linq;

namespace Crowd.Alerting.Services
{
    /// <summary>
    /// Picks the base64 images of categories and sub-categories out of the downloaded resources
    /// (App.AllResources).
    /// </summary>
    public static class ImageComposer
    {
        /// <summary>
        /// The image of the given kind for the category or sub-category id, at the given level and
        /// active/closed form; when that variant is missing, any image of that kind for the id.
        /// Returns an empty string when there is none.
        /// </summary>
        public static string GetFromResources(string id, string kind, int level, bool active)
        {
            var resources = App.AllResources;
            if (resources == null || string.IsNullOrEmpty(id))
                return "";

            var ofObject = resources.Where(x => x != null
                                                && string.Equals(x.IDObject, id, System.StringComparison.OrdinalIgnoreCase)
                                                && x.Typology == kind).ToList();

            var resource = ofObject.FirstOrDefault(x => x.Level == level && x.Active == active)
                           ?? ofObject.FirstOrDefault(x => x.Active == active)
                           ?? ofObject.FirstOrDefault();

            return resource?.Base64 ?? "";
        }
    }
}
