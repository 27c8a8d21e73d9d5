using System;
using System.IO;

namespace DravoTec.WebForms.Annotation
{
    /// <summary>
    /// The copied selection as it goes through the clipboard: the bytes the binary writer
    /// produced, handed back as a stream for the binary reader.
    /// </summary>
    [Serializable]
    internal sealed class ClipboardPayload
    {
        private readonly byte[] data;

        internal ClipboardPayload(MemoryStream stream)
        {
            data = stream.ToArray();
        }

        internal Stream Get()
        {
            return new MemoryStream(data, false);
        }
    }
}
