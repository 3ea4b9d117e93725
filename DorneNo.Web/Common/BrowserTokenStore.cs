using DorneNo.Model.Security;

namespace DorneNo.Web.Common
{
    /// <summary>
    /// Keeps the tokens in the browser's sessionStorage, so they survive the full page loads of
    /// the sign-in redirects within one tab and end with it. A null value removes the key, so
    /// GetAsync answers null for it again.
    /// </summary>
    public class BrowserTokenStore : ITokenStore
    {
        private readonly IJSRuntime _js;

        public BrowserTokenStore(IJSRuntime js)
        {
            _js = js;
        }

        public async Task<string> GetAsync(string key) =>
            await _js.InvokeAsync<string>("sessionStorage.getItem", key);

        public async Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                await _js.InvokeVoidAsync("sessionStorage.removeItem", key);
            }
            else
            {
                await _js.InvokeVoidAsync("sessionStorage.setItem", key, value);
            }
        }

        /// <summary>Replaces the value only while it is still oldValue.</summary>
        public async Task UpdateAsync(string key, string newValue, string oldValue)
        {
            if (await GetAsync(key) == oldValue)
            {
                await SetAsync(key, newValue);
            }
        }
    }
}
