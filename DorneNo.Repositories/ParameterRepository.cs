/*
 * Reads, creates and prints patient parameters through the injected API client, with each call
 * wrapped by the inherited Call helper. Fetch and print share one branching rule: a non-blank
 * fromDate picks the filtered endpoint, and otherwise the unfiltered one is used. As a result,
 * null, empty and whitespace-only dates all mean no date filter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Api;

namespace DorneNo.Repositories;

public class ParameterRepository : HttpRepository, IParameterRepository
{
    private readonly IDorneNoApi _api;

    public ParameterRepository(IDorneNoApi api)
    {
        _api = api;
    }
    public Task<Result<ParametersResult>> FetchParameters(string patientSsin, string fromDate, string rollen, string bronnen)
    {
        if (!string.IsNullOrWhiteSpace(fromDate))
        {
            return Call(async () =>
            {
                // The argument order matters: the API takes bronnen before rollen, which is the
                // reverse of this method's parameters.
                return await _api.GetParametersWithFilter(patientSsin, fromDate, bronnen, rollen);
            });
        }
        return Call(async () =>
        {
            return await _api.GetParameters(patientSsin, bronnen, rollen);
        });
    }

    /// <summary>
    /// The whole list is sent in one API call, and no data comes back beyond the Result.
    /// </summary>
    public Task<Result> CreateParameter(string patientssin, List<ExterneParameter> parameter)
    {
        return Call(async () =>
        {
            await _api.CreateExterneParameter(patientssin, parameter);
        });
    }

    public Task<Result<Bestand>> PrintParameters(string patientSsin, string fromDate, string rollen, string bronnen)
    {
        if (!string.IsNullOrWhiteSpace(fromDate))
        {
            return Call(async () => 
            {
                // Uses the same swapped bronnen/rollen order as FetchParameters, but the result is
                // a Bestand rather than parameter data.
                return await _api.PrintParametersWithFilter(patientSsin, fromDate, bronnen, rollen);
            });
        }
        return Call(async () => 
        {
            return await _api.PrintParameters(patientSsin, bronnen, rollen);
        });
    }
}
