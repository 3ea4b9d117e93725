using DorneNo.Model.MijnTvp;
using Refit;

namespace DorneNo.Model.Api
{
    /// <summary>
    /// The second backend, holding the patients of the other platform.
    /// </summary>
    public interface IMijnTvpApi
    {
        [Get("/patients/search")]
        Task<MijnTvpPatient[]> SearchPatients(string searchQuery);

        [Get("/patients")]
        Task<MijnTvpPatient[]> GetAllPatients();
    }
}
