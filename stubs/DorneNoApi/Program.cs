// Stand-in: a plain backend and sign-in server for local runs and tests, not the real backend nor a real identity
// provider. It serves the routes of IDorneNoApi, and those of IMijnTvpApi under /mijntvp, from the in-memory Store.
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;
using Microsoft.AspNetCore.WebUtilities;

namespace DorneNoApi;

/// <summary>
/// Builds a minimal web app whose middleware turns the bearer token into a Session kept in
/// HttpContext.Items, which the helpers S, P, Z and A read to decide what a route may return.
/// Sign-in runs from the authorize page's one-time code through /auth/token to a session, and role
/// or division exchanges issue new sessions copied from the current one. P answers 404 for an
/// unknown patient and otherwise the status Store.Refusal gives, with 0 meaning access. List routes
/// page through Page, which skips the ids named in PreviouslyFetchedIds.
/// </summary>
public static class Program
{
    public static async Task Main(string[] args) => await (await StartAsync(null, args)).WaitForShutdownAsync();

    /// <summary>
    /// Builds the stand-in, seeds its store from the files beside it and starts it on url (null: the "Urls" setting or --urls).
    /// </summary>
    public static async Task<WebApplication> StartAsync(string url, params string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        if (url != null)
        {
            builder.WebHost.UseUrls(url);
        }
        var appUrl = builder.Configuration["AppUrl"];
        builder.Services.AddCors(o => o.AddDefaultPolicy(p => p.WithOrigins(appUrl).AllowAnyHeader().AllowAnyMethod()));
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Converters.Add(new JsonStringEnumConverter()));
        var app = builder.Build();
        var store = Store.Load(AppContext.BaseDirectory);
        var gate = new SemaphoreSlim(1);
        string[] open = { "/.well-known", "/connect", "/signin-detour", "/auth/token", "/bestanden" };

        app.UseCors();
        // One request at a time; every route but the sign-in and the file downloads needs a bearer token.
        app.Use(async (c, next) =>
        {
            await gate.WaitAsync();
            try
            {
                if (!open.Any(p => c.Request.Path.StartsWithSegments(p)))
                {
                    var auth = c.Request.Headers.Authorization.ToString();
                    if (!auth.StartsWith("Bearer ") || !store.Sessions.TryGetValue(auth[7..], out var session))
                    {
                        await Error(401, "Geen geldig token").ExecuteAsync(c);
                        return;
                    }
                    c.Items["session"] = session;
                }
                await next();
            }
            finally
            {
                gate.Release();
            }
        });

        Session S(HttpContext c) => (Session)c.Items["session"];
        // The patient's data through f, if the session may see it.
        IResult P(HttpContext c, string ssin, Func<PatientData, object> f)
        {
            var patient = store.Patient(ssin);
            if (patient == null)
            {
                return Error(404, $"Patiënt {ssin} niet gekend");
            }
            var refusal = store.Refusal(S(c), patient);
            return refusal != 0 ? Error(refusal, "Geen toegang tot deze patiënt") : Ok(f(patient));
        }
        IResult Z(HttpContext c, string ssin, string type, string id, Func<Zorgdossier, object> f) => P(c, ssin, p =>
            p.Zorgdossiers.FirstOrDefault(z => Eq(z.Type, type) && z.Id == id) is { } z ? f(z) : Error(404, "Zorgdossier niet gekend"));
        // Administrator routes: the division is the one of the division exchange.
        IResult A(HttpContext c, Func<Session, object> f) => S(c).Admin ? Ok(f(S(c))) : Error(403, "Geen administrator");
        FullPatient Out(HttpContext c, PatientData p)
        {
            p.Info.FeedbackEnabled = p.FeedbackRollen.Contains(Store.RolId(S(c).Role));
            p.Info.UitZorg = !InCare(p);
            return p.Info;
        }
        ParametersResult Params(HttpContext c, PatientData p)
        {
            var from = Date(Q(c, "fromDate"));
            var bronnen = Ids(Q(c, "bronnen"), ',');
            var rollen = Ids(Q(c, "rollen"), ',');
            bool Keep(ParameterValue v) => !(from > v.Tijdstip) && (bronnen.Length == 0 || bronnen.Contains(v.TypeBron?.Id))
                && (rollen.Length == 0 || rollen.Contains(v.Gebruikersrol));
            return new ParametersResult
            {
                Bronnen = p.Parameters.Bronnen,
                ParameterWhitelist = p.Parameters.ParameterWhitelist,
                Parameters = p.Parameters.Parameters.Select(r => new ParameterReeks { ParameterTypeId = r.ParameterTypeId, Values = r.Values.Where(Keep).ToList() })
                    .Where(r => r.Values.Count > 0).ToList()
            };
        }
        Bestand Print(HttpContext c, PatientData p) => new()
        {
            Filename = $"parameters-{p.Info.Insz}.pdf",
            Data = Store.Pdf(Params(c, p).Parameters.SelectMany(r => r.Values).OrderBy(v => v.Tijdstip)
                .Select(v => $"{v.Tijdstip:dd/MM/yyyy HH:mm}  {v.ParameterType?.Omschrijving}: {v.Waarde} {v.ParameterType?.Eenheid}")
                .Prepend($"Parameters van {p.Info.Voornaam} {p.Info.Naam}"))
        };
        byte[] Schema(PatientData p) => Store.Pdf(p.Medicatie.MedicationForMainDivision.InBeheerMedicatiePerGroep.SelectMany(g => g.Medicatie)
            .Concat(p.Medicatie.MedicationForMainDivision.NietInBeheerMedicatie)
            .Select(m => $"{m.Naam}: {m.Inname}, {m.Van:dd/MM/yyyy} - {m.Tot:dd/MM/yyyy}")
            .Prepend($"Medicatieschema van {p.Info.Voornaam} {p.Info.Naam}"));
        IResult Audits(HttpContext c, Func<Audit, bool> which) => A(c, s => Page(c, store.Audits
            .Where(a => which(a) && Within(a.CreationDate, c, "from", "to") && (!Eq(Q(c, "breakTheGlass"), "true") || a.BreakTheGlass))
            .OrderByDescending(a => a.CreationDate).Select(a => (AuditLog)a), a => a.Id));

