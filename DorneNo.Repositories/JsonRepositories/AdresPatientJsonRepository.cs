/*
 * Serves patient addresses from a local JSON file rather than a remote call, and wraps the
 * deserialized list in an already completed Result task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorneNo.Model;

namespace DorneNo.Repositories.JsonRepositories;

public class AdresPatientJsonRepository : IAddressesPatientRepository
{
    private const string JsonFilename = "algemeneinformatie.json";
    public Task<Result<List<AdresPatient>>> FetchAddressesPatient(string patientSsin)
    {
        // The list does not depend on patientSsin, so every call returns the same file contents.
        var addresses = JsonHelper.Read<List<AdresPatient>>(JsonFilename);
        return Task.FromResult(new Result<List<AdresPatient>>  {  Content = addresses});
     
    }
}
