/*
 * Handles feedback calls without storing or sending anything and reads no JSON resource. Both
 * SendFeedback overloads and UpdateFeedbackToegelatenRol discard their input and return an already
 * completed Result with HasError set to false. Callers therefore see success every time.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;

namespace DorneNo.Repositories.JsonRepositories
{
    public class FeedbackJsonRepository : IFeedbackRepository
    {
        /// <summary>
        /// The patient SSIN and the feedback body are ignored, and success is reported
        /// unconditionally.
        /// </summary>
        public Task<Result> SendFeedback(string patientSsin, Feedback feedback)
        {
            return Task.FromResult(new Result
            {
                HasError = false
            });
        }

        public Task<Result> SendFeedback(MailMessageRequest feedback)
        {
            return Task.FromResult(new Result
            {
                HasError = false
            });
        }

        public Task<Result<FeedbackToegelatenRol>> GetFeedbackToegelatenRol(string ssin)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Nothing from toegelatenRol is kept, so this call has no effect beyond returning a
        /// successful Result.
        /// </summary>
        public Task<Result> UpdateFeedbackToegelatenRol(string ssin, FeedbackToegelatenRol toegelatenRol)
        {
            return Task.FromResult(new Result
            {
                HasError = false
            });
        }
        public Task<Result<PagedResult<Message>>> FetchMessages(string patientssin, PaginatedRequest pagedRequest)
        {
            throw new System.NotImplementedException();
        }

        public Task<Result<List<FullDivisionName>>> GetDivisions()
        {
            throw new System.NotImplementedException();
        }
    }
}
