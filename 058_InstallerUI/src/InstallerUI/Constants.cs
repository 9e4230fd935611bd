using System;

namespace ZentaNor.LDService.InstallerUI
{
    public static class Constants
    {
        /// <summary>The dates a filter may name: those the service's database (datetime2) and the calendar hold.</summary>
        public static readonly DateTime MinDate = new DateTime(1753, 1, 1);

        public static readonly DateTime MaxDate = new DateTime(9999, 12, 31);
    }
}
