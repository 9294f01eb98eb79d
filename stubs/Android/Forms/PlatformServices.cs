// Stand-in for Xamarin.Forms.Platform.Android's platform services: main thread, timers and plain sizes.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	sealed class AndroidPlatformServices : IPlatformServices
	{
		readonly Looper _looper;

		public AndroidPlatformServices(Looper looper)
		{
			_looper = looper;
		}

		public bool IsInvokeRequired => !_looper.IsCurrentThread;

		/// <summary>
		/// Always light here; Forms on Android reports dark when the device is in night mode.
		/// </summary>
		public OSAppTheme RequestedTheme => OSAppTheme.Light;

		public string RuntimePlatform => Device.Android;

		public void BeginInvokeOnMainThread(Action action)
		{
			_looper.Post(action);
		}

		public Ticker CreateTicker()
		{
			return new LooperTicker(_looper);
		}

		public Assembly[] GetAssemblies()
		{
			return AppDomain.CurrentDomain.GetAssemblies();
		}

		public string GetHash(string input)
		{
			return GetMD5Hash(input);
		}

		public string GetMD5Hash(string input)
		{
			return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
		}

		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size)
			{
				case NamedSize.Micro:
					return 10;
				case NamedSize.Small:
					return 14;
				case NamedSize.Medium:
					return 17;
				case NamedSize.Large:
					return 22;
				case NamedSize.Body:
					return 16;
				case NamedSize.Header:
					return 96;
				case NamedSize.Title:
					return 24;
				case NamedSize.Subtitle:
					return 16;
				case NamedSize.Caption:
					return 12;
				default:
					return 14;
			}
		}

		public Color GetNamedColor(string name)
		{
			// Always Color.Default here; Forms on Android looks the name up among Android's system
			// colours.
			return Color.Default;
		}

		public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
		{
			using (var client = new HttpClient())
			{
				return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
			}
		}

		public IIsolatedStorageFile GetUserStoreForApplication()
		{
			return new FolderStorage(Path.Combine(Path.GetTempPath(), "beldaro-host-store"));
		}

		/// <summary>
		/// The app's isolated storage (Forms keeps its image cache there), as a plain folder.
		/// </summary>
		sealed class FolderStorage : IIsolatedStorageFile
		{
			readonly string _root;

			public FolderStorage(string root)
			{
				_root = root;
				Directory.CreateDirectory(root);
			}

			public Task CreateDirectoryAsync(string path)
			{
				Directory.CreateDirectory(Path.Combine(_root, path));
				return Task.CompletedTask;
			}

			public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Path.Combine(_root, path)));

			public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Path.Combine(_root, path)));

			public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Path.Combine(_root, path))));

			public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Path.Combine(_root, path), mode, access));

			public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Path.Combine(_root, path), mode, access, share));
		}

		public void OpenUriAction(Uri uri)
		{
			// Only prints here; Forms on Android starts an activity to view the URI.
			Console.WriteLine("[activity] would open: " + uri);
		}

		public void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			_looper.PostDelayed(() =>
			{
				if (callback())
				{
					StartTimer(interval, callback);
				}
			}, interval);
		}

		public void QuitApplication()
		{
			_looper.Quit();
		}

		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
		{
			// Every view measures zero by zero here; Forms on Android measures the native view
			// within the constraints.
			return new SizeRequest(new Size(0, 0));
		}

		/// <summary>
		/// Reports animations as off, so Forms finishes them at once; the timer still ticks if asked.
		/// </summary>
		sealed class LooperTicker : Ticker
		{
			readonly Looper _looper;
			bool _enabled;

			public LooperTicker(Looper looper)
			{
				_looper = looper;
			}

			public override bool SystemEnabled => false;

			protected override void EnableTimer()
			{
				_enabled = true;
				Tick();
			}

			protected override void DisableTimer()
			{
				_enabled = false;
			}

			void Tick()
			{
				_looper.PostDelayed(() =>
				{
					if (_enabled)
					{
						SendSignals();
						Tick();
					}
				}, TimeSpan.FromMilliseconds(16));
			}
		}
	}
}
