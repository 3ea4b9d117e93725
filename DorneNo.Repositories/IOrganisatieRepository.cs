/*
 * Declares how to manage the ToegelatenOrganisatie list: fetch all, add one, edit one identified
 * by a separate id argument, and remove one by id. Add and edit return the resulting organisation.
 */
using DorneNo.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public interface IOrganisatieRepository
    {
        Task<Result<List<ToegelatenOrganisatie>>> FetchAllToegelatenOrganisaties();
        Task<Result<ToegelatenOrganisatie>> AddToegelatenOrganisatie(ToegelatenOrganisatie organisatie);
        Task<Result<ToegelatenOrganisatie>> EditToegelatenOrganisatie(string id, ToegelatenOrganisatie organisatie);
        Task<Result> RemoveOrganisatie(string organisatieId);
    }
}
