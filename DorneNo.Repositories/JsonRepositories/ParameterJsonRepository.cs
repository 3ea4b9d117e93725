/*
 * Returns parameter data by deserializing the embedded parameters resource into a ParametersResult
 * wrapped in a Result. The SSIN, from date, rollen and bronnen strings are passed in but not
 * applied, so every query yields the same content.
 */
using DorneNo.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorneNo.Repositories.JsonRepositories
{
    public class ParameterJsonRepository : IParameterRepository
    {
        private const string JsonFilename = "parameters.json";

        public Task<Result<ParametersResult>> FetchParameters(string patientSsin, string fromDate, string rollen,
            string bronnen)
        {
            var parameters = JsonHelper.Read<ParametersResult>(JsonFilename);
            return Task.FromResult(new Result<ParametersResult>
            {
                Content = parameters
            });
        }

        public Task<Result> CreateParameter(string patientssin, List<ExterneParameter> parameter)
        {
            throw new System.NotImplementedException();
        }

        public Task<Result<Bestand>> PrintParameters(string patientssin, string fromDate, string rollen, string bronnen)
        {
            throw new System.NotImplementedException();
        }

    }
}
