using System;

namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// Single-bit flags; combine with |, e.g. Reference | Collection = 6.
	/// </summary>
	[Flags]
	public enum ObjFlags
	{
		None			= 0,
		PrefixName		= 1,
		Reference		= 2,
		Collection		= 4,
		NoCode			= 8,
		NoName			= 16,
		Array			= 32,
		External		= 64,
		NoType			= 128,
		Reuse			= 256,
		ItemType		= 512,
		NoChildType		= 1024
	};

	/// <summary>
	/// Bit 8 is not assigned; Java is 16.
	/// </summary>
	[Flags]
	public enum PersFlags
	{
		KeepOldValues	= 1,
		User			= 2,
		FullName		= 4,
		Java			= 16,
	};

	/// <summary>
	/// One interface serves both saving and loading: each Serialize call writes the ref value or
	/// reads into it.
	/// </summary>
	public interface IPersistBase : IDisposable
	{
		/// <summary>
		/// The default value lets a value equal to it be left out on save and supplied on load.
		/// </summary>
		bool Serialize(string propertyName, ref bool b, bool defaultValue);
		bool Serialize(string propertyName, ref short n, short defaultValue);
		bool Serialize(string propertyName, ref int n, int defaultValue);
		bool Serialize(string propertyName, ref double d, double defaultValue);
		bool Serialize(string propertyName, ref float f, float defaultValue);
		/// <summary>
		/// Strings, colours, fonts, images and points take no default value.
		/// </summary>
		bool Serialize(string propertyName, ref string s);
		bool Serialize(string propertyName, ref System.Drawing.Color color);
		bool Serialize(string propertyName, ref System.Drawing.Font font);
		bool Serialize(string propertyName, ref System.Drawing.Image image);
		bool Serialize(string propertyName, ref System.Drawing.Point point);

		/// <summary>
		/// Enums go by value and come back as the result instead of through ref.
		/// </summary>
		System.Enum Serialize(string propertyName, System.Enum obj, System.Enum defaultValue);
		/// <summary>
		/// Generic object path; typeName and flags describe how the object is stored.
		/// </summary>
		Object Serialize(string propertyName, Object obj, string typeName, ObjFlags flags);

		PersFlags Flags{get; set;}
		int FileContents{get;set;}
		int FileVersion{get;set;}

		System.Globalization.CultureInfo Culture{get; set;}
		System.EventHandler CreateObjectDelegate{get; set;}

		/// <summary>
		/// Call Start before any Serialize; signature names the stored format.
		/// </summary>
		bool Start(object objMain, string signature, PersFlags flagsInit);

		bool CanSerialize(string propertyName);
		/// <summary>
		/// Every successful OpenElement needs a matching CloseElement so nesting stays balanced.
		/// </summary>
		bool OpenElement(string name);
		void CloseElement();
	}

	public interface IPersistable 
	{
		/// <summary>
		/// saving picks the direction, so one method both writes and reads an object.
		/// </summary>
		void Serialize(bool saving, IPersistBase pers);
	};
}
