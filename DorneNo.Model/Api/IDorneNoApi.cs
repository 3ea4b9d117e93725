/*
 * Declares the backend's REST calls for Refit, which generates the client from the attributes.
 * Arguments named in a route fill it, and other plain arguments go into the query string. A
 * [Query] PaginatedRequest is sent as PageSize and PreviouslyFetchedIds, and a [Body] argument is
 * serialised as the request body. Calls that return Task only signal completion. Calls that return
 * PagedResult let the caller keep asking while HasMore is true, adding the ids it already holds to
 * the next request.
 */
using DorneNo.Model.Common;
using DorneNo.Model.Requests;
using Refit;

namespace DorneNo.Model.Api
{
    /// <summary>
    /// The backend's REST surface as the repositories and pages call it. The patient is always the
    /// route's {patientSsin}; paged calls send the PaginatedRequest as query parameters.
    /// </summary>
    public interface IDorneNoApi
    {
        // Sign-in and the current user
        [Get("/auth/token")]
        Task<TokenResponse> GetToken(string code, bool isAdmin);

        /// <summary>
        /// Trades the current token for one issued under another role, which the caller must then
        /// keep instead of the old one.
        /// </summary>
        [Get("/auth/role-exchange")]
        Task<TokenResponse> GetRoleExchange(string role);

        /// <summary>
        /// Same exchange as GetRoleExchange, keyed on a division name instead of a role.
        /// </summary>
        [Get("/auth/division-exchange")]
        Task<TokenResponse> GetDivisionExchange(string division);

        [Get("/authentication")]
        Task<UserConsumer> GetAuthentication();

        [Get("/authentication/admin")]
        Task<AdminConsumer> GetAuthenticationAdmin();

        [Get("/authentication/ssin")]
        Task<PatientSsin> GetAuthenticationSsin();

        /// <summary>
        /// Turns an internal patient id into the Ssin that the patient routes below expect.
        /// </summary>
        [Get("/patients/ssin/{patientId}")]
        Task<PatientSsin> GetPatientSsin(string patientId);

        // Patients
        [Get("/patients/search")]
        Task<FullPatient[]> SearchPatients(string searchQuery);

        /// <summary>
        /// outCare goes into the query beside the paging fields, so one route serves both the
        /// in-care and out-of-care lists.
        /// </summary>
        [Get("/patients")]
        Task<PagedResult<FullPatient>> PatientsList(bool outCare, [Query] PaginatedRequest request);

        [Get("/patients/{patientSsin}/info")]
        Task<FullPatient> GetAlgemeneInfo(string patientSsin);

        [Get("/patients/{patientSsin}/adressen")]
        Task<List<AdresPatient>> GetAdresPatient(string patientSsin);

        /// <summary>
        /// The POST has no [Body], so tab travels in the query string; the same holds for reason in
        /// BreakTheGlass.
        /// </summary>
        [Post("/patients/{patientSsin}/tabblad-access")]
        Task LogTabbladAccess(string patientSsin, string tab);

        [Post("/patients/{ssin}/break-the-glass")]
        Task BreakTheGlass(string ssin, string reason);

        // Dossier
        [Get("/patients/{patientSsin}/dossier")]
        Task<Dossier> GetDossier(string patientSsin);

        /// <summary>
        /// role is a query filter, so the same patient can get a different list of sections per
        /// role.
        /// </summary>
        [Get("/patients/{patientSsin}/dossieronderdelen")]
        Task<List<DossierOnderdeel>> GetDossieronderdelen(string patientSsin, string role);

        /// <summary>
        /// status filters the list before paging, and GetTransmittableDiseases below works the same
        /// way.
        /// </summary>
        [Get("/patients/{patientSsin}/allergieen")]
        Task<PagedResult<Allergie>> GetAllergieen(string patientSsin, string status, [Query] PaginatedRequest paginatedRequest);

        /// <summary>
        /// Not paged: limit caps the array, and securityDomain narrows it.
        /// </summary>
        [Get("/patients/{patientSsin}/allergieen/relevant")]
        Task<Allergie[]> GetRelevantAllergies(string patientSsin, string securityDomain, int limit);

