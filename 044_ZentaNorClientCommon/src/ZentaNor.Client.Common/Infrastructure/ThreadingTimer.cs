/*
 * Wraps System.Threading.Timer behind IThreadingTimer and forwards each tick to the CallBack
 * event. The timer is created without a schedule, so it only fires after Change is called, and
 * Dispose releases it.
 */
using System;
using System.Threading;
using DecoratorAddin.Attributes;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
	public class ThreadingTimer : IThreadingTimer
	{
		private readonly Timer timer;

		public ThreadingTimer()
		{
			timer = new Timer(Tick);
		}

		public void Change(TimeSpan dueTime, TimeSpan period)
		{
			this.timer.Change(dueTime, period);
		}

		public void Change(int dueTime, int period)
		{
			this.timer.Change(dueTime, period);
		}

		public event TimerCallback CallBack;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		[Ignore]
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				this.timer.Dispose();
		}
		
		[Ignore]
		private void Tick(object state)
		{
			// Ticks arrive on thread-pool threads. They are dropped while no handler is attached,
			// and the timer's state argument is passed on unchanged.
			if (CallBack != null)
				CallBack(state);
		}
	}
}
