using System;
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Extensions
{
	/// <summary>
	///     Ties a resource (or each of several) to the life of its owner: the owner releases it when it is disposed.
	/// </summary>
	public static class DisposableExtensions
	{
		public static T DisposeWith<T>(this T resource, IHierarchicalDisposable disposable) where T : IDisposable
		{
			disposable.ResourcesToRelease.AddResource(resource);
			return resource;
		}

		public static IEnumerable<T> DisposeWith<T>(this IEnumerable<T> resources, IHierarchicalDisposable disposable) where T : IDisposable
		{
			disposable.ResourcesToRelease.AddResource(resources);
			return resources;
		}
	}
}
