// Stand-in for Xamarin.Forms.Platform.Android's Forms and FormsAppCompatActivity: platform services on a plain main loop, nothing drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
	public static class Forms
	{
		public static Context Context { get; private set; }

		/// <summary>
		/// Gives Xamarin.Forms its platform services and registers the renderers, effects and
		/// dependency services that loaded assemblies export.
		/// </summary>
		public static void Init(Context activity, Bundle bundle)
		{
			Context = activity;
			var looper = Looper.MainLooper ?? Looper.PrepareMainLooper();
			Device.PlatformServices = new AndroidPlatformServices(looper);
			Device.Info = new AndroidDeviceInfo();
			Device.SetIdiom(TargetIdiom.Phone);
			DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
			LoadReferences(activity.GetType().Assembly, new HashSet<string>());
			Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
		}

		/// <summary>
		/// Loads the app's own assemblies, so that their [assembly: Dependency] and
		/// [assembly: ExportRenderer] attributes are found.
		/// </summary>
		static void LoadReferences(Assembly assembly, HashSet<string> seen)
		{
			foreach (var name in assembly.GetReferencedAssemblies())
			{
				if (name.Name.StartsWith("System") || name.Name.StartsWith("Microsoft.") || name.Name == "netstandard" || name.Name == "mscorlib" || !seen.Add(name.Name))
				{
					continue;
				}
				LoadReferences(Assembly.Load(name), seen);
			}
		}

		sealed class AndroidDeviceInfo : DeviceInfo
		{
			public override Size PixelScreenSize => new Size(1080, 2340);

			public override Size ScaledScreenSize => new Size(360, 780);

			public override double ScalingFactor => 3;
		}

		sealed class ResourcesProvider : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources()
			{
				var resources = new ResourceDictionary();
				foreach (var (key, size) in new[] { (Device.Styles.TitleStyleKey, 24.0), (Device.Styles.SubtitleStyleKey, 16.0), (Device.Styles.BodyStyleKey, 14.0), (Device.Styles.CaptionStyleKey, 12.0), (Device.Styles.ListItemTextStyleKey, 16.0), (Device.Styles.ListItemDetailTextStyleKey, 14.0) })
				{
					var style = new Style(typeof(Label));
					style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = size });
					resources[key] = style;
				}
				return resources;
			}
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public class FormsAppCompatActivity : Activity
	{
		Application _application;

		/// <summary>
		/// Shows the app: Application.Current, its pages on the platform; Start follows in OnStart.
		/// </summary>
		protected void LoadApplication(Application application)
		{
			_application = application;
			Application.Current = application;
			Platform.Current?.Detach();
			Platform.Current = new Platform(application);
		}

		protected override void OnStart()
		{
			base.OnStart();
			_application?.SendStart();
		}

		public override void OnBackPressed()
		{
			if (Platform.Current?.SendBackButtonPressed() != true)
			{
				base.OnBackPressed();
			}
		}
	}
}
