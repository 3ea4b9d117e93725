/*
 * Gathers a patient's care data for the care pages. That covers care entries page by page (current
 * or history), the dossiers of a TypeZorgDossier, nutrition and hydration notes, relevant
 * allergies, and per dossier its parameters, documents, treatment, photos and TIME parameters.
 * Each call is a single repository call whose content is returned or whose error becomes a
 * ServiceException. Allergies come from the allergies repository and the rest from the care
 * repository, so both must be supplied.
 */
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface IZorgService
{
    Task<PagedResult<FullZorg>> FetchZorgen(string insz, bool onlyCurrent);
    Task<PagedResult<FullZorg>> LoadMore(string insz, int count, string ids, bool onlyCurrent);
    Task<List<SmallDossier>> FetchWondzorgDossiers(string insz, TypeZorgDossier type);
    Task<VoedingsInfo[]> FetchVoedingsInfo(string insz);
    Task<HydratatieToestand[]> FetchHydratatieToestanden(string insz);
    Task<Allergie[]> FetchRelevantAllergies(string insz);
    Task<List<ParameterTypeList>> FetchZorgParameters(string insz, TypeZorgDossier type, string dossierId);
    Task<List<FullVerslag>> FetchZorgDocumenten(string insz, TypeZorgDossier type, string dossierId);
    Task<FullBehandeling> FetchZorgBehandeling(string insz, TypeZorgDossier type, string dossierId);
    Task<List<FullFoto>> FetchZorgdossierFotos(string insz, TypeZorgDossier type, string dossierId);
    Task<List<FullTIMEParameter>> FetchZorgTimeParameters(string insz, TypeZorgDossier type, string dossierId);
}

public class ZorgService : IZorgService
{
    // The care pages show the relevant allergies of the care domain, at most this many.
    private const string RelevantAllergiesDomain = "ZORG";
    private const int RelevantAllergiesLimit = 10;

    private readonly IZorgRepository _repository;
    /// <summary>
    /// Used only by FetchRelevantAllergies; every other call goes to _repository.
    /// </summary>
    private readonly IAllergieenRepository _allergieenRepository;

    public ZorgService(IZorgRepository repository, IAllergieenRepository allergieenRepository)
    {
        _repository = repository;
        _allergieenRepository = allergieenRepository;
    }

    /// <summary>
    /// The first call asks for ten items with no ids.
    /// </summary>
    public Task<PagedResult<FullZorg>> FetchZorgen(string insz, bool onlyCurrent) => Fetch(insz, ServiceHelper.FirstPage(), onlyCurrent);

    public Task<PagedResult<FullZorg>> LoadMore(string insz, int count, string ids, bool onlyCurrent)
        => Fetch(insz, ServiceHelper.Page(count, ids), onlyCurrent);

    /// <summary>
    /// onlyCurrent true picks the current care entries and false the history; the paging request is
    /// passed through unchanged.
    /// </summary>
    private Task<PagedResult<FullZorg>> Fetch(string insz, PaginatedRequest request, bool onlyCurrent)
        => (onlyCurrent ? _repository.FetchCurrentZorgen(insz, request) : _repository.FetchZorgHistoriek(insz, request)).ContentOrThrow();

    /// <summary>
    /// The type argument goes to the repository as given, Infuustherapie included.
    /// </summary>
    public Task<List<SmallDossier>> FetchWondzorgDossiers(string insz, TypeZorgDossier type)
        => _repository.FetchWondzorgDossiers(insz, type).ContentOrThrow();

    public Task<VoedingsInfo[]> FetchVoedingsInfo(string insz) => _repository.FetchVoedingsInfo(insz).ContentOrThrow();

    public Task<HydratatieToestand[]> FetchHydratatieToestanden(string insz) => _repository.FetchHydratatieToestanden(insz).ContentOrThrow();

    /// <summary>
    /// Calls the allergies repository with the fixed domain and limit, so this always asks for at
    /// most ten care-domain allergies, whatever the caller wants.
    /// </summary>
    public Task<Allergie[]> FetchRelevantAllergies(string insz)
        => _allergieenRepository.FetchRelevantAllergies(insz, RelevantAllergiesDomain, RelevantAllergiesLimit).ContentOrThrow();

    /// <summary>
    /// These five per-dossier reads each take the dossier type and id and pass both on unchanged.
    /// </summary>
    public Task<List<ParameterTypeList>> FetchZorgParameters(string insz, TypeZorgDossier type, string dossierId)
        => _repository.FetchZorgParameters(insz, type, dossierId).ContentOrThrow();

    public Task<List<FullVerslag>> FetchZorgDocumenten(string insz, TypeZorgDossier type, string dossierId)
        => _repository.FetchZorgDocumenten(insz, type, dossierId).ContentOrThrow();

    public Task<FullBehandeling> FetchZorgBehandeling(string insz, TypeZorgDossier type, string dossierId)
        => _repository.FetchZorgBehandeling(insz, type, dossierId).ContentOrThrow();

    public Task<List<FullFoto>> FetchZorgdossierFotos(string insz, TypeZorgDossier type, string dossierId)
        => _repository.FetchZorgFotos(insz, type, dossierId).ContentOrThrow();

    public Task<List<FullTIMEParameter>> FetchZorgTimeParameters(string insz, TypeZorgDossier type, string dossierId)
        => _repository.FetchZorgTimeParameters(insz, type, dossierId).ContentOrThrow();
}
