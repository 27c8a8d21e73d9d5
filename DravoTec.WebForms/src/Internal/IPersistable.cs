/*
 * Sets out a two-way persistence contract. An IPersistable object has one Serialize method that,
 * depending on the saving flag, works through an IPersistBase store. The store's value overloads
 * take each field by ref, so the same call can write the value out or set it from storage.
 * ObjFlags and PersFlags are bit sets that tune objects and the store, and several of their names
 * alias one value.
 */
using System;

namespace DravoTec.WebForms.Internal
{
	[Flags]
	public enum ObjFlags : long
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
		NoChildType		= 1024,
		// Names the chart's persistence code uses, one bit each.
		Default = None,
		/// <summary>
		/// AbsentWhenDefault (0x800) starts right after NoChildType (1024), and each name after it
		/// doubles the one before, up to ExtractHint.
		/// </summary>
		AbsentWhenDefault = 0x800L,
		Adornment = 0x1000L,
		AlwaysRead = 0x2000L,
		Any = 0x4000L,
		Construct = 0x8000L,
		Creatable = 0x10000L,
		CreateIfNull = 0x20000L,
		CreateInstance = 0x40000L,
		DesignOnly = 0x80000L,
		DoNotInstantiate = 0x100000L,
		DontClearChildren = 0x200000L,
		DontTypeCheck = 0x400000L,
		Dynamic = 0x800000L,
		ForceDynamic = 0x1000000L,
		Index = 0x2000000L,
		Indexes = 0x4000000L,
		Inline = 0x8000000L,
		IsPersistableArray = 0x10000000L,
		Item = 0x20000000L,
		ItemTypes = 0x40000000L,
		Items = 0x80000000L,
		KeepInstance = 0x100000000L,
		LeaveEmpty = 0x200000000L,
		Long = 0x400000000L,
		MemberShared = 0x800000000L,
		MoveUp = 0x1000000000L,
		NoElement = 0x2000000000L,
		NoItemType = 0x4000000000L,
		OnlyAttributes = 0x8000000000L,
		Persist = 0x10000000000L,
		Polymorphic = 0x20000000000L,
		R = 0x40000000000L,
		ReferenceOnly = 0x80000000000L,
		Store = 0x100000000000L,
		StoreType = 0x200000000000L,
		StrongTypedPoints = 0x400000000000L,
		Top = 0x800000000000L,
		TrustMemberInfo = 0x1000000000000L,
		U = 0x2000000000000L,
		UseExisting = 0x4000000000000L,
		Vector1Dim = 0x8000000000000L,
		Verify = 0x10000000000000L,
		Weak = 0x20000000000000L,
		WriteOmitEmpty = 0x40000000000000L,
		XmlSerializeAsArray = 0x80000000000000L,
		Source = 0x100000000000000L,
		AllowNull = 0x200000000000000L,
		UseDefaults = 0x400000000000000L,
		Point = 0x800000000000000L,
		IfDifferent = 0x1000000000000000L,
		ForceBuild = 0x2000000000000000L,
		ExtractHint = 0x4000000000000000L,
	};

	[Flags]
	public enum PersFlags
	{
		KeepOldValues	= 1,
		User			= 2,
		FullName		= 4,
		Java			= 16,
		// Names the chart's persistence code uses. 2 marks a data-binding (named, bit by bit) store; 0x20-0x80 come from the chart's saved state.
		None = 0,
		IsDataBinding = User,
		FullAssemblyName = FullName,
		Culture = 0x100,
		Elements = 0x200,
		KeepAllSeries = 0x400,
		Loading = 0x800,
		Pickled = 0x1000,
		ReadOnly = 0x2000,
		Sharing = 0x4000,
		Silent = 0x8000,
		Strict = 0x10000,
		StrongTrustedExtensions = 0x20000,
		U = 0x40000,
		// A loading store that keeps the caller's strings (the stand-in for a missing configuration).
		VerboseValues = Loading,
		WithoutTypes = 0x100000,
		Designer = 0x200000,
		Size = 0x400000,
		Localized = 0x800000,
		Comment = 0x1000000,
		// Set by the writers that produce .NET binary and VML output.
		NetWriter = 0x2000000,
		WritingVML = 0x4000000,
		// Stores that keep several properties under one element, and stores without documentation elements.
		MultiProperty = 0x8000000,
		NoDocStuff = 0x10000000,
		// A store kept in the page's view state.
		SaveToPageView = 0x20000000,
	};

	public interface IPersistBase : IDisposable
	{
		/// <summary>
		/// Only the bool and numeric overloads take a defaultValue; the string, Color, Font, Image
		/// and Point overloads take none.
		/// </summary>
		bool Serialize(string propertyName, ref bool b, bool defaultValue);
		bool Serialize(string propertyName, ref short n, short defaultValue);
		bool Serialize(string propertyName, ref int n, int defaultValue);
		bool Serialize(string propertyName, ref double d, double defaultValue);
		bool Serialize(string propertyName, ref float f, float defaultValue);
		bool Serialize(string propertyName, ref string s);
		bool Serialize(string propertyName, ref System.Drawing.Color color);
		bool Serialize(string propertyName, ref System.Drawing.Font font);
		bool Serialize(string propertyName, ref System.Drawing.Image image);
		bool Serialize(string propertyName, ref System.Drawing.Point point);

		/// <summary>
		/// Enums and objects come back as the return value rather than through ref, and the object
		/// overload also takes a type name and ObjFlags.
		/// </summary>
		System.Enum Serialize(string propertyName, System.Enum obj, System.Enum defaultValue);
		Object Serialize(string propertyName, Object obj, string typeName, ObjFlags flags);

		PersFlags Flags{get; set;}
		int FileContents{get;set;}
		int FileVersion{get;set;}

		System.Globalization.CultureInfo Culture{get; set;}
		/// <summary>
		/// This is a plain EventHandler, so any handler must take the sender and EventArgs
		/// signature.
		/// </summary>
		System.EventHandler CreateObjectDelegate{get; set;}

		/// <summary>
		/// Start takes the main object, a signature string and the initial PersFlags, and reports
		/// through its bool whether it succeeded.
		/// </summary>
		bool Start(object objMain, string signature, PersFlags flagsInit);

		bool CanSerialize(string propertyName);
		/// <summary>
		/// OpenElement reports success as a bool while CloseElement returns nothing, so each open
		/// that succeeds needs exactly one close.
		/// </summary>
		bool OpenElement(string name);
		void CloseElement();
	}

	public interface IPersistable 
	{
		/// <summary>
		/// A single method serves both directions: saving is true to write into pers and false to
		/// read from it.
		/// </summary>
		void Serialize(bool saving, IPersistBase pers);
	};
}
