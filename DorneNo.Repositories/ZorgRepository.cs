/*
 * Fetches a patient's prescribed care, care dossiers and their details, nutrition info and
 * hydration states through the injected API client. Each call is wrapped by the inherited Call
 * helper, which turns it into a Result. The dossier methods share one shape: the TypeZorgDossier
 * enum is sent as its name string, and the per-dossier calls add a dossier id. An id from the list
 * returned by FetchWondzorgDossiers can then be used for the detail calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Api;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;

namespace DorneNo.Repositories;

public class ZorgRepository : HttpRepository, IZorgRepository
{
    private readonly IDorneNoApi _api;
    private const string DummyWondZorgJson =
        @"[{
        ""@type"": ""AllergieDTO"",
        ""id"": ""ANT-257"",
        ""creatieDatum"": 1593781046353,
        ""laatsteWijzigingsDatum"": 1593781046353,
        ""divisie"": ""ANT"",
        ""patientId"": {
            ""id"": ""ANT-238648"",
            ""insz"": ""90010100123""
        },
        ""titel"": ""Allergie medicatie"",
        ""info"": ""in siroopvorm"",
        ""bron"": ""LORVIREX"",
        ""datumDiagnose"": ""2019-02-14"",
        ""status"": ""actueel"",
        ""toegelatenRollen"": [""ARTS"", ""EXTERNE_VERPLEEGKUNDIGE"", ""PATIENT"", ""VERTROUWENSPERSOON"", ""ZORGTEAM""],
        ""dossieronderdelen"": [""DASHBOARD_ARTS"", ""ALLERGIEEN""]
    }]";
    public ZorgRepository(IDorneNoApi api)
    {
        _api = api;
    }
    public Task<Result<PagedResult<FullZorg>>> FetchCurrentZorgen(string patientSsin, PaginatedRequest pagedRequest)
    {
        return Call(async () =>
        {
            // Current prescribed care is fetched with the paging request only; unlike the history
            // call, no date is sent.
            return await _api.GetActueleVoorgeschrevenZorg(patientSsin, pagedRequest);
        });
    }

    public Task<Result<PagedResult<FullZorg>>> FetchZorgHistoriek(string patientSsin, PaginatedRequest pagedRequest)
    {
        return Call(async () =>
        {
            // The history call sends today's date from the local clock as an eight-digit yyyyMMdd
            // string, so the same request can return different results on different days, and the
            // date follows the machine's time zone.
            return await _api.GetGeschiedenisVoorgeschrevenZorg(patientSsin, DateTime.Now.ToString("yyyyMMdd"), pagedRequest);
        });
    }

    public Task<Result<List<SmallDossier>>> FetchWondzorgDossiers(string patientSsin, TypeZorgDossier typeZorgDossier)
    {
        return Call(async () =>
        {
            // ToString("g") sends the enum member's name, so a defined value named X is sent as
            // "X"; a value with no defined name is sent as its number.
            return await _api.GetZorgDossiers(patientSsin, typeZorgDossier.ToString("g"));
        });
    }

    public Task<Result<FullZorgdossier>> FetchWondzorgDossier(string patientSsin, TypeZorgDossier typeZorgDossier, string dossierId)
    {
        return Call(async () =>
        {
            // The same type string plus the dossier id selects one full dossier; the detail
            // methods below take the same three arguments.
            return await _api.GetZorgdossierWithDossierId(patientSsin, typeZorgDossier.ToString("g"), dossierId);
        });
    }

    public Task<Result<List<FullTIMEParameter>>> FetchZorgTimeParameters(string patientSsin, TypeZorgDossier typeZorgDossier, string dossierId)
    {
        return Call(async () =>
        {
            // TIME parameters, plain parameters, photos, treatment and documents each have their
            // own endpoint, so showing everything for one dossier takes several separate calls.
            return await _api.GetZorgdossierTimeParameters(patientSsin, typeZorgDossier.ToString("g"), dossierId);
        });
    }

    public Task<Result<List<ParameterTypeList>>> FetchZorgParameters(string patientSsin, TypeZorgDossier typeZorgDossier, string dossierId)
    {
        return Call(async () =>
        {
            return await _api.GetZorgdossierParameters(patientSsin, typeZorgDossier.ToString("g"), dossierId);
        });
    }

    public Task<Result<List<FullFoto>>> FetchZorgFotos(string patientSsin, TypeZorgDossier typeZorgDossier, string dossierId)
    {
        return Call(async () =>
        {
            return await _api.GetZorgdossierFotos(patientSsin, typeZorgDossier.ToString("g"), dossierId);
        });
    }

    public Task<Result<FullBehandeling>> FetchZorgBehandeling(string patientSsin, TypeZorgDossier typeZorgDossier, string dossierId)
    {
        return Call(async () =>
        {
            // Treatment comes back as a single FullBehandeling, while the other dossier details
            // are lists.
            return await _api.GetZorgdossierBehandeling(patientSsin, typeZorgDossier.ToString("g"), dossierId);
        });
    }

    public Task<Result<List<FullVerslag>>> FetchZorgDocumenten(string patientSsin, TypeZorgDossier typeZorgDossier, string dossierId)
    {
        return Call(async () =>
        {
            return await _api.GetZorgdossierDocumenten(patientSsin, typeZorgDossier.ToString("g"), dossierId);
        });
    }

    public Task<Result<VoedingsInfo[]>> FetchVoedingsInfo(string patientSsin)
    {
        return Call(async () =>
        {
            // The nutrition and hydration calls take only the SSIN, with no dossier type or id.
            return await _api.GetVoedingsInfo(patientSsin);
        });
    }

    public Task<Result<HydratatieToestand[]>> FetchHydratatieToestanden(string patientSsin)
    {
        return Call(async () =>
        {
            return await _api.GetHydratatieToestanden(patientSsin);
        });
    }
}
