/*
 * Timer contract with TimeSpan and millisecond Change overloads and a TimerCallback event.
 */
using System;
using System.Threading;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
	public interface IThreadingTimer
    {
	    void Change(TimeSpan dueTime, TimeSpan period);
		void Change(int dueTime, int period);

        event TimerCallback CallBack;
	}
}
