/*
 * Forwards a break-the-glass request for a patient, with the given reason, to the repository and
 * returns its Result untouched. Errors are never thrown here; they are left to the caller.
 */
using DorneNo.Model;
using DorneNo.Repositories;

namespace DorneNo.Services;

public interface IBreakTheGlassService
{
    Task<Result> RequestBreakTheGlass(string insz, string reason);
}

public class BreakTheGlassService : IBreakTheGlassService
{
    private readonly IBreakTheGlassRepository _repository;

    public BreakTheGlassService(IBreakTheGlassRepository repository)
    {
        _repository = repository;
    }

    /// <summary>
    /// Returns the Result itself: the page reads HasError.
    /// </summary>
    public Task<Result> RequestBreakTheGlass(string insz, string reason) => _repository.RequestBreakTheGlass(insz, reason);
}
