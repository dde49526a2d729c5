using System;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Reflection;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// Checks an object's invariant for postconditions: the methods the class marks with
	/// [ContractInvariantMethod] are run, and the invariant holds when none of them fails.
	/// </summary>
	public static class Invariant
	{
		/// <summary>
		/// Runs the invariant methods of the object's class and its base classes.
		/// </summary>
		/// <param name="oObject">The object to check.</param>
		/// <returns>True when every invariant method runs without failing.</returns>
		public static bool Holds(object oObject)
		{
			if (oObject == null)
			{
				return false;
			}
			for (Type oType = oObject.GetType(); oType != null; oType = oType.BaseType)
			{
				foreach (MethodInfo oMethod in oType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.GetParameters().Length == 0 && m.IsDefined(typeof(ContractInvariantMethodAttribute), false)))
				{
					try
					{
						oMethod.Invoke(oObject, null);
					}
					catch (TargetInvocationException)
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}
