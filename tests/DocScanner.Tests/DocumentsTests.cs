using System;
using System.IO;
using System.Text.Json.Nodes;
using Xunit;

namespace DocScanner.Tests
{
    public class DocumentsTests
    {
        private static readonly int Year = DateTime.Now.Year;

        /// <summary>A portal document of the company (owner null) or of a worker, dated days ago.</summary>
        private static JsonObject Doc(int id, string company, int type, string name, int daysAgo,
            bool processed = false, string activity = "11", int year = 0, int? owner = null)
        {
            var ext = Path.GetExtension(name);
            return new JsonObject
            {
                ["id"] = id, ["companyId"] = company, ["type"] = type, ["owner"] = owner, ["name"] = name,
                ["mime"] = ext == ".png" ? "image/png" : ext == ".pdf" ? "application/pdf" : "text/plain",
                ["file"] = "example-files/" + (ext == ".png" ? "ticket.png" : ext == ".pdf" ? "invoice.pdf" : "model-303.txt"),
                ["date"] = DateTime.Now.AddDays(-daysAgo).ToString("yyyy-MM-dd"), ["processed"] = processed,
                ["activity"] = activity, ["year"] = (year == 0 ? Year : year).ToString(),
            };
        }

        /// <summary>Portal data holding only these documents, and the admin's licence.</summary>
        private static Action<JsonObject> Docs(params JsonObject[] docs) => data =>
        {
            Session.Licence("11111111H", 1)(data);
            data["documents"] = new JsonArray(docs);
        };

        /// <summary>Logs the admin in, picks the company and opens the accounting documents tree.</summary>
        private static void OpenTree(Session s, int company = 1)
        {
            s.Login("11111111H", "Admin-2026");
            s.Do($"select {s.N("CollectionView")} {company}");
            s.Do("tab 2");
            s.Tap("IconFolderTree");
        }

        [Fact]
        public void TheTreeListsTheTypesLoadsDocumentsByYearAndOpensOne()
        {
            using var s = new Session(Docs(Doc(1, "2001", 1, "ticket-hoy.png", 2),
                Doc(2, "2001", 2, "factura-pendiente.pdf", 3), Doc(3, "2001", 2, "factura-pasada.pdf", 4, year: Year - 1)));
            OpenTree(s);
            Assert.StartsWith("== Talleres Ejemplo SL ==", s.Screen);
            Assert.Contains($"Picker \"Año ejercicio\": \"{Year}\" selected", s.Screen);
            foreach (var type in new[] { "Tickets de gastos", "Facturas de compra", "Facturas de venta", "Modelos oficiales" })
                Assert.Contains("▸ " + type, s.Screen);
            s.Do($"expand {s.N("Facturas de compra")}");
            Assert.Contains("· factura-pendiente.pdf", s.Screen);
            Assert.DoesNotContain("factura-pasada.pdf", s.Screen);
            s.Do("pull");
            Assert.Contains("▸ Facturas de compra", s.Screen);
            s.Do($"pick {s.N("Año ejercicio")} {Year - 1}");
            s.Do($"expand {s.N("Facturas de compra")}");
            Assert.Contains("· factura-pasada.pdf", s.Screen);
            Assert.DoesNotContain("factura-pendiente.pdf", s.Screen);
            s.Do($"open {s.N("factura-pasada.pdf")}");
            Assert.StartsWith("== factura-pasada.pdf ==", s.Screen);
        }

