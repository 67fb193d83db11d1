// Stand-in for the firm's portal server (not the real one): the small HTML pages under /mobile and /api/v2.2/web-view.
using System.Globalization;
using System.Text;

namespace Portal;

static class WebPages
{
    /// <summary>The /mobile sections the app opens.</summary>
    public static readonly string[] Sections =
    {
        "home", "erp",
        "accounting/accounting-records", "accounting/balance", "accounting/profit-and-loss",
        "accounting/ratios", "accounting/taxes",
        "accounting/invoices-book/analytical-invoices", "accounting/invoices-book/purchase-invoices",
        "accounting/invoices-book/sales-invoices",
        "billing/customers", "billing/products",
        "billing/documents/budgets", "billing/documents/rectifies", "billing/documents/invoices",
        "billing/configuration/banks", "billing/configuration/company", "billing/configuration/families",
        "billing/configuration/pay-documents", "billing/configuration/ways-to-pay", "billing/configuration/series",
        "documents/forms", "documents/shared-directories", "documents/siltra",
        "labor/payslips", "labor/scorecard", "labor/wage-gap", "labor/worker-compensations",
        "labor/cost-allocation", "labor/mypayslips",
    };

    /// <summary>A page's rows; DocIds[i] is the document row i links to, if any.</summary>
    sealed record Table(string[] Header, List<string[]> Rows, List<int?> DocIds);

    const string ForbiddenBody = "Forbidden";

    static IResult Html(string html, int status = 200) =>
        Results.Content(html, "text/html; charset=utf-8", Encoding.UTF8, status);

    static IResult Forbidden() => Results.Content(ForbiddenBody, "text/html; charset=utf-8");

    // The app puts the token in the query; its header-based page loader sends it as a header.
    static string Token(HttpContext ctx) =>
        ctx.Request.Query["token"] is { Count: > 0 } t ? t.ToString() : ctx.Request.Headers["token"].ToString();

    static string CompanyId(HttpContext ctx) =>
        ctx.Request.Query["Company_id"] is { Count: > 0 } c ? c.ToString() : ctx.Request.Headers["Company_id"].ToString();

