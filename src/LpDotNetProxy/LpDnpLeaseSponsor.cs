/*
 * Sponsor that renews a remoting lease by five minutes each time the lease asks.
 */
using System;
using System.Runtime.Remoting.Lifetime;

namespace LpDotNetProxy
{
	public class LpDnpLeaseSponsor: MarshalByRefObject, ISponsor
	{
		#region Public Overrides
		public TimeSpan Renewal(ILease lease)
		{
			return System.TimeSpan.FromMinutes(5);
		}
		#endregion
	}
}
