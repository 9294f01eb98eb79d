// Stand-in for Mono.Android's Android.OS: bundles, the build version and the main looper.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Android.OS
{
	public class Bundle
	{
		readonly Dictionary<string, string> _values = new Dictionary<string, string>();

		public void PutString(string key, string value)
		{
			_values[key] = value;
		}

		public override string ToString()
		{
			return string.Join(", ", _values.Select(p => p.Key + "=" + p.Value));
		}
	}

	public enum BuildVersionCodes
	{
		Q = 29,
		Tiramisu = 33
	}

	public static class Build
	{
		public static class VERSION
		{
			public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
		}
	}

	/// <summary>
	/// The main thread's message loop: queued work and timers, run on the thread that prepared it.
	/// </summary>
	public sealed class Looper
	{
		readonly object _gate = new object();
		readonly Queue<Action> _queue = new Queue<Action>();
		readonly List<(DateTime Due, Action Work)> _timers = new List<(DateTime, Action)>();
		readonly LooperSynchronizationContext _context;
		int _operations;
		TimeSpan _waited;

		Looper()
		{
			Thread = Thread.CurrentThread;
			_context = new LooperSynchronizationContext(this);
		}

		public static Looper MainLooper { get; private set; }

		public Thread Thread { get; }

		public bool IsCurrentThread => Thread.CurrentThread == Thread;

		public bool Quitting { get; private set; }

		/// <summary>
		/// The loop's clock: real time plus the time the user has waited (see <see cref="Wait"/>).
		/// </summary>
		DateTime Now => DateTime.UtcNow + _waited;

		/// <summary>
		/// Runs after each piece of work (the Forms platform sends Appearing/Disappearing there).
		/// </summary>
		internal Action AfterWork { get; set; }

		/// <summary>
		/// Tells the loop it may stop waiting for running work (a dialog waits for the user).
		/// </summary>
		internal Func<bool> WaitsForUser { get; set; }

		/// <summary>
		/// Makes the calling thread the main thread.
		/// </summary>
		public static Looper PrepareMainLooper()
		{
			MainLooper = new Looper();
			SynchronizationContext.SetSynchronizationContext(MainLooper._context);
			return MainLooper;
		}

		public void Post(Action work)
		{
			lock (_gate)
			{
				_queue.Enqueue(work);
				Monitor.PulseAll(_gate);
			}
		}

		public void PostDelayed(Action work, TimeSpan delay)
		{
			lock (_gate)
			{
				_timers.Add((Now + delay, work));
				Monitor.PulseAll(_gate);
			}
		}

		public void Quit()
		{
			Quitting = true;
		}

		/// <summary>
		/// The user waits that long: the clock moves on from timer to timer, running each one's work.
		/// </summary>
		public void Wait(TimeSpan span, TimeSpan timeout)
		{
			var end = Now + span;
			while (!Quitting)
			{
				DateTime? next;
				lock (_gate)
				{
					next = _timers.Where(t => t.Due <= end).Select(t => (DateTime?)t.Due).Min();
				}
				if (next == null)
				{
					break;
				}
				_waited += next.Value > Now ? next.Value - Now : TimeSpan.Zero;
				RunUntilIdle(timeout);
			}
			_waited += end > Now ? end - Now : TimeSpan.Zero;
			RunUntilIdle(timeout);
		}

		/// <summary>
		/// Runs queued work and due timers until nothing is left to do for a moment: no queued work,
		/// no running async handler (unless it waits for the user), no timer due soon; or until
		/// the timeout.
		/// </summary>
		public void RunUntilIdle(TimeSpan timeout)
		{
			var deadline = DateTime.UtcNow + timeout;
			DateTime? idleSince = null;
			while (!Quitting && DateTime.UtcNow < deadline)
			{
				SynchronizationContext.SetSynchronizationContext(_context);
				Action work = null;
				var waitUntil = DateTime.UtcNow.AddMilliseconds(10);
				lock (_gate)
				{
					var now = Now;
					foreach (var timer in _timers.Where(t => t.Due <= now).ToList())
					{
						_timers.Remove(timer);
						_queue.Enqueue(timer.Work);
					}
					if (_queue.Count > 0)
					{
						work = _queue.Dequeue();
					}
				}
				if (work != null)
				{
					idleSince = null;
					work();
					AfterWork?.Invoke();
					continue;
				}
				bool busy;
				lock (_gate)
				{
					busy = (_operations > 0 && WaitsForUser?.Invoke() != true)
						|| _timers.Any(t => t.Due <= Now.AddMilliseconds(100));
				}
				if (busy)
				{
					idleSince = null;
				}
				else if (idleSince == null)
				{
					idleSince = DateTime.UtcNow;
				}
				else if (DateTime.UtcNow - idleSince.Value > TimeSpan.FromMilliseconds(50))
				{
					return;
				}
				lock (_gate)
				{
					if (_queue.Count == 0)
					{
						var wait = waitUntil - DateTime.UtcNow;
						Monitor.Wait(_gate, wait > TimeSpan.Zero ? wait : TimeSpan.Zero);
					}
				}
			}
		}

		sealed class LooperSynchronizationContext : SynchronizationContext
		{
			readonly Looper _looper;

			public LooperSynchronizationContext(Looper looper)
			{
				_looper = looper;
			}

			public override void Post(SendOrPostCallback d, object state)
			{
				_looper.Post(() => d(state));
			}

			public override void Send(SendOrPostCallback d, object state)
			{
				if (_looper.IsCurrentThread)
				{
					d(state);
					return;
				}
				using (var done = new ManualResetEventSlim())
				{
					_looper.Post(() =>
					{
						try
						{
							d(state);
						}
						finally
						{
							done.Set();
						}
					});
					done.Wait();
				}
			}

			/// <summary>
			/// Counts running async void methods (event handlers, commands).
			/// </summary>
			public override void OperationStarted()
			{
				Interlocked.Increment(ref _looper._operations);
			}

			public override void OperationCompleted()
			{
				Interlocked.Decrement(ref _looper._operations);
			}

			public override SynchronizationContext CreateCopy()
			{
				return this;
			}
		}
	}
}
