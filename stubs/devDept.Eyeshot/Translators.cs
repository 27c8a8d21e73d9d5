// Stand-in for devDept Eyeshot's file translators (a commercial CAD library, not served by any registry here): the
// work units that read and write AutoCAD drawings (DWG/DXF). There is no CAD engine here: a reader takes the drawing's
// bytes and yields no entities, a writer writes nothing, so the client's code around them runs.
using System.IO;

namespace devDept.Eyeshot
{
    public abstract class WorkUnit
    {
        protected internal abstract void DoWork();
    }

    public class WorkCompletedEventArgs : System.EventArgs
    {
        public WorkCompletedEventArgs(WorkUnit workUnit)
        {
            WorkUnit = workUnit;
        }

        public WorkUnit WorkUnit { get; }
    }
}

namespace devDept.Eyeshot.Translators
{
    public abstract class ReadFileAsync : WorkUnit
    {
        /// <summary>
        /// The entities read from the drawing (none: no CAD reader here).
        /// </summary>
        public Entities.Entity[] Entities { get; protected set; } = new Entities.Entity[0];

        public Block[] Blocks { get; protected set; } = new Block[0];

        public Layer[] Layers { get; protected set; } = new Layer[0];

        /// <summary>
        /// Adds what was read to the model.
        /// </summary>
        public void AddToScene(Model model, string layerName = null)
        {
            model.Layers.AddRange(Layers);
            model.Blocks.AddRange(Blocks);
            foreach (var entity in Entities)
            {
                if (layerName != null)
                    entity.LayerName = layerName;
                model.Entities.Add(entity);
            }
        }
    }

    public class ReadAutodesk : ReadFileAsync
    {
        private readonly string _fileName;
        private readonly Stream _stream;

        public ReadAutodesk(string fileName)
        {
            _fileName = fileName;
        }

        public ReadAutodesk(Stream stream)
        {
            _stream = stream;
        }

        /// <summary>
        /// Releases what the AutoCAD reader holds for the process; nothing is held here.
        /// </summary>
        public static void OnApplicationExit()
        {
        }

        protected internal override void DoWork()
        {
            // reads the drawing through (a missing file fails here as it would in the real reader)
            if (_stream == null)
                File.ReadAllBytes(_fileName);
        }
    }

    public abstract class WriteFileAsync : WorkUnit
    {
    }

    public class WriteAutodeskParams
    {
        public WriteAutodeskParams(Model model)
        {
            Model = model;
        }

        public Model Model { get; }
    }

    public class WriteAutodesk : WriteFileAsync
    {
        public WriteAutodesk(WriteAutodeskParams parameters, Stream stream)
        {
            Parameters = parameters;
            Stream = stream;
        }

        public WriteAutodeskParams Parameters { get; }

        public Stream Stream { get; }

        protected internal override void DoWork()
        {
        }
    }
}
