namespace DorneNo.Model.Requests
{
    /// <summary>
    /// One page of a list: at most PageSize items, leaving out the ids already fetched
    /// (PreviouslyFetchedIds, joined with ';').
    /// </summary>
    public class PaginatedRequest
    {
        public int PageSize { get; set; }
        public string PreviouslyFetchedIds { get; set; }
    }

    public class AddAdministratorModel
    {
        public string Type { get; set; }
        public string Id { get; set; }
        public string Insz { get; set; }
        public string Naam { get; set; }
        public string Voornaam { get; set; }
        public List<string> Roles { get; set; }
    }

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
