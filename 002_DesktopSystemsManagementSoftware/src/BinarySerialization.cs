using System;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace DesktopSystemsManagement.SoftwareDistribution
{
	/// <summary>
	/// BinarySerialization class designed to serialize an object instance into a file or a byte array
	/// </summary>
	public class BinarySerialization
	{
		#region Public Methods
		/// <summary>
		/// Serialize object instance to a file
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="file"></param>
		public static void WriteObjectToFile (object obj, string file)
		{
			//Create a BinaryFormatter instance and a FileStream instance
			BinaryFormatter binary_output = new BinaryFormatter ();
			// FileMode.Create truncates any existing file at once, so if Serialize throws, the
			// file keeps only what was written so far. FileShare.None keeps other readers out
			// until Close.
			FileStream stream = new FileStream (file, FileMode.Create, FileAccess.Write, FileShare.None);
			try
			{
				//Set the assembly format to ignore version-info in serialization/deserialization process
				binary_output.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;

				//Perform the serialization
				binary_output.Serialize (stream, obj);
			}
			finally
			{
				//Close the Stream instance
				stream.Close ();
			}
		}

		/// <summary>
		/// Serialize Encrypted object instance to a file
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="file"></param>
		/// <param name="key"></param>
		/// <param name="iv"></param>
		public static void WriteObjectToEncryptedFile (object obj, string file, string key, string iv)
		{
			//Create a BinaryFormatter instance
			BinaryFormatter binary_output = new BinaryFormatter ();

			//Set the assembly format to ignore version-info in serialization/deserialization process
			binary_output.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
			
			//Parse the key and IV into arrays
			byte[] Key = System.Text.Encoding.ASCII.GetBytes (key);
			// ASCII gives one byte per character and turns non-ASCII characters into '?'. The key
			// must come to 16, 24 or 32 bytes and the IV to 16, the default block size; a
			// 16-character key string makes a 128-bit key.
			byte[] IV = System.Text.Encoding.ASCII.GetBytes (iv);
			RijndaelManaged myRijndael = new RijndaelManaged ();
			// A key or IV of the wrong length throws CryptographicException here, before any file
			// is touched. The default mode is CBC with PKCS7 padding, and the readers use the same
			// defaults, so they must stay alike.
			ICryptoTransform transform = myRijndael.CreateEncryptor (Key, IV);
			//Open the file stream once the key and IV are taken, so a bad one neither empties the file nor leaves it open
			FileStream stream = new FileStream (file, FileMode.Create, FileAccess.Write, FileShare.None);
			CryptoStream encryptionStream = new CryptoStream (stream, transform, CryptoStreamMode.Write);

			try
			{
				//Perform the serialization
				binary_output.Serialize (encryptionStream, obj);
				// Closing the CryptoStream writes the last padded block. Output is rounded up to a
				// whole 16-byte block, so 100 plain bytes become 112, and 96 also become 112. This
				// Close also closes the file stream, so the next Close has nothing left to do.
				encryptionStream.Close ();
				stream.Close ();
			}
			catch (Exception ex)
			{
				encryptionStream.Close ();
				stream.Close ();
				throw ex;
			}
		}
		
		/// <summary>
		/// Deerialize object instance from a file
		/// </summary>
		/// <param name="file"></param>
		public static object ReadFileToObject (string file)
		{
			//Create a BinaryFormatter instance and a FileStream instance
			BinaryFormatter binary_input = new BinaryFormatter ();
			// FileShare.Read lets other readers open the file at the same time but keeps writers
			// out while deserializing. A missing file throws here.
			FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
			
			//Set the assembly format to ignore version-info in serialization/deserialization process
			binary_input.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;

			object obj;
			try
			{
				//Perform the deserialization
				obj = binary_input.Deserialize (stream);
			}
			finally
			{
				//Close the Stream instance
				stream.Close ();
			}

			return obj;
		}
		
		/// <summary>
		/// Deerialize encrypetd object instance from a file
		/// </summary>
		/// <param name="file"></param>
		/// <param name="key"></param>
		/// <param name="iv"></param>
		public static object ReadEncryptedFileToObject (string file, string key, string iv)
		{
			//Create a BinaryFormatter instance
			BinaryFormatter binary_input = new BinaryFormatter ();
			
			//Set the assembly format to ignore version-info in serialization/deserialization process
			binary_input.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;

			//Parse the key and IV into arrays
			byte[] Key = System.Text.Encoding.ASCII.GetBytes (key);
			byte[] IV = System.Text.Encoding.ASCII.GetBytes (iv);
			RijndaelManaged myRijndael = new RijndaelManaged ();
			// The key, IV and defaults must match the ones the writer used. A key or IV of the
			// wrong length throws here, before the file is opened.
			ICryptoTransform transform = myRijndael.CreateDecryptor (Key, IV);
			//Open the file stream once the key and IV are taken, so a bad one leaves no file open
			FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
			CryptoStream decryptionStream = new CryptoStream (stream, transform, CryptoStreamMode.Read);

			object obj;
			try
			{
				//Perform the deserialization
				obj = binary_input.Deserialize (decryptionStream);
			}
			finally
			{
				//Close the Stream instance
				stream.Close ();
			}

			return obj;
		}
	
		/// <summary>
		/// Serialize object instance to a byte array
		/// </summary>
		/// <param name="obj"></param>
		public static byte[] WriteObjectToByteArray (object obj)
		{
			//Declare a variable to contain the returned object instance
			byte[] return_bytes;
			
			//Create a BinaryFormatter instance and a MemoryStream instance 
			//	(can't just serialize into the byte array for some reason - possibly because it's indeterminate size?)
			BinaryFormatter binary_output = new BinaryFormatter ();
			// Serialize needs a growable stream because the size is not known beforehand; ToArray
			// copies out only the bytes written.
			MemoryStream serializing_stream = new MemoryStream ();
			try
			{
				//Set the assembly format to ignore version-info in serialization/deserialization process
				binary_output.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
			
				//Perform the serialization
				binary_output.Serialize (serializing_stream, obj);
				
				//Put the finished string into the return array
				return_bytes = serializing_stream.ToArray ();
			}
			finally
			{
				//Close the Stream instance
				serializing_stream.Close ();
			}
			
			//Return the array
			return return_bytes;
		}
		
		/// <summary>
		/// Deserialize object instance from a byte array
		/// </summary>
		/// <param name="data"></param>
		public static object ReadByteArrayToObject (byte[] data)
		{
			//Create a BinaryFormatter instance and a MemoryStream instance 
			//	(can't just serialize into the byte array for some reason - possibly because it's indeterminate size?)
			BinaryFormatter binary_input = new BinaryFormatter ();
			// Wraps the given array as a fixed-size stream; a null array throws
			// ArgumentNullException here.
			MemoryStream deserializing_stream = new MemoryStream (data);
			try
			{
				//Set the assembly format to ignore version-info in serialization/deserialization process
				binary_input.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
			
				//Perform the deserialization, and return the instance
				return binary_input.Deserialize (deserializing_stream);
			}
			finally
			{
				//Close the Stream instance
				deserializing_stream.Close ();
			}
		}

		/// <summary>
		/// Encrypted serialization of object instance to a byte array
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="key"></param>
		/// <param name="iv"></param>
		public static byte[] WriteObjectToEncryptedByteArray (object obj, string key, string iv)
		{
			//Declare a variable to contain the returned object instance
			byte[] serialized_encrypted_bytes;
			
			//Create a BinaryFormatter instance and a MemoryStream instance 
			//	(can't just serialize into the byte array for some reason - possibly because it's indeterminate size?)
			BinaryFormatter binary_output = new BinaryFormatter ();
			MemoryStream serializing_stream = new MemoryStream ();
			
			//Set the assembly format to ignore version-info in serialization/deserialization process
			binary_output.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;

			//Parse the key and IV into arrays
			byte[] Key = System.Text.Encoding.ASCII.GetBytes (key);
			byte[] IV = System.Text.Encoding.ASCII.GetBytes (iv);
			RijndaelManaged myRijndael = new RijndaelManaged ();
			CryptoStream encryptionStream = new CryptoStream (serializing_stream, myRijndael.CreateEncryptor (Key, IV), CryptoStreamMode.Write);

			try
			{
				//Perform the serialization
				binary_output.Serialize (encryptionStream, obj);
				// Close, not Flush, is what writes the final padded block, so it must come before
				// ToArray. It also closes serializing_stream, and MemoryStream.ToArray still
				// returns the bytes after Close.
				encryptionStream.Close ();
				
				//Put the finished string and obj into the return array
				serialized_encrypted_bytes = serializing_stream.ToArray ();
			}
			catch (Exception ex)
			{
				encryptionStream.Close ();
				throw ex;
			}
			finally
			{
				//Close the Stream instance
				serializing_stream.Close ();
			}
			
			//Return the array
			return serialized_encrypted_bytes;
		}
		
		/// <summary>
		/// Encrypted deserialization of object instance from a byte array
		/// </summary>
		/// <param name="data"></param>
		/// <param name="key"></param>
		/// <param name="iv"></param>
		public static object ReadEncryptedByteArrayToObject (byte[] data, string key, string iv)
		{
			//Create a BinaryFormatter instance and a MemoryStream instance 
			//	(can't just serialize into the byte array for some reason - possibly because it's indeterminate size?)
			BinaryFormatter binary_input = new BinaryFormatter ();
			MemoryStream deserializing_stream = new MemoryStream (data);
			
			//Set the assembly format to ignore version-info in serialization/deserialization process
			binary_input.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;

			//Parse the key and IV into arrays
			byte[] Key = System.Text.Encoding.ASCII.GetBytes (key);
			byte[] IV = System.Text.Encoding.ASCII.GetBytes (iv);
			RijndaelManaged myRijndael = new RijndaelManaged ();
			CryptoStream decryptionStream = new CryptoStream (deserializing_stream, myRijndael.CreateDecryptor (Key, IV), CryptoStreamMode.Read);

			try
			{
				//Perform the deserialization, and return the instance
				return binary_input.Deserialize (decryptionStream);
			}
			finally
			{
				//Close the Stream instance
				decryptionStream.Close ();
				// Closing the CryptoStream has already closed this stream; a second Close does
				// nothing.
				deserializing_stream.Close ();
			}
		}
		#endregion
	}
}
