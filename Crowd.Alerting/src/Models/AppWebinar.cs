using System;

namespace Crowd.Alerting.Models
{
    /// <summary>
    /// A video of a module; AlreadyViewed splits the list into videos to watch and videos seen.
    /// </summary>
    public class AppWebinar : BaseBindingModel
    {
        public int IDWebinar { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string VideoUrl { get; set; }
        public DateTime? WebinarDate { get; set; }
        public bool AlreadyViewed { get; set; }

        public string DateView => WebinarDate.HasValue ? WebinarDate.Value.ToString("dd/MM/yyyy") : null;
    }
}
