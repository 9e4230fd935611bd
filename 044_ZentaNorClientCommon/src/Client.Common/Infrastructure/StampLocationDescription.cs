/*
 * Immutable pairing of a caption string with a StampLocation value, both set only through the
 * constructor.
 */
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class StampLocationDescription
    {
        public StampLocationDescription(string caption, StampLocation location)
        {
            Caption = caption;
            Location = location;
        }

        public string Caption { get; private set; }

        public StampLocation Location { get; private set; }
    }
}
