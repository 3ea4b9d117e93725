/*
 * Declares a lookup that returns the list of FullDivisionName entries and takes no input.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorneNo.Model;

namespace DorneNo.Repositories
{
    public interface IDivisieRepository
    {
        Task<Result<List<FullDivisionName>>> GetDivisions();
    }
}
