/*
 * Sequential layout: a 4-byte tag, a 4-byte pad, then the 8-byte value.
 */
namespace ZentaNor.Client.OutlookAddIn
{
	internal struct SPropValue
	{
		public uint ulPropTag;

		public uint dwAlignPad;

		public long Value;
	}
}
