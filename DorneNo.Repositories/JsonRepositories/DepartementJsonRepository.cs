/*
 * Returns a department contact overview read from a local JSON file, wrapped in a completed Result
 * task, whatever patientSsin is passed.
 */
using System.Threading.Tasks;
using DorneNo.Model;

namespace DorneNo.Repositories.JsonRepositories;

public class DepartementJsonRepository : IDepartementRepository
{
    private const string JsonFilename = "contactgegevenswgk.json";
    public Task<Result<DepartementOverview>> FetchDepartementContact(string patientSsin)
    {
        var overview = JsonHelper.Read<DepartementOverview>(JsonFilename);
        return Task.FromResult(new Result<DepartementOverview>{ Content = overview});
    }
}
