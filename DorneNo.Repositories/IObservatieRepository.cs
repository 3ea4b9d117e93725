/*
 * Declares a lookup that returns a paged set of observations for a patient, bounded by from and to
 * dates passed as strings.
 */
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Common;

namespace DorneNo.Repositories
{
    public interface IObservatieRepository
    {
        Task<Result<PagedResult<FullObservatie>>> FetchCurrentObservaties(string patientSsin, string fromDate, string toDate);
    }
}
