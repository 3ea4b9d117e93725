// Stand-in: the in-memory data of the stand-in backend (stubs/DorneNoApi), not the real backend's store.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using DorneNo.Model;
using DorneNo.Model.MijnTvp;
using DorneNo.Model.Requests;

namespace DorneNoApi;

/// <summary>
/// Everything the stand-in serves: seeded from seed.json and, for the patient sections seed.json leaves out,
/// from the repository's Json sample files; then changed by the posts, puts and deletes.
/// </summary>
public class Store
{
    // seed.json and the samples are written as if today were this day; their dates move to the real today.
    private static readonly DateTime SeedToday = new(2025, 6, 1);
    private int _lastId;

    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web) { Converters = { new JsonStringEnumConverter() } };

    public List<FullDivisionName> Divisions { get; set; }
    // Section id -> the roles (Dutch role ids) that may see it, for every division but FED.
    public Dictionary<string, string> Onderdelen { get; set; }
    public List<User> Users { get; set; }
    public List<Admin> Administrators { get; set; }
    public List<ToegelatenOrganisatie> Organisaties { get; set; }
    public List<ToegelatenZiekenhuis> Ziekenhuizen { get; set; }
    public List<DivisionConsumer> DivisionConsumers { get; set; }
    public List<AccessTokens> AccessTokens { get; set; }
    public List<MijnTvpPatient> MijnTvp { get; set; }
    [JsonIgnore] public List<PatientData> Patients { get; set; }
    public Dictionary<string, List<DossierOnderdeel>> Rechten { get; } = new();
    public List<Audit> Audits { get; } = new();
    public List<Btg> Btgs { get; } = new();
    public List<MailMessageRequest> Mails { get; } = new();
    public Dictionary<string, User> Codes { get; } = new();
    public Dictionary<string, Session> Sessions { get; } = new();

    public static Store Load(string dir)
    {
        var days = (DateTime.Today - SeedToday).Days;
        JsonNode Read(string file)
        {
            var node = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, file)));
            Shift(node, days);
            return node;
        }
        JsonNode Payload(string file) => Read(file)["Payload"].DeepClone();

        var seed = Read("seed.json");
        var defaults = new JsonObject
        {
            ["Info"] = Read("Json/patient.json"),
            ["Adressen"] = Read("Json/algemeneinformatie.json"),
            ["Zorgen"] = Payload("Json/zorgen.json"),
            ["Observaties"] = Payload("Json/observaties.json"),
            ["Allergieen"] = Payload("Json/allergieen.json"),
            ["Aandoeningen"] = Payload("Json/overdraagbareaandoeningen.json"),
            ["Medicatie"] = Read("Json/medicatie.json"),
            ["Contacten"] = Read("Json/contactpersonen.json"),
            ["Departementen"] = Read("Json/contactgegevenswgk.json"),
            ["Hulpverleners"] = Read("Json/externehulpverleners.json"),
            ["Profielen"] = Payload("Json/profiel.json"),
            ["Verslagen"] = Payload("Json/documenten.json"),
            ["Parameters"] = Read("Json/parameters.json"),
        };
        foreach (var (key, value) in seed["Default"].AsObject())
        {
            defaults[key] = value.DeepClone();
        }

        var store = seed.Deserialize<Store>(Json);
        store.Patients = seed["Patients"].AsArray().Select(node =>
        {
            var patient = node.AsObject();
            foreach (var (key, value) in defaults.Where(d => !patient.ContainsKey(d.Key)).ToList())
            {
                patient[key] = value.DeepClone();
            }
            return patient.Deserialize<PatientData>(Json);
        }).ToList();
        foreach (var division in store.Divisions.Where(d => d.Name != "FED"))
        {
            store.Rechten[division.Name] = store.Onderdelen.Select(o => new DossierOnderdeel
            {
                Id = o.Key,
                DataAvailable = true,
                Division = division.Name,
                CreationDate = SeedToday,
                DossierRechten = o.Value.Split(',').Select(rol => new DossierRechten
                {
                    Id = $"{o.Key}__{rol}", RolId = rol, DossieronderdeelId = o.Key, Division = division.Name,
                    Type = "DossierRechtenDTO", CreationDate = SeedToday, LastModificationDate = SeedToday
                }).ToList()
            }).ToList();
        }
        return store;
    }

    // Moves every date string from 2020 on ("yyyy-MM-dd..." ) by the given number of days.
    private static void Shift(JsonNode node, int days)
    {
        if (node is JsonValue value && value.TryGetValue(out string text) && text.Length >= 10
            && DateTime.TryParseExact(text[..10], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) && date.Year >= 2020)
        {
            node.ReplaceWith(date.AddDays(days).ToString("yyyy-MM-dd") + text[10..]);
        }
        else if (node is JsonObject or JsonArray)
        {
            foreach (var child in (node is JsonObject o ? o.Select(kv => kv.Value) : node.AsArray()).Where(c => c != null).ToList())
            {
                Shift(child, days);
            }
        }
    }

    public PatientData Patient(string insz) => Patients.FirstOrDefault(p => p.Info.Insz == insz);

    /// <summary>
    /// The status that refuses the session this patient's data (403 another patient, 400 no consent,
    /// 402 exclusion, 401 no therapeutic relation and no break the glass), or 0.
    /// </summary>
    public int Refusal(Session session, PatientData patient)
    {
        if (session.Role == "PATIENT")
        {
            return patient.Info.Insz == session.User.Ssin ? 0 : 403;
        }
        if (patient.Consent == "NoConsent")
        {
            return 400;
        }
        if (patient.Consent == "ExclusionFound")
        {
            return 402;
        }
        var related = session.User.Patients != null && session.User.Patients.TryGetValue(session.Role ?? "", out var list)
            && list.Any(d => d.Ssin == patient.Info.Insz);
        return related || HasBrokenTheGlass(session.User, patient.Info.Insz) ? 0 : 401;
    }

    public bool HasBrokenTheGlass(User user, string insz) => Btgs.Any(b => b.UserSsin == user.Ssin && b.Insz == insz);

    // The role names of the sign-in as the section rights and feedback roles name them.
    public static string RolId(string role) => role switch
    {
        "DOCTOR" => "ARTS",
        "TRUSTEDPERSON" => "VERTROUWENSPERSOON",
        "CARE_TEAM" => "ZORGTEAM",
        _ => role
    };

    public TokenResponse Issue(Session session)
    {
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
        Sessions[token] = session;
        return new TokenResponse { AccessToken = token, RefreshToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)), ExpiresIn = 3600 };
    }

    public string NewCode(User user)
    {
        var code = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        Codes[code] = user;
        return code;
    }

    public string NewId(string prefix) => $"{prefix}-{Interlocked.Increment(ref _lastId)}";

    /// <summary>
    /// A one-page PDF (Helvetica, one line of text per entry).
    /// </summary>
    public static byte[] Pdf(IEnumerable<string> lines)
    {
        var text = string.Join(" T* ", lines.Select(l => "(" + (l ?? "").Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj"));
        var content = $"BT /F1 11 Tf 14 TL 50 800 Td {text} ET";
        string[] objects =
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
            $"<< /Length {content.Length} >>\nstream\n{content}\nendstream",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
        };
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF");
        return Encoding.Latin1.GetBytes(pdf.ToString());
    }
}

