/*
 * Timer with Change overloads for TimeSpan or millisecond ints, and a TimerCallback event.
 */
using System;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IThreadingTimer
    {
        void Change(TimeSpan dueTime, TimeSpan period);
        void Change(int dueTime, int period);
        event System.Threading.TimerCallback CallBack;
    }
}
