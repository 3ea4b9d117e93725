/*
 * Declares a lookup that returns a CheckAlive result for a given division string.
 */
using System.Threading.Tasks;
using DorneNo.Model;

namespace DorneNo.Repositories
{
    public interface ICheckAliveRepository
    {
        Task<Result<CheckAlive>> FetchCheckAlive(string division);
    }
}
