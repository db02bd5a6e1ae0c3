using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace DesktopSystemsManagement.SoftwareDistribution
{
	/// <summary>
	/// Class designed to simplify writing and reading of XML-based serialized objects.  Note that
	///		to do deserialization on an Object, an XmlSerializer instance must be passed containing
	///		the class types of any of the Objects selected that need to be implemented during deserialization.
	///		This is mainly if you have more than one class type that gets brought into
	///		the serialization tree.
	/// </summary>
	public class XmlSerialization
	{
		/// <summary>
		/// Shared by all threads and never emptied. Every access goes through the lock in
		/// GetSerializer, since Dictionary is not safe for concurrent writes.
		/// </summary>
		private static Dictionary<string, XmlSerializer> _serializers = new Dictionary<string, XmlSerializer> ();

		/// <summary>
		/// A serializer made with extra types builds a new assembly each time, so one is kept for each
		/// type and set of extra types
		/// </summary>
		private static XmlSerializer GetSerializer (Type objectType, Type[] extraTypes)
		{
			// For type T with extra types U and V the key is T's name, then "|" and U's name, then
			// "|" and V's name. Order counts, so {U,V} and {V,U} build two serializers. A null
			// entry in extraTypes throws NullReferenceException here.
			string key = objectType.AssemblyQualifiedName;
			foreach (Type t in extraTypes)
				key += "|" + t.AssemblyQualifiedName;
			// The lookup and the insert share one lock, so two threads cannot both build a
			// serializer for the same key. The build itself runs under the lock, so other callers
			// wait for it.
			lock (_serializers)
			{
				XmlSerializer ser;
				if (!_serializers.TryGetValue (key, out ser))
					_serializers[key] = ser = new XmlSerializer (objectType, extraTypes);
				return ser;
			}
		}

		#region Public Methods for File-Based Serialization
		/// <summary>
		/// Static method to deserialize an object of the type specified from an XML string
		/// </summary>
		/// <param name="objectType">Type of the class object being serialized</param>
		/// <param name="extraTypes">Any additional types that need to get loaded for the deserialization</param>
		/// <param name="file">File path to the XML file</param>
		/// <returns>Return the deserialized object instance</returns>
		public static object ReadXmlFileToObject (Type objectType, Type[] extraTypes, string file)
		{
			//If the extra types are null
			XmlSerializer ser;
			// Null or empty extraTypes use the single-type constructor, whose generated assembly
			// the framework reuses on its own, so only the extra-types case needs the cache.
			// Passing null on to GetSerializer would throw.
			if (extraTypes == null || extraTypes.Length == 0)
				ser = new XmlSerializer (objectType);
			else
				ser = GetSerializer (objectType, extraTypes);
				
			FileStream stream = new FileStream(@file, FileMode.Open, FileAccess.Read, FileShare.Read);
			try
			{
				object deserialized_object = ser.Deserialize (stream);
				stream.Close ();
				return deserialized_object;
			}
			catch (Exception ex)
			{
				stream.Close ();
				throw ex;
			}
		}

		/// <summary>
		/// Static method to serialize an object to an XML string
		/// </summary>
		/// <param name="obj">Any serializable object</param>
		/// <param name="objectType">Type of the class object being serialized</param>
		/// <param name="extraTypes">Any additional types that need to get loaded for the serialization</param>
		/// <param name="file">File path to the XML file</param>
		/// <returns>void</returns>
		public static void WriteObjectToXmlFile (object obj, Type objectType, Type[] extraTypes, string file)
		{
			//If the extra types are null
			XmlSerializer ser;
			// Same null-or-empty rule as in ReadXmlFileToObject.
			if (extraTypes == null || extraTypes.Length == 0)
				ser = new XmlSerializer (objectType);
			else
				ser = GetSerializer (objectType, extraTypes);
				
			// FileMode.Create truncates any existing file before writing. FileShare.Read lets
			// readers open it meanwhile, so they can see a partly written document.
			FileStream stream = new FileStream(@file, FileMode.Create, FileAccess.Write, FileShare.Read);
			try
			{
				ser.Serialize (stream, obj);
				stream.Close ();
			}
			catch (Exception ex)
			{
				stream.Close ();
				throw ex;
			}
		}

		/// <summary>
		/// Static method to deserialize an object of the type specified from an Encrypted XML string;
		///		designed to protect delicate XML data with simple encryption scheme
		/// </summary>
		/// <param name="objectType">Type of the class object being serialized</param>
		/// <param name="extraTypes">Any additional types that need to get loaded for the deserialization</param>
		/// <param name="file">File path to the XML file</param>
		/// <param name="key">Encryption key</param>
		/// <param name="iv">Encryption initialization vector (iv)</param>
		/// <returns>Return the deserialized object instance</returns>
		public static object ReadEncryptedXmlFileToObject (Type objectType, Type[] extraTypes, string file, string key, string iv)
		{
			//If the extra types are null
			XmlSerializer ser;
			if (extraTypes == null || extraTypes.Length == 0
				)
				ser = new XmlSerializer (objectType);
			else
				ser = GetSerializer (objectType, extraTypes);

				
			//Parse the key and IV into arrays
			System.Text.ASCIIEncoding encoding = new ASCIIEncoding();
			byte[] Key = encoding.GetBytes (key);
			byte[] IV = encoding.GetBytes (iv);
			RijndaelManaged myRijndael = new RijndaelManaged ();
			// Must use the same key and IV as WriteObjectToEncryptedXmlFile. A key or IV of the
			// wrong length throws here, before the file is opened.
			ICryptoTransform transform = myRijndael.CreateDecryptor (Key, IV);
			//Open the file stream once the key and IV are taken, so a bad one leaves no file open
			FileStream stream = new FileStream(@file, FileMode.Open, FileAccess.Read, FileShare.Read);
			CryptoStream decryptionStream = new CryptoStream (stream, transform, CryptoStreamMode.Read);
			try
			{
				object deserialized_object = ser.Deserialize (decryptionStream);
				// Closing the CryptoStream also closes the file stream under it.
				decryptionStream.Close ();
				return deserialized_object;
			}
			catch (Exception ex)
			{
				decryptionStream.Close ();
				throw ex;
			}
		}

		/// <summary>
		/// Static method to serialize an object to an Encrypted XML string;
		///		designed to protect delicate XML data with simple encryption scheme
		/// </summary>
		/// <param name="obj">Any serializable object</param>
		/// <param name="objectType">Type of the class object being serialized</param>
		/// <param name="extraTypes">Any additional types that need to get loaded for the serialization</param>
		/// <param name="file">File path to the XML file</param>
		/// <param name="key">Encryption key</param>
		/// <param name="iv">Encryption initialization vector (iv)</param>
		/// <returns>void</returns>
		public static void WriteObjectToEncryptedXmlFile (object obj, Type objectType, Type[] extraTypes, string file, string key, string iv)
		{
			//If the extra types are null
			XmlSerializer ser;
			if (extraTypes == null || extraTypes.Length == 0)
				ser = new XmlSerializer (objectType);
			else
				ser = GetSerializer (objectType, extraTypes);

				
			//Parse the key and IV into arrays
			System.Text.ASCIIEncoding encoding = new ASCIIEncoding ();
			byte[] Key = encoding.GetBytes (key);
			byte[] IV = encoding.GetBytes (iv);
			RijndaelManaged myRijndael = new RijndaelManaged ();
			ICryptoTransform transform = myRijndael.CreateEncryptor (Key, IV);
			//Open the file stream once the key and IV are taken, so a bad one neither empties the file nor leaves it open
			FileStream stream = new FileStream (@file, FileMode.Create, FileAccess.Write, FileShare.Read);
			CryptoStream encryptionStream = new CryptoStream (stream, transform, CryptoStreamMode.Write);
			try
			{
				ser.Serialize (encryptionStream, obj);			
				// Closing the CryptoStream writes the final PKCS7-padded block and closes the
				// file. Without it the file ends short of the last block and cannot be decrypted.
				encryptionStream.Close ();
			}
			catch (Exception ex)
			{
				encryptionStream.Close ();
				throw ex;
			}
		}
		#endregion
		
		#region Public Methods for String-Based Serialization
		/// <summary>
		/// Static method to deserialize an object of the type specified from an XML string
		/// </summary>
		/// <param name="objectType">Type of the class object being serialized</param>
		/// <param name="extraTypes">Any additional types that need to get loaded for the deserialization</param>
		/// <param name="xmlData">Xml string for serialization</param>
		/// <returns>Return the deserialized object instance</returns>
		public static object ReadXmlStringToObject (Type objectType, Type[] extraTypes, string xmlData)
		{
			//If the extra types are null
			XmlSerializer ser;
			if (extraTypes == null || extraTypes.Length == 0)
				ser = new XmlSerializer (objectType);
			else
				ser = GetSerializer (objectType, extraTypes);

			//Create a string reader
			StringReader reader = new StringReader (xmlData);
			try
			{
				//Deerialize the instance
				object deserialized_object = ser.Deserialize (reader);
				
				//Close the StringReader
				reader.Close ();
				
				return deserialized_object;
			}
			catch (Exception ex)
			{
				//Close the StringReader
				reader.Close ();
			
				throw ex;
			}
		}

		/// <summary>
		/// Static method to deserialize an object of the type specified from an XML string
		/// </summary>
		/// <param name="objectType">Type of the class object being serialized</param>
		/// <param name="extraTypes">Any additional types that need to get loaded for the deserialization</param>
		/// <param name="xmlData">Xml one-dimesnional byte array for serialization</param>
		/// <returns>Return the deserialized object instance</returns>
		public static object ReadXmlByteArrayToObject (Type objectType, Type[] extraTypes, byte[] xmlData)
		{
			// The bytes are decoded as UTF-8 into a string first, so any encoding named in the XML
			// declaration plays no part in decoding.
			return ReadXmlStringToObject (objectType, extraTypes, Encoding.UTF8.GetString (xmlData));
		}

		/// <summary>
		/// Static method to serialize an object to an XML string
		/// </summary>
		/// <param name="obj">Any serializable object</param>
		/// <param name="objectType">Type of the class object being serialized</param>
		/// <param name="extraTypes">Any additional types that need to get loaded for the serialization</param>
		/// <returns>Return the serialized XML string</returns>
		public static string WriteObjectToXmlString (object obj, Type objectType, Type[] extraTypes)
		{
			//If the extra types are null, init as the serialized class type
			XmlSerializer ser;
			if (extraTypes == null || extraTypes.Length == 0)
				ser = new XmlSerializer (objectType);
			else
				ser = GetSerializer (objectType, extraTypes);

			//Create an instance of the StringWriter to write the string
			StringWriter writer = new StringWriter ();
			try
			{
				//Serialize the object into the string
				ser.Serialize (writer, obj);

				//Get the text out of the XML string and store into a separate instance
				string serialized_text = writer.GetStringBuilder ().ToString ();			

				//Close the StringWriter
				writer.Close ();
			
				return serialized_text;
			}
			catch (Exception ex)
			{
				//Close the StringWriter
				writer.Close ();
			
				throw ex;
			}
		}

		/// <summary>
		/// Static method to serialize an object to an XML one-dimesnional byte array
		/// </summary>
		/// <param name="obj">Any serializable object</param>
		/// <param name="objectType">Type of the class object being serialized</param>
		/// <param name="extraTypes">Any additional types that need to get loaded for the serialization</param>
		/// <returns>Return the serialized XML byte array</returns>
		public static byte[] WriteObjectToXmlByteArray (object obj, Type objectType, Type[] extraTypes)
		{
			// A StringWriter gives a declaration naming utf-16, yet the bytes here are UTF-8.
			// ReadXmlByteArrayToObject decodes through a string, so the two still round-trip with
			// each other.
			return Encoding.UTF8.GetBytes (XmlSerialization.WriteObjectToXmlString (obj, objectType, extraTypes));
		}

		/// <summary>
		/// Static method to deserialize an object of the type specified from an Encrypted XML string;
		///		designed to protect delicate XML data with simple encryption scheme
		/// </summary>
		/// <param name="objectType">Type of the class object being serialized</param>
		/// <param name="extraTypes">Any additional types that need to get loaded for the deserialization</param>
		/// <param name="xmlData">Xml one-dimesnional byte array for serialization</param>
		/// <param name="key">Encryption key</param>
		/// <param name="iv">Encryption initialization vector (iv)</param>
		/// <returns>Return the deserialized object instance</returns>
		public static object ReadEncryptedXmlByteArrayToObject (Type objectType, Type[] extraTypes, byte[] xmlData, string key, string iv)
		{
			//If the extra types are null, init as the serialized class type
			XmlSerializer ser;
			// Same null-or-empty rule as in ReadXmlFileToObject.
			if (extraTypes == null || extraTypes.Length == 0) 
				ser = new XmlSerializer (objectType);
			else 
				ser = GetSerializer (objectType, extraTypes);
		
			//Create a new memory stream to read data from
			System.Text.ASCIIEncoding encoding = new ASCIIEncoding ();
			// Wraps xmlData as it is. The bytes must be output of
			// WriteObjectToEncryptedXmlByteArray made with the same key and IV, not plain XML.
			MemoryStream input_stream = new MemoryStream (xmlData);

			//Parse the key and IV into arrays
			byte[] Key = encoding.GetBytes (key);
			byte[] IV = encoding.GetBytes (iv);
			RijndaelManaged myRijndael = new RijndaelManaged ();
			// A key or IV of the wrong length throws CryptographicException here, before anything
			// is read.
			CryptoStream decryptionStream = new CryptoStream (input_stream, myRijndael.CreateDecryptor (Key, IV), CryptoStreamMode.Read);
			try
			{
				object deserialized_object = ser.Deserialize (decryptionStream);
				decryptionStream.Close ();
				return deserialized_object;
			}
			catch (Exception ex)
			{
				decryptionStream.Close ();
				throw ex;
			}
		}

		/// <summary>
		/// Static method to serialize an object to an Encrypted XML byte array;
		///		designed to protect delicate XML data with simple encryption scheme
		/// </summary>
		/// <param name="obj">Any serializable object</param>
		/// <param name="objectType">Type of the class object being serialized</param>
		/// <param name="extraTypes">Any additional types that need to get loaded for the serialization</param>
		/// <param name="key">Encryption key</param>
		/// <param name="iv">Encryption initialization vector (iv)</param>
		/// <returns>Return the serialized, encrypted XML byte array</returns>
		public static byte[] WriteObjectToEncryptedXmlByteArray (object obj, Type objectType, Type[] extraTypes, string key, string iv)
		{
			//If the extra types are null, init as the serialized class type
			XmlSerializer ser;
			if (extraTypes == null || extraTypes.Length == 0) 
				ser = new XmlSerializer (objectType);
			else 
				ser = GetSerializer (objectType, extraTypes);

			//Create a new memory stream to write data to
			System.Text.ASCIIEncoding encoding = new ASCIIEncoding ();
			MemoryStream output_stream = new MemoryStream ();

			//Parse the key and IV into arrays
			byte[] Key = encoding.GetBytes (key);
			byte[] IV = encoding.GetBytes (iv);
			RijndaelManaged myRijndael = new RijndaelManaged ();
			// The output is the UTF-8 XML rounded up to a whole 16-byte block; 1000 bytes become
			// 1008.
			CryptoStream encryptionStream = new CryptoStream (output_stream, myRijndael.CreateEncryptor (Key, IV), CryptoStreamMode.Write);
			try
			{
				//Serialize the data into the output
				ser.Serialize (encryptionStream, obj);
				// Close writes the final padded block and closes output_stream. ToArray still
				// returns the bytes of a closed MemoryStream, so it must come after Close, not
				// before.
				encryptionStream.Close ();
			
				//Take the encrypted bytes out of the memory stream
				byte[] serialized_data = output_stream.ToArray ();

				//Return the final data
				return serialized_data;
			}
			catch (Exception ex)
			{
				encryptionStream.Close ();
				throw ex;
			}
		}
		#endregion
	}
}