        // Sign-in
        app.MapGet("/.well-known/openid-configuration", (HttpContext c) => Results.Json(new Dictionary<string, object>
        {
            ["issuer"] = Base(c),
            ["authorization_endpoint"] = Base(c) + "/connect/authorize",
            ["token_endpoint"] = Base(c) + "/connect/token",
            ["userinfo_endpoint"] = Base(c) + "/connect/userinfo",
            ["end_session_endpoint"] = Base(c) + "/connect/endsession",
            ["jwks_uri"] = Base(c) + "/.well-known/jwks",
            ["response_types_supported"] = new[] { "code" },
            ["subject_types_supported"] = new[] { "public" },
            ["id_token_signing_alg_values_supported"] = new[] { "RS256" },
            ["scopes_supported"] = new[] { "openid", "profile" }
        }));
        // The key set is always empty here, whereas an OpenID provider publishes the public keys
        // its id tokens are signed with, so no RS256 id token can be verified against this
        // endpoint.
        app.MapGet("/.well-known/jwks", () => Results.Json(new { keys = Array.Empty<object>() }));
        // Only extra, redirect_uri and state are read; client_id, scope and response_type are
        // ignored and no one is asked to log in. Each listed user is a link back to redirect_uri
        // with a fresh code, unlike an OpenID provider, which authenticates the user and checks
        // the client and its registered redirect address before issuing a code.
        app.MapGet("/connect/authorize", (HttpContext c) =>
        {
            var asAdmin = Encoding.ASCII.GetString(WebEncoders.Base64UrlDecode(Q(c, "extra"))) == "asAdmin:true";
            var links = store.Users.Where(u => u.AccessRights.Count > 0 == asAdmin).Select(u =>
                $"<li><a id=\"{u.Id}\" href=\"{Q(c, "redirect_uri")}?code={store.NewCode(u)}&state={Uri.EscapeDataString(Q(c, "state"))}{(asAdmin ? "&is_admin=true" : "")}\">"
                + $"{WebUtility.HtmlEncode(u.FullName)}</a> {string.Join(", ", u.PossibleRoles.Concat(u.AccessRights.Select(r => r.Division)))}</li>");
            return Results.Content("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Aanmelden (stand-in)</title></head>"
                + $"<body><h1>Aanmelden als</h1><ul>{string.Concat(links)}</ul></body></html>", "text/html");
        });
        app.MapGet("/signin-detour", (HttpContext c) =>
            Results.Redirect($"{appUrl}/login?code={Uri.EscapeDataString(Q(c, "code"))}{(Q(c, "is_admin") == "true" ? "&is_admin=true" : "")}"));
        // Any post_logout_redirect_uri is followed as given, with no id_token_hint or check
        // against registered addresses, unlike an OpenID provider, which returns only to a
        // registered post-logout address.
        app.MapGet("/connect/endsession", (HttpContext c) =>
            Results.Redirect(Q(c, "post_logout_redirect_uri") is { Length: > 0 } back ? back : appUrl + "/login"));
        app.MapGet("/auth/token", (HttpContext c) =>
        {
            if (!store.Codes.Remove(Q(c, "code"), out var user))
            {
                return Error(401, "Ongeldige code");
            }
            if (user.Unknown)
            {
                return Error(404, "Gebruiker niet gekend");
            }
            var admin = bool.TryParse(Q(c, "isAdmin"), out var isAdmin) && isAdmin;
            return admin && user.AccessRights.Count == 0 ? Error(403, "Geen administrator")
                : Ok(store.Issue(new Session(user, admin ? null : user.Role, null, admin)));
        });
        app.MapGet("/auth/role-exchange", (HttpContext c) => S(c).User.PossibleRoles.Append(S(c).User.Role).Contains(Q(c, "role"))
            ? Ok(store.Issue(S(c) with { Role = Q(c, "role") })) : Error(403, "Rol niet toegelaten"));
        app.MapGet("/auth/division-exchange", (HttpContext c) => A(c, s => s.User.AccessRights.Any(r => r.Division == Q(c, "division"))
            ? store.Issue(s with { Division = Q(c, "division") }) : Error(403, "Divisie niet toegelaten")));
        app.MapGet("/authentication", (HttpContext c) => Ok(new UserConsumer
        {
            Ssin = S(c).User.Ssin, FullName = S(c).User.FullName, Role = S(c).Role, PossibleRoles = S(c).User.PossibleRoles, AccessChannel = S(c).User.AccessChannel, Patients = S(c).User.Patients
        }));
        app.MapGet("/authentication/admin", (HttpContext c) => A(c, s => new AdminConsumer { Ssin = s.User.Ssin, AccessRights = s.User.AccessRights }));
        app.MapGet("/authentication/ssin", (HttpContext c) => Ok(new PatientSsin { Ssin = S(c).User.Ssin }));
        app.MapGet("/patients/ssin/{patientId}", (string patientId) => store.Patients.FirstOrDefault(p => p.Info.Id == patientId) is { } p
            ? Ok(new PatientSsin { Ssin = p.Info.Insz }) : Error(404, "Patiënt niet gekend"));

