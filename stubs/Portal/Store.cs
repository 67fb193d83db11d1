// Stand-in for the firm's portal server (not the real one): the JSON data store it works from.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Portal;

public sealed class PortalData
{
    public List<PortalUser> Users { get; set; } = new();
    public List<DocType> DocumentTypes { get; set; } = new();
    public List<DocType> WorkerDocumentTypes { get; set; } = new();
    public List<PortalDocument> Documents { get; set; } = new();
    /// <summary>Ticket expense types: id → name.</summary>
    public Dictionary<string, string> TicketExpenseTypes { get; set; } = new();
    /// <summary>Cost centres per company id.</summary>
    public Dictionary<string, List<CostCentre>> CostCentres { get; set; } = new();
}

public sealed class PortalUser
{
    public int UserId { get; set; }
    /// <summary>The firm's company id the user types at login.</summary>
    public int FirmId { get; set; }
    public string Nif { get; set; } = "";
    /// <summary>Lowercase hex MD5 of the password.</summary>
    public string PasswordMd5 { get; set; } = "";
    public string Name { get; set; } = "";
    public string Email { get; set; } = "";
    /// <summary>admin, worker or mixed.</summary>
    public string Role { get; set; } = "worker";
    public bool PrivacyAccepted { get; set; }
    public bool InsecurePassword { get; set; }
    public int? MultisiteId { get; set; }
    /// <summary>Company id → company name.</summary>
    public Dictionary<string, string> Companies { get; set; } = new();
    /// <summary>Company id → activities.</summary>
    public Dictionary<string, List<ActivityItem>> Activities { get; set; } = new();
    public Dictionary<string, int> Rules { get; set; } = new();
    /// <summary>Company id → freelance.</summary>
    public Dictionary<string, bool> Freelance { get; set; } = new();
    public Dictionary<string, int> Licenses { get; set; } = new();
}

public sealed class ActivityItem
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string Year { get; set; } = "";
}

public sealed class DocType
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string Translation { get; set; } = "";
    public bool CanUpload { get; set; }
}

public sealed class PortalDocument
{
    public int Id { get; set; }
    public string CompanyId { get; set; } = "";
    public int Type { get; set; }
    /// <summary>User id of the worker a worker document belongs to; null for a company document.</summary>
    public int? Owner { get; set; }
    public string Name { get; set; } = "";
    public string Mime { get; set; } = "application/octet-stream";
    /// <summary>Path relative to the data file's folder.</summary>
    public string File { get; set; } = "";
    /// <summary>yyyy-MM-dd.</summary>
    public string Date { get; set; } = "";
    public bool Processed { get; set; }
    public string? Activity { get; set; }
    public string Year { get; set; } = "";
    public string? ExpenseType { get; set; }
    public string? CostCentre { get; set; }
}

public sealed class CostCentre
{
    public int Id { get; set; }
    public string Code { get; set; } = "";
    public string Description { get; set; } = "";
    public int Obsolete { get; set; }
    public string? Level1 { get; set; }
    public string? Level2 { get; set; }
    public string? Level3 { get; set; }
    public string? Level4 { get; set; }
}

/// <summary>
/// Holds the data file in memory, guards it with one lock and writes it back after every change.
/// Uploaded files go to "&lt;name&gt;.files/" and recovery mails to "&lt;name&gt;.outbox.txt" beside it.
/// </summary>
public sealed class PortalStore
{
    static readonly JsonSerializerOptions FileJson = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        WriteIndented = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.Never,
        Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    readonly object _gate = new();
    readonly PortalData _data;
    readonly Dictionary<string, int> _tokens = new(); // token → user id

    public string DataFile { get; }
    public string DataFolder { get; }
    public string FilesFolder { get; }
    public string OutboxFile { get; }

    public PortalStore(string dataFile)
    {
        DataFile = Path.GetFullPath(dataFile);
        DataFolder = Path.GetDirectoryName(DataFile)!;
        var stem = Path.GetFileNameWithoutExtension(DataFile);
        FilesFolder = Path.Combine(DataFolder, stem + ".files");
        OutboxFile = Path.Combine(DataFolder, stem + ".outbox.txt");
        _data = JsonSerializer.Deserialize<PortalData>(File.ReadAllText(DataFile), FileJson)
                ?? throw new InvalidDataException("Empty data file: " + DataFile);
    }

    /// <summary>Runs <paramref name="read"/> under the lock.</summary>
    public T Read<T>(Func<PortalData, T> read)
    {
        lock (_gate) return read(_data);
    }

    /// <summary>Runs <paramref name="change"/> under the lock and writes the file back.</summary>
    public T Change<T>(Func<PortalData, T> change)
    {
        lock (_gate)
        {
            var result = change(_data);
            Save();
            return result;
        }
    }

    void Save()
    {
        var tmp = DataFile + ".tmp";
        File.WriteAllText(tmp, JsonSerializer.Serialize(_data, FileJson));
        File.Move(tmp, DataFile, overwrite: true);
    }

    public string NewToken(int userId)
    {
        var token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(24));
        lock (_gate) _tokens[token] = userId;
        return token;
    }

    /// <summary>The user a token was issued to, or null.</summary>
    public PortalUser? UserOfToken(string? token)
    {
        if (string.IsNullOrEmpty(token)) return null;
        lock (_gate)
            return _tokens.TryGetValue(token, out var id) ? _data.Users.FirstOrDefault(u => u.UserId == id) : null;
    }

    /// <summary>Full path of a document's file, or null when it is missing or outside the data folder.</summary>
    public string? FilePath(PortalDocument doc)
    {
        var full = Path.GetFullPath(Path.Combine(DataFolder, doc.File));
        var root = DataFolder.EndsWith(Path.DirectorySeparatorChar) ? DataFolder : DataFolder + Path.DirectorySeparatorChar;
        return full.StartsWith(root, StringComparison.Ordinal) && File.Exists(full) ? full : null;
    }

    /// <summary>A company document the user's companies hold, or the user's own worker document;
    /// admin and mixed users also see their companies' worker documents.</summary>
    public static bool CanSee(PortalUser user, PortalDocument doc) =>
        user.Companies.ContainsKey(doc.CompanyId) &&
        (doc.Owner == null || doc.Owner == user.UserId || user.Role is "admin" or "mixed");

    public void AppendOutbox(string line)
    {
        lock (_gate) File.AppendAllText(OutboxFile, line + Environment.NewLine);
    }

    public static string Md5(string text) =>
        Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
}
