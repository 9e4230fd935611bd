/*
 * Explicit values 14 to 16, so the default value 0 matches no member.
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
	public enum OfficeVersions
	{
		Office2010 = 14,
		Office2013 = 15,
		Office2016 = 16
	}
}
