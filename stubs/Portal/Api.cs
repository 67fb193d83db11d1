// Stand-in for the firm's portal server (not the real one): the /api/v2.2 calls, answered as ResponseWs JSON from the store.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Portal;

static class Api
{
    public const string Prefix = "/api/v2.2";

    // Field names are written exactly as given (the app reads them with Newtonsoft).
    static readonly JsonSerializerOptions Out = new()
    {
        PropertyNamingPolicy = null,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };
    static readonly JsonSerializerOptions In = new() { PropertyNameCaseInsensitive = true, NumberHandling = JsonNumberHandling.AllowReadingFromString };

    public static IResult Ok(object? data, string message = "") =>
        Results.Json(new { Code = 0, Data = data, Status = "OK", Message = message }, Out);

    public static IResult Ko(int code, string message, int httpStatus = 200) =>
        Results.Json(new { Code = code, Data = (object?)null, Status = "KO", Message = message }, Out, statusCode: httpStatus);

    static IResult BadToken(int httpStatus = 200) => Ko(2, "Your session has expired. Please log in again.", httpStatus);

    /// <summary>The portal's own address (never taken from the request's Host header).</summary>
    public static string SiteUrl(HttpContext ctx) => $"http://127.0.0.1:{ctx.Connection.LocalPort}";

    sealed class LoginBody
    {
        [JsonPropertyName("Company_id")] public int? CompanyId { get; set; }
        public string? Nif { get; set; }
        public string? Password { get; set; }
    }

    sealed class PassBody
    {
        public string? Nif { get; set; }
        [JsonPropertyName("Company_id")] public int? CompanyId { get; set; }
        public string? NewPass { get; set; }
        public string? OldPass { get; set; }
    }

    static async Task<T?> Body<T>(HttpContext ctx) where T : class
    {
        try { return await JsonSerializer.DeserializeAsync<T>(ctx.Request.Body, In); }
        catch (JsonException) { return null; }
    }

