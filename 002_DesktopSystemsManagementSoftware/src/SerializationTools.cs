using System;
using System.Security.Cryptography;

namespace DesktopSystemsManagement.SoftwareDistribution
{
	/// <summary>
	/// Summary description for SerializationTools.
	/// </summary>
	public class SerializationTools
	{
		/// <summary>
		/// Static function to simplify creating a Type[] object, to pass into arguments for Serialization/Deserialization
		/// </summary>
		/// <param name="types"></param>
		/// <returns></returns>
		public static Type[] ReturnTypeArray (params Type[] types)
		{
			// No arguments give an empty array; a single null argument comes back as null.
			return types;
		}
	}
}
