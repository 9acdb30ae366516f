/*
 * Defines a serializable SystemException subtype with parameterless and message constructors.
 */
using System;

namespace com.pelberix.ezIntegrator
{

	[Serializable]
	public class ezIntegInternalException : SystemException
	{
		public ezIntegInternalException() : base()
		{
		}

		public ezIntegInternalException(string message) : base(message)
		{
		}
	}
}