        // Patients
        app.MapGet("/patients/search", (HttpContext c) => Ok(store.Patients
            .Where(p => Q(c, "searchQuery") is { Length: > 0 } q && p.Info.Insz.Contains(q)).Select(p => Out(c, p)).ToArray()));
        app.MapGet("/patients", (HttpContext c) => Ok(Page(c, store.Patients
            .Where(p => InCare(p) != Eq(Q(c, "outCare"), "true")).Select(p => Out(c, p)), p => p.Insz)));
        app.MapGet("/patients/{ssin}/info", (HttpContext c, string ssin) => P(c, ssin, p => Out(c, p)));
        app.MapGet("/patients/{ssin}/adressen", (HttpContext c, string ssin) => P(c, ssin, p => p.Adressen));
        app.MapPost("/patients/{ssin}/tabblad-access", (HttpContext c, string ssin) => Done(() => store.Audits.Add(new Audit
        {
            Id = store.NewId("AUD"), Insz = ssin, Tab = Q(c, "tab"), BreakTheGlass = store.HasBrokenTheGlass(S(c).User, ssin),
            CreationDate = DateTime.Now, UserSsin = S(c).User.Ssin
        })));
        app.MapPost("/patients/{ssin}/break-the-glass", (HttpContext c, string ssin) => store.Patient(ssin) == null ? Error(404, "Patiënt niet gekend")
            : Done(() => store.Btgs.Add(new Btg { Id = store.NewId("BTG"), Insz = ssin, Reason = Q(c, "reason"), CreationDate = DateTime.Now, UserSsin = S(c).User.Ssin })));

