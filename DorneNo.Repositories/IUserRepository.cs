/*
 * Contract for the current user's context: switching role or division, each of which yields a new
 * TokenResponse, plus consumer details and patient lookups.
 */
using DorneNo.Model;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public interface IUserRepository
    {
        Task<Result<TokenResponse>> SwitchRole(string role);

        Task<Result<TokenResponse>> SwitchDivision(string division);

        Task<Result<UserConsumer>> FetchUserConsumer();

        Task<Result<AdminConsumer>> FetchAdminUserConsumer();

        Task<Result<FullPatient>> FetchPatientInfo(string patientSsin);

        /// <summary>
        /// Maps a patient id to its SSIN, the key that FetchPatientInfo and the other patient
        /// methods take.
        /// </summary>
        Task<Result<PatientSsin>> GetPatientSsin(string patientId);
    }
}
