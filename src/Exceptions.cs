using System;
using System.Runtime.Serialization;

namespace SteamQuery
{
	/// <summary>
	/// Exception thrown if an error occurs while querying/connecting to a server.
	/// </summary>
	[Serializable]
	public class ServerQueryException : Exception
	{
		public ServerQueryException() : base()
		{}

		public ServerQueryException(string message) : base(message)
		{}

		public ServerQueryException(string message, Exception innerException)
			: base(message, innerException)
		{}

		/// <summary>
		/// The runtime calls this constructor when deserializing; without it a serialized instance
		/// cannot be rebuilt.
		/// </summary>
		protected ServerQueryException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{}
	}

	/// <summary>
	/// Exception thrown when an error occurs parsing server response data
	/// </summary>
	[Serializable]
	public class ServerInfoException : Exception
	{
		/// <summary>
		/// This type does not derive from ServerQueryException, so catching query failures does not
		/// catch parse failures.
		/// </summary>
		public ServerInfoException() : base()
		{}

		public ServerInfoException(string message) : base(message)
		{}

		public ServerInfoException(string message, Exception innerException) : base(message, innerException)
		{}

		/// <summary>
		/// Needed for deserialization while the class is marked Serializable.
		/// </summary>
		protected ServerInfoException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}
}