        /// <summary>
        /// The items are Aandoening, which extends Allergie, so allergy fields come back as well.
        /// </summary>
        [Get("/patients/{patientSsin}/aandoeningen")]
        Task<PagedResult<Aandoening>> GetTransmittableDiseases(string patientSsin, string status, [Query] PaginatedRequest paginatedRequest);

        [Get("/patients/{patientSsin}/medicatie")]
        Task<MedicatieOverview> GetMedicatie(string patientSsin);

        /// <summary>
        /// Answers with base64 text in MedicatiePdf.Data, while the parameter print calls below
        /// answer with raw bytes in Bestand.
        /// </summary>
        [Get("/patients/{patientSsin}/medicatie/pdf")]
        Task<MedicatiePdf> GetMedicatieSchemaPdf(string patientSsin);

        [Get("/patients/{patientSsin}/contactpersonen")]
        Task<ContactPersonen> GetContactpersonen(string patientSsin);

        [Get("/patients/{patientSsin}/departementen")]
        Task<DepartementOverview> GetDepartementContact(string patientSsin);

        [Get("/patients/{patientSsin}/externe-hulpverleners")]
        Task<ExterneHulpverlener> GetExterneHulpverlener(string patientSsin);

        [Get("/patients/{patientSsin}/profielen")]
        Task<PagedResult<FullProfiel>> GetProfielen(string patientSsin, string sort, [Query] PaginatedRequest paginatedRequest);

        [Get("/patients/{patientSsin}/statussen")]
        Task<PagedResult<FullStatus>> GetStatussen(string patientSsin, string sort, [Query] PaginatedRequest paginatedRequest);

        /// <summary>
        /// Answers with a PagedResult but takes no PaginatedRequest; the window comes from fromDate
        /// and toDate, passed as strings.
        /// </summary>
        [Get("/patients/{patientSsin}/observaties")]
        Task<PagedResult<FullObservatie>> GetObservaties(string patientSsin, string fromDate, string toDate);

        [Get("/patients/{patientSsin}/verslagen")]
        Task<PagedResult<Verslag>> GetVerslag(string patientSsin, [Query] PaginatedRequest paginatedRequest);

        /// <summary>
        /// shouldBeGenerated is sent as a query flag beside the report id from the route.
        /// </summary>
        [Get("/patients/{patientSsin}/verslagen/{verslagId}")]
        Task<VerslagBestand> GetVerslagBestand(string patientSsin, string verslagId, bool shouldBeGenerated);

        /// <summary>
        /// startOfWeek is a string, and the answer echoes it in
        /// FullIngeplandeZorgWeekOverview.StartOfWeek.
        /// </summary>
        [Get("/patients/{patientSsin}/planning")]
        Task<FullIngeplandeZorgWeekOverview> GetIngeplandeZorgen(string patientSsin, string startOfWeek);

        // Parameters
        [Get("/patients/{patientSsin}/parameters/filter")]
        Task<ParametersResult> GetParametersWithFilter(string patientSsin, string fromDate, string bronnen, string rollen);

        [Get("/patients/{patientSsin}/parameters")]
        Task<ParametersResult> GetParameters(string patientSsin, string bronnen, string rollen);

        /// <summary>
        /// The route placeholder and the argument are both spelled patientssin, which keeps them
        /// bound to each other. The whole list is posted as one body.
        /// </summary>
        [Post("/patients/{patientssin}/parameters")]
        Task CreateExterneParameter(string patientssin, [Body] List<ExterneParameter> parameter);

        /// <summary>
        /// Same filters as the parameter reads above, but the answer is a downloadable file.
        /// </summary>
        [Get("/patients/{patientSsin}/parameters/print/filter")]
        Task<Bestand> PrintParametersWithFilter(string patientSsin, string fromDate, string bronnen, string rollen);

        [Get("/patients/{patientSsin}/parameters/print")]
        Task<Bestand> PrintParameters(string patientSsin, string bronnen, string rollen);

        // Care
        [Get("/patients/{patientSsin}/zorgen/actueel")]
        Task<PagedResult<FullZorg>> GetActueleVoorgeschrevenZorg(string patientSsin, [Query] PaginatedRequest pagedRequest);

