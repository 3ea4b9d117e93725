/*
 * Contract for finding patients: free-text search that returns full patients or MijnTvp patients,
 * a paged list split by the outCare flag, and a fetch of every MijnTvp patient.
 */
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.MijnTvp;
using DorneNo.Model.Requests;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public interface IPatientRepository
    {
        Task<Result<FullPatient[]>> SearchPatients(string searchQuery);

        /// <summary>
        /// The outCare flag picks which group is listed; page settings come from the request.
        /// </summary>
        Task<Result<PagedResult<FullPatient>>> PatientsList(bool outCare, PaginatedRequest request);

        Task<Result<MijnTvpPatient[]>> SearchMijnTvpPatients(string searchQuery);

        Task<Result<MijnTvpPatient[]>> FetchAllMijnTvpPatients();
    }
}
