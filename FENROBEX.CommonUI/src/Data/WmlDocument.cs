/*
 * Keeps a Word document as an in-memory byte array with an optional file name. The constructors
 * load the bytes from a file, copy a given array, or deep-copy another instance.
 * GetWordprocessingDocument opens an editable package over a separate stream copy, so edits made
 * through it do not change DocumentByteArray. Save and SaveAs write the stored bytes back to disk.
 */
using DocumentFormat.OpenXml.Packaging;
using System.IO;
namespace FENROBEX.CommonUI.Data
{
	/// <summary>
	/// this class use for convert each mlXMLDocument to wordprossecing Document part
	/// </summary>
	public class WmlDocument
	{
		public string FileName { get; set; }
		public byte[] DocumentByteArray { get; set; }
		public WordprocessingDocument GetWordprocessingDocument()
		{
			// The stream is expandable and is not disposed here. It has to outlive the returned
			// package, which reads and writes through it.
			MemoryStream mem = new MemoryStream();
			mem.Write(
				DocumentByteArray,
				0,
				DocumentByteArray.Length);
			return WordprocessingDocument.Open(mem, true);
		}
		public WmlDocument(WmlDocument original)
		{
			// A deep copy keeps the two instances from sharing one buffer.
			DocumentByteArray =
				new byte[original.DocumentByteArray.Length];
			System.Array.Copy(original.DocumentByteArray, DocumentByteArray,
				original.DocumentByteArray.Length);
			FileName = original.FileName;
		}
		public WmlDocument(string fileName)
		{
			FileName = fileName;
			DocumentByteArray = System.IO.File.ReadAllBytes(fileName);
		}
		/// <summary>
		/// convert byte to wordprosessing document
		/// </summary>
		/// <param name="byteArray"> converted byte</param>
		public WmlDocument(byte[] byteArray)
		{
			DocumentByteArray = new byte[byteArray.Length];
			System.Array.Copy(byteArray, DocumentByteArray,
				byteArray.Length);
			FileName = null;
		}
		public void SaveAs(string fileName)
		{
			File.WriteAllBytes(fileName, DocumentByteArray);
		}
		public void Save()
		{
			if (FileName == null)
			{
				// FileName is null after construction from a byte array, or after copying an
				// instance that had none.
				throw new OpenXmlPowerToolsException(
					"Attempting to Save a document that has no file name.  Use SaveAs instead.");
			}
			File.WriteAllBytes(FileName, DocumentByteArray);
		}
	}
}
