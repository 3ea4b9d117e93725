// Stand-in for the BlazorDownloadFile package (no registry serves it): only the members this app uses.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace BlazorDownloadFile;

public interface IBlazorDownloadFileService
{
    /// <summary>Saves the base64-encoded content as a file in the browser.</summary>
    ValueTask DownloadFile(string fileName, string base64, string contentType);

    /// <summary>Saves the bytes as a file in the browser.</summary>
    ValueTask DownloadFile(string fileName, byte[] bytes, string contentType);
}

public class BlazorDownloadFileService : IBlazorDownloadFileService
{
    private readonly IJSRuntime _js;

    public BlazorDownloadFileService(IJSRuntime js)
    {
        _js = js;
    }

    public async ValueTask DownloadFile(string fileName, string base64, string contentType)
    {
        await using var module = await _js.InvokeAsync<IJSObjectReference>("import", "./_content/BlazorDownloadFile/downloadFile.js");
        await module.InvokeVoidAsync("downloadFile", fileName, base64, contentType);
    }

    // Byte arrays cross JS interop as base64 strings.
    public ValueTask DownloadFile(string fileName, byte[] bytes, string contentType) =>
        DownloadFile(fileName, Convert.ToBase64String(bytes), contentType);
}

public static class BlazorDownloadFileExtensions
{
    public static IServiceCollection AddBlazorDownloadFile(this IServiceCollection services) =>
        services.AddScoped<IBlazorDownloadFileService, BlazorDownloadFileService>();
}
