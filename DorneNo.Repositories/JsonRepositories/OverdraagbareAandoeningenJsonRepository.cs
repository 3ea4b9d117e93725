/*
 * Serves transmittable disease data from a single embedded JSON resource.
 * FetchCurrentTransmittableDiseases and FetchHistoricalTransmittableDiseases read that resource in
 * the same way, so the current and historical views return identical pages. Neither the SSIN nor
 * the paging request is applied, and whatever the PagedResult holds comes straight from the file.
 */
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;

namespace DorneNo.Repositories.JsonRepositories
{
    public class OverdraagbareAandoeningenJsonRepository : IOverdraagbareAandoeningenRepository
    {
        private const string JsonFilename = "overdraagbareaandoeningen.json";

        public Task<Result<PagedResult<Aandoening>>> FetchCurrentTransmittableDiseases(string patientSsin, PaginatedRequest paginatedRequest)
        {
            var aandoeningen = JsonHelper.Read<PagedResult<Aandoening>>(JsonFilename);
            return Task.FromResult(new Result<PagedResult<Aandoening>>
            {
                Content = aandoeningen
            });
        }

        public Task<Result<PagedResult<Aandoening>>> FetchHistoricalTransmittableDiseases(string patientSsin, PaginatedRequest paginatedRequest)
        {
            var aandoeningen = JsonHelper.Read<PagedResult<Aandoening>>(JsonFilename);
            return Task.FromResult(new Result<PagedResult<Aandoening>>
            {
                Content = aandoeningen
            });
        }

    }
}
