using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using DocScanner.Properties;
using PdfSharp.Pdf;
using SkiaSharp;
using Xunit;

namespace DocScanner.Tests
{
    public class AddTests
    {
        [Fact]
        public void CameraPhotosBecomeOnePdfWithAPagePerPhoto()
        {
            using var s = AddTab(1);
            s.Tap("Button: Añadir");
            Photo(s);
            s.Tap("Button: Guardar");
            s.Do($"answer {Resources.Accept}");
            Photo(s);
            s.Tap("Button: Guardar");
            s.Do("answer No");
            s.Do("answer fotos");
            s.Tap("Button: Ver PDF");
            Assert.StartsWith("== fotos.pdf ==", s.Screen);
            Assert.Contains("2 pages", s.Screen);
        }

        [Fact]
        public void ViewPdfShowsTheLastPreparedPdfByItsNameAndPages()
        {
            using var s = AddTab(1);
            s.Tap("Button: Añadir");
            s.Do($"files {Pdf(s, "uno.pdf", 1)}");
            s.Do($"answer {Resources.Picker}");
            s.Do("answer");
            // A second preparation, from the gallery, replaces the first one and is record 1 again.
            s.Tap("Button: Añadir");
            s.Do("answer"); // the editor's notice that a PDF is already prepared
            s.Do($"files {Png(s)} {Png(s)}");
            s.Do($"answer {Resources.LibraryPhoto}");
            s.Do("answer galeria");
            s.Tap("Button: Ver PDF");
            Assert.StartsWith("== galeria.pdf ==", s.Screen);
            Assert.Contains("PdfViewer: bytes", s.Screen);
            Assert.Contains("2 pages", s.Screen);
        }

