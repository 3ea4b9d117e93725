/*
 * Contract for managing division consumers and their access tokens: listing consumers by page,
 * adding them and removing them by division id, and issuing, listing and removing tokens by token
 * id.
 */
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public interface ISecurityTokensRepository
    {
        Task<Result<PagedResult<DivisionConsumer>>> FetchAllDivisionConsumers(PaginatedRequest request);

        /// <summary>
        /// Issues a token for the given consumer and returns it, unlike the other writes, which
        /// return a bare Result.
        /// </summary>
        Task<Result<AccessTokens>> AddAccessToken(DivisionConsumer divisionConsumer);

        Task<Result<List<AccessTokens>>> FetchAllAccessTokens();

        Task<Result> AddDivisionConsumer(DivisionConsumer divisionConsumer);

        Task<Result> RemoveAccessToken(string tokenId);

        Task<Result> RemoveDivisionConsumer(string divisionId);
    }
}
