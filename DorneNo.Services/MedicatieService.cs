using DorneNo.Model;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface IMedicatieService
{
    Task<MedicatieOverview> FetchMedicatieDossier(string insz);
    Task<string> Getbase64File(string insz);
}

public class MedicatieService : IMedicatieService
{
    private readonly IMedicatieRepository _repository;

    public MedicatieService(IMedicatieRepository repository)
    {
        _repository = repository;
    }

    public Task<MedicatieOverview> FetchMedicatieDossier(string insz) => _repository.FetchMedicatie(insz).ContentOrThrow();

    /// <summary>
    /// Returns the schema PDF, which the backend sends as base64. A missing file (NotFound or no content) is raised as
    /// "FileNotFound", the message the medication page checks.
    /// </summary>
    public async Task<string> Getbase64File(string insz)
    {
        var result = await _repository.FetchMedicatieSchemaPdf(insz);
        if (result.HasError && result.ErrorMessage != "NotFound")
        {
            throw new ServiceException(result.ErrorMessage);
        }
        if (result.HasError || string.IsNullOrEmpty(result.Content?.Data))
        {
            throw new ServiceException("FileNotFound");
        }
        return result.Content.Data;
    }
}
