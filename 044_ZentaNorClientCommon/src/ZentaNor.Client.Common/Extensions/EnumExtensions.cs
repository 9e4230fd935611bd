using System;
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.Client.Common.Extensions
{
	/// <summary>
	///     Defines extension methods for Enum types
	/// </summary>
	public static class EnumExtensions
	{
		public static IEnumerable<Enum> GetFlags(this Enum input)
		{
			// Returns every defined member whose bits are all set in input. A zero-valued member
			// is always included, since HasFlag(0) is true.
			return Enum.GetValues(input.GetType()).OfType<Enum>().Where(input.HasFlag);
		}
	}
}
