/*
 * A request to change a monitoring session, identified by Code and IDMonitoring, with the kind of
 * change in Tipology.
 */
namespace Crowd.Alerting.Models.Monitoring
{
    public class UpdateMonitoring
    {
        public string Code { get; set; }
        public int IDMonitoring { get; set; }
        public UpdateType Tipology { get; set; }
        /// <summary>
        /// The explicit numbers fix the integer for each kind, so reordering the members would not
        /// change the values.
        /// </summary>
        public enum UpdateType {

             UPDATEPOSITION = 0,
             ANSWER = 1,
             CLOSE = 2,
             ALARM = 3
        }
    }
}
