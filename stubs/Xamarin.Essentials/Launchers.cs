// Stand-in for Xamarin.Essentials Launcher, Browser, PhoneDialer, Email and Share: each writes one console line saying what it would open.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task<bool> CanOpenAsync(string uri)
        {
            // Every URI counts as openable here, and TryOpenAsync always reports success;
            // Essentials asks the platform and opens an app, while these only print a line.
            return Task.FromResult(true);
        }

        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("[opens] " + uri);
            return Task.CompletedTask;
        }

        public static Task<bool> TryOpenAsync(Uri uri)
        {
            Console.WriteLine("[opens] " + uri);
            return Task.FromResult(true);
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode = BrowserLaunchMode.SystemPreferred)
        {
            Console.WriteLine("[opens] browser " + uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri)
        {
            return OpenAsync(uri.ToString());
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            Console.WriteLine("[opens] phone dialer " + number);
        }
    }

    public static class Email
    {
        public static Task ComposeAsync(string subject, string body, params string[] to)
        {
            Console.WriteLine(("[opens] email to " + string.Join(", ", to) + ", subject: " + subject).ReplaceLineEndings(" "));
            return Task.CompletedTask;
        }
    }

    public class ShareTextRequest
    {
        public string Text { get; set; }

        public string Title { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine(("[opens] share \"" + request.Title + "\": " + request.Text).ReplaceLineEndings(" "));
            return Task.CompletedTask;
        }
    }
}
