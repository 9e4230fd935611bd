// The REST engine's resources (Visual Studio's Resources.resx, written out as a plain class): the hosts set the culture of its texts.
using System.Globalization;

namespace ZentaNor.Rest.Infrastructure.Properties
{
    public static class Resources
    {
        public static CultureInfo Culture { get; set; }
    }
}
