/*
 * Contract for a patient's parameters: fetching them filtered by start date, roles and sources,
 * creating a batch of external ones, and printing the same filtered set as a Bestand.
 */
using DorneNo.Model;
using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public interface IParameterRepository
    {
        Task<Result<ParametersResult>> FetchParameters(string patientSsin, string fromDate, string rollen, string bronnen);

        Task<Result> CreateParameter(string patientssin, List<ExterneParameter> parameter);

        Task<Result<Bestand>> PrintParameters(string patientssin, string fromDate, string rollen, string bronnen);
    }
}
