/*
 * Reads and sends feedback messages and manages which role may give feedback for a patient.
 * Message lists come a page at a time: the first page holds ten, and LoadMore passes the caller's
 * count and the ids already fetched. Reads throw a ServiceException on error, while sends and the
 * role update report failure as false.
 */
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface IFeedbackService
{
    Task<PagedResult<Message>> FetchMessages(string insz);
    Task<PagedResult<Message>> LoadMore(string insz, int count, string ids);
    Task<bool> SendFeedback(MailMessageRequest request);
    Task<bool> SendFeedback(string insz, Feedback feedback);
    Task<FeedbackToegelatenRol> GetFeedbackToegelatenRol(string insz);
    Task<bool> UpdateFeedbackToegelatenRol(string insz, FeedbackToegelatenRol toegelatenRol);
}

public class FeedbackService : IFeedbackService
{
    private readonly IFeedbackRepository _repository;

    public FeedbackService(IFeedbackRepository repository)
    {
        _repository = repository;
    }

    public Task<PagedResult<Message>> FetchMessages(string insz) => _repository.FetchMessages(insz, ServiceHelper.FirstPage()).ContentOrThrow();

    public Task<PagedResult<Message>> LoadMore(string insz, int count, string ids)
        => _repository.FetchMessages(insz, ServiceHelper.Page(count, ids)).ContentOrThrow();

    /// <summary>
    /// There are two overloads. This one sends a prepared mail request, and the other sends
    /// feedback for a patient by insz; both only report success.
    /// </summary>
    public Task<bool> SendFeedback(MailMessageRequest request) => _repository.SendFeedback(request).Succeeded();

    public Task<bool> SendFeedback(string insz, Feedback feedback) => _repository.SendFeedback(insz, feedback).Succeeded();

    public Task<FeedbackToegelatenRol> GetFeedbackToegelatenRol(string insz) => _repository.GetFeedbackToegelatenRol(insz).ContentOrThrow();

    public Task<bool> UpdateFeedbackToegelatenRol(string insz, FeedbackToegelatenRol toegelatenRol)
        => _repository.UpdateFeedbackToegelatenRol(insz, toegelatenRol).Succeeded();
}