        // Dossier
        app.MapGet("/patients/{ssin}/dossier", (HttpContext c, string ssin) => P(c, ssin, p => new Dossier
        {
            DossierForMainDivision = new DossierDivision
            {
                Division = p.Division,
                VoorgeschrevenZorgen = p.Zorgen.Where(z => Current(z, DateTime.Today)).ToArray(),
                Observaties = p.Observaties.Where(o => S(c).Role != "PATIENT" || o.VisibleForPatient)
                    .Select(o => new DossierObservatie { Datum = o.ParsedDate, Omschrijving = o.Omschrijving, CreationDate = o.CreationDate }).ToArray(),
                Allergieen = p.Allergieen.Where(a => Eq(a.Status, "ACTUEEL")).ToArray(),
                OverdraagbareAandoeningen = p.Aandoeningen.Where(a => Eq(a.Status, "ACTUEEL")).ToArray(),
                RelevanteVerslagen = p.Verslagen.ToArray(),
                Contactpersonen = p.Contacten.ContactsForMainDivision.Contacten.Where(x => x.IsPrimairContact).ToArray(),
                DepartementContacten = p.Departementen.DepartmentForMainDivision.DepartementContacts
            }
        }));
        app.MapGet("/patients/{ssin}/dossieronderdelen", (HttpContext c, string ssin) => P(c, ssin, p => store.Rechten.GetValueOrDefault(p.Division, new())
            .Where(o => o.DossierRechten.Any(r => r.RolId == Store.RolId(Q(c, "role")))).ToList()));
        app.MapGet("/patients/{ssin}/allergieen", (HttpContext c, string ssin) => P(c, ssin, p =>
            Page(c, p.Allergieen.Where(a => Eq(a.Status, Q(c, "status"))).OrderByDescending(a => a.CreationDate), a => a.Id)));
        app.MapGet("/patients/{ssin}/allergieen/relevant", (HttpContext c, string ssin) => P(c, ssin, p =>
            p.Allergieen.Where(a => Eq(a.Status, "ACTUEEL")).Take(int.TryParse(Q(c, "limit"), out var n) ? n : int.MaxValue).ToArray()));
        app.MapGet("/patients/{ssin}/aandoeningen", (HttpContext c, string ssin) => P(c, ssin, p =>
            Page(c, p.Aandoeningen.Where(a => Eq(a.Status, Q(c, "status"))).OrderByDescending(a => a.CreationDate), a => a.Id)));
        app.MapGet("/patients/{ssin}/medicatie", (HttpContext c, string ssin) => P(c, ssin, p => p.Medicatie));
        app.MapGet("/patients/{ssin}/medicatie/pdf", (HttpContext c, string ssin) => P(c, ssin, p => p.Pdf == null ? Error(404, "Geen medicatieschema")
            : new MedicatiePdf { Filename = p.Pdf.Filename, Data = Convert.ToBase64String(Schema(p)) }));
        app.MapGet("/patients/{ssin}/contactpersonen", (HttpContext c, string ssin) => P(c, ssin, p => p.Contacten));
        app.MapGet("/patients/{ssin}/departementen", (HttpContext c, string ssin) => P(c, ssin, p => p.Departementen));
        app.MapGet("/patients/{ssin}/externe-hulpverleners", (HttpContext c, string ssin) => P(c, ssin, p => p.Hulpverleners));
        app.MapGet("/patients/{ssin}/profielen", (HttpContext c, string ssin) => P(c, ssin, p => Page(c, SortedDesc(p.Profielen, Q(c, "sort")), x => x.Id)));
        app.MapGet("/patients/{ssin}/statussen", (HttpContext c, string ssin) => P(c, ssin, p => Page(c, SortedDesc(p.Statussen, Q(c, "sort")), x => x.Id)));
        app.MapGet("/patients/{ssin}/observaties", (HttpContext c, string ssin) => P(c, ssin, p =>
            new PagedResult<FullObservatie> { Payload = p.Observaties.Where(o => Within(o.CreationDate, c, "fromDate", "toDate")).ToList() }));
        app.MapGet("/patients/{ssin}/verslagen", (HttpContext c, string ssin) => P(c, ssin, p => Page(c, p.Verslagen.OrderByDescending(v => v.CreationDate), v => v.Id)));
        app.MapGet("/patients/{ssin}/verslagen/{id}", (HttpContext c, string ssin, string id) => P(c, ssin, p => p.Verslagen.FirstOrDefault(v => v.Id == id) is { } v
            ? new VerslagBestand { Id = v.Id, Filename = v.Id + ".pdf", Data = Convert.ToBase64String(Document(p, v)) } : Error(404, "Verslag niet gekend")));
        // The file of a report, for a plain download without a token.
        app.MapGet("/bestanden/{ssin}/{id}", (string ssin, string id) => store.Patient(ssin)?.Verslagen.FirstOrDefault(v => v.Id == id) is { } v
            ? Results.File(Document(store.Patient(ssin), v), "application/pdf", v.Id + ".pdf") : Error(404, "Bestand niet gekend"));
        app.MapGet("/patients/{ssin}/planning", (HttpContext c, string ssin) => P(c, ssin, p => Date(Q(c, "startOfWeek")) is { } start
            ? new FullIngeplandeZorgWeekOverview { StartOfWeek = Q(c, "startOfWeek"), Zorgen = p.Zorgen.Where(z => z.DatumBegin < start.AddDays(7) && Current(z, start)).ToList() }
            : Error(400, "Ongeldige week")));

