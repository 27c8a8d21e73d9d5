/*
 * Helpers for license checks: an assembly's public key token as hex, the token of the code that
 * called a type's constructor, named resource lookup, and verification of a signed license string.
 * ValidateLicense splits the string at its first CRLF into data and signature, verifies them
 * against a public key XML resource through RsaLicenseSigner, and retries with a second key
 * resource only after an Option37 failure. GetResource returns null until SetResourceSet supplies
 * a resource set.
 */
using System;
using System.Text;
using System.Reflection;
using System.Security;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using DravoTec.WebForms;

namespace DravoTec.WebForms.Internal
	{
	internal struct LicenseHelper
		{

		internal const string LineBreak = "\r\n";
		internal static bool IsJavaEdition = false;
		private static ResourceSet resourceSet;

		internal static string GetPublicKeyToken (Assembly assembly)
			{
			if (assembly == null)
				return null;
			try
				{
				AssemblyName name = assembly.GetName ();
				byte[] token = name.GetPublicKeyToken ();
				if (token == null)
					return null;
				StringBuilder sb = new StringBuilder (token.Length);
				// Writes two lowercase hex digits per byte, so bytes 0x0A and 0xFF give "0aff".
				for (int i = 0; i < token.Length; i++)
					{
					sb.Append(token[i].ToString ("x2", CultureInfo.InvariantCulture));
					}
				return sb.ToString ();
				}
			catch (SecurityException)
				{
				// Used when the assembly name cannot be read: it takes the text after
				// "PublicKeyToken=" (15 characters) up to the next comma or the end of the string.
				string fullName = assembly.FullName;
				int start = fullName.IndexOf ("PublicKeyToken=");
				if (start == -1)
					return null;
				start += 15;
				int end = fullName.IndexOf (',', start);
				if (end == -1)
					end = fullName.Length;
				return fullName.Substring (start, end - start);
				}
			}

		internal static string GetCallerLicenseKey (Type type, string key)
			{
			StackTrace st = new StackTrace ();
			int i = 0;
			while (i < st.FrameCount)
				{
				MethodBase method = st.GetFrame (i).GetMethod ();
				// On finding a constructor of type, the frames from that constructor's assembly
				// are skipped, so the search continues with the first caller from another
				// assembly.
				if (method.DeclaringType.Equals (type) && method.IsConstructor)
					{
					// skip the frames of the assembly that holds the constructor
					Assembly ownAssembly = method.DeclaringType.Assembly;
					i++;
					while (i < st.FrameCount && st.GetFrame (i).GetMethod ().DeclaringType.Assembly == ownAssembly)
						i++;
					while (i < st.FrameCount)
						{
						Assembly assembly = st.GetFrame (i).GetMethod ().DeclaringType.Assembly;
						string s = GetPublicKeyToken (assembly);
						// When key is null, the first such frame decides, and the result is null
						// if that frame is unsigned. When a key is given, unsigned or non-matching
						// frames are passed over until a token equals key.
						if (s == null)
							{
							if (key == null)
								return null;
							}
						else if (key == null || key == s)
							return s;
						i++;
						}
					}
				i++;
				}
			return null;
			}

		public static RuntimeLicense CreateLicense (LicenseContext context, Type type, object instance, 
			bool allowExceptions, LicenseProvider provider)
			{
			LicenseUsageMode usageMode = LicenseUsageMode.Runtime;
			if (context != null)
				usageMode = context.UsageMode;
			ElementFlags error = 0;
			IResourceLookup loader = (IResourceLookup)provider;
			string license = loader.LookupString (type, null, ref error);
			// A missing license still yields a license object, which carries the lookup's error
			// code. A license that is found is saved into the context at design time.
			if (license == null)
				return new RuntimeLicense (type, license, true, error);
			RuntimeLicense result = new RuntimeLicense (type, license, true, 0);
			if (context != null && usageMode == LicenseUsageMode.Designtime)
				context.SetSavedLicenseKey (type, license);
			return result;
			}

		public static void SetResourceSet (ResourceSet resources)
			{
			resourceSet = resources;
			}

		public static object GetResource (string name)
			{
			if (resourceSet == null)
				return null;
			return resourceSet.GetObject (name);
			}

		public static string GetResourceName (Type type, string name)
			{
			string key;
			if (type == null)
				key = name;
			else
				{
				// With exactly one ProductLicenseAttribute the key is namespace.licenseKey.name.
				// Otherwise it is FullName.name, and a null type uses name alone.
				object[] attributes = type.GetCustomAttributes (typeof (ProductLicenseAttribute), true);
				if (attributes != null && attributes.Length == 1)
					{
					ProductLicenseAttribute attribute = (ProductLicenseAttribute)attributes[0];
					key = type.Namespace + "." + attribute.GetLicenseKey () + "." + name;
					}
				else
					key = type.FullName + "." + name;
				}
			return (string)GetResource (key);
			}

		private static bool VerifyWithKey (string keyXml, string data, string signature, ref ElementFlags error)
			{
			RsaLicenseSigner signer = new RsaLicenseSigner (keyXml, 0);
			bool valid = signer.VerifySignature (data, signature, ref error);
			signer.Dispose ();
			return valid;
			}

		internal static bool VerifyLicenseFile (string keyXml, string license, out string data, ref ElementFlags error)
			{
			string signature;
			SplitLicense (license, out data, out signature);
			return VerifyWithKey (keyXml, data, signature, ref error);
			}

		internal static bool ValidateLicense (Type type, string license, out string data, 
			out bool alternate, ref ElementFlags error)
			{
			alternate = false;
			string signature;
			SplitLicense (license, out data, out signature);
			if (signature == null)
				{
				error = ElementFlags.Option32;
				return false;
				}
			string resourceName = IsJavaEdition ? "LicenseJava.xml" : "License.xml";
			bool value = VerifyWithKey (GetResourceName (type, resourceName), data, signature, ref error);
			if (value)
				return value;
			// Any failure other than Option37 is returned at once. On Option37 the error is
			// cleared, and alternate marks that the second key decided the result.
			if (error != ElementFlags.Option37)
				return value;
			error = 0;
			alternate = true;
			value = VerifyWithKey (GetResourceName ((Type)null, "SysaVo.AlternateLicense.xml"), data, signature, ref error);
			return value;
			}

		private static void SplitLicense (string license, out string data, out string signature)
			{
			// Only the first CRLF splits the string: "A\r\nB\r\nC" gives data "A" and signature
			// "B\r\nC". A string with no CRLF gives a null signature.
			int i = license.IndexOf ("\r\n");
			data = (i < 0) ? license : license.Substring (0, i);
			if (i < 0) 
				signature = null;
			else
				signature = license.Substring (i + 2);
			}
		}
	}
