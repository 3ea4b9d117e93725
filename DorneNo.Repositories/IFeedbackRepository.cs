/*
 * Declares feedback handling. Feedback can be sent tied to a patient SSIN or as a mail message
 * request. The FeedbackToegelatenRol setting can be read and updated per SSIN, and a patient's
 * messages can be listed page by page.
 */
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public interface IFeedbackRepository
    {
        Task<Result> SendFeedback(string patientSsin, Feedback feedback);

        Task<Result> SendFeedback(MailMessageRequest feedback);

        Task<Result<FeedbackToegelatenRol>> GetFeedbackToegelatenRol(string ssin);
        Task<Result> UpdateFeedbackToegelatenRol(string ssin, FeedbackToegelatenRol toegelatenRol);
        Task<Result<PagedResult<Message>>> FetchMessages(string patientssin, PaginatedRequest pagedRequest);
    }
}
