/*
 * Serves care data from embedded JSON and from fixed empty values. FetchCurrentZorgen and
 * FetchZorgHistoriek deserialize the same zorgen resource, and FetchWondzorgDossier reads the
 * wondzorg resource whatever type or dossier id is given. The remaining fetches build new empty
 * lists, zero-length arrays or a newly constructed FullBehandeling, so callers get non-null
 * content. No argument, including the SSIN, changes any result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Requests;
using DorneNo.Model.Common;

namespace DorneNo.Repositories.JsonRepositories
{
    public class ZorgJsonRepository : IZorgRepository
    {
        private const string JsonFilename = "zorgen.json";

        public Task<Result<PagedResult<FullZorg>>> FetchCurrentZorgen(string patientSsin, PaginatedRequest pagedRequest)
        {
            var zorgen = JsonHelper.Read<PagedResult<FullZorg>>(JsonFilename);
            return Task.FromResult(new Result<PagedResult<FullZorg>>
            {
                Content = zorgen,
            });
        }

        /// <summary>
        /// This uses the same resource and type as FetchCurrentZorgen, so the history view cannot
        /// differ from the current one.
        /// </summary>
        public Task<Result<PagedResult<FullZorg>>> FetchZorgHistoriek(string patientSsin, PaginatedRequest pagedRequest)
        {
            var zorgen = JsonHelper.Read<PagedResult<FullZorg>>(JsonFilename);
            return Task.FromResult(new Result<PagedResult<FullZorg>>
            {
                Content = zorgen,
            });
        }
        /// <summary>
        /// A new empty list is built on every call, so a caller can add to it without affecting
        /// later calls.
        /// </summary>
        public Task<Result<List<SmallDossier>>> FetchWondzorgDossiers(string patientSsin, TypeZorgDossier typeZorgDossier)
        {
            return Task.FromResult(new Result<List<SmallDossier>>
            {
                Content = new List<SmallDossier>()
            });
        }

        public Task<Result<FullZorgdossier>> FetchWondzorgDossier(string patientSsin, TypeZorgDossier typeZorgDossier, string dossierId)
        {
            // Every type and dossier id yields the dossier deserialized from this one resource,
            // freshly read per call.
            var response = JsonHelper.Read<FullZorgdossier>("wondzorg.json");
            return Task.FromResult(new Result<FullZorgdossier>
            {
                Content = response
            });
        }

        public Task<Result<List<FullTIMEParameter>>> FetchZorgTimeParameters(string patientSsin, TypeZorgDossier typeZorgDossier, string dossierId)
        {
            return Task.FromResult(new Result<List<FullTIMEParameter>>
            {
                Content = new List<FullTIMEParameter>()
            });
        }

        public Task<Result<List<ParameterTypeList>>> FetchZorgParameters(string patientSsin, TypeZorgDossier typeZorgDossier, string dossierId)
        {
            return Task.FromResult(new Result<List<ParameterTypeList>>
            {
                Content = new List<ParameterTypeList>()
            });
        }

        public Task<Result<List<FullFoto>>> FetchZorgFotos(string patientSsin, TypeZorgDossier typeZorgDossier, string dossierId)
        {
            return Task.FromResult(new Result<List<FullFoto>>
            {
                Content = new List<FullFoto>()
            });
        }

        /// <summary>
        /// The FullBehandeling carries whatever defaults its constructor sets, so Content is never
        /// null here.
        /// </summary>
        public Task<Result<FullBehandeling>> FetchZorgBehandeling(string patientSsin, TypeZorgDossier typeZorgDossier, string dossierId)
        {
            return Task.FromResult(new Result<FullBehandeling>
            {
                Content = new FullBehandeling()
            });
        }

        public Task<Result<List<FullVerslag>>> FetchZorgDocumenten(string patientSsin, TypeZorgDossier typeZorgDossier, string dossierId)
        {
            return Task.FromResult(new Result<List<FullVerslag>>
            {
                Content = new List<FullVerslag>()
            });
        }

        /// <summary>
        /// Zero-length arrays, here and in FetchHydratatieToestanden, let callers iterate over the
        /// result without a null check.
        /// </summary>
        public Task<Result<VoedingsInfo[]>> FetchVoedingsInfo(string patientSsin)
        {
            return Task.FromResult(new Result<VoedingsInfo[]>
            {
                Content = new VoedingsInfo[0]
            });
        }

        public Task<Result<HydratatieToestand[]>> FetchHydratatieToestanden(string patientSsin)
        {
            return Task.FromResult(new Result<HydratatieToestand[]>
            {
                Content = new HydratatieToestand[0]
            });
        }
    }
}
