namespace DorneNo.Services;

/// <summary>
/// Carries a repository's ErrorMessage ("NotFound", "NoConsent", ...) to the pages, which compare
/// the message text.
/// </summary>
public class ServiceException : Exception
{
    public ServiceException(string message) : base(message)
    {
    }
}
