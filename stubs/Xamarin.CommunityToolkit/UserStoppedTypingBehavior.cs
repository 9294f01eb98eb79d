// Stand-in for Xamarin.CommunityToolkit's UserStoppedTypingBehavior: runs Command once typing pauses.
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    /// <summary>
    /// Runs Command with the text when no key was typed for StoppedTypingTimeThreshold
    /// milliseconds and the text has at least MinimumLengthThreshold characters.
    /// </summary>
    public class UserStoppedTypingBehavior : Behavior<InputView>
    {
        /// <summary>
        /// There is no CommandParameter or ShouldDismissKeyboardAutomatically here: Command always
        /// gets the text and the keyboard is never hidden, unlike the toolkit behavior, which
        /// offers both.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(UserStoppedTypingBehavior));

        public static readonly BindableProperty StoppedTypingTimeThresholdProperty =
            BindableProperty.Create(nameof(StoppedTypingTimeThreshold), typeof(int), typeof(UserStoppedTypingBehavior), 1000);

        public static readonly BindableProperty MinimumLengthThresholdProperty =
            BindableProperty.Create(nameof(MinimumLengthThreshold), typeof(int), typeof(UserStoppedTypingBehavior), 0);

        InputView view;
        CancellationTokenSource pending;

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public int StoppedTypingTimeThreshold
        {
            get => (int)GetValue(StoppedTypingTimeThresholdProperty);
            set => SetValue(StoppedTypingTimeThresholdProperty, value);
        }

        public int MinimumLengthThreshold
        {
            get => (int)GetValue(MinimumLengthThresholdProperty);
            set => SetValue(MinimumLengthThresholdProperty, value);
        }

        protected override void OnAttachedTo(InputView bindable)
        {
            base.OnAttachedTo(bindable);
            view = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(InputView bindable)
        {
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            bindable.TextChanged -= OnTextChanged;
            view = null;
            base.OnDetachingFrom(bindable);
        }

        void OnViewBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = view.BindingContext;
        }

        async void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            pending?.Cancel();
            var current = pending = new CancellationTokenSource();
            try
            {
                await Task.Delay(StoppedTypingTimeThreshold, current.Token);
            }
            catch (TaskCanceledException)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                var text = view?.Text;
                if (current.IsCancellationRequested || text == null || text.Length < MinimumLengthThreshold)
                {
                    return;
                }

                if (Command != null && Command.CanExecute(text))
                {
                    Command.Execute(text);
                }
            });
        }
    }
}
