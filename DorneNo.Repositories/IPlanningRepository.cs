/*
 * Contract for fetching one patient's scheduled care as an overview of the week that begins at
 * startOfWeek.
 */
using DorneNo.Model;
using System;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public interface IPlanningRepository
    {
        Task<Result<FullIngeplandeZorgWeekOverview>> FetchPlanning(string patientSsin, DateTime startOfWeek);
    }
}
