/*
 * Contract for the list of allowed hospitals: fetching all of them, adding one, and editing the
 * one with the given id.
 */
using DorneNo.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public interface IZiekenHuisRepository
    {
        Task<Result<List<ToegelatenZiekenhuis>>> FetchAllToegelatenZiekenhuizen();

        Task<Result<ToegelatenZiekenhuis>> AddToegelatenZiekenhuis(ToegelatenZiekenhuis ziekenhuis);

        /// <summary>
        /// The id names the record to change; the body carries its new values, and the edited
        /// hospital comes back.
        /// </summary>
        Task<Result<ToegelatenZiekenhuis>> EditToegelatenZiekenhuis(string id, ToegelatenZiekenhuis ziekenhuis);
    }
}
