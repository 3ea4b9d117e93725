/*
 * Declares a lookup that returns the ContactPersonen record for one patient SSIN.
 */
using System.Threading.Tasks;
using DorneNo.Model;

namespace DorneNo.Repositories
{
    public interface IContactPersonenRepository
    {
        Task<Result<ContactPersonen>> FetchContactPersonen(string patientSsin);
    }
}
