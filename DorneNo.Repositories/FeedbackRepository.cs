/*
 * Sends feedback either tied to a patient SSIN or as a mail message, reads and updates the role
 * allowed to give feedback, and pages through feedback messages. Every API call is wrapped by the
 * inherited Call.
 */
using DorneNo.Model;
using DorneNo.Model.Api;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;
using System;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public class FeedbackRepository : HttpRepository, IFeedbackRepository
    {
        private readonly IDorneNoApi _api;

        public FeedbackRepository(IDorneNoApi api)
        {
            _api = api;
        }

        /// <summary>
        /// The two SendFeedback overloads hit different endpoints: this one posts for a patient
        /// SSIN, while the other sends a mail request.
        /// </summary>
        public Task<Result> SendFeedback(string patientSsin, Feedback feedback)
        {
            return Call(async () =>
            {
                await _api.SendFeedback(patientSsin, feedback);
            });
        }

        public Task<Result> SendFeedback(MailMessageRequest feedback)
        {
            return Call(async () =>
            {
                await _api.SendFeedbackMail(feedback);
            });
        }

        public Task<Result<FeedbackToegelatenRol>> GetFeedbackToegelatenRol(string ssin)
        {
            return Call(async () =>
            {
                return await _api.FindFeedbackToegelatenRol(ssin);
            });
        }

        /// <summary>
        /// Sends the role for the given ssin and returns no data; a 412 reply surfaces the server's
        /// message field as ErrorMessage.
        /// </summary>
        public Task<Result> UpdateFeedbackToegelatenRol(string ssin, FeedbackToegelatenRol toegelatenRol)
        {
            return Call(async () =>
            {
                await _api.UpdateFeedbackToegelatenMetRol(ssin, toegelatenRol);
            });
        }

        public Task<Result<PagedResult<Message>>> FetchMessages(string ssin, PaginatedRequest pagedRequest)
        {
            return Call(async () =>
            {
                return await _api.GetFeedbackMessages(ssin, pagedRequest);
            });
        }
    }
}
