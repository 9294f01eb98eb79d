// Stand-in for Plugin.Media: taking or picking a photo asks the user for the photo's file path on the current page.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace Plugin.Media
{
    /// <summary>
    /// Entry point of the plugin.
    /// </summary>
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new Media();
    }

    internal class Media : IMedia
    {
        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            return AskForFile("Pick photo");
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return AskForFile("Take photo");
        }

        /// <summary>
        /// Prompts on the current page for a file path; cancel or an empty answer gives null.
        /// </summary>
        private static async Task<MediaFile> AskForFile(string title)
        {
            string path = await Device.InvokeOnMainThreadAsync(() =>
            {
                Page page = CurrentPage();
                return page == null ? Task.FromResult<string>(null) : page.DisplayPromptAsync(title, "Path of the photo file", "OK", "Cancel");
            });
            return string.IsNullOrWhiteSpace(path) ? null : new MediaFile(path.Trim());
        }

        /// <summary>
        /// Top of the modal stack, else Shell's current page, else top of the navigation stack, else the main page.
        /// </summary>
        private static Page CurrentPage()
        {
            Page main = Application.Current?.MainPage;
            if (main == null)
            {
                return null;
            }
            var modal = main.Navigation.ModalStack;
            if (modal.Count > 0)
            {
                return modal[modal.Count - 1];
            }
            if (Shell.Current?.CurrentPage != null)
            {
                return Shell.Current.CurrentPage;
            }
            var stack = main.Navigation.NavigationStack;
            return stack.Count > 0 ? stack[stack.Count - 1] : main;
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsPickPhotoSupported { get; }

        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }

    /// <summary>
    /// A photo file; each GetStream call opens a new stream at position 0.
    /// </summary>
    public class MediaFile
    {
        private readonly string path;

        public MediaFile(string path)
        {
            this.path = path;
        }

        public Stream GetStream()
        {
            return File.OpenRead(path);
        }
    }

    public enum PhotoSize
    {
        Medium
    }

    public enum CameraDevice
    {
        Rear
    }

    public class PickMediaOptions
    {
        public int CompressionQuality { get; set; }

        public bool SaveMetaData { get; set; }

        public PhotoSize PhotoSize { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public bool AllowCropping { get; set; }

        public int CompressionQuality { get; set; }

        public CameraDevice DefaultCamera { get; set; }

        public bool SaveMetaData { get; set; }

        public bool SaveToAlbum { get; set; }
    }
}
