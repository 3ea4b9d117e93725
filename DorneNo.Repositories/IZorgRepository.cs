/*
 * Contract for a patient's care data: current and past care as paged lists, nutrition and
 * hydration records, and wound-care dossiers of a given TypeZorgDossier. Each dossier method takes
 * the same patient SSIN and dossier type, and the detail methods add a dossierId to select one
 * dossier.
 */
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public interface IZorgRepository
    {
        Task<Result<PagedResult<FullZorg>>> FetchCurrentZorgen(string patientSsin, PaginatedRequest pagedRequest);

        Task<Result<PagedResult<FullZorg>>> FetchZorgHistoriek(string patientSsin, PaginatedRequest pagedRequest);

        /// <summary>
        /// Returns summaries only; the full dossier and each of its parts come from the methods
        /// below.
        /// </summary>
        Task<Result<List<SmallDossier>>> FetchWondzorgDossiers(string patientSsin, TypeZorgDossier typeZorgDossier);

        Task<Result<FullZorgdossier>> FetchWondzorgDossier(string patientSsin, TypeZorgDossier typeZorgDossier, string dossierId);

        /// <summary>
        /// TIME parameters, grouped parameter lists, photos, treatment and reports are each fetched
        /// separately for one dossier, so a full view needs several calls.
        /// </summary>
        Task<Result<List<FullTIMEParameter>>> FetchZorgTimeParameters(string patientSsin, TypeZorgDossier typeZorgDossier, string dossierId);

        Task<Result<List<ParameterTypeList>>> FetchZorgParameters(string patientSsin, TypeZorgDossier typeZorgDossier, string dossierId);

        Task<Result<List<FullFoto>>> FetchZorgFotos(string patientSsin, TypeZorgDossier typeZorgDossier, string dossierId);

        Task<Result<FullBehandeling>> FetchZorgBehandeling(string patientSsin, TypeZorgDossier typeZorgDossier, string dossierId);

        Task<Result<List<FullVerslag>>> FetchZorgDocumenten(string patientSsin, TypeZorgDossier typeZorgDossier, string dossierId);

        /// <summary>
        /// Nutrition and hydration belong to the patient, not to a dossier, and come back as plain
        /// arrays without paging.
        /// </summary>
        Task<Result<VoedingsInfo[]>> FetchVoedingsInfo(string patientSsin);

        Task<Result<HydratatieToestand[]>> FetchHydratatieToestanden(string patientSsin);
    }
}