    static bool SameNif(string a, string? b) =>
        string.Equals(a.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

    public static void Map(WebApplication app, PortalStore store)
    {
        var api = app.MapGroup(Prefix);

        // Calls that need a logged-in user: the "token" header names them.
        void Get(string path, Func<HttpContext, PortalUser, Task<IResult>> handler) =>
            api.MapGet(path, async ctx =>
            {
                var user = store.UserOfToken(ctx.Request.Headers["token"]);
                await (user == null ? BadToken() : await handler(ctx, user)).ExecuteAsync(ctx);
            });
        void Post(string path, Func<HttpContext, PortalUser, Task<IResult>> handler) =>
            api.MapPost(path, async ctx =>
            {
                var user = store.UserOfToken(ctx.Request.Headers["token"]);
                await (user == null ? BadToken() : await handler(ctx, user)).ExecuteAsync(ctx);
            });

        api.MapPost("/login", async ctx =>
        {
            var body = await Body<LoginBody>(ctx);
            var user = body == null ? null : store.Read(d => d.Users.FirstOrDefault(u =>
                u.FirmId == body.CompanyId && SameNif(u.Nif, body.Nif) &&
                string.Equals(u.PasswordMd5, body.Password?.Trim(), StringComparison.OrdinalIgnoreCase)));
            if (user == null)
            {
                await Ko(1, "The firm code, NIF or password is not correct.").ExecuteAsync(ctx);
                return;
            }
            var token = store.NewToken(user.UserId);
            await Ok(store.Read(_ => UserJson(user, token, SiteUrl(ctx)))).ExecuteAsync(ctx);
        });

        Get("/companies/list", (ctx, user) =>
            Task.FromResult(Ok(store.Read(_ => new Dictionary<string, string>(user.Companies)))));

        Get("/document-types/list", (ctx, user) =>
            Task.FromResult(Ok(store.Read(d => d.DocumentTypes.Select(TypeJson).ToList()))));

        Get("/worker-documents-types/list", (ctx, user) =>
            Task.FromResult(Ok(store.Read(d => d.WorkerDocumentTypes.Select(TypeJson).ToList()))));

        Get("/documents/list", (ctx, user) => Task.FromResult(ListDocuments(store, ctx, user, worker: false)));
        Get("/worker-documents/list", (ctx, user) => Task.FromResult(ListDocuments(store, ctx, user, worker: true)));

        // Raw bytes; a bad token is refused with 401 so the app's byte reader gets no file.
        api.MapGet("/documents/get", async ctx =>
        {
            var user = store.UserOfToken(ctx.Request.Headers["token"]);
            if (user == null) { await BadToken(401).ExecuteAsync(ctx); return; }
            var found = int.TryParse(ctx.Request.Query["Document_id"], out var id)
                ? store.Read(d => d.Documents.FirstOrDefault(x => x.Id == id && PortalStore.CanSee(user, x)))
                : null;
            var path = found == null ? null : store.FilePath(found);
            await (path == null ? Results.NotFound() : Results.File(path, found!.Mime, found.Name)).ExecuteAsync(ctx);
        });

        Get("/documents/categories", (ctx, user) =>
        {
            if (!string.Equals(ctx.Request.Query["DocType"], "tickets", StringComparison.OrdinalIgnoreCase))
                return Task.FromResult(Ko(3, "Unknown category kind."));
            var company = ctx.Request.Query["Company_id"].ToString();
            if (company != user.FirmId.ToString(CultureInfo.InvariantCulture) && !user.Companies.ContainsKey(company))
                return Task.FromResult(Ko(3, "Unknown company."));
            return Task.FromResult(Ok(store.Read(d => new Dictionary<string, string>(d.TicketExpenseTypes))));
        });

        Get("/documents/costCenters", (ctx, user) =>
        {
            var company = ctx.Request.Query["Company_id"].ToString();
            if (!user.Companies.ContainsKey(company))
                return Task.FromResult(Ko(3, "Unknown company."));
            return Task.FromResult(Ok(store.Read(d =>
                (d.CostCentres.TryGetValue(company, out var list) ? list : new List<CostCentre>())
                .Select(c => new
                {
                    company_id = company,
                    cost_center_id = c.Code,
                    cost_center_description = c.Description,
                    obsolete = c.Obsolete,
                    level_1 = c.Level1,
                    level_2 = c.Level2,
                    level_3 = c.Level3,
                    level_4 = c.Level4,
                    id = c.Id,
                }).ToList())));
        });

        Post("/documents/upload", (ctx, user) => Upload(store, ctx, user));

        Get("/privacy-policy/accept", (ctx, user) =>
        {
            store.Change(d => d.Users.First(u => u.UserId == user.UserId).PrivacyAccepted = true);
            return Task.FromResult(Ok(null, "Privacy policy accepted."));
        });

        Post("/password/reset", async (ctx, user) =>
        {
            var body = await Body<PassBody>(ctx);
            if (body == null || string.IsNullOrWhiteSpace(body.NewPass))
                return Ko(3, "The new password is empty.");
            if (body.CompanyId != null && body.CompanyId != user.FirmId)
                return Ko(3, "The firm code does not match your session.");
            if (!string.IsNullOrWhiteSpace(body.Nif) && !SameNif(user.Nif, body.Nif))
                return Ko(3, "The NIF does not match your session.");
            return store.Change(d =>
            {
                var u = d.Users.First(x => x.UserId == user.UserId);
                if (PortalStore.Md5(body.OldPass ?? "") != u.PasswordMd5)
                    return Ko(3, "The current password is not correct.");
                var md5 = PortalStore.Md5(body.NewPass);
                if (md5 == u.PasswordMd5)
                    return Ko(3, "The new password must differ from the current one.");
                u.PasswordMd5 = md5;
                u.InsecurePassword = false;
                return Ok(null, "Password changed.");
            });
        });

        // Needs no session: the user has forgotten the password.
        api.MapPost("/password/recover", async ctx =>
        {
            var body = await Body<PassBody>(ctx);
            var sent = body == null ? null : store.Change(d =>
            {
                var u = d.Users.FirstOrDefault(x => x.FirmId == body.CompanyId && SameNif(x.Nif, body.Nif));
                if (u == null) return null;
                var pass = RandomPassword();
                u.PasswordMd5 = PortalStore.Md5(pass);
                u.InsecurePassword = true; // a mailed password should be changed at next login
                return $"to {u.Email}: {pass}";
            });
            if (sent == null)
            {
                await Ko(1, "No user with that firm code and NIF.").ExecuteAsync(ctx);
                return;
            }
            store.AppendOutbox(sent);
            await Ok(null, "A new password has been sent to your e-mail address.").ExecuteAsync(ctx);
        });
    }

    static object TypeJson(DocType t) => new { t.Id, t.Name, t.CanUpload, t.Translation };

    static object UserJson(PortalUser u, string token, string siteUrl) => new
    {
        User_id = u.UserId,
        Company_id = u.FirmId,
        u.Nif,
        u.Email,
        user_name = u.Name,
        rol = u.Role,
        Multisite_id = u.MultisiteId,
        Site_url = siteUrl,
        licenses = new Dictionary<string, int>(u.Licenses),
        Companies = new Dictionary<string, string>(u.Companies),
        Activities = u.Activities.ToDictionary(kv => kv.Key,
            kv => kv.Value.Select(a => new { id = a.Id, name = a.Name, year = a.Year }).ToList()),
        user_rules = new Dictionary<string, int>(u.Rules),
        Freelance = new Dictionary<string, bool>(u.Freelance),
        PrivacyPolicy = u.PrivacyAccepted,
        InsecurePass = u.InsecurePassword,
        Token = token,
    };

    static IResult ListDocuments(PortalStore store, HttpContext ctx, PortalUser user, bool worker)
    {
        var q = ctx.Request.Query;
        var company = q["Company_id"].ToString();
        if (!user.Companies.ContainsKey(company)) return Ko(3, "Unknown company.");
        if (!int.TryParse(q["DocType"], out var type)) return Ko(3, "Unknown document type.");
        DateOnly? start = DateOnly.TryParseExact(q["StartDate"], "yyyy-MM-dd", out var s) ? s : null;
        DateOnly? end = DateOnly.TryParseExact(q["EndDate"], "yyyy-MM-dd", out var e) ? e : null;
        var unprocessedOnly = q["Processed"] == "0";
        var activity = q["Activity"].ToString();
        var period = q["Period"].ToString();

        return store.Read(d =>
        {
            var types = worker ? d.WorkerDocumentTypes : d.DocumentTypes;
            var docType = types.FirstOrDefault(t => t.Id == type);
            if (docType == null) return Ko(3, "Unknown document type.");
            var docs = d.Documents.Where(x =>
                    x.CompanyId == company && x.Type == type &&
                    (worker ? x.Owner == user.UserId : x.Owner == null) &&
                    (!unprocessedOnly || !x.Processed) &&
                    (string.IsNullOrEmpty(activity) || activity == "-1" || x.Activity == activity) &&
                    (string.IsNullOrEmpty(period) || x.Year == period) &&
                    InRange(x.Date, start, end))
                .OrderByDescending(x => x.Date).ThenByDescending(x => x.Id)
                .Select(x => new { x.Id, x.Name, Category_id = x.Type, Category = docType.Name, x.Mime })
                .ToList();
            return Ok(docs);
        });
    }

    static bool InRange(string date, DateOnly? start, DateOnly? end)
    {
        if (start == null && end == null) return true;
        if (!DateOnly.TryParseExact(date, "yyyy-MM-dd", out var d)) return false;
        return (start == null || d >= start) && (end == null || d <= end);
    }

    static async Task<IResult> Upload(PortalStore store, HttpContext ctx, PortalUser user)
    {
        if (!ctx.Request.HasFormContentType) return Ko(3, "Expected a multipart form.");
        var form = await ctx.Request.ReadFormAsync();
        string? Field(string name) => string.IsNullOrWhiteSpace(form[name]) ? null : form[name].ToString().Trim();

        var company = Field("Companyid");
        if (company == null || !user.Companies.ContainsKey(company)) return Ko(3, "No company, or not one of yours.");
        if (!int.TryParse(Field("DocType"), out var type)) return Ko(3, "No document type.");
        var year = Field("Year") ?? DateTime.Now.Year.ToString(CultureInfo.InvariantCulture);
        var expense = Field("Categoryid") is { } c && c != "-1" ? c : null;
        var centre = Field("CostCenter") is { } cc && cc != "-1" ? cc : null;
        var activity = Field("Activity_id");

        var files = new List<(string Name, string Mime, byte[] Bytes)>();
        foreach (var f in form.Files)
        {
            using var ms = new MemoryStream();
            await f.CopyToAsync(ms);
            var name = Path.GetFileName(f.FileName ?? "").Trim();
            if (name.Length == 0) name = f.Name;
            var mime = string.IsNullOrWhiteSpace(f.ContentType) || f.ContentType == "application/octet-stream"
                ? MimeOf(name) : f.ContentType;
            files.Add((name, mime, ms.ToArray()));
        }
        if (files.Count == 0) return Ko(3, "No files were sent.");

        return store.Change(d =>
        {
            // A worker uploads worker documents (their own); others upload company documents.
            var worker = user.Role == "worker";
            var docType = (worker ? d.WorkerDocumentTypes : d.DocumentTypes).FirstOrDefault(t => t.Id == type);
            if (docType == null) return Ko(3, "Unknown document type.");
            if (!docType.CanUpload) return Ko(3, $"Documents of type {docType.Translation} cannot be uploaded.");
            if (expense != null && !d.TicketExpenseTypes.ContainsKey(expense)) return Ko(3, "Unknown expense type.");
            if (centre != null && !(d.CostCentres.TryGetValue(company, out var cs) && cs.Any(x => x.Id.ToString(CultureInfo.InvariantCulture) == centre)))
                return Ko(3, "Unknown cost centre.");

            Directory.CreateDirectory(store.FilesFolder);
            var ids = new List<int>();
            foreach (var (name, mime, bytes) in files)
            {
                var id = d.Documents.Count == 0 ? 1 : d.Documents.Max(x => x.Id) + 1;
                var safe = string.Concat(name.Select(ch => char.IsLetterOrDigit(ch) || ch is '.' or '-' or '_' ? ch : '_'));
                var full = Path.Combine(store.FilesFolder, $"{id}-{safe}");
                File.WriteAllBytes(full, bytes);
                d.Documents.Add(new PortalDocument
                {
                    Id = id,
                    CompanyId = company,
                    Type = type,
                    Owner = worker ? user.UserId : null,
                    Name = name,
                    Mime = mime,
                    File = Path.GetRelativePath(store.DataFolder, full).Replace('\\', '/'),
                    Date = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    Processed = false,
                    Activity = activity,
                    Year = year,
                    ExpenseType = expense,
                    CostCentre = centre,
                });
                ids.Add(id);
            }
            var message = ids.Count == 1 ? "1 document uploaded." : $"{ids.Count} documents uploaded.";
            return Ok(string.Join(",", ids), message);
        });
    }

    public static string MimeOf(string name) => Path.GetExtension(name).ToLowerInvariant() switch
    {
        ".pdf" => "application/pdf",
        ".png" => "image/png",
        ".jpg" or ".jpeg" => "image/jpeg",
        ".gif" => "image/gif",
        ".txt" => "text/plain",
        ".csv" => "text/csv",
        _ => "application/octet-stream",
    };

    static string RandomPassword()
    {
        const string chars = "abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        return string.Concat(Enumerable.Range(0, 10).Select(_ => chars[RandomNumberGenerator.GetInt32(chars.Length)]));
    }
}
