/*
 * Answers user and patient lookups from three embedded JSON resources through JsonHelper.
 * FetchUserConsumer reads the authentication resource as a UserConsumer, FetchPatientInfo reads
 * the patient resource as a FullPatient, and GetPatientSsin reads the patientssin resource as a
 * PatientSsin. Each answer is wrapped in a Result, and the patient id and SSIN arguments are
 * ignored, so one fixed user and one fixed patient come back.
 */
using System.Threading.Tasks;
using DorneNo.Model;

namespace DorneNo.Repositories.JsonRepositories
{
    public class UserJsonRepository : IUserRepository
    {
        private const string JsonFilename = "authentication.json";
        private const string JsonPatientSsinFilename = "patientssin.json";
        private const string JsonPatientFilename = "patient.json";

        public Task<Result<TokenResponse>> SwitchRole(string role)
        {
            throw new System.NotImplementedException();
        }

        public Task<Result<TokenResponse>> SwitchDivision(string division)
        {
            throw new System.NotImplementedException();
        }

        public Task<Result<UserConsumer>> FetchUserConsumer()
        {
            var user = JsonHelper.Read<UserConsumer>(JsonFilename);
            return Task.FromResult(new Result<UserConsumer>
            {
                Content = user
            });
        }

        public Task<Result<AdminConsumer>> FetchAdminUserConsumer()
        {
            throw new System.NotImplementedException();
        }

        public Task<Result<FullPatient>> FetchPatientInfo(string patientSsin)
        {
            var patient = JsonHelper.Read<FullPatient>(JsonPatientFilename);
            return Task.FromResult(new Result<FullPatient>
            {
                Content = patient
            });
        }

        /// <summary>
        /// The patientId is not mapped to anything. The SSIN comes straight from the file, so it
        /// need not match the id that was passed in.
        /// </summary>
        public Task<Result<PatientSsin>> GetPatientSsin(string patientId)
        {
            var ssin = JsonHelper.Read<PatientSsin>(JsonPatientSsinFilename);
            return Task.FromResult(new Result<PatientSsin>
            {
                Content = ssin,
            });
        }
    }
}