        [Fact]
        public void SendUploadsEachPreparedDocumentOnceAndTheTreeShowsThem()
        {
            using var s = AddTab(1);
            s.Tap("Button: Añadir");
            s.Do($"files {Pdf(s, "a.pdf", 1)} {Pdf(s, "b.pdf", 1)}");
            s.Do($"answer {Resources.Picker}");
            s.Do("answer");
            // The tree's add page, made while the documents are prepared, sends them.
            s.Do("tab 2");
            s.Tap("ImageButton: IconFolderTree");
            s.Tap("GoToAdd");
            Assert.DoesNotContain("Modelos oficiales", s.Screen);
            Assert.DoesNotContain("Picker \"Ejercicio\"", s.Screen);
            s.Do($"pick {s.N("Picker \"Categoría\"")} Tickets de gastos");
            s.Do($"pick {s.N("Picker \"Tipo de gasto\"")} Combustible");
            s.Do($"pick {s.N("Picker \"Centro de costes\"")} Administración");
            s.Tap("Button: Enviar");
            Assert.Contains("\"2 documents uploaded.\"", s.Screen);
            s.Do("answer");
            Assert.DoesNotContain("Button: Enviar", s.Screen);
            Assert.DoesNotContain("Button: Ver PDF", s.Screen);

            var sent = JsonNode.Parse(File.ReadAllText(s.Portal.DataFile))["documents"].AsArray().Skip(10).ToList();
            Assert.Equal(new[] { "a.pdf", "b.pdf" }, sent.Select(d => (string)d["name"]));
            Assert.All(sent, d => Assert.Equal($"2001|1|{System.DateTime.Now.Year}|2|2", $"{d["companyId"]}|{d["type"]}|{d["year"]}|{d["expenseType"]}|{d["costCentre"]}"));

            s.Do("back");
            s.Do($"expand {s.N("Tickets de gastos")}");
            Assert.Single(s.Screen.Split('\n'), l => l.Contains("· a.pdf"));
            Assert.Single(s.Screen.Split('\n'), l => l.Contains("· b.pdf"));
        }

        [Fact]
        public void SendChecksThePdfTypeActivityAndExpenseTypeInOrder()
        {
            using var s = AddTab(2);
            s.Tap("Button: Añadir");
            s.Do($"answer {Resources.Cancel}");
            Assert.Contains($"\"{Resources.NoFilesSelected}\"", s.Screen);
            s.Do("answer");
            Send(s, Resources.NoPDF);

            s.Tap("Button: Añadir");
            s.Do($"files {Pdf(s, "a.pdf", 1)}");
            s.Do($"answer {Resources.Picker}");
            s.Do("answer");
            Assert.Contains("Picker \"Ejercicio\": nothing selected; items: Venta al por menor | Reparto a domicilio", s.Screen);
            Send(s, Resources.CategoryNotSelected);
            s.Do($"pick {s.N("Picker \"Categoría\"")} Tickets de gastos");
            Send(s, Resources.ActivityNotSelected);
            s.Do($"pick {s.N("Picker \"Ejercicio\"")} Reparto a domicilio");
            Send(s, Resources.ExpenseTypeNotSelected);
            // Panadería has no cost centres.
            Assert.Contains("Picker \"Tipo de gasto\"", s.Screen);
            Assert.DoesNotContain("Centro de costes", s.Screen);
        }

        [Fact]
        public void ImageEditorNameRulesAndCancelDropThePhoto()
        {
            using var s = AddTab(1);
            s.Tap("Button: Añadir");
            Photo(s);
            s.Tap("Button: Guardar");
            s.Do("answer No");
            s.Do("answer mal/nombre");
            Assert.Contains(Resources.ValidCharacters, s.Screen);
            Assert.Contains("-- prompt:", s.Screen);
            s.Do("answer");
            s.Tap("Button: Guardar");
            s.Do("answer No");
            s.Do("answer una");
            s.Tap("Button: Ver PDF");
            Assert.StartsWith("== una.pdf ==", s.Screen);
            Assert.Contains(", 1 page\n", s.Screen);
        }

        [Fact]
        public void AnAddPagePushedByRouteKeepsItsPickersAfterComingBack()
        {
            using var s = AddTab(1);
            s.Do("tab 2");
            s.Tap("ImageButton: IconFolderTree");
            s.Tap("GoToAdd");
            var year = System.DateTime.Now.Year - 1;
            s.Do($"pick {s.N("Picker \"Año ejercicio\"")} {year}");
            s.Tap("Button: Añadir");
            s.Do($"answer {Resources.Cancel}");
            s.Do("answer");
            Assert.StartsWith("== Añadir ==", s.Screen);
            Assert.Contains($"Picker \"Año ejercicio\": \"{year}\" selected", s.Screen);
            s.Do($"pick {s.N("Picker \"Categoría\"")} Facturas de compra");
            Assert.Contains("Picker \"Centro de costes\": nothing selected; items: Taller | Administración | Almacén antiguo\n", s.Screen);
        }

        private static Session AddTab(int company)
        {
            var s = new Session(Session.Licence("11111111H", 0));
            s.Login("11111111H", "Admin-2026");
            s.Do($"select {s.N("CollectionView")} {company}");
            s.Do("tab 3");
            return s;
        }

        private static void Send(Session s, string error)
        {
            s.Tap("Button: Enviar");
            Assert.Contains($"\"{error}\"", s.Screen);
            s.Do("answer");
        }

        private static void Photo(Session s)
        {
            s.Do($"files {Png(s)}");
            s.Do($"answer {Resources.TakePhoto}");
        }

        private static string Png(Session s)
        {
            var png = Path.Combine(s.Dir, "photo.png");
            using (var bitmap = new SKBitmap(40, 60))
                File.WriteAllBytes(png, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            return png;
        }

        private static string Pdf(Session s, string name, int pages)
        {
            var path = Path.Combine(s.Dir, name);
            using var pdf = new PdfDocument();
            for (var i = 0; i < pages; i++)
                pdf.AddPage();
            pdf.Save(path);
            return path;
        }
    }
}
