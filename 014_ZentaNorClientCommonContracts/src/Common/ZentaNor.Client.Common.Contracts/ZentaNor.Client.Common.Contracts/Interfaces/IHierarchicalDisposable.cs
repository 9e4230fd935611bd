/*
 * A disposable that exposes a container of resources to release.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IHierarchicalDisposable : IDisposable
{
    IResourceContainer ResourcesToRelease { get; }
}
