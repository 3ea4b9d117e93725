/*
 * Returns the contact persons read from a local JSON file and wraps them in a completed Result
 * task; the patientSsin argument does not change which data is read.
 */
using System.Threading.Tasks;
using DorneNo.Model;

namespace DorneNo.Repositories.JsonRepositories;
public class ContactPersonenJsonRepository : IContactPersonenRepository
{
    private const string JsonFilename = "contactpersonen.json";
    public Task<Result<ContactPersonen>> FetchContactPersonen(string patientSsin)
    {
        var response = JsonHelper.Read<ContactPersonen>(JsonFilename);
        return Task.FromResult(new Result<ContactPersonen>  {  Content = response});
    }
}
