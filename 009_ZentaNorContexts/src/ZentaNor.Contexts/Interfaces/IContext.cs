/*
 * A disposable context holding named values of any type, read singly by name or copied as a
 * dictionary.
 */
using System;
using System.Collections.Concurrent;

namespace ZentaNor.Contexts.Interfaces
{
    public interface IContext : IDisposable
    {
        void SetProperty<T>(string name, T value);
        T GetProperty<T>(string name);
        ConcurrentDictionary<string, object> GetProperties();
    }
}