        // Parameters
        app.MapGet("/patients/{ssin}/parameters", (HttpContext c, string ssin) => P(c, ssin, p => Params(c, p)));
        app.MapGet("/patients/{ssin}/parameters/filter", (HttpContext c, string ssin) => P(c, ssin, p => Params(c, p)));
        app.MapGet("/patients/{ssin}/parameters/print", (HttpContext c, string ssin) => P(c, ssin, p => Print(c, p)));
        app.MapGet("/patients/{ssin}/parameters/print/filter", (HttpContext c, string ssin) => P(c, ssin, p => Print(c, p)));
        app.MapPost("/patients/{ssin}/parameters", (HttpContext c, string ssin, List<ExterneParameter> body) => P(c, ssin, p =>
        {
            var values = body.Select(e => new ParameterValue
            {
                Tijdstip = DateTime.TryParse(e.Tijdstip, CultureInfo.InvariantCulture, DateTimeStyles.None, out var t) ? t : default,
                Waarde = double.TryParse(e.Waarde?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var w) ? w : double.NaN,
                TypeBron = p.Parameters.Bronnen.Where(b => b.Id == "EXTERN").Select(b => new TypeBron { Id = b.Id, Weergave = b.Weergave }).FirstOrDefault(),
                Gebruikersrol = S(c).Role == "PATIENT" ? "Patiënt" : "Zorgverlener",
                Opmerking = e.Opmerking,
                ParameterType = p.Parameters.Parameters.SelectMany(r => r.Values).Select(v => v.ParameterType).FirstOrDefault(x => x?.Id == e.ParameterTypeId)
                    ?? p.Parameters.ParameterWhitelist.Where(x => x.ParametertypeId == e.ParameterTypeId)
                        .Select(x => new ParameterType { Id = x.ParametertypeId, Omschrijving = x.ParameterWeergave, Eenheid = x.ParameterEenheid, Grafiek = true }).FirstOrDefault()
            }).ToList();
            if (values.Any(v => v.Tijdstip == default || double.IsNaN(v.Waarde) || v.ParameterType == null))
            {
                return Error(400, "Ongeldige parameter");
            }
            foreach (var value in values)
            {
                var reeks = p.Parameters.Parameters.FirstOrDefault(r => r.ParameterTypeId == value.ParameterType.Id);
                if (reeks == null)
                {
                    p.Parameters.Parameters.Add(reeks = new ParameterReeks { ParameterTypeId = value.ParameterType.Id });
                }
                reeks.Values.Add(value);
            }
            return Results.Ok();
        }));

        // Care and care dossiers
        app.MapGet("/patients/{ssin}/zorgen/actueel", (HttpContext c, string ssin) => P(c, ssin, p =>
            Page(c, p.Zorgen.Where(z => Current(z, DateTime.Today)).OrderByDescending(z => z.DatumBegin), z => z.Id)));
        app.MapGet("/patients/{ssin}/zorgen/historiek", (HttpContext c, string ssin) => P(c, ssin, p =>
            Page(c, p.Zorgen.Where(z => !Current(z, Date(Q(c, "date")) ?? DateTime.Today)).OrderByDescending(z => z.DatumBegin), z => z.Id)));
        app.MapGet("/patients/{ssin}/zorgdossiers/{type}", (HttpContext c, string ssin, string type) => P(c, ssin, p =>
            p.Zorgdossiers.Where(z => Eq(z.Type, type)).Select(z => new SmallDossier { Id = z.Id, Titel = z.Titel }).ToList()));
        app.MapGet("/patients/{ssin}/zorgdossiers/{type}/{id}", (HttpContext c, string ssin, string type, string id) => Z(c, ssin, type, id, z =>
            new FullZorgdossier { Id = z.Id, Titel = z.Titel, Type = z.Type, DatumBegin = z.DatumBegin }));
        app.MapGet("/patients/{ssin}/zorgdossiers/{type}/{id}/time", (HttpContext c, string ssin, string type, string id) => Z(c, ssin, type, id, z => z.Time));
        app.MapGet("/patients/{ssin}/zorgdossiers/{type}/{id}/parameters", (HttpContext c, string ssin, string type, string id) => Z(c, ssin, type, id, z => z.Parameters));
        app.MapGet("/patients/{ssin}/zorgdossiers/{type}/{id}/fotos", (HttpContext c, string ssin, string type, string id) => Z(c, ssin, type, id, z => z.Fotos));
        app.MapGet("/patients/{ssin}/zorgdossiers/{type}/{id}/behandeling", (HttpContext c, string ssin, string type, string id) => Z(c, ssin, type, id, z => z.Behandeling));
        app.MapGet("/patients/{ssin}/zorgdossiers/{type}/{id}/documenten", (HttpContext c, string ssin, string type, string id) => Z(c, ssin, type, id, z => z.Documenten));
        app.MapGet("/patients/{ssin}/voedingsinfo", (HttpContext c, string ssin) => P(c, ssin, p => p.VoedingsInfo));
        app.MapGet("/patients/{ssin}/hydratatie", (HttpContext c, string ssin) => P(c, ssin, p => p.Hydratatie));

