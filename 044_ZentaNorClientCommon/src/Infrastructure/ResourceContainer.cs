/*
 * Tracks disposable resources through weak references and disposes those still alive when the
 * container itself is disposed. Holding only weak references means the container does not keep a
 * resource from being garbage collected; a collected resource is simply skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
   public class ResourceContainer : IResourceContainer
   {
      protected readonly List<WeakReference<IDisposable>> ResourcesToRelease = new List<WeakReference<IDisposable>>();

      public void Dispose()
      {
         foreach (var resourceReference in ResourcesToRelease)
         {
            // Entries whose target has been collected are passed over without error.
            if (resourceReference.TryGetTarget(out IDisposable resource) && resource != null)
            {
               resource.Dispose();
            }
         }

         // Clearing after disposal means a second Dispose call does nothing.
         ResourcesToRelease.Clear();
      }

      public void AddResource(IDisposable resource)
      {
         ResourcesToRelease.Add(new WeakReference<IDisposable>(resource));
      }

      public void AddResource<TDisposable>(IEnumerable<TDisposable> resources) where TDisposable : IDisposable
      {
         ResourcesToRelease.AddRange(resources.Select(resource => new WeakReference<IDisposable>(resource)));
      }

      public void RemoveResource(IDisposable resource)
      {
         var foundResource = ResourcesToRelease
            .FirstOrDefault(resourceReference => resourceReference.TryGetTarget(out var target) && target.Equals(resource));

         if (foundResource != null)
         {
            ResourcesToRelease.Remove(foundResource);
         }
      }
   }
}
