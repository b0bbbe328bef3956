using System;
using System.Threading;
using Crowd.Alerting.Models;
using Xamarin.Forms;

namespace Crowd.Alerting.Helpers
{
	public class SAFENETTimer : BaseNotifyModel
	{
		public int CountTick;
		public readonly TimeSpan timespan;
		private readonly Action callback;
		private readonly string ID;

		private CancellationTokenSource cancellation;

		public SAFENETTimer(TimeSpan timespan, Action callback, string id = "")
		{
			this.timespan = timespan;
			this.callback = callback;
			this.cancellation = new CancellationTokenSource();
			this.ID = id;
		}

		public void Start(bool continueLoop = false, bool runInForeground = true)
		{
			// The source is captured now so that Stop, which swaps in a new source, cancels only
			// timers started before it.
			CancellationTokenSource cts = this.cancellation; // safe copy
			Device.StartTimer(this.timespan,
				() =>
				{
					if (cts.IsCancellationRequested)
						return false;

					// With runInForeground false the timer ends for good the first time it fires
					// while the app is in the background.
					if (!runInForeground && !App.IsFourground)
						return false;

					this.callback.Invoke();

					// The tick count grows only for looping timers; a one-shot timer resets it to
					// zero and stops.
					this.CountTick = continueLoop ? (this.CountTick + 1) : (0);
					return continueLoop;
				});
		}

		public void Stop()
		{
			this.CountTick = 0;
			// Swapping in a new source lets the same instance be started again after Stop.
			CancellationTokenSource cts = Interlocked.Exchange(ref this.cancellation, new CancellationTokenSource());
			cts.Cancel();
		}
	}
}
