/*
 * Marker attribute for methods. It carries no data and is not inherited by overrides.
 */
using System;

namespace ZentaNor.Client.Common.Contracts
{
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	public class ExecuteOffline : Attribute
	{
	}
}
