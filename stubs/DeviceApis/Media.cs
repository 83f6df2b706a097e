// Stand-in for Plugin.Media (Xam.Plugin.Media): the camera and the gallery give the image file named by the
// environment variable DORDANIX_PHOTO, resized to MaxWidthHeight and re-encoded at CompressionQuality; unset,
// neither is supported.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using SkiaSharp;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full, Custom, MaxWidthHeight }

    public enum MediaPickerModalPresentationStyle { FullScreen, OverFullScreen }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int? MaxWidthHeight { get; set; }
        public int CompressionQuality { get; set; } = 100;
        public MediaPickerModalPresentationStyle ModalPresentationStyle { get; set; }
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public bool? AllowCropping { get; set; }
    }

    public class MediaFile
    {
        readonly byte[] data;

        public MediaFile(string path, byte[] data)
        {
            Path = path;
            this.data = data;
        }

        public string Path { get; }

        public Stream GetStream() => new MemoryStream(data, false);
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new PhoneMedia();

        class PhoneMedia : IMedia
        {
            static string Photo => Environment.GetEnvironmentVariable("DORDANIX_PHOTO");

            public Task<bool> Initialize() => Task.FromResult(true);

            public bool IsTakePhotoSupported => !string.IsNullOrEmpty(Photo);

            public bool IsPickPhotoSupported => !string.IsNullOrEmpty(Photo);

            /// <summary>
            /// Gives the same file as the gallery and ignores AllowCropping, whereas the plugin
            /// opens the camera and stores a new photo.
            /// </summary>
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => PickPhotoAsync(options);

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
            {
                options = options ?? new PickMediaOptions();
                string path = Photo;
                if (string.IsNullOrEmpty(path) || !File.Exists(path)) return Task.FromResult<MediaFile>(null);
                using (var bitmap = SKBitmap.Decode(path))
                {
                    SKBitmap image = bitmap;
                    int max = options.MaxWidthHeight ?? 0;
                    // Only MaxWidthHeight resizes here. The plugin also shrinks Small, Medium and
                    // Large to 25, 50 and 75 per cent and scales Custom, all of which this stub
                    // leaves at full size.
                    if (options.PhotoSize == PhotoSize.MaxWidthHeight && max > 0 && Math.Max(bitmap.Width, bitmap.Height) > max)
                    {
                        float scale = (float)max / Math.Max(bitmap.Width, bitmap.Height);
                        var size = new SKImageInfo(Math.Max(1, (int)(bitmap.Width * scale)), Math.Max(1, (int)(bitmap.Height * scale)));
                        image = bitmap.Resize(size, SKFilterQuality.Medium);
                    }
                    using (var data = SKImage.FromBitmap(image).Encode(SKEncodedImageFormat.Jpeg, options.CompressionQuality))
                    {
                        if (image != bitmap) image.Dispose();
                        return Task.FromResult(new MediaFile(path, data.ToArray()));
                    }
                }
            }
        }
    }
}
