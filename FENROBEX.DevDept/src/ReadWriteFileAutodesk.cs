using System.IO;
using devDept.Eyeshot;
using devDept.Eyeshot.Translators;

namespace FENROBEX.DevDept
{
    /// <summary>
    /// Hands out the Eyeshot work units that read and write the AutoCAD drawings (DWG/DXF) of the electrical
    /// diagrams, and releases the AutoCAD reader when the client exits. One instance for the process.
    /// </summary>
    public sealed class ReadWriteFileAutodesk
    {
        /// <summary>
        /// The folder beside the client's executable that holds the drawings shipped with it (EmptyDrawing.DXF).
        /// </summary>
        public const string COMPANY_NAME = "FENROBEX";

        private ReadWriteFileAutodesk()
        {
        }

        public static ReadWriteFileAutodesk Instance { get; } = new ReadWriteFileAutodesk();

        public ReadFileAsync GetReadAutodesk(string fileName)
        {
            return new ReadAutodesk(fileName);
        }

        public ReadFileAsync GetReadAutodesk(Stream stream)
        {
            return new ReadAutodesk(stream);
        }

        public WriteFileAsync GetWriteAutodesk(Stream stream, Model model)
        {
            return new WriteAutodesk(new WriteAutodeskParams(model), stream);
        }

        public void OnApplicationExit()
        {
            ReadAutodesk.OnApplicationExit();
        }
    }
}
