/*
 * Declares lookups for a patient's medication overview and for the medication schema as a
 * MedicatiePdf, both by SSIN.
 */
using System.Threading.Tasks;
using DorneNo.Model;

namespace DorneNo.Repositories
{
    public interface IMedicatieRepository
    {
        Task<Result<MedicatieOverview>> FetchMedicatie(string patientSsin);

        Task<Result<MedicatiePdf>> FetchMedicatieSchemaPdf(string patientSsin);
    }
}