        // Feedback
        app.MapPost("/patients/{ssin}/feedback", (HttpContext c, string ssin, Feedback f) => P(c, ssin, p =>
            !p.FeedbackRollen.Contains(Store.RolId(S(c).Role)) ? Error(403, "Feedback niet toegelaten") : Done(() => p.Berichten.Insert(0, new Message
            {
                Id = store.NewId("MSG"),
                CreationDateLongString = DateTime.Now.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture),
                ParsedMessage = $"<p><strong>{Html(f.Tab)}</strong></p><p>{Html(f.FeedbackInhoud)}</p>" + (f.BijlageNaam == null ? "" : $"<p>Bijlage: {Html(f.BijlageNaam)}</p>")
            }))));
        app.MapPost("/feedback/mail", (MailMessageRequest mail) => Done(() => store.Mails.Add(mail)));
        app.MapGet("/patients/{ssin}/feedback", (HttpContext c, string ssin) => P(c, ssin, p => Page(c, p.Berichten, m => m.Id)));
        app.MapGet("/patients/{ssin}/feedback/rollen", (HttpContext c, string ssin) => A(c, s => store.Patient(ssin) is { } p
            ? new FeedbackToegelatenRol { Insz = ssin, Voornaam = p.Info.Voornaam, Naam = p.Info.Naam, Type = "InfoRollenPatientDTO", FeedbackToegelatenRollen = p.FeedbackRollen }
            : Error(404, "Patiënt niet gekend")));
        app.MapPut("/patients/{ssin}/feedback/rollen", (HttpContext c, string ssin, FeedbackToegelatenRol rol) => A(c, s => store.Patient(ssin) is { } p
            ? Done(() => p.FeedbackRollen = rol.FeedbackToegelatenRollen ?? new()) : Error(404, "Patiënt niet gekend")));

        // Access rights of contacts
        app.MapDelete("/toegangsrechten/{id}", (HttpContext c, string id) => store.Patients.FirstOrDefault(p => p.AllContacts().Any(x => x.Toegangsrecht?.Id == id)) is { } patient
            ? P(c, patient.Info.Insz, p => Done(() => p.AllContacts().Where(x => x.Toegangsrecht?.Id == id).ToList().ForEach(x => x.Toegangsrecht = null)))
            : Error(404, "Toegangsrecht niet gekend"));
        app.MapPut("/toegangsrechten", (HttpContext c, ToegangsRechten t) => P(c, t.PatientId?.Insz, p =>
        {
            var contacts = p.AllContacts().Where(x => x.Insz != null && x.Insz == t.Insz).ToList();
            var id = store.NewId("TR");
            // A right given here has Source 0, so the patient can take it back here; a right from elsewhere stays.
            contacts.Where(x => x.Toegangsrecht == null).ToList().ForEach(x => x.Toegangsrecht = new Toegangsrecht { Id = id, Source = 0 });
            return contacts.Count == 0 ? Error(404, "Contactpersoon niet gekend") : new ToegangsRechten { Id = id, PatientId = t.PatientId, Insz = t.Insz };
        }));

        // Administration
        app.MapGet("/divisions", () => Ok(store.Divisions));
        app.MapGet("/admin/checkalive/{division}", (HttpContext c, string division) => A(c, s =>
        {
            var watch = Stopwatch.StartNew();
            var found = division == "driver" ? new FullDivisionName("driver", "Driver") : store.Divisions.FirstOrDefault(d => d.Name == division);
            return found == null ? Error(404, "Divisie niet gekend") : new CheckAlive
            {
                Division = found, Status = true, DbName = "dorneno_" + found.Name.ToLowerInvariant(), ServerTime = DateTime.Now, ExecutionTime = watch.ElapsedMilliseconds
            };
        }));
        app.MapGet("/admin/administrators", (HttpContext c) => A(c, s => Page(c, store.Administrators.Where(a => a.Division == s.Division).Select(a => (Administrator)a), a => a.Id)));
        app.MapPost("/admin/administrators", (HttpContext c, AddAdministratorModel m) => A(c, s =>
            m.Insz?.Length != 11 || !m.Insz.All(char.IsAsciiDigit) ? Refused("Validatie mislukt: Administrator.insz is geen geldig insz")
            : store.Administrators.Any(a => a.Division == s.Division && a.Insz == m.Insz)
                ? Refused("be.belbevex.lorvirex.infrastructure.exceptions.BusinessValidationException: De administrator met hashed insz "
                    + Convert.ToHexString(SHA256.HashData(Encoding.ASCII.GetBytes(m.Insz))) + " bestaat al")
            : Done(() => store.Administrators.Add(new Admin
            {
                Id = m.Id ?? store.NewId(s.Division), Naam = m.Naam, Voornaam = m.Voornaam, Insz = m.Insz, Division = s.Division,
                Roles = (m.Roles ?? new()).Select(r => Enum.Parse<AdminRoles>(r, true)).ToList()
            }))));
        app.MapDelete("/admin/administrators/{id}", (HttpContext c, string id) => A(c, s => Removed(store.Administrators.RemoveAll(a => a.Id == id && a.Division == s.Division))));
        app.MapGet("/admin/dossieronderdelen", (HttpContext c) => A(c, s => store.Rechten.GetValueOrDefault(s.Division ?? "", new())));
        app.MapPost("/admin/dossierrechten", (HttpContext c, DossierRechten r) => A(c, s =>
            store.Rechten.GetValueOrDefault(r.Division ?? s.Division ?? "")?.FirstOrDefault(o => o.Id == r.DossieronderdeelId) is { } onderdeel
                ? Added(onderdeel.DossierRechten, r) : Error(404, "Dossieronderdeel niet gekend")));
        app.MapDelete("/admin/dossierrechten/{id}", (HttpContext c, string id) => A(c, s =>
            Removed(store.Rechten.GetValueOrDefault(s.Division ?? "", new()).Sum(o => o.DossierRechten.RemoveAll(r => r.Id == id)))));
        app.MapGet("/admin/organisaties", (HttpContext c) => A(c, s => store.Organisaties));
        app.MapPost("/admin/organisaties", (HttpContext c, ToegelatenOrganisatie o) => A(c, s => Added(store.Organisaties, o)));
        app.MapPut("/admin/organisaties/{id}", (HttpContext c, string id, ToegelatenOrganisatie o) => A(c, s => Replaced(store.Organisaties.FindIndex(x => x.Id == id), i =>
        {
            o.Id = id;
            o.LastModificationDate = DateTime.Now;
            return store.Organisaties[i] = o;
        })));
        app.MapDelete("/admin/organisaties/{id}", (HttpContext c, string id) => A(c, s => Removed(store.Organisaties.RemoveAll(x => x.Id == id))));
        app.MapGet("/admin/ziekenhuizen", (HttpContext c) => A(c, s => store.Ziekenhuizen));
        app.MapPost("/admin/ziekenhuizen", (HttpContext c, ToegelatenZiekenhuis z) => A(c, s => Added(store.Ziekenhuizen, z)));
        app.MapPut("/admin/ziekenhuizen/{id}", (HttpContext c, string id, ToegelatenZiekenhuis z) => A(c, s => Replaced(store.Ziekenhuizen.FindIndex(x => x.Id == id), i =>
        {
            z.Id = id;
            z.LastModificationDate = DateTime.Now;
            return store.Ziekenhuizen[i] = z;
        })));
        app.MapGet("/admin/auditlogs", (HttpContext c) => Audits(c, a => true));
        app.MapGet("/admin/auditlogs/doctor/{ssin}", (HttpContext c, string ssin) => Audits(c, a => a.UserSsin == ssin));
        app.MapGet("/admin/auditlogs/patient/{ssin}", (HttpContext c, string ssin) => Audits(c, a => a.Insz == ssin));
        app.MapGet("/admin/breaktheglass", (HttpContext c) => A(c, s => Page(c, store.Btgs.Where(b => Within(b.CreationDate, c, "from", "to"))
            .OrderByDescending(b => b.CreationDate).Select(b => (ConsumerBreakTheGlassDetail)b), b => b.Id)));
        app.MapGet("/admin/accesstokens", (HttpContext c) => A(c, s => store.AccessTokens.Where(t => t.Division == s.Division).ToList()));
        app.MapPost("/admin/accesstokens", (HttpContext c, DivisionConsumer consumer) => A(c, s => Added(store.AccessTokens,
            new AccessTokens { Id = store.NewId("AT"), Division = consumer.Division ?? s.Division, Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)) })));
        app.MapDelete("/admin/accesstokens/{id}", (HttpContext c, string id) => A(c, s => Removed(store.AccessTokens.RemoveAll(t => t.Id == id))));
        app.MapGet("/admin/divisionconsumers", (HttpContext c) => A(c, s => Page(c, store.DivisionConsumers.Where(d => d.Division == s.Division), d => d.Id)));
        app.MapPost("/admin/divisionconsumers", (HttpContext c, DivisionConsumer consumer) => A(c, s => Done(() =>
        {
            consumer.Id ??= store.NewId("DC");
            consumer.Division ??= s.Division;
            store.DivisionConsumers.Add(consumer);
        })));
        app.MapDelete("/admin/divisionconsumers/{id}", (HttpContext c, string id) => A(c, s => Removed(store.DivisionConsumers.RemoveAll(d => d.Id == id))));

        // The other platform's patients (IMijnTvpApi)
        app.MapGet("/mijntvp/patients/search", (HttpContext c) => Ok(store.MijnTvp.Where(p => Q(c, "searchQuery") is { Length: > 0 } q
            && (p.Insz.Contains(q) || $"{p.Voornaam} {p.Naam}".Contains(q, StringComparison.OrdinalIgnoreCase))).ToArray()));
        app.MapGet("/mijntvp/patients", () => Ok(store.MijnTvp));

        await app.StartAsync();
        return app;
    }

    // The error body HttpRepository reads: ApiExceptionDto with its own (PascalCase) names.
    private static IResult Error(int status, string message) =>
        Results.Text(JsonSerializer.Serialize(new ApiExceptionDto { ErrorCode = status, HttpStatus = status, Message = message }), "application/json", null, status);

    // A refused administrator: 412 with the message HttpRepository hands to the page.
    private static IResult Refused(string message) => Results.Json(new { message }, statusCode: 412);

    private static IResult Ok(object value) => value as IResult ?? Results.Ok(value);

    private static IResult Done(Action action)
    {
        action();
        return Results.Ok();
    }

    private static T Added<T>(List<T> list, T item)
    {
        list.Add(item);
        return item;
    }

    private static object Replaced(int index, Func<int, object> replace) => index < 0 ? Error(404, "Niet gekend") : replace(index);

    private static IResult Removed(int count) => count > 0 ? Results.Ok() : Error(404, "Niet gekend");

    private static string Base(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}";

    private static string Q(HttpContext c, string key) => c.Request.Query[key].ToString();

    private static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    private static string Html(string text) => WebUtility.HtmlEncode(text);

    private static DateTime? Date(string text) => DateTime.TryParseExact(text, new[] { "yyyyMMdd", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;

    // Whether the day lies within the query's from and to days (yyyyMMdd), either may be left out.
    private static bool Within(DateTime day, HttpContext c, string from, string to) => !(Date(Q(c, from)) > day) && !(Date(Q(c, to))?.AddDays(1) <= day);

    private static string[] Ids(string list, char separator) => list.Split(separator, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    private static bool Current(FullZorg zorg, DateTime day) => zorg.DatumEinde == null || zorg.DatumEinde >= day;

    private static bool InCare(PatientData p) => p.Zorgen.Any(z => Current(z, DateTime.Today));

    // One page: the items not fetched before (PreviouslyFetchedIds, ';'-joined), at most PageSize of them (all when 0).
    private static PagedResult<T> Page<T>(HttpContext c, IEnumerable<T> items, Func<T, string> id)
    {
        var fetched = Ids(Q(c, "PreviouslyFetchedIds"), ';');
        var rest = items.Where(i => !fetched.Contains(id(i))).ToList();
        var size = int.TryParse(Q(c, "PageSize"), out var n) && n > 0 ? n : rest.Count;
        return new PagedResult<T> { Payload = rest.Take(size).ToList(), HasMore = rest.Count > size };
    }

    private static IEnumerable<T> SortedDesc<T>(IEnumerable<T> items, string field) =>
        typeof(T).GetProperty(field, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance) is { } property
            ? items.OrderByDescending(i => property.GetValue(i)) : items;

    private static byte[] Document(PatientData p, Verslag v) =>
        Store.Pdf(new[] { v.Titel, v.Onderwerp, $"Patiënt: {p.Info.Voornaam} {p.Info.Naam} ({p.Info.Insz})", $"Datum: {v.CreationDate:dd/MM/yyyy}" });
}
