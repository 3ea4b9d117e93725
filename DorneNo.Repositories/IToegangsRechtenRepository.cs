/*
 * Contract for removing access rights by id and for updating them, returning the updated record.
 */
using DorneNo.Model;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public interface IToegangsRechtenRepository
    {
        Task<Result> RemoveToegangsRechten(string id);

        Task<Result<ToegangsRechten>> UpdateToegangsRechten(ToegangsRechten toegangsRechten);
    }
}
