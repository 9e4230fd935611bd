/*
 * A method attribute whose display name is looked up by resource key in the project's resource
 * table each time DisplayName is read, instead of being fixed at construction.
 */
using System;
using System.ComponentModel;
using ZentaNor.LDService.SyncService.Properties;

namespace ZentaNor.LDService.SyncService.Jobs
{
    [AttributeUsage(AttributeTargets.Method)]
    public class DisplayNameResourceAttribute : DisplayNameAttribute
    {
        private readonly string resourceName;

        public DisplayNameResourceAttribute(string resourceName)
        {
            this.resourceName = resourceName;
        }

        public override string DisplayName => Resource.ResourceManager.GetString(resourceName);
    }
}