/// <summary>
/// One patient's dossier, every section the pages show.
/// </summary>
public class PatientData
{
    public FullPatient Info { get; set; }
    public string Division { get; set; }
    // null, "NoConsent" or "ExclusionFound".
    public string Consent { get; set; }
    public List<AdresPatient> Adressen { get; set; }
    public List<FullZorg> Zorgen { get; set; }
    public List<FullObservatie> Observaties { get; set; }
    public List<Allergie> Allergieen { get; set; }
    public List<Aandoening> Aandoeningen { get; set; }
    public MedicatieOverview Medicatie { get; set; }
    // null when the patient has no medication schema; the schema PDF is built from Medicatie.
    public MedicatiePdf Pdf { get; set; }
    public ContactPersonen Contacten { get; set; }
    public DepartementOverview Departementen { get; set; }
    public ExterneHulpverlener Hulpverleners { get; set; }
    public List<FullProfiel> Profielen { get; set; }
    public List<FullStatus> Statussen { get; set; }
    public List<Verslag> Verslagen { get; set; }
    public ParametersResult Parameters { get; set; }
    public List<Zorgdossier> Zorgdossiers { get; set; }
    public VoedingsInfo[] VoedingsInfo { get; set; }
    public HydratatieToestand[] Hydratatie { get; set; }
    public List<Message> Berichten { get; set; }
    // The roles (Dutch role ids) that may give feedback.
    public List<string> FeedbackRollen { get; set; }

    public IEnumerable<ContactPerson> AllContacts()
        => Contacten.ContactsForOtherDivisions.Prepend(Contacten.ContactsForMainDivision).SelectMany(d => d.Contacten);
}

public class Zorgdossier : FullZorgdossier
{
    public FullBehandeling Behandeling { get; set; } = new();
    public List<FullTIMEParameter> Time { get; set; } = new();
    public List<ParameterTypeList> Parameters { get; set; } = new();
    public List<FullFoto> Fotos { get; set; } = new();
    public List<FullVerslag> Documenten { get; set; } = new();
}

/// <summary>
/// A user of the sign-in page; Unknown users get no token, administrators have AccessRights.
/// </summary>
public class User : UserConsumer
{
    public string Id { get; set; }
    public bool Unknown { get; set; }
    public List<AccessRights> AccessRights { get; set; } = new();
}

public class Admin : Administrator
{
    public string Insz { get; set; }
    public string Division { get; set; }
}

public class Audit : AuditLog
{
    public string UserSsin { get; set; }
}

public class Btg : ConsumerBreakTheGlassDetail
{
    public string UserSsin { get; set; }
}

/// <summary>
/// What a bearer token carries.
/// </summary>
public record Session(User User, string Role, string Division, bool Admin);