    // Escapes markup only, so names keep their letters (e.g. "Panadería") in the page text.
    static string E(string? s) => (s ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;")
        .Replace("\"", "&quot;").Replace("'", "&#39;");
    static string U(string s) => Uri.EscapeDataString(s);

    public static void Map(WebApplication app, PortalStore store)
    {
        foreach (var section in Sections)
            app.MapGet("/mobile/" + section, ctx => Page(store, ctx, section).ExecuteAsync(ctx));

        app.MapGet("/mobile/download", ctx => Download(store, ctx).ExecuteAsync(ctx));
        app.MapGet(Api.Prefix + "/web-view", ctx => Home(store, ctx).ExecuteAsync(ctx));
    }

    static IResult Page(PortalStore store, HttpContext ctx, string section)
    {
        var token = Token(ctx);
        var user = store.UserOfToken(token);
        if (user == null) return Forbidden();
        var company = CompanyId(ctx);
        if (!user.Companies.TryGetValue(company, out var companyName))
            return Html(Layout("Unknown company", $"<p>{E(user.Name)} has no company {E(company)}.</p>"), 404);

        var site = Api.SiteUrl(ctx);
        var table = store.Read(d => Rows(d, section, user, company));
        var title = SectionName(section);
        var body = new StringBuilder();
        body.Append($"<h1>{E(title)}</h1>");
        body.Append($"<p>Company: {E(companyName)} ({E(company)})<br>User: {E(user.Name)}</p>");
        body.Append(TableHtml(table, id => $"{site}/mobile/download?Document_id={id}&token={U(token)}"));
        body.Append($"<p><a href=\"{site}/mobile/download?export={U(section)}&Company_id={U(company)}&token={U(token)}\">Download (export CSV)</a></p>");
        return Html(Layout($"{title} - {companyName}", body.ToString()));
    }

    static IResult Home(PortalStore store, HttpContext ctx)
    {
        var token = Token(ctx);
        var user = store.UserOfToken(token);
        if (user == null) return Forbidden();
        var site = Api.SiteUrl(ctx);
        var body = new StringBuilder();
        body.Append($"<h1>Portal</h1><p>{E(user.Name)} ({E(user.Role)})</p>");
        store.Read(d =>
        {
            foreach (var (id, name) in user.Companies.OrderBy(c => c.Value))
            {
                body.Append($"<h2><a href=\"{site}/mobile/home?token={U(token)}&Company_id={U(id)}\">{E(name)}</a></h2>");
                var docs = d.Documents.Where(x => x.CompanyId == id && (x.Owner == null || x.Owner == user.UserId)
                                                  && PortalStore.CanSee(user, x))
                    .OrderByDescending(x => x.Date).ToList();
                if (docs.Count == 0) { body.Append("<p>No documents.</p>"); continue; }
                body.Append("<ul>");
                foreach (var x in docs)
                    body.Append($"<li><a href=\"{site}/mobile/download?Document_id={x.Id}&token={U(token)}\">{E(x.Name)}</a> {E(x.Date)}{(x.Processed ? "" : " (pending)")}</li>");
                body.Append("</ul>");
            }
            return 0;
        });
        return Html(Layout("Portal - " + user.Name, body.ToString()));
    }

    static IResult Download(PortalStore store, HttpContext ctx)
    {
        var user = store.UserOfToken(Token(ctx));
        if (user == null) return Forbidden();
        var q = ctx.Request.Query;

        if (q["Document_id"] is { Count: > 0 } docId)
        {
            var doc = int.TryParse(docId, out var id)
                ? store.Read(d => d.Documents.FirstOrDefault(x => x.Id == id && PortalStore.CanSee(user, x)))
                : null;
            var path = doc == null ? null : store.FilePath(doc);
            return path == null ? Results.NotFound() : Results.File(path, doc!.Mime, doc.Name);
        }

        var section = q["export"].ToString();
        var company = CompanyId(ctx);
        if (!Sections.Contains(section) || !user.Companies.ContainsKey(company)) return Results.NotFound();
        var table = store.Read(d => Rows(d, section, user, company));
        var csv = new StringBuilder();
        csv.AppendLine(string.Join(",", table.Header.Select(Csv)));
        foreach (var row in table.Rows) csv.AppendLine(string.Join(",", row.Select(Csv)));
        return Results.File(Encoding.UTF8.GetBytes(csv.ToString()), "text/csv; charset=utf-8",
            $"{section.Replace('/', '-')}-{company}.csv");
    }

    static string Csv(string s) =>
        s.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0 ? "\"" + s.Replace("\"", "\"\"") + "\"" : s;

    /// <summary>"labor/wage-gap" → "Labor › Wage gap".</summary>
    static string SectionName(string section) => string.Join(" › ", section.Split('/').Select(p =>
    {
        var words = p.Replace('-', ' ');
        return char.ToUpperInvariant(words[0]) + words[1..];
    }));

    static Table Rows(PortalData d, string section, PortalUser user, string company)
    {
        string TypeName(int id, bool worker) =>
            (worker ? d.WorkerDocumentTypes : d.DocumentTypes).FirstOrDefault(t => t.Id == id)?.Translation ?? id.ToString(CultureInfo.InvariantCulture);
        string UserName(int? id) => d.Users.FirstOrDefault(u => u.UserId == id)?.Name ?? "";

        Table Docs(Func<PortalDocument, bool> which, bool worker)
        {
            var docs = d.Documents.Where(x => x.CompanyId == company && (worker ? x.Owner != null : x.Owner == null)
                                              && PortalStore.CanSee(user, x) && which(x))
                .OrderByDescending(x => x.Date).ThenByDescending(x => x.Id).ToList();
            var header = worker
                ? new[] { "Document", "Worker", "Type", "Date", "Year", "State" }
                : new[] { "Document", "Type", "Date", "Year", "State" };
            var rows = docs.Select(x => (worker
                ? new[] { x.Name, UserName(x.Owner), TypeName(x.Type, true) }
                : new[] { x.Name, TypeName(x.Type, false) })
                .Concat(new[] { x.Date, x.Year, x.Processed ? "processed" : "pending" }).ToArray()).ToList();
            return new Table(header, rows, docs.Select(x => (int?)x.Id).ToList());
        }

        if (section.StartsWith("documents/"))
            return Docs(_ => true, worker: false);
        if (section.StartsWith("accounting/invoices-book/"))
            return Docs(x => d.DocumentTypes.Any(t => t.Id == x.Type && t.Name.Contains("Invoice", StringComparison.OrdinalIgnoreCase)), worker: false);
        if (section == "labor/payslips")
            return Docs(_ => true, worker: true);
        if (section == "labor/mypayslips")
            return Docs(x => x.Owner == user.UserId, worker: true);

        if (section == "labor/cost-allocation")
        {
            var centres = d.CostCentres.TryGetValue(company, out var cs) ? cs : new List<CostCentre>();
            var rows = centres.Select(c => new[]
            {
                c.Code, c.Description, string.Join(" / ", new[] { c.Level1, c.Level2, c.Level3, c.Level4 }.Where(l => !string.IsNullOrEmpty(l))),
                c.Obsolete == 0 ? "active" : "obsolete",
                d.Documents.Count(x => x.CompanyId == company && x.CostCentre == c.Id.ToString(CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture),
            }).ToList();
            return new Table(new[] { "Code", "Cost centre", "Levels", "State", "Documents" }, rows, rows.Select(_ => (int?)null).ToList());
        }

        if (section.StartsWith("labor/"))
        {
            var workers = d.Users.Where(u => u.Companies.ContainsKey(company) && u.Role is "worker" or "mixed")
                .OrderBy(u => u.Name).ToList();
            var rows = workers.Select(w =>
            {
                var own = d.Documents.Where(x => x.CompanyId == company && x.Owner == w.UserId).ToList();
                return new[]
                {
                    w.Name, w.Role, own.Count.ToString(CultureInfo.InvariantCulture),
                    own.Count(x => !x.Processed).ToString(CultureInfo.InvariantCulture),
                };
            }).ToList();
            return new Table(new[] { "Worker", "Role", "Documents", "Pending" }, rows, rows.Select(_ => (int?)null).ToList());
        }

        // Everything else: the company's documents counted per type and year.
        var groups = d.Documents.Where(x => x.CompanyId == company && x.Owner == null)
            .GroupBy(x => (x.Type, x.Year))
            .OrderByDescending(g => g.Key.Year).ThenBy(g => g.Key.Type)
            .Select(g => new[]
            {
                TypeName(g.Key.Type, false), g.Key.Year, g.Count().ToString(CultureInfo.InvariantCulture),
                g.Count(x => x.Processed).ToString(CultureInfo.InvariantCulture),
                g.Count(x => !x.Processed).ToString(CultureInfo.InvariantCulture),
            }).ToList();
        return new Table(new[] { "Type", "Year", "Documents", "Processed", "Pending" }, groups, groups.Select(_ => (int?)null).ToList());
    }

    static string TableHtml(Table t, Func<int, string> docLink)
    {
        if (t.Rows.Count == 0) return "<p>Nothing to show.</p>";
        var sb = new StringBuilder("<table><tr>");
        foreach (var h in t.Header) sb.Append($"<th>{E(h)}</th>");
        sb.Append("</tr>");
        for (var i = 0; i < t.Rows.Count; i++)
        {
            sb.Append("<tr>");
            for (var j = 0; j < t.Rows[i].Length; j++)
            {
                var cell = E(t.Rows[i][j]);
                sb.Append(j == 0 && t.DocIds[i] is { } id ? $"<td><a href=\"{docLink(id)}\">{cell}</a></td>" : $"<td>{cell}</td>");
            }
            sb.Append("</tr>");
        }
        return sb.Append("</table>").ToString();
    }

    static string Layout(string title, string body) =>
        "<!DOCTYPE html><html><head><meta charset=\"utf-8\">" +
        "<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">" +
        $"<title>{E(title)}</title>" +
        "<style>body{font-family:sans-serif;margin:1em}table{border-collapse:collapse}td,th{border:1px solid #ccc;padding:4px}</style>" +
        $"</head><body>{body}</body></html>";
}
