using System;

namespace Crowd.Alerting.Models
{
    /// <summary>
    /// A short information item (news) of a module; also built from a communication notification.
    /// </summary>
    public class AppInformationPill : BaseBindingModel
    {
        public string CommunicationTitle { get; set; }
        public string CommunicationAbstract { get; set; }
        public string CommunicationBody { get; set; }
        public string CommunicationAttachment { get; set; }
        public DateTime CommunicationDate { get; set; }
        public string TypologyKey { get; set; }
        public string TypologyImage { get; set; }

        public string DateView => CommunicationDate.ToString("dd/MM/yyyy");
    }
}
