/*
 * Defines a serializable SystemException subtype with only a parameterless and a message
 * constructor.
 */
using System;

namespace com.pelberix.ezIntegrator
{

	[Serializable]
	public class ezIntegCommunicationException : SystemException
	{
		public ezIntegCommunicationException() : base()
		{
		}

		public ezIntegCommunicationException(string message) : base(message)
		{
		}
	}
}
