/*
 * Base class that produces accessible name and help text from a model, and can tell a caller when
 * chosen model properties change. SetupDependencies subscribes to the model's PropertyChanged only
 * when the model implements INotifyPropertyChanged and property names were given.
 * DisposeDependencies clears the callback and unsubscribes. Each setup call adds one subscription,
 * so each needs a matching dispose.
 */
namespace BeldaRo.Features.Automation
{
    using System;
    using System.Linq;
    using System.ComponentModel;
    using BeldaRo.Features.Localization;

    public abstract class AccessibilityController<T> : IAccessibilityController
    {
        private readonly ILocalizationService _localizationService;
        private readonly T _model;
        private readonly string[] _dependentModelProperties;
        private Action _updateCallback = null;

        protected AccessibilityController(ILocalizationService localizationService, T model, params string[] dependentModelProperties)
        {
            _localizationService = localizationService;
            _model = model;
            _dependentModelProperties = dependentModelProperties;
        }

        public void SetupDependencies(Action updateCallback)
        {
            // If either condition fails, the callback is never stored, so it never fires.
            if (_model is INotifyPropertyChanged notifyPropertyChanged && _dependentModelProperties?.Length > 0)
            {
                _updateCallback = updateCallback;
                notifyPropertyChanged.PropertyChanged += OnModelPropertyChanged;
            }
        }

        public void DisposeDependencies()
        {
            _updateCallback = null;
            if (_model is INotifyPropertyChanged notifyPropertyChanged)
            {
                notifyPropertyChanged.PropertyChanged -= OnModelPropertyChanged;
            }
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the property names passed to the constructor invoke the callback;
            // all other changes are ignored.
            if (_dependentModelProperties.Contains(e.PropertyName))
            {
                _updateCallback?.Invoke();
            }
        }

        /// <summary>
        /// Both properties are computed on every read, so they reflect the model's current state.
        /// Subclasses override the Get methods, which return null by default.
        /// </summary>
        public string AccessibilityName => GetAccessibilityName(_model);

        public string AccessibilityHelpText => GetAccessibilityHelpText(_model);

        protected virtual string GetAccessibilityName(T model) => null;

        protected virtual string GetAccessibilityHelpText(T model) => null;

        protected string GetString(string key) => _localizationService[key];
    }
}