        /// <summary>
        /// date picks the history point, and paging works as in the current list above.
        /// </summary>
        [Get("/patients/{patientSsin}/zorgen/historiek")]
        Task<PagedResult<FullZorg>> GetGeschiedenisVoorgeschrevenZorg(string patientSsin, string date, [Query] PaginatedRequest pagedRequest);

        /// <summary>
        /// type is a route segment shared by every zorgdossier call below, and each of those also
        /// needs a dossierId, so this list is read first.
        /// </summary>
        [Get("/patients/{patientSsin}/zorgdossiers/{type}")]
        Task<List<SmallDossier>> GetZorgDossiers(string patientSsin, string type);

        [Get("/patients/{patientSsin}/zorgdossiers/{type}/{dossierId}")]
        Task<FullZorgdossier> GetZorgdossierWithDossierId(string patientSsin, string type, string dossierId);

        [Get("/patients/{patientSsin}/zorgdossiers/{type}/{dossierId}/time")]
        Task<List<FullTIMEParameter>> GetZorgdossierTimeParameters(string patientSsin, string type, string dossierId);

        [Get("/patients/{patientSsin}/zorgdossiers/{type}/{dossierId}/parameters")]
        Task<List<ParameterTypeList>> GetZorgdossierParameters(string patientSsin, string type, string dossierId);

        [Get("/patients/{patientSsin}/zorgdossiers/{type}/{dossierId}/fotos")]
        Task<List<FullFoto>> GetZorgdossierFotos(string patientSsin, string type, string dossierId);

        [Get("/patients/{patientSsin}/zorgdossiers/{type}/{dossierId}/behandeling")]
        Task<FullBehandeling> GetZorgdossierBehandeling(string patientSsin, string type, string dossierId);

        [Get("/patients/{patientSsin}/zorgdossiers/{type}/{dossierId}/documenten")]
        Task<List<FullVerslag>> GetZorgdossierDocumenten(string patientSsin, string type, string dossierId);

        [Get("/patients/{patientSsin}/voedingsinfo")]
        Task<VoedingsInfo[]> GetVoedingsInfo(string patientSsin);

        [Get("/patients/{patientSsin}/hydratatie")]
        Task<HydratatieToestand[]> GetHydratatieToestanden(string patientSsin);

        // Feedback
        [Post("/patients/{patientSsin}/feedback")]
        Task SendFeedback(string patientSsin, [Body] Feedback feedback);

        [Post("/feedback/mail")]
        Task SendFeedbackMail([Body] MailMessageRequest feedback);

        /// <summary>
        /// GET and PUT share the route, so a caller can read the allowed roles, change them and
        /// send the same object back.
        /// </summary>
        [Get("/patients/{ssin}/feedback/rollen")]
        Task<FeedbackToegelatenRol> FindFeedbackToegelatenRol(string ssin);

        [Put("/patients/{ssin}/feedback/rollen")]
        Task UpdateFeedbackToegelatenMetRol(string ssin, [Body] FeedbackToegelatenRol toegelatenRol);

        /// <summary>
        /// Answers with Message items, whose date comes as a ready-made string.
        /// </summary>
        [Get("/patients/{ssin}/feedback")]
        Task<PagedResult<Message>> GetFeedbackMessages(string ssin, [Query] PaginatedRequest pagedRequest);

        // Access rights of contacts
        [Delete("/toegangsrechten/{id}")]
        Task DeleteToegangsRechten(string id);

        /// <summary>
        /// The id for DeleteToegangsRechten goes in the route, while this update sends the whole
        /// record and answers with the stored version.
        /// </summary>
        [Put("/toegangsrechten")]
        Task<ToegangsRechten> UpdateToegangsRechten([Body] ToegangsRechten toegangsRechten);

        // Administration
        [Get("/divisions")]
        Task<List<FullDivisionName>> GetDivisions();

        /// <summary>
        /// division is a route segment, so each division is checked with its own call.
        /// </summary>
        [Get("/admin/checkalive/{division}")]
        Task<CheckAlive> GetCheckAlive(string division);

        [Get("/admin/administrators")]
        Task<PagedResult<Administrator>> GetAdministrators([Query] PaginatedRequest paginatedRequest);

        [Post("/admin/administrators")]
        Task AddAdministrator([Body] AddAdministratorModel administrator);

        [Delete("/admin/administrators/{adminId}")]
        Task DeleteAdministrator(string adminId);

