/*
 * Fetches consumer data for the signed-in user and for the admin, general patient info, a
 * patient's SSIN by id, and token exchanges for switching role or division. All of these go
 * through the injected API client, wrapped by the inherited Call helper.
 */
using DorneNo.Model;
using DorneNo.Model.Api;
using DorneNo.Model.Security;
using System.Threading.Tasks;

namespace DorneNo.Repositories;

public class UserRepository : HttpRepository, IUserRepository
{
    readonly IDorneNoApi _api;
    readonly ITokenStore _tokenStore;

    public UserRepository(IDorneNoApi api, ITokenStore tokenStore)
    {
        _api = api;
        _tokenStore = tokenStore;
    }

    public Task<Result<UserConsumer>> FetchUserConsumer()
    {
        return Call(async () =>
        {
            return await _api.GetAuthentication();
        });
    }

    public Task<Result<AdminConsumer>> FetchAdminUserConsumer()
    {
        return Call(async () =>
        {
            return await _api.GetAuthenticationAdmin();
        });
    }

    public Task<Result<FullPatient>> FetchPatientInfo( string patientSsin)
    {
        return Call(async () =>
        {
            // Patient info is fetched from the general-information endpoint, keyed by the SSIN.
            return await _api.GetAlgemeneInfo(patientSsin);
        });
    }

    public Task<Result<TokenResponse>> SwitchRole(string role)
    {
        return Call(async () =>
        {
            // The exchanged TokenResponse is returned to the caller; this method does not store
            // it.
            return await _api.GetRoleExchange(role);
        });
    }

    public Task<Result<TokenResponse>> SwitchDivision(string division)
    {
        return Call(async () => 
        {
            // Works like SwitchRole, but exchanges for a division instead of a role and likewise
            // only returns the TokenResponse.
            return await _api.GetDivisionExchange(division);
        });
    }

    public Task<Result<PatientSsin>> GetPatientSsin(string patientId)
    {
        // Maps a patient id to its SSIN, using the same pattern written as an expression lambda.
        return Call(async () => await _api.GetPatientSsin(patientId));
    }
}
