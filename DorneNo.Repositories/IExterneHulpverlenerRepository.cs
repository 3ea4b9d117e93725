/*
 * Declares a lookup that returns the ExterneHulpverlener data for one patient SSIN.
 */
using System.Threading.Tasks;
using DorneNo.Model;

namespace DorneNo.Repositories
{
    public interface IExterneHulpverlenerRepository
    {
        Task<Result<ExterneHulpverlener>> FetchExterneHulpverleners(string patientSsin);
    }
}
