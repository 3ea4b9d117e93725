/*
 * Fetches, prints and creates a patient's parameters through the repository. Fetch and print share
 * one argument mapping and return the repository's content or throw a ServiceException. Creating
 * only reports whether the repository gave no error.
 */
using DorneNo.Model;
using DorneNo.Repositories;

namespace DorneNo.Services;

/// <summary>
/// The pages pass (bronnen, hoedanigheden, fromDate); the repository takes (fromDate, rollen,
/// bronnen), with the hoedanigheden as rollen.
/// </summary>
public interface IParameterService
{
    Task<ParametersResult> FetchParameter(string insz, string bronnen, string hoedanigheden, string fromDate);
    Task<Bestand> PrintParameters(string insz, string bronnen, string hoedanigheden, string fromDate);
    Task<bool> CreateParameter(string insz, List<ExterneParameter> parameters);
}

public class ParameterService : IParameterService
{
    private readonly IParameterRepository _repository;

    public ParameterService(IParameterRepository repository)
    {
        _repository = repository;
    }

    /// <summary>
    /// All three mapped arguments are strings, so the compiler would not catch two of them being
    /// swapped here; keep the order the repository expects.
    /// </summary>
    public Task<ParametersResult> FetchParameter(string insz, string bronnen, string hoedanigheden, string fromDate)
        => _repository.FetchParameters(insz, fromDate, hoedanigheden, bronnen).ContentOrThrow();

    public Task<Bestand> PrintParameters(string insz, string bronnen, string hoedanigheden, string fromDate)
        => _repository.PrintParameters(insz, fromDate, hoedanigheden, bronnen).ContentOrThrow();

    public Task<bool> CreateParameter(string insz, List<ExterneParameter> parameters) => _repository.CreateParameter(insz, parameters).Succeeded();
}
