/*
 * Marker attribute for methods only; it holds no data and is not inherited.
 */
using System;

namespace ZentaNor.Client.Common.Helpers
{
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	public class ExecuteOffline : Attribute
	{
	}
}
