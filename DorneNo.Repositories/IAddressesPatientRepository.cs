/*
 * Declares how to fetch a patient's addresses by SSIN, returned as a list inside a Result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorneNo.Model;

namespace DorneNo.Repositories
{
    public interface IAddressesPatientRepository
    {
        Task<Result<List<AdresPatient>>> FetchAddressesPatient(string patientSsin);
    }
}
