/*
 * Bit flags that combine with |; for example, Key | Value gives 5.
 */
using System;

namespace ZentaNor.Client.OutlookAddIn
{
	[Flags]
	public enum RegChangeNotifyFilter
	{
		Key = 1,
		Attribute = 2,
		Value = 4,
		Security = 8
	}
}
