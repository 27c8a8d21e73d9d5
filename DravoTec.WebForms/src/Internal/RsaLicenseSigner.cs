/*
 * Wraps an RSA provider that signs and verifies license data with SHA-1, loading keys from XML
 * text or a file, or creating a new key pair. Data and signatures travel as Base64 strings.
 * SignToBase64 can put the encoded data and a CRLF before the signature, which is the layout
 * LicenseHelper splits before it calls VerifySignature. VerifySignature reports failures through
 * its error argument rather than by throwing.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Globalization;

namespace DravoTec.WebForms.Internal
	{
	internal sealed class RsaLicenseSigner : IDisposable
		{
		private const string Marker = "__##brateto__";
		private RSACryptoServiceProvider rsa;

		private static RSACryptoServiceProvider CreateProvider ()
			{
			CspParameters parameters = new CspParameters ();
			parameters.KeyContainerName = KeyContainerName;
			parameters.Flags = CspProviderFlags.UseMachineKeyStore;
			RSACryptoServiceProvider rcs;
			// UseMachineKeyStore decides which construction is tried first, the named
			// machine-store container or a default provider. The other one is the fallback, and
			// the method returns null if both throw.
			if (UseMachineKeyStore)
				{
				try
					{
					rcs = new RSACryptoServiceProvider (parameters);
					}
				catch
					{
					try
						{
						rcs = new RSACryptoServiceProvider ();
						}
					catch
						{
						return null;
						}
					}
				}
			else
				{
				try
					{
					rcs = new RSACryptoServiceProvider ();
					}
				catch
					{
					try
						{
						rcs = new RSACryptoServiceProvider (parameters);
						}
					catch
						{
						return null;
						}
					}
				}
			try
				{
				// Asks that the key not be kept in the container after use. A failure here is
				// ignored, and the provider is still returned.
				rcs.PersistKeyInCsp = false;
				}
			catch {}
			return rcs;
			}

		private static string ReadFile (string path)
			{
			StreamReader file = File.OpenText (path);
			string s = file.ReadToEnd ();
			file.Close ();
			return s;
			}

		private static RSACryptoServiceProvider FromXml (string xml)
			{
			RSACryptoServiceProvider provider = CreateProvider ();
			try
				{
				// Any failure to parse the key XML yields null instead of an exception, and a null
				// from CreateProvider also ends here as null.
				provider.FromXmlString (xml);
				return provider;
				}
			catch
				{
				return null;
				}
			}

		private static RSACryptoServiceProvider LoadFromFile (string path)
			{
			string s = ReadFile (path);
			return FromXml (s);
			}

		private static void WriteKeys (RSACryptoServiceProvider provider, string publicKeyPath,
			string privateKeyPath)
			{
			StreamWriter file = File.CreateText (publicKeyPath);
			// The public file gets only the public parameters, while the private file gets the
			// full key pair.
			file.Write (provider.ToXmlString (false));
			file.Close ();
			file = File.CreateText (privateKeyPath);
			file.Write (provider.ToXmlString (true));
			file.Close ();
			}

		public void Dispose ()
			{
			if (rsa != null)
				{
				rsa.Clear ();
				rsa = null;
				}
			}

		public RsaLicenseSigner ()
			{
			rsa = CreateProvider ();
			}

		public RsaLicenseSigner (string path)
			{
			rsa = LoadFromFile (path);
			}

		public RsaLicenseSigner (string xml, int unused)
			{
			rsa = FromXml (xml);
			}

		public void SaveKeys (string publicKeyPath, string privateKeyPath)
			{
			WriteKeys (rsa, publicKeyPath, privateKeyPath);
			}

		public string SignToBase64 (byte[] data, bool includeData)
			{
			SHA1CryptoServiceProvider sha1 = new
				SHA1CryptoServiceProvider ();
			byte[] signature = rsa.SignData (data, sha1);
			StringWriter sw = new StringWriter (CultureInfo.CurrentCulture);
			string s = Convert.ToBase64String (signature);
			// With includeData the output is "base64(data)\r\nbase64(signature)"; otherwise it is
			// the signature alone.
			if (includeData) 
				{
				string s0 = Convert.ToBase64String (data);
				sw.Write (s0);
				sw.Write ("\r\n");
				}
			sw.Write (s);
			sw.Close ();
			sha1.Clear ();
			return sw.ToString ();
			}

		public string SignStream (Stream stream, bool includeData)
			{
			int length = (int)stream.Length;
			byte[] bytes = new byte[length];
			stream.Position = 0;
			// Rewinds to position 0 and signs the contents of the stream, sized by its Length.
			stream.Read (bytes, 0, length);
			return SignToBase64 (bytes, includeData);
			}

		public bool VerifySignature (string data64, string signature64, ref ElementFlags error)
			{
			byte[] data, signature;
			try
				{
				// Invalid Base64 in either string gives Option33. Failure to create the hasher
				// gives Option34, a mismatched signature gives Option37, and an exception during
				// verification gives Option36. With no key loaded, the result is false and error
				// is left unchanged.
				data = Convert.FromBase64String (data64);
				signature = Convert.FromBase64String (signature64);
				}
			catch
				{
				error = ElementFlags.Option33;
				return false;
				}
			SHA1CryptoServiceProvider sha1;
			try
				{
				sha1 = new SHA1CryptoServiceProvider ();
				}
			catch
				{
				error = ElementFlags.Option34;
				return false;
				}
			bool result = false;
			if (rsa != null)
				{
				try
					{
					byte[] rgbHash = sha1.ComputeHash (data);
					// Checks the hash computed here under the SHA-1 algorithm identifier, which
					// matches how SignData produced the signature.
					bool b0 = rsa.VerifyHash (rgbHash, "1.3.14.3.2.26", signature);
					if (b0)
						result = true;
					else
						error = ElementFlags.Option37;
					}
				catch
					{
					error = ElementFlags.Option36;
					}
				}
			sha1.Clear ();
			return result;
			}

		internal static string KeyContainerName = "SysaVo_DravoTec";
		internal static bool UseMachineKeyStore = true;
		}
	}
