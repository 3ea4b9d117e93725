/*
 * Reads the embedded planning sample and hands it back as an already completed task, with the
 * patient and week arguments left unused.
 */
using System;
using System.Threading.Tasks;
using DorneNo.Model;

namespace DorneNo.Repositories.JsonRepositories
{
    /// <summary>
    /// Every requested week returns the same bundled planning, regardless of startOfWeek.
    /// </summary>
    public class PlanningJsonRepository : IPlanningRepository
    {
        private const string JsonFilename = "planning.json";

        public Task<Result<FullIngeplandeZorgWeekOverview>> FetchPlanning(string patientSsin, DateTime startOfWeek)
        {
            // The file is reread and deserialized on every call, so each caller gets a new object;
            // a missing resource throws here instead of giving an empty result.
            var planning = JsonHelper.Read<FullIngeplandeZorgWeekOverview>(JsonFilename);
            return Task.FromResult(new Result<FullIngeplandeZorgWeekOverview>
            {
                Content = planning,
            });
        }
    }
}
