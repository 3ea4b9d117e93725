/*
 * Lists patients page by page, in or out of care as outCare picks, and searches them by a free
 * query. Listing has no fixed first page: the caller always gives the page size and the ids
 * already fetched, and errors become a ServiceException.
 */
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface IPatientService
{
    Task<PagedResult<FullPatient>> PatientsList(int pageSize, string previouslyFetchedIds, bool outCare);
    Task<FullPatient[]> SearchPatients(string query);
}

public class PatientService : IPatientService
{
    private readonly IPatientRepository _repository;

    public PatientService(IPatientRepository repository)
    {
        _repository = repository;
    }

    public Task<PagedResult<FullPatient>> PatientsList(int pageSize, string previouslyFetchedIds, bool outCare)
        => _repository.PatientsList(outCare, ServiceHelper.Page(pageSize, previouslyFetchedIds)).ContentOrThrow();

    public Task<FullPatient[]> SearchPatients(string query) => _repository.SearchPatients(query).ContentOrThrow();
}
