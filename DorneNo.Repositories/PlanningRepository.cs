/*
 * Fetches a patient's planned care for one week through the injected API client, wrapped by the
 * inherited Call helper.
 */
using System;
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Api;

namespace DorneNo.Repositories;

public class PlanningRepository : HttpRepository, IPlanningRepository
{
    private readonly IDorneNoApi _api;

    public PlanningRepository(IDorneNoApi api)
    {
        _api = api;
    }
    public Task<Result<FullIngeplandeZorgWeekOverview>> FetchPlanning(string patientSsin, DateTime startOfWeek)
    {
        return Call(async () =>
        {
            // The week start is sent as a date-only yyyy-MM-dd string, so any time-of-day part of
            // startOfWeek is dropped.
            return await _api.GetIngeplandeZorgen(patientSsin, startOfWeek.ToString("yyyy-MM-dd"));
        });
    }
}
