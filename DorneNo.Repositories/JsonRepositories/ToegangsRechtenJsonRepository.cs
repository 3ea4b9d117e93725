/*
 * Declares the IToegangsRechtenRepository members for removing access rights by id and updating a
 * ToegangsRechten record. Unlike the other JSON classes shown, it holds no resource name.
 */
using DorneNo.Model;
using System.Threading.Tasks;

namespace DorneNo.Repositories.JsonRepositories
{
    public class ToegangsRechtenJsonRepository : IToegangsRechtenRepository
    {
        public Task<Result> RemoveToegangsRechten(string id)
        {
            throw new System.NotImplementedException();
        }

        public Task<Result<ToegangsRechten>> UpdateToegangsRechten(ToegangsRechten toegangsRechten)
        {
            throw new System.NotImplementedException();
        }
    }
}
