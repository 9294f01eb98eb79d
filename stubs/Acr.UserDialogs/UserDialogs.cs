// Stand-in for Acr.UserDialogs: alerts, confirms, action sheets and prompts go to the current Forms page.
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    /// <summary>
    /// Entry point of the dialogs.
    /// </summary>
    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new UserDialogsImpl();
    }

    /// <summary>
    /// The dialog members the app calls.
    /// </summary>
    public interface IUserDialogs
    {
        void ShowLoading(string title = null);

        void HideLoading();

        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true);

        Task AlertAsync(string message, string title = null, string okText = null);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);

        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);

        Task<PromptResult> PromptAsync(PromptConfig config);

        IDisposable Alert(AlertConfig config);

        IDisposable Confirm(ConfirmConfig config);
    }

    /// <summary>
    /// A loading indicator; disposing it hides it.
    /// </summary>
    public interface IProgressDialog : IDisposable
    {
    }

    public enum InputType
    {
        Name
    }

    public class AlertConfig
    {
        public string Message { get; set; }

        public string OkText { get; set; }

        public string Title { get; set; }
    }

    public class ConfirmConfig
    {
        public string Message { get; set; }

        public string OkText { get; set; }

        public string CancelText { get; set; }

        public string Title { get; set; }

        public Action<bool> OnAction { get; set; }
    }

    public class PromptConfig
    {
        public InputType InputType { get; set; }

        public string Placeholder { get; set; }

        public bool IsCancellable { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }

        public string Text { get; }
    }

    internal class UserDialogsImpl : IUserDialogs
    {
        private readonly object gate = new object();
        private bool loading;

        public void ShowLoading(string title = null)
        {
            lock (gate)
            {
                loading = true;
            }
            // Nothing is drawn and the title only goes to the console, unlike Acr.UserDialogs,
            // which shows a native loading dialog.
            Console.WriteLine("[loading] " + title);
        }

        public void HideLoading()
        {
            lock (gate)
            {
                if (!loading)
                {
                    return;
                }
                loading = false;
            }
            Console.WriteLine("[loading hidden]");
        }

        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true)
        {
            if (show)
            {
                ShowLoading(title);
            }
            return new ProgressDialog(this);
        }

        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            return OnPage(page => page.DisplayAlert(title, message, okText ?? "OK"));
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            return OnPage(page => page.DisplayAlert(title, message, okText ?? "OK", cancelText ?? "Cancel"), false);
        }

        public async Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            string destruction = string.IsNullOrEmpty(destructive) ? null : destructive;
            string answer = await OnPage(page => page.DisplayActionSheet(title, cancel, destruction, buttons), null);
            return answer ?? cancel ?? string.Empty;
        }

        public async Task<PromptResult> PromptAsync(PromptConfig config)
        {
            string cancel = config.IsCancellable ? "Cancel" : null;
            // config.InputType is ignored here, while Acr.UserDialogs uses it to choose the input
            // keyboard.
            string text = await OnPage(page => page.DisplayPromptAsync(config.Title, config.Message, "OK", cancel, config.Placeholder), null);
            return new PromptResult(text != null, text);
        }

        public IDisposable Alert(AlertConfig config)
        {
            AlertAsync(config.Message, config.Title, config.OkText);
            // Disposing this result does nothing, so the alert stays up, unlike Acr.UserDialogs,
            // where disposing the result dismisses the alert.
            return new ProgressDialog(null);
        }

        public IDisposable Confirm(ConfirmConfig config)
        {
            ConfirmThenAct(config);
            return new ProgressDialog(null);
        }

        private async void ConfirmThenAct(ConfirmConfig config)
        {
            bool ok = await ConfirmAsync(config.Message, config.Title, config.OkText, config.CancelText);
            config.OnAction?.Invoke(ok);
        }

        /// <summary>
        /// Runs a dialog on the current page on the main thread; with no page it answers <paramref name="none"/>.
        /// </summary>
        private static Task<T> OnPage<T>(Func<Page, Task<T>> show, T none)
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                Page page = CurrentPage();
                return page == null ? Task.FromResult(none) : show(page);
            });
        }

        private static Task OnPage(Func<Page, Task> show)
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                Page page = CurrentPage();
                return page == null ? Task.CompletedTask : show(page);
            });
        }

        /// <summary>
        /// Top of the modal stack, else Shell's current page, else top of the navigation stack, else the main page.
        /// </summary>
        internal static Page CurrentPage()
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
            if (stack.Count > 0)
            {
                return stack[stack.Count - 1];
            }
            return main;
        }

        private class ProgressDialog : IProgressDialog
        {
            private readonly UserDialogsImpl owner;

            public ProgressDialog(UserDialogsImpl owner)
            {
                this.owner = owner;
            }

            public void Dispose()
            {
                owner?.HideLoading();
            }
        }
    }
}
