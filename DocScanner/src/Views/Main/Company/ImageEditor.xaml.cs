/*
 * Lets the user capture a photo, pick gallery images or pick PDF files, and stores the result as
 * PDF records in the database held in sql before navigating back. Construction starts Attach,
 * which asks for a source. A camera photo goes into the editor and waits for Done_OnClicked,
 * library images are collected into _images, and picked PDFs are renamed if needed and saved
 * through PrepareAndSaveSelectedDocuments. Done_OnClicked appends the edited image to _images and
 * then either loops back to Attach for more photos or calls CreatePdf, which asks for a file name,
 * draws each image on its own scaled page and replaces the stored records. _images,
 * _originalImage, _fileType and the Save button state are shared across these steps: Save is
 * disabled while work runs and re-enabled on the cancel, denial and error paths.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DocScanner.Data;
using DocScanner.Utils;
using NativeMedia;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.XamarinForms.ImageEditor;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FileType = DocScanner.Utils.FileType;

namespace DocScanner.Views.Main.Company
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Company), nameof(Company))]
  

    public partial class ImageEditor : ContentPage
    {
        /// <summary>
        /// Database access shared by the constructor, CreatePdf and SaveDocumentsToDatabase; every
        /// save here first deletes all stored PDFs, so it holds only the latest set.
        /// </summary>
        private SqLiteDatabase sql = new SqLiteDatabase();
        /// <summary>
        /// Stays None until a source is chosen; it becomes Images for camera or library and
        /// Documents for picked PDFs, and CreatePdf branches on it.
        /// </summary>
        private FileType _fileType = FileType.None;
        /// <summary>
        /// Rebuilt as a new list on each CreatePdf run, after the file name is accepted, and passed
        /// whole to AddAllPDFs.
        /// </summary>
        private List<Archive> _pdf;
        private readonly IEnumerable<Category> _categories;
        private string _company;
        private string _rol;
        private Dictionary<int, string> _ticketType;
        /// <summary>
        /// PDF files chosen in the picker branch; their FileName values may be rewritten before
        /// saving.
        /// </summary>
        private List<FileResult> _documents;
        /// <summary>
        /// Page images in the order they were added by the library branch and Done_OnClicked;
        /// CreatePdf turns each one into a page, and a cancelled name prompt removes the last one.
        /// </summary>
        private List<Stream> _images;
        /// <summary>
        /// Stream of the latest camera photo shown in the editor; whether it is null decides if a
        /// cancel navigates back or leaves the page open.
        /// </summary>
        private Stream _originalImage;
        private static string company;

        public ImageEditor()
        {
            InitializeComponent();
            // Created here because both Attach and Done_OnClicked add to it without a null check.
            _images = new List<Stream>();
            // A stored record for id 1 makes the page show the CreatePDFDelete alert before
            // Attach; with none, Attach starts at once.
            if (sql.GetPDFById(1) == null)
            {
                Attach();
            }
            else{
                // ContinueWith may run on a pool thread, so Attach is posted back to the main
                // thread, where it touches page controls.
                DisplayAlert(Properties.Resources.Alert, Properties.Resources.CreatePDFDelete,Properties.Resources.OK)
                    .ContinueWith(t => MainThread.BeginInvokeOnMainThread(() => Attach()));
            }

        }

        public string Company
        {
            get => _company;
            // Shell passes query values URI-escaped, so a value such as "A%20B" is stored as "A
            // B".
            set => _company = Uri.UnescapeDataString(value);
        }

        private async void FillImageEditor(Stream croppedImage)
        {
            // A cropped stream takes precedence, otherwise the current photo is used; with
            // neither, nothing changes.
            var imageStream = croppedImage ?? _originalImage;
            if (imageStream != null)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // Resets the position so the copy below starts at the first byte;
                    // ReadStreamToEnd only rewinds seekable streams.
                    imageStream.Position = 0;
                    Editor.Source = ImageSource.FromStream(() =>
                    {
                        // The factory returns a fresh MemoryStream copy each time the image loads,
                        // so the control reads its own bytes rather than the shared
                        // _originalImage.
                        return new MemoryStream(ReadStreamToEnd(imageStream));
                    });
                    Editor.IsVisible = ImageEditorToolbar.IsVisible = true;
                    // Every caller in this file passes null, so Save is shown; only a cropped
                    // image would hide it.
                    Save.IsVisible = croppedImage != null ? false : true;
                });
             
            
            }
        }

        /// <summary>
        /// Reads a whole stream into an exactly sized array. The working buffer doubles whenever it
        /// fills and more data remains.
        /// </summary>
        private byte[] ReadStreamToEnd(Stream input)
        {
            long originalPosition = 0;

            // Only seekable streams are rewound here and restored in finally; a non-seekable
            // stream is read from its current position.
            if (input.CanSeek)
            {
                originalPosition = input.Position;
                input.Position = 0;
            }

            try
            {
                byte[] readBuffer = new byte[4096];

                int totalBytesRead = 0;
                int bytesRead;

                // Each Read fills the buffer from totalBytesRead onward; a Read that returns 0
                // ends the loop.
                while ((bytesRead = input.Read(readBuffer, totalBytesRead, readBuffer.Length - totalBytesRead)) > 0)
                {
                    totalBytesRead += bytesRead;

                    // When the buffer is exactly full, a single probe byte shows whether more data
                    // exists before a larger buffer is allocated.
                    if (totalBytesRead == readBuffer.Length)
                    {
                        int nextByte = input.ReadByte();
                        if (nextByte != -1)
                        {
                            // Example: a 5000-byte stream fills 4096 bytes and the probe finds
                            // byte 4097. The buffer becomes 8192 bytes with 4097 used, the next
                            // reads add 903, and the trim below returns a 5000-byte array.
                            byte[] temp = new byte[readBuffer.Length * 2];
                            Buffer.BlockCopy(readBuffer, 0, temp, 0, readBuffer.Length);
                            Buffer.SetByte(temp, totalBytesRead, (byte) nextByte);
                            readBuffer = temp;
                            totalBytesRead++;
                        }
                    }
                }

                byte[] buffer = readBuffer;
                // A stream of exactly 4096 bytes gets -1 from its probe and is returned without a
                // copy. Any other length, including an empty stream, is copied into a new array of
                // that length.
                if (readBuffer.Length != totalBytesRead)
                {
                    buffer = new byte[totalBytesRead];
                    Buffer.BlockCopy(readBuffer, 0, buffer, 0, totalBytesRead);
                }

                return buffer;
            }
            finally
            {
                if (input.CanSeek)
                {
                    // Restores the caller's position, so reading leaves a seekable stream where it
                    // was.
                    input.Position = originalPosition;
                }
            }
        }

        private async void Attach(bool withFilePicker = true)
        {
            try
            {
                // All three statuses are checked first. If any is not granted, all three are
                // requested, and each branch below checks its own permission again.
                var cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
                var storageReadStatus = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
                var storageWriteStatus = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
                if (cameraStatus != PermissionStatus.Granted || storageReadStatus != PermissionStatus.Granted ||
                    storageWriteStatus != PermissionStatus.Granted)
                {
                    storageReadStatus = await Permissions.RequestAsync<Permissions.StorageRead>();
                    storageWriteStatus = await Permissions.RequestAsync<Permissions.StorageWrite>();
                    cameraStatus = await Permissions.RequestAsync<Permissions.Camera>();
                }
                var action = "";
                // Without the file picker, as in the Done_OnClicked loop, only camera and library
                // are offered, so a photo session cannot switch to PDF documents.
                if (withFilePicker)action = await Shell.Current.DisplayActionSheet(Properties.Resources.Source, Properties.Resources.Cancel, null, Properties.Resources.TakePhoto,Properties.Resources.Picker, Properties.Resources.LibraryPhoto);
                else action = await Shell.Current.DisplayActionSheet(Properties.Resources.Source, Properties.Resources.Cancel, null, Properties.Resources.TakePhoto, Properties.Resources.LibraryPhoto);
                // A dismissed sheet returns null. The alert is posted to the main thread and
                // leaves the page only if no photo has been loaded yet.
                if(action==null || action.Equals(Properties.Resources.Cancel)){
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        if (_originalImage == null)
                        {
                            await DisplayAlert(Properties.Resources.Error, Properties.Resources.NoFilesSelected,
                                Properties.Resources.OK);
                            await Shell.Current.GoToAsync("..");
                        }
                        else
                        {
                            
                            await DisplayAlert(Properties.Resources.Error, Properties.Resources.NoFilesSelected,
                                Properties.Resources.OK);
                        }
                    });
                      
                }
                // A null action becomes Cancel so the Equals calls below cannot throw. Cancel
                // matches no branch and reaches the end block that shows Save and NewPicture.
                if (action == null) action = Properties.Resources.Cancel;
                if (action.Equals(Properties.Resources.TakePhoto))
                {
                    // Camera permission is checked again because the earlier request may have been
                    // refused.
                    if (await Permissions.CheckStatusAsync<Permissions.Camera>() != PermissionStatus.Granted)
                    {
                        if (await Permissions.RequestAsync<Permissions.Camera>() != PermissionStatus.Granted)
                        {
                            // Outside iOS a refusal only re-enables Save; on iOS the user is
                            // offered the app's settings page through the app-settings: URI.
                            if (!Device.RuntimePlatform.Equals(DevicePlatform.iOS.ToString()))
                            {
                                MainThread.BeginInvokeOnMainThread(() => Save.IsEnabled = true);
                                return;
                            }
                            if (await DisplayAlert(Properties.Resources.Alert, Properties.Resources.RequiredPermission, Properties.Resources.OK, Properties.Resources.Cancel))
                            {
                                MainThread.BeginInvokeOnMainThread(async () =>
                                {
                                    await Launcher.TryOpenAsync("app-settings:");
                                });
                            }
                                
                            MainThread.BeginInvokeOnMainThread(() => Save.IsEnabled = true);
                            return;
                        }
                    }



                    // Devices without capture support get a CameraError alert instead of the
                    // camera.
                    if (MediaPicker.IsCaptureSupported)
                    {
                        var photo = await MediaPicker.CapturePhotoAsync();

                        // A null photo is handled like a cancel: the page is left only when no
                        // earlier photo exists.
                        if (photo == null)
                        {
                            if (_originalImage == null)
                            {
                                await DisplayAlert(Properties.Resources.Error, Properties.Resources.NoFilesSelected,
                                    Properties.Resources.OK);
                                await Shell.Current.GoToAsync("..");
                            }
                            else
                            {
                                
                                await DisplayAlert(Properties.Resources.Error, Properties.Resources.NoFilesSelected,
                                    Properties.Resources.OK);
                            }
                        }
                        else
                        {
                            _fileType = FileType.Images;
                            // The photo is not added to _images here; it stays in _originalImage
                            // until Done_OnClicked saves the edited version.
                            _originalImage = await photo.OpenReadAsync();
                            FillImageEditor(null);
                        }
                    }
                    else
                    {
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            Save.IsEnabled = true;
                            await DisplayAlert(Properties.Resources.Error, Properties.Resources.CameraError,Properties.Resources.OK);
                        });
                    }
                  
                }
                else if (action.Equals(Properties.Resources.LibraryPhoto))
                {
                    // Library access uses the Photos permission, which is checked and requested
                    // separately from the start-up set.
                    if (await Permissions.CheckStatusAsync<Permissions.Photos>() != PermissionStatus.Granted)
                    {
                        if (await Permissions.RequestAsync<Permissions.Photos>() != PermissionStatus.Granted)
                        {
                            if (!Device.RuntimePlatform.Equals(DevicePlatform.iOS.ToString()))
                            {
                                MainThread.BeginInvokeOnMainThread(() => Save.IsEnabled = true);
                                return;
                            }
                            MainThread.BeginInvokeOnMainThread(async () =>
                            {
                                if (await DisplayAlert(Properties.Resources.Alert, Properties.Resources.RequiredPermission, Properties.Resources.OK, Properties.Resources.Cancel))
                                {
                                    await Launcher.TryOpenAsync("app-settings:");
                                }
                                Save.IsEnabled = true;
                            });
                            return;
                        }
                    }
                    
                    // Up to 20 images can be chosen in one pick.
                    var pickerResult = await MediaGallery.PickAsync(20, MediaFileType.Image);
                    if (pickerResult.Files==null)
                    {
                        await DisplayAlert(Properties.Resources.Error, Properties.Resources.NoFilesSelected,
                            Properties.Resources.OK);
                        await Shell.Current.GoToAsync("..");
                    }
                    else
                    {
                        _fileType = FileType.Images;

                        foreach (var pickerResultFile in pickerResult.Files)
                        {
                            // Each file is copied into a MemoryStream owned by the list, because
                            // the source stream is disposed at the end of the iteration. The copy
                            // is left at its end and CreatePdf rewinds it.
                            using var stream = await pickerResultFile.OpenReadAsync();
                            var ms = new MemoryStream();
                            await stream.CopyToAsync(ms);
                            _images.Add(ms);
                        }

                        // The PDF is built right after picking, so library images never pass
                        // through the editor's Done step; CreatePdf may already navigate back
                        // before the lines below run.
                        await CreatePdf();
                        FillImageEditor(null);
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            // The field is copied into a local before it is cleared, so the stream
                            // factory still returns the earlier photo stream after _originalImage
                            // becomes null.
                            var imageSourceLoader = _originalImage;
                            Editor.Source = ImageSource.FromStream(() => imageSourceLoader);
                            Save.IsVisible = true;
                            NewPicture.IsVisible = true;
                            Editor.IsVisible = ImageEditorToolbar.IsVisible = true;
                            _originalImage = null;
                        });
                    }


                }
                else if (action.Equals(Properties.Resources.Picker)){
                    if (await Permissions.CheckStatusAsync<Permissions.StorageRead>() != PermissionStatus.Granted)
                    {
                        if (await Permissions.RequestAsync<Permissions.StorageRead>() != PermissionStatus.Granted)
                        {
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                Save.IsEnabled = true;
                                DisplayAlert(Properties.Resources.Error, Properties.Resources.RequiredPermission,Properties.Resources.OK);
                                Shell.Current.GoToAsync("..");
                            });
                            return;
                        }
                    }
                    var result = await FilePicker.PickMultipleAsync(new PickOptions { FileTypes = FilePickerFileType.Pdf });
                    // Valid names use only word characters, hyphen, dot, the euro sign and space:
                    // "Scan 1" passes and "a/b" fails.
                    const string pattern = "^[\\w\\-.€ ]+$";
                    var regex = new Regex(pattern);
                    if (result == null || !result.Any())
                    {
                        await DisplayAlert(Properties.Resources.Error, Properties.Resources.NoFilesSelected,
                            Properties.Resources.OK);
                        await Shell.Current.GoToAsync("..");
                    }
                    else
                    {
                        _fileType = FileType.Documents;
                        var body = Properties.Resources.PDFNameRequest;
                        _documents = new List<FileResult>(result);
                        foreach (FileResult document in _documents)
                        {
                            // Names that already match the pattern, such as "report.pdf", are kept
                            // and never prompt.
                            if (document.FileName != null)
                            {
                                while (string.IsNullOrWhiteSpace(document.FileName) ||
                                    !regex.IsMatch(document.FileName))
                                {
                                    // The suggested default is "User", the user id, a hyphen and
                                    // the current date and time.
                                    document.FileName = await Shell.Current.DisplayPromptAsync(Title ?? "", body,Properties.Resources.OK, Properties.Resources.Cancel, null, 120, Keyboard.Default, $"User{App.User.Id.ToString()}-{DateTime.Now:dd-MM-yyyy_hh-mm-ss}");
                                
                                    if (document.FileName != null){
                                        if (string.IsNullOrWhiteSpace(document.FileName) ||
                                            !regex.IsMatch(document.FileName)){
                                            // Each rejected entry appends the ValidCharacters hint
                                            // again, so the message grows with every failed try.
                                            body += ".\r\n" + Properties.Resources.ValidCharacters;
                                        }
                                    }

                                    // ".pdf" is added after every prompt, valid or not. "Scan 1"
                                    // becomes "Scan 1.pdf", "a/b" becomes "a/b.pdf" and fails
                                    // again, and a cancelled prompt gives null + ".pdf", which is
                                    // ".pdf" and passes.
                                    document.FileName = document.FileName + ".pdf";
                                }
                            }
                        }
                        // Picked PDFs bypass CreatePdf. This call stores them and navigates back,
                        // and the return skips the end block.
                        await PrepareAndSaveSelectedDocuments(_documents);
                        MainThread.BeginInvokeOnMainThread(() => Save.IsEnabled = true);
                        return;
                    }
                }
                // Reached after the camera branch, after the library branch and after a cancelled
                // sheet.
                Save.IsEnabled = true;
                this.Save.IsVisible = true;
                NewPicture.IsVisible = true;

                MainThread.BeginInvokeOnMainThread(() => Save.IsEnabled = true);


            }
            catch (Exception ex)
            {
                // The error is sent to App Center Crashes under the AttachError category before
                // the user sees an alert.
                Crashes.TrackError(ex, new Dictionary<string, string>
                    {{"Category", "AttachError"}});
                await Shell.Current.DisplayAlert(Properties.Resources.Error, Properties.Resources.AttachError, Properties.Resources.OK);

            }
        }

        private async Task CreatePdf()
        {

            try
            {
                const string pattern = "^[\\w\\-.€ ]+$";
                var regex = new Regex(pattern);
                var promptTitle = Properties.Resources.PDFNameRequestTitle;
                var body = Properties.Resources.PDFNameRequest;
                string filename;
                // Prompts until the name matches the pattern or the user cancels; a cancel yields
                // null and ends the loop.
                do{
                    filename = await Shell.Current.DisplayPromptAsync(promptTitle ?? "", body,Properties.Resources.OK,Properties.Resources.Cancel, null, 120, Keyboard.Default, $"User{App.User.Id.ToString()}-{DateTime.Now:dd-MM-yyyy_hh-mm-ss}");
                    if (filename != null){
                        if (string.IsNullOrWhiteSpace(filename) ||
                            !regex.IsMatch(filename)){
                            body += ".\r\n" + Properties.Resources.ValidCharacters;
                        }
                    }
                } while (filename != null &&
                         (string.IsNullOrWhiteSpace(filename) || !regex.IsMatch(filename)));

                // On cancel, nothing is stored, the most recently added image is removed and Save
                // is re-enabled. After a library pick, only the last of the picked images is
                // removed.
                if (filename == null){
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        Save.IsEnabled = true;
                        _images.Remove(_images.Last());
                    });
                    return;
                }
                    


                var doc = new PdfDocument();
                Archive pdfArchive = new Archive();
                _pdf = new List<Archive>();
                // Each image becomes one page, in list order.
                if (_fileType == FileType.Images && _images != null && _images.Count > 0)
                {  
                    foreach (var image in _images)
                    {
                        // Rewinds each stream because earlier copies and reads leave it at its
                        // end.
                        image.Position = 0;
                        
                        // Create a new page
                        var page = doc.AddPage();
                        
                        // Get an XGraphics object for drawing
                        var gfx = XGraphics.FromPdfPage(page);
                        
                        // Load the image
                        XImage picture = XImage.FromStream(image);
                        // The smaller ratio fits the whole image on the page and keeps its aspect.
                        // For a 595 by 842 page and a 1190 by 1000 image, ratio = min(0.5, 0.842)
                        // = 0.5, so the image is drawn 595 by 500 at x 0 and y 171.
                        double ratio = Math.Min(page.Width / picture.PixelWidth, page.Height / picture.PixelHeight);
                        
                        // Calculate the new dimensions
                        double newWidth = picture.PixelWidth * ratio;
                        double newHeight = picture.PixelHeight * ratio;
                        
                        // Draw the image on the page with the new dimensions
                        gfx.DrawImage(picture, (page.Width - newWidth) / 2, (page.Height - newHeight) / 2, newWidth, newHeight);
                      }

                    // Save the PDF to a MemoryStream
                    MemoryStream memoryStream = new MemoryStream();
                    // Passing false leaves memoryStream open so that ToArray can read it.
                    doc.Save(memoryStream, false);
                    byte[] pdfBytes = memoryStream.ToArray();
                    // Dir names the Documents folder, but only the bytes are kept; no file is
                    // written here.
                    pdfArchive = new Archive
                    {
                        FileName = filename + ".pdf",
                        Dir = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),

                        ByteArray = pdfBytes,

                    };
                    memoryStream.Dispose();
                    doc.Dispose();


                }


                // Each document is read into an Archive and added to _pdf. Inside the loop, the
                // stored set is replaced by the list so far and a back navigation starts.
                if (_fileType == FileType.Documents)
                {
                    // With no documents, nothing is stored and the page stays open.
                    if (_documents == null || _documents.Count == 0) return;

                    foreach (FileResult document in _documents)
                    {
                        using (var stream = await document.OpenReadAsync())
                        {
                            using (var ms = new MemoryStream())
                            {
                                await stream.CopyToAsync(ms); 
                                var archive = new Archive
                                {
                                    
                                    FileName = document.FileName,
                                    Dir = document.FullPath,
                                    ByteArray = ms.ToArray()
                                };
                                _pdf.Add(archive);
                                sql.DeleteAllPDFs();
                                int pdfId = sql.AddAllPDFs(_pdf);
                                sql.GetPDFById(pdfId);
                                await Shell.Current.GoToAsync("..");


                            }
                        }
                    }
                }
                else { 
                    // The images case stores a single Archive, replacing every stored PDF, then
                    // returns to the previous page.
                    if (_images != null && _images.Count > 0){
                    _pdf.Add(pdfArchive);
                    sql.DeleteAllPDFs();
                    int pdfId = sql.AddAllPDFs(_pdf);
                    sql.GetPDFById(pdfId);
                    await Shell.Current.GoToAsync("..");
                    
                }
                }

            }
            catch (Exception ex)
            {
                // The exception message is shown to the user and Save is re-enabled so another
                // attempt can be made.
                Crashes.TrackError(ex);
                MainThread.BeginInvokeOnMainThread(() =>
                {

                    DisplayAlert(Properties.Resources.Error, ex.Message,Properties.Resources.OK);

                    Save.IsEnabled = true;
                });
                return;
            }
        }

        private Archive SaveRadPdf(string filename, RadFixedDocument doc)
        {
            var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            var filePath = System.IO.Path.Combine(documentsPath, filename);

            // An existing file is deleted first because FileMode.OpenOrCreate would otherwise keep
            // the old file's trailing bytes when the new export is shorter.
            if (File.Exists(filePath)) File.Delete(filePath);

            using (Stream output = new FileStream(filePath, FileMode.OpenOrCreate))
            {
                var formatProvider = new PdfFormatProvider();
                // The document is exported twice: once into the file and once into the byte array
                // stored on the Archive.
                formatProvider.Export(doc, output);
                var archive = new Archive
                {
                    FileName = filename,
                    Dir = documentsPath,
                    ByteArray = formatProvider.Export(doc),
                };
                return archive;

            }
        }
        private async Task PrepareAndSaveSelectedDocuments(IEnumerable<FileResult> selectedDocs)
        {
            // An empty selection only shows an alert, and the page stays open.
            if (selectedDocs == null || !selectedDocs.Any())
            {
                // Maneja el caso en que no se seleccionó ningún documento.
                await DisplayAlert(Properties.Resources.Error, Properties.Resources.NoFilesSelected,Properties.Resources.OK);
                return;
            }

            var documentsToProcess = new List<Archive>();

            foreach (var doc in selectedDocs)
            {
                try
                {
                    using (var stream = await doc.OpenReadAsync())
                    using (var memoryStream = new MemoryStream())
                    {
                        await stream.CopyToAsync(memoryStream);

                        // Obtener el nombre y la ruta del documento
                        var fileName = doc.FileName;
                        var filePath = doc.FullPath;

                        // Agregar el documento a la lista para procesarlo después
                        documentsToProcess.Add(new Archive
                        {
                            FileName = fileName,
                            Dir = filePath,
                            ByteArray = memoryStream.ToArray(),
                            
                        });
                    }
                }
                catch (Exception ex)
                {
                    // A file that fails to read is left out; the others are still saved, and the user
                    // is told that the preparation failed.
                    Console.WriteLine($"Error processing document {doc.FileName}: {ex.Message}");
                }
            }

            // Guardar los documentos procesados en la base de datos
            if (SaveDocumentsToDatabase(documentsToProcess) && documentsToProcess.Count == selectedDocs.Count())
            {
                // Success requires both a database save with no exception and every selected file
                // read; if even one file was skipped, ErrorPreparingDocuments is shown instead.
                await DisplayAlert(Properties.Resources.Correct,Properties.Resources.DocumentsPreparedSuccesfuly,Properties.Resources.OK);
            }
            else
            {
                await DisplayAlert(Properties.Resources.Correct,Properties.Resources.ErrorPreparingDocuments,Properties.Resources.OK);
            }

            // Navigates back whatever the outcome.
            await Shell.Current.GoToAsync("..");
        }
        private bool SaveDocumentsToDatabase(List<Archive> documents)
        {
            // Any exception returns false; if AddAllPDFs fails, the earlier records have already
            // been deleted.
            try
            {
                sql.DeleteAllPDFs();  // Elimina todos los PDFs existentes
                sql.AddAllPDFs(documents);  // Agrega los documentos seleccionados
                return true;
            }
            catch (Exception)
            {
                
                return false;
            }
        }


        private async void Done_OnClicked(object sender, EventArgs e)
        {
            // Save is disabled while the image is encoded and the PDF is built, which blocks
            // repeated taps; the later paths in Attach and CreatePdf enable it again.
            MainThread.BeginInvokeOnMainThread(() => {
                Save.IsEnabled = false;
            });
            // Obtener la imagen editada del RadImageEditor
            MemoryStream editedImageStream = new MemoryStream();
            // The editor's current contents, including any edits, are encoded as JPEG at quality
            // 0.9.
            await Editor.SaveAsync(editedImageStream, ImageFormat.Jpeg, 0.9);

            // Reiniciar la posición del stream
            editedImageStream.Position = 0;

            // Añadir la imagen editada a _images
            _images.Add(editedImageStream);

            // Accept loops back to Attach without the file picker option, so more photos can be
            // added to _images before the PDF is built.
            if (await Shell.Current.DisplayAlert(Properties.Resources.AddPhotos, "", Properties.Resources.Accept, Properties.Resources.No))
                Attach(false);
            else
            {
                // Continuar con la creación de PDF sin añadir más imágenes
                await CreatePdf();
            }
        }


        private void NewPicture_OnClicked(object sender, EventArgs e)
        {
            // Attach is async void and not awaited, so the visibility changes below apply
            // immediately, before the user picks a source.
            Attach();
            this.Save.IsVisible = true;
            NewPicture.IsVisible = false;
        }

        public byte[] ConvertImageStreamToPdf(Stream imageStream)
        {
            // Builds a one-page PDF from a single image with the same fit-and-center scaling as
            // CreatePdf; the stream must be seekable because its position is reset.
            using (var memoryStream = new MemoryStream())
            {
                // Creando un nuevo documento PDF
                PdfDocument document = new PdfDocument();
                PdfPage page = document.AddPage();
                XGraphics gfx = XGraphics.FromPdfPage(page);

                // Restablecer el puntero de posición de la secuencia a 0
                imageStream.Position = 0;

                // Obteniendo la imagen desde el Stream
                XImage xImage = XImage.FromStream(imageStream);

                // Calcular la escala para ajustar la imagen a la página
                double ratio = Math.Min(page.Width / xImage.PixelWidth, page.Height / xImage.PixelHeight);

                // The scaled image is centered: any spare width or height is split equally on both
                // sides of the page.
                double newWidth = xImage.PixelWidth * ratio;
                double newHeight = xImage.PixelHeight * ratio;

                // Dibujando la imagen en la página PDF
                gfx.DrawImage(xImage, (page.Width - newWidth) / 2, (page.Height - newHeight) / 2, newWidth, newHeight);

                // Guardando el documento PDF en el MemoryStream
                document.Save(memoryStream, false);

                // Retornando el arreglo de bytes del MemoryStream
                return memoryStream.ToArray();
            }
        }




    }
}
