/*
 * Hands the shared SimpleInjector container to the Nancy dashboard bootstrapper, and lists its
 * modules by building a throwaway instance with no container.
 */
using System.Collections.Generic;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Dashboard;
using Nancy.Bootstrapper;
using SimpleInjector;

namespace ZentaNor.LDService.SyncService
{
	public class DashboardBootstrapper : Bootstrapper
	{
		public DashboardBootstrapper(Container container)
		{
			Container = container;
		}

		internal static IEnumerable<ModuleRegistration> GetModules() => (new DashboardBootstrapper(null)).Modules;
	}
}
