/*
 * Request body for starting a monitoring session; Code and Time may be null, as the sample payload
 * shows.
 */
namespace Crowd.Alerting.Models.Monitoring
{
    public class CreateMonitoring
    {
        //{"code":null,"IDMonitoringConfig":1,"time":30}
        public string Code { get; set; }
        public int IDMonitoringConfig { get; set; }
        public int? Time { get; set; }
    }
}