        [Get("/admin/dossieronderdelen")]
        Task<List<DossierOnderdeel>> GetAllDossierOnderdelenAdmin();

        /// <summary>
        /// Answers with the created DossierRechten. RemoveAccessToPage takes an id in the route.
        /// </summary>
        [Post("/admin/dossierrechten")]
        Task<DossierRechten> AllowAccessToPage([Body] DossierRechten dossier);

        [Delete("/admin/dossierrechten/{dossierId}")]
        Task RemoveAccessToPage(string dossierId);

        [Get("/admin/organisaties")]
        Task<List<ToegelatenOrganisatie>> FetchAllToegelatenOrganisaties();

        [Post("/admin/organisaties")]
        Task<ToegelatenOrganisatie> AddToegelatenOrganisatie([Body] ToegelatenOrganisatie organisatie);

        /// <summary>
        /// The id is in both the route and the body.
        /// </summary>
        [Put("/admin/organisaties/{id}")]
        Task<ToegelatenOrganisatie> EditToegelatenOrganisatie(string id, [Body] ToegelatenOrganisatie organisatie);

        [Delete("/admin/organisaties/{organisatieId}")]
        Task DeleteOrganisatie(string organisatieId);

        [Get("/admin/ziekenhuizen")]
        Task<List<ToegelatenZiekenhuis>> GetAllToegelatenZiekenHuizen();

        [Post("/admin/ziekenhuizen")]
        Task<ToegelatenZiekenhuis> AddToegelatenZiekenHuis([Body] ToegelatenZiekenhuis ziekenhuis);

        [Put("/admin/ziekenhuizen/{id}")]
        Task<ToegelatenZiekenhuis> EditToegelatenZiekenHuis(string id, [Body] ToegelatenZiekenhuis ziekenhuis);

        /// <summary>
        /// Each entry of the dictionary becomes its own query parameter beside the paging fields,
        /// so filters can be added without changing this signature.
        /// </summary>
        [Get("/admin/auditlogs")]
        Task<PagedResult<AuditLog>> GetAuditLogs([Query] Dictionary<string, string> parameters, [Query] PaginatedRequest paginatedRequest);

        /// <summary>
        /// Same filters and paging as GetAuditLogs, narrowed to the ssin in the route;
        /// GetAuditLogsPatient does the same for patients.
        /// </summary>
        [Get("/admin/auditlogs/doctor/{ssin}")]
        Task<PagedResult<AuditLog>> GetAuditLogsDoctor([Query] Dictionary<string, string> parameters, string ssin, [Query] PaginatedRequest paginatedRequest);

        [Get("/admin/auditlogs/patient/{ssin}")]
        Task<PagedResult<AuditLog>> GetAuditLogsPatient([Query] Dictionary<string, string> parameters, string ssin, [Query] PaginatedRequest paginatedRequest);

        /// <summary>
        /// Filtered and paged the same way as the audit logs.
        /// </summary>
        [Get("/admin/breaktheglass")]
        Task<PagedResult<ConsumerBreakTheGlassDetail>> GetBreakTheGlass([Query] Dictionary<string, string> parameters, [Query] PaginatedRequest request);

        [Get("/admin/accesstokens")]
        Task<List<AccessTokens>> GetAllAccessTokens();

        /// <summary>
        /// Takes a DivisionConsumer and answers with the AccessTokens entry, which holds the token
        /// text.
        /// </summary>
        [Post("/admin/accesstokens")]
        Task<AccessTokens> AddAccessToken([Body] DivisionConsumer divisionConsumer);

        [Delete("/admin/accesstokens/{tokenId}")]
        Task DeleteAccessToken(string tokenId);

        [Get("/admin/divisionconsumers")]
        Task<PagedResult<DivisionConsumer>> GetAllDivisionConsumer([Query] PaginatedRequest request);

        [Post("/admin/divisionconsumers")]
        Task AddDivisionConsumer([Body] DivisionConsumer divisionConsumer);

        /// <summary>
        /// The route segment is named divisionId, and the caller passes the id of the consumer to
        /// delete.
        /// </summary>
        [Delete("/admin/divisionconsumers/{divisionId}")]
        Task DeleteDivisionConsumer(string divisionId);
    }
}
