namespace DorneNo.Model.Security
{
    /// <summary>
    /// Keeps the tokens of the signed-in user ("access_token", "refresh_token", "expires_in");
    /// GetAsync answers null for a key that was never set.
    /// </summary>
    public interface ITokenStore
    {
        Task<string> GetAsync(string key);

        Task SetAsync(string key, string value);

        Task UpdateAsync(string key, string newValue, string oldValue);
    }
}
