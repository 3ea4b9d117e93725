using System.Net;
using System.Text;
using DorneNo.Model.Api;
using Refit;

namespace DorneNo.Tests.Support;

/// <summary>
/// Answers every request through the given function and keeps what was sent, so the real
/// repositories can run over a Refit client without a server.
/// </summary>
public class FakeApiHandler : HttpMessageHandler
{
    private readonly Func<HttpRequestMessage, HttpResponseMessage> _answer;

    public FakeApiHandler(Func<HttpRequestMessage, HttpResponseMessage> answer)
    {
        _answer = answer;
    }

    public List<(HttpMethod Method, Uri Uri, string Body)> Sent { get; } = new();

    public IDorneNoApi Api() => RestService.For<IDorneNoApi>(new HttpClient(this) { BaseAddress = new Uri("http://127.0.0.1/") });

    public static HttpResponseMessage Json(string json, HttpStatusCode status = HttpStatusCode.OK)
        => new(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") };

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var body = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
        Sent.Add((request.Method, request.RequestUri, body));
        var response = _answer(request);
        // Refit needs the request on the response to build an ApiException.
        response.RequestMessage = request;
        return response;
    }
}
