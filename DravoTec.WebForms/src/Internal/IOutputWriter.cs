/*
 * Sets out the parts of a pluggable output pipeline for a server control. OutputInfoFlags and
 * OutputWriterFlags are bit sets in which several names share one value. IOutputWriter describes a
 * single output format by MIME type and file extension, and it can link to a NextWriter. A writer
 * receives its host Control through InitInstance, wraps its output in StartStream and EndStream,
 * and supplies the painting surface through CreateGraphics.
 */
using System;
using System.IO;
using System.Web.UI;

namespace DravoTec.WebForms.Internal
{
	[Flags]
	public enum OutputInfoFlags
	{
		None		= 0,
		Map			= 1,
		Post		= 2,
		Design		= 4,
		NoNative	= 8,
		Paint		= 16,
		Failed		= 32, 
		UseClientLoader = 64,
		EmbeddedData = 128,
		Postback = 256,
		Interactive = 512,
		AXCompat = 1024,
		// Names the chart's output code uses.
		DesignMode = Design,
		ImageMap = Map,
		GenerateImageMap = Map,
		ClientLoader = UseClientLoader,
		/// <summary>
		/// ChainNext and the values after it start above AXCompat (1024), so they do not collide
		/// with the eleven bits from Map to AXCompat.
		/// </summary>
		ChainNext = 0x800,
		ClientStateGeneration = 0x1000,
		DisableClientControl = 0x2000,
		Enhancing = 0x4000,
		GenerateContextMenu = 0x8000,
		InlineOutput = 0x10000,
		PaintAfterState = 0x20000,
		ScriptOutput = 0x40000,
		StateWritten = 0x80000,
		// Output for a server file rather than a page.
		ServerMode = 0x100000,
	}

	/// <summary>
	/// Aliases share bits: Supports_1bitTransparency has the same value as Image, so testing one
	/// flag also tests the other.
	/// </summary>
	[Flags]
	public enum OutputWriterFlags
	{
		MoveStream			= 0x01,
		Paint				= 0x02,
		Image				= 0x04,
		Native				= 0x08,
		Stateless			= 0x10,
		AdvancedDIB			= 0x20,
		Enhancer			= 0x40,
		OwnStream			= 0x80,
		MemStream			= 0x100,
		BuiltIn				= 0x200,
		ImageOwner			= 0x400,
		CacheStart			= 0x800,
		CacheEnd			= 0x1000,
		NoStream			= 0x2000,
		Active				= 0x4000,
		Cloneable			= 0x8000,
		Interactive			= 0x10000,
		// Names the chart's output code uses.
		None = 0,
		ImageOutput = Image,
		MemoryOutput = MemStream,
		OwnGraphics = Paint,
		SeparateStream = OwnStream,
		SharedStream = MoveStream,
		SupportsInteractive = Interactive,
		BufferOutput = 0x20000,
		ClientOnly = 0x40000,
		Data = 0x80000,
		EmbedState = 0x100000,
		ImageMapOnly = 0x200000,
		InResizableEnvir = 0x400000,
		// What the bitmap writers report: they give an image, paint it on graphics of their own
		// and encode it natively.
		Supports_1bitTransparency = Image,
		Supports_8bitTransparency = Paint,
		Supports_24bitColor = Native,
		Transparent1Bit = 0x4000000,
		UseDataUrls = 0x8000000,
		Wrapped = 0x10000000,
	}

	/// <summary>
	/// A text sink handed to writers beside the binary stream; StartStream and EndStream name it
	/// outputTag, and CreateGraphics names it outputMap.
	/// </summary>
	public interface OutputText
	{
		void Write(string s);
		void Write(string s, params object[] args);
		void WriteLine(string s);
		void WriteLine(string s, params object[] args);
		void Flush();
	}

	public interface IOutputWriter 
	{
		OutputWriterFlags Flags{get;}
		string Mime{get;}
		string FileExtension{get;}
		/// <summary>
		/// NextWriter is settable, so writers can be linked one after another into a chain.
		/// </summary>
		IOutputWriter NextWriter{get; set;}
		string Type{get;}
		string ScriptSufix{get;}

		void InitInstance(Control host);
		void StartStream(Stream stream, OutputText outputTag, OutputInfo info);
		void EndStream(Stream stream, OutputText outputTag, OutputInfo info);
		void OnPreRender();
		IGraphicsEx CreateGraphics(OutputText outputMap, OutputInfo info);
		IOutputWriter Clone();
	}
}