        [Fact]
        public void FilterAppliesDatesPeriodActivityAndStateAndResetClearsThem()
        {
            using var s = new Session(Docs(Doc(1, "2002", 3, "venta-tienda.pdf", 2, activity: "21"),
                Doc(2, "2002", 3, "venta-reparto.pdf", 3, activity: "22"),
                Doc(3, "2002", 3, "venta-cerrada.pdf", 4, processed: true, activity: "21"),
                Doc(4, "2002", 3, "venta-antigua.pdf", 90, activity: "21"),
                Doc(5, "2002", 3, "venta-pasada.pdf", 5, activity: "21", year: Year - 1)));
            OpenTree(s, 2);
            s.Do($"expand {s.N("Facturas de venta")}");
            Assert.Contains("venta-tienda.pdf", s.Screen);
            Assert.Contains("venta-reparto.pdf", s.Screen);
            s.Tap("Toolbar: Filtrar");
            Assert.StartsWith("== Filtrar ==", s.Screen);
            Assert.Contains($"\"{Year}\" selected", s.Screen);
            Assert.Contains("items: Venta al por menor | Reparto a domicilio", s.Screen);
            s.Do($"pick {s.N("Picker \"Ejercicio\"")} Venta al por menor");
            s.Do($"pick {s.N("Picker \"Estado\"")} incluir procesados");
            s.Do($"date {s.N("DatePicker")} {DateTime.Now.AddDays(-120):yyyy-MM-dd}");
            s.Tap("Button: Filtrar");
            s.Do($"expand {s.N("Facturas de venta")}");
            Assert.Contains("venta-cerrada.pdf", s.Screen);
            Assert.Contains("venta-antigua.pdf", s.Screen);
            Assert.DoesNotContain("venta-reparto.pdf", s.Screen);
            Assert.DoesNotContain("venta-pasada.pdf", s.Screen);
            s.Do($"open {s.N("venta-cerrada.pdf")}");
            Assert.Contains("PdfViewer:", s.Screen);
            s.Do("back");
            s.Tap("Toolbar: Filtrar");
            s.Tap("Button: Limpiar filtros");
            s.Do($"expand {s.N("Facturas de venta")}");
            foreach (var name in new[] { "venta-tienda.pdf", "venta-reparto.pdf", "venta-pasada.pdf" })
                Assert.Contains(name, s.Screen);
            Assert.DoesNotContain("venta-cerrada.pdf", s.Screen);
            Assert.DoesNotContain("venta-antigua.pdf", s.Screen);
        }

        [Fact]
        public void SearchSuggestsTheLoadedDocumentsAndOpensTheChosenOne()
        {
            using var s = new Session(Docs(Doc(1, "2001", 1, "ticket-hoy.png", 2), Doc(2, "2001", 2, "ticket-factura.pdf", 3)));
            OpenTree(s);
            s.Do($"expand {s.N("Tickets de gastos")}");
            s.Do("search TICK");
            Assert.Contains("1. ticket-hoy.png | Ticket gastos", s.Screen);
            Assert.DoesNotContain("ticket-factura.pdf", s.Screen);
            s.Do("choose 1");
            Assert.StartsWith("== ticket-hoy.png ==", s.Screen);
            s.Do("back");
            Assert.StartsWith("== Talleres Ejemplo SL ==", s.Screen);
        }

        [Fact]
        public void PreviewShowsImagesPdfsAndOtherFilesSharesThemAndLeavesOnAnUncachedId()
        {
            using var s = new Session(Docs(Doc(1, "2001", 4, "foto.png", 2), Doc(2, "2001", 4, "modelo.pdf", 3),
                Doc(3, "2001", 4, "modelo.txt", 4)));
            OpenTree(s);
            s.Do($"expand {s.N("Modelos oficiales")}");
            s.Do($"open {s.N("foto.png")}");
            Assert.Contains("(image: " + Path.Combine(s.Dir, "phone", "foto.png") + ")", s.Screen);
            s.Tap("Toolbar: Share");
            Assert.Contains("shared " + Path.Combine(s.Dir, "phone", "foto.png") + " (foto.png)", s.Phone.Output);
            s.Do("back");
            s.Do($"expand {s.N("Modelos oficiales")}");
            s.Do($"open {s.N("modelo.pdf")}");
            Assert.Contains("PdfViewer: " + Path.Combine(s.Dir, "phone", "modelo.pdf") + ", 1 page", s.Screen);
            s.Do("back");
            s.Do($"expand {s.N("Modelos oficiales")}");
            s.Do($"open {s.N("modelo.txt")}");
            Assert.Contains("Label: No soportado", s.Screen);
            s.Do("back");
            s.Do($"expand {s.N("Modelos oficiales")}");
            s.Do("search foto");
            s.Do("pull");
            s.Do("choose 1");
            Assert.Contains("-- alert: \"Error\" \"Error al obtener el archivo seleccionado\"", s.Screen);
            s.Do("answer OK");
            Assert.StartsWith("== Talleres Ejemplo SL ==", s.Screen);
        }

        [Fact]
        public void TheWorkerTabListsOwnDocumentsFiltersSearchesAndPreviews()
        {
            using var s = new Session(Docs(Doc(1, "2001", 101, "nomina-pendiente.pdf", 2, owner: 2),
                Doc(2, "2001", 101, "nomina-cerrada.pdf", 3, processed: true, owner: 2),
                Doc(3, "2001", 101, "nomina-ajena.pdf", 3, owner: 3), Doc(4, "2001", 102, "justificante.png", 4, owner: 2)));
            s.Login("22222222J", "Worker-2026");
            s.Do($"select {s.N("CollectionView")} 1");
            Assert.Contains("▸ Nóminas", s.Screen);
            s.Do($"expand {s.N("Justificantes")}");
            s.Do($"expand {s.N("Nóminas")}");
            Assert.Contains("· nomina-pendiente.pdf", s.Screen);
            Assert.Contains("· justificante.png", s.Screen);
            Assert.DoesNotContain("nomina-cerrada.pdf", s.Screen);
            Assert.DoesNotContain("nomina-ajena.pdf", s.Screen);
            s.Tap("Toolbar: Filtrar");
            s.Do($"pick {s.N("Picker \"Estado\"")} incluir procesados");
            s.Tap("Button: Filtrar");
            s.Do($"expand {s.N("Nóminas")}");
            s.Do($"open {s.N("nomina-cerrada.pdf")}");
            Assert.Contains("PdfViewer:", s.Screen);
            s.Do("back");
            s.Do($"expand {s.N("Nóminas")}");
            s.Do("search pendiente");
            s.Do("choose 1");
            Assert.StartsWith("== nomina-pendiente.pdf ==", s.Screen);
            s.Do("back");
            Assert.Contains("Toolbar: Walter Worker", s.Screen);
        }

        [Fact]
        public void PreviewGoesBackWithErrorGettingFileWhenTheFileCannotBeDownloadedOrSaved()
        {
            var missing = Doc(1, "2001", 4, "perdido.pdf", 2);
            missing["file"] = "example-files/none.pdf";
            using var s = new Session(Docs(missing, Doc(2, "2001", 4, "../fuera.pdf", 3)));
            OpenTree(s);
            foreach (var name in new[] { "perdido.pdf", "../fuera.pdf" })
            {
                s.Do($"expand {s.N("Modelos oficiales")}");
                s.Do($"open {s.N(name)}");
                Assert.Contains("-- alert: \"Error\" \"Error al obtener el archivo seleccionado\"", s.Screen);
                s.Do("answer OK");
                Assert.StartsWith("== Talleres Ejemplo SL ==", s.Screen);
            }
            Assert.False(File.Exists(Path.Combine(s.Dir, "fuera.pdf")));
        }
    }
}
