/*
 * Boots the WebAssembly host with App mounted on the #app element, after registering the services
 * the pages inject: shared state and the session token store, two Refit clients that carry the
 * bearer token, and, found by reflection, the classes of DorneNo.Services and the HttpRepository
 * subclasses.
 */
using BlazorDownloadFile;
using Blazored.Toast;
using DorneNo.Model.Api;
using DorneNo.Model.Security;
using DorneNo.Repositories;
using DorneNo.Services;
using DorneNo.Web.Common;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Refit;

namespace DorneNo.Web
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
            var builder = WebAssemblyHostBuilder.CreateDefault(args);
            builder.RootComponents.Add<App>("#app");
            ConfigureServices(builder.Services, builder.Configuration);
            await builder.Build().RunAsync();
        }

        /// <summary>
        /// Registers everything the pages and components inject. App-wide state and everything it
        /// reaches are singletons.
        /// </summary>
        public static void ConfigureServices(IServiceCollection services, WebAssemblyHostConfiguration configuration)
        {
            // Pages inject the concrete configuration type, which the host registers only as IConfiguration.
            services.AddSingleton(configuration);
            services.AddSingleton<AppState>();
            services.AddSingleton<Routing>();
            services.AddSingleton<IWebDossierService, WebDossierService>();
            services.AddSingleton<ITokenStore, BrowserTokenStore>();

            // Transient because the HTTP client factory needs a fresh handler instance for each
            // pipeline it builds; a shared instance would already hold an inner handler and be
            // rejected.
            services.AddTransient<AccessTokenHandler>();
            // The base address is applied when a client is first created, so a missing Api:DorneNo
            // key gives a null that new Uri rejects at the first injection of the API, not at
            // startup.
            AddApi<IDorneNoApi>(services, configuration["Api:DorneNo"]);
            AddApi<IMijnTvpApi>(services, configuration["Api:MijnTvp"]);

            // Each DorneNo.Services class under its I<Name> interface, each Http repository under its interfaces.
            foreach (var service in typeof(ServiceException).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && t.Namespace == "DorneNo.Services"))
            {
                // Matching is by name only: a class PatientService is registered when it
                // implements IPatientService, and skipped when its only interface has another
                // name.
                var contract = service.GetInterface("I" + service.Name);
                if (contract != null)
                {
                    services.AddSingleton(contract, service);
                }
            }
            foreach (var repository in typeof(HttpRepository).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(HttpRepository)) && t.Namespace == "DorneNo.Repositories"))
            {
                // Each interface becomes its own singleton registration, so a repository with two
                // interfaces is built twice, once per interface.
                foreach (var contract in repository.GetInterfaces())
                {
                    services.AddSingleton(contract, repository);
                }
            }

            services.AddLocalization();
            services.AddScoped<DialogService>();
            services.AddBlazoredToast();
            services.AddBlazorDownloadFile();
        }

        // Refit wraps transport failures in ApiRequestException; the repositories handle the HttpRequestException itself.
        private static void AddApi<T>(IServiceCollection services, string address) where T : class =>
            services.AddRefitGeneratedClient<T>(new RefitSettings { TransportExceptionFactory = (request, exception, token) => exception })
                .ConfigureHttpClient(client => client.BaseAddress = new Uri(address))
                .AddHttpMessageHandler<AccessTokenHandler>();
    }
}
