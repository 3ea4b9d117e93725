/*
 * Shapes for feedback: a message about a patient, the roles allowed to send it, the messages read
 * back, and a mail-style report. The attachment travels as raw bytes beside its file name.
 */
namespace DorneNo.Model
{
    public class Feedback
    {
        public string GebruikersEmail { get; set; }
        public string FeedbackInhoud { get; set; }
        public string Tab { get; set; }
        public string Type { get; set; }
        public string EntiteitId { get; set; }
        public string BijlageNaam { get; set; }
        /// <summary>
        /// The attachment's bytes, with its file name kept separately in BijlageNaam.
        /// </summary>
        public byte[] Bijlage { get; set; }
    }

    /// <summary>
    /// Read and written whole through the same route. FeedbackToegelatenRollen starts empty, so an
    /// update with no roles sends an empty list.
    /// </summary>
    public class FeedbackToegelatenRol
    {
        public string Insz { get; set; }
        public string Voornaam { get; set; }
        public string Naam { get; set; }
        public string Type { get; set; }
        public List<string> FeedbackToegelatenRollen { get; set; } = new List<string>();
    }

    public class Message
    {
        public string Id { get; set; }
        public string CreationDateLongString { get; set; }
        public string ParsedMessage { get; set; }
    }

    /// <summary>
    /// The body of SendFeedbackMail. It carries the sender's contact details, operating system and
    /// role, which the per-patient Feedback does not.
    /// </summary>
    public class MailMessageRequest
    {
        public string Type { get; set; }
        public string Division { get; set; }
        public string Email { get; set; }
        public string Feedback { get; set; }
        public string PatientId { get; set; }
        public string Telefoon { get; set; }
        public string OperatingSystem { get; set; }
        public string UserRole { get; set; }
    }
}
