/*
 * Declares a lookup that returns a DepartementOverview for one patient SSIN.
 */
using System.Threading.Tasks;
using DorneNo.Model;

namespace DorneNo.Repositories
{
    public interface IDepartementRepository
    {
        Task<Result<DepartementOverview>> FetchDepartementContact(string patientSsin);
    }
}
