/*
 * Returns observations from one embedded JSON resource, deserialized as a paged FullObservatie
 * set. The SSIN and the from and to date strings are not applied, so no date filtering takes
 * place.
 */
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Common;

namespace DorneNo.Repositories.JsonRepositories
{
    public class ObservatieJsonRepository : IObservatieRepository
    {
        private const string JsonFilename = "observaties.json";

        public Task<Result<PagedResult<FullObservatie>>> FetchCurrentObservaties(string patientSsin, string fromDate, string toDate)
        {
            var observaties = JsonHelper.Read<PagedResult<FullObservatie>>(JsonFilename);
            return Task.FromResult(new Result<PagedResult<FullObservatie>>
            {
                Content = observaties
            });
        }
    }
}
