/*
 * Returns external care provider data by deserializing one embedded JSON resource on each call and
 * wrapping it in a Result. The patient SSIN is left unused, so every patient gets the same
 * content.
 */
using System.Threading.Tasks;
using DorneNo.Model;

namespace DorneNo.Repositories.JsonRepositories
{
    public class ExterneHulpverlenerJsonRepository : IExterneHulpverlenerRepository
    {
        private const string JsonFilename = "externehulpverleners.json";
        public Task<Result<ExterneHulpverlener>> FetchExterneHulpverleners(string patientSsin)
        {
            var hulpverleners = JsonHelper.Read<ExterneHulpverlener>(JsonFilename);
            return Task.FromResult(new Result<ExterneHulpverlener>
            {
                Content = hulpverleners,
            });
        }
    }
}
