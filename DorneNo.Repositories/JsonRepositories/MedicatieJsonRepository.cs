/*
 * Returns the medication overview by deserializing the embedded medicatie resource through
 * JsonHelper on each call and wrapping it in a Result. The patient SSIN does not affect the
 * result.
 */
using System.Threading.Tasks;
using DorneNo.Model;

namespace DorneNo.Repositories.JsonRepositories
{
    public class MedicatieJsonRepository : IMedicatieRepository
    {
        private const string JsonFilename = "medicatie.json";

        public Task<Result<MedicatieOverview>> FetchMedicatie(string patientSsin)
        {
            var medicatie = JsonHelper.Read<MedicatieOverview>(JsonFilename);
            return Task.FromResult(new Result<MedicatieOverview>
            {
                Content = medicatie
            });
        }

        public Task<Result<MedicatiePdf>> FetchMedicatieSchemaPdf(string patientSsin)
        {
            throw new System.NotImplementedException();
        }
        
    }
}
