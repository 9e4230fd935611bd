/*
 * Disposable container that accepts IDisposable resources singly or as a sequence and allows one
 * to be removed.
 */
using System;
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IResourceContainer : IDisposable
    {
        void AddResource(IDisposable resource);

        void AddResource<TDisposable>(IEnumerable<TDisposable> resources) where TDisposable : IDisposable;

        void RemoveResource(IDisposable resource);
    }
}
