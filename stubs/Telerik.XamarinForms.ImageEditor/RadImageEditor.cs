// Stand-in for Telerik UI for Xamarin's RadImageEditor (Telerik.XamarinForms.ImageEditor), written for this
// repo; not Telerik's code. It decodes and re-encodes its image with SkiaSharp; it offers no editing.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace Telerik.XamarinForms.ImageEditor
{
    /// <summary>The file formats <see cref="RadImageEditor.SaveAsync"/> writes.</summary>
    public enum ImageFormat
    {
        Jpeg,
        Png,
    }

    /// <summary>
    /// An image editor. Nothing is drawn: setting Source starts decoding it (<see cref="LoadTask"/>);
    /// when done, <see cref="ImageWidth"/>/<see cref="ImageHeight"/> give its size (0 when there is
    /// no image) and <see cref="ImageLoaded"/> is raised. <see cref="SaveAsync"/> encodes the image.
    /// </summary>
    public class RadImageEditor : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(RadImageEditor),
                propertyChanged: (b, o, n) => ((RadImageEditor)b).StartLoading((ImageSource)n));

        public static readonly BindableProperty PaddingProperty =
            BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(RadImageEditor), default(Thickness));

        private SKBitmap _bitmap;
        private int _loadVersion;
        private int _imageWidth;
        private int _imageHeight;
        private string _loadError;

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        /// <summary>The load started by the latest Source; it never faults.</summary>
        public Task LoadTask { get; private set; } = Task.CompletedTask;

        public int ImageWidth
        {
            get => _imageWidth;
            private set { _imageWidth = value; OnPropertyChanged(); }
        }

        public int ImageHeight
        {
            get => _imageHeight;
            private set { _imageHeight = value; OnPropertyChanged(); }
        }

        /// <summary>Why the latest Source gave no image; null when it loaded or there is none.</summary>
        public string LoadError
        {
            get => _loadError;
            private set { _loadError = value; OnPropertyChanged(); }
        }

        /// <summary>Raised when a load started by Source has finished (with or without an image).</summary>
        public event EventHandler ImageLoaded;

        /// <summary>Waits for the current load, then writes the image to output as JPEG (quality 0..1) or PNG.</summary>
        public async Task SaveAsync(Stream output, ImageFormat format, double quality)
        {
            await LoadTask;
            var bitmap = _bitmap ?? throw new InvalidOperationException("The image editor has no image to save.");
            var skFormat = format == ImageFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg;
            var skQuality = (int)Math.Round(Math.Max(0, Math.Min(1, quality)) * 100);
            using (var image = SKImage.FromBitmap(bitmap))
            using (var data = image.Encode(skFormat, skQuality))
            {
                if (data == null)
                    throw new InvalidOperationException($"The image could not be encoded as {format}.");
                data.SaveTo(output);
            }
        }

        private void StartLoading(ImageSource source)
        {
            var version = ++_loadVersion;
            LoadTask = LoadAsync(source, version);
        }

        private async Task LoadAsync(ImageSource source, int version)
        {
            SKBitmap bitmap = null;
            string error = null;
            try
            {
                bitmap = await Task.Run(() => Decode(source));
                if (bitmap == null && source != null)
                    error = "The image could not be read.";
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            // A newer Source has replaced this one while it was decoding.
            if (version != _loadVersion)
            {
                bitmap?.Dispose();
                return;
            }

            _bitmap?.Dispose();
            _bitmap = bitmap;
            ImageWidth = bitmap?.Width ?? 0;
            ImageHeight = bitmap?.Height ?? 0;
            LoadError = error;
            ImageLoaded?.Invoke(this, EventArgs.Empty);
        }

        private static async Task<SKBitmap> Decode(ImageSource source)
        {
            switch (source)
            {
                case StreamImageSource streamSource when streamSource.Stream != null:
                    // The stream is the app's; it is read from its current position and left open.
                    var stream = await streamSource.Stream(CancellationToken.None);
                    if (stream == null)
                        return null;
                    var copy = new MemoryStream();
                    await stream.CopyToAsync(copy);
                    return Decode(copy.ToArray());
                case FileImageSource fileSource when !string.IsNullOrEmpty(fileSource.File):
                    return Decode(File.ReadAllBytes(fileSource.File));
                default:
                    return null;
            }
        }

        /// <summary>Null when the bytes are no image format SkiaSharp knows.</summary>
        private static SKBitmap Decode(byte[] bytes)
        {
            using (var data = SKData.CreateCopy(bytes))
            using (var codec = SKCodec.Create(data))
                return codec == null ? null : SKBitmap.Decode(codec);
        }
    }
}
