/*
 * Brings together helpers for chart images. A polygon clipper cuts a point list down to a
 * rectangle, one edge at a time. ImageSettings holds image size and option flags, and asks its
 * ambient owner to recalculate layout when size or flags change. A write-only stream filter drops
 * gAMA and cHRM chunks from a PNG byte stream until image data starts. LabelCollection can map
 * indices through the ambient's data, and an inert label collection answers every query with
 * nothing. ImageSettings and LabelCollection get their ambient through
 * IRequiresAmbient.SetAmbient, and their indexers and layout calls skip it while it is null.
 */
using System;
using System.Collections.Generic;

namespace DravoTec.WebForms {
    /// <summary>
    /// Sutherland–Hodgman style clipping: each pass keeps the part of the polygon on the inside of
    /// one rectangle edge.
    /// </summary>
    internal static class PolygonClipper {
        /// <summary>
        /// Clips against Top, Bottom, Left and Right in turn, and each pass's output is the next
        /// pass's input. An empty array comes back unchanged, and a polygon wholly outside ends as
        /// an empty array. Points lying on the Right or Bottom line count as inside.
        /// </summary>
        public static System.Drawing.Point[] ClipToRectangle(System.Drawing.Point[] points, System.Drawing.Rectangle bounds) {
            points = ClipAgainstEdge(points, bounds, OutCode.Top);
            points = ClipAgainstEdge(points, bounds, OutCode.Bottom);
            points = ClipAgainstEdge(points, bounds, OutCode.Left);
            points = ClipAgainstEdge(points, bounds, OutCode.Right);
            return points;
        }

        /// <summary>
        /// Walks every polygon edge from the previous vertex to the current one, wrapping around.
        /// It emits surviving vertices and crossing points, so the result can have a different
        /// vertex count than the input.
        /// </summary>
        private static System.Drawing.Point[] ClipAgainstEdge(System.Drawing.Point[] points, System.Drawing.Rectangle bounds, OutCode edge) {
            List<System.Drawing.Point> list;
            System.Drawing.Point point;
            int i;
            System.Drawing.Point point2;
            OutCode code, code2;
            if (points.Length < 1) {
                return points;
            }
            list = new List<System.Drawing.Point>(points.Length);
            // Starting from the last vertex makes the first iteration handle the closing edge from
            // the last vertex to the first.
            point = points[points.Length - 1];
            for (i = 0; i < points.Length; i++) {
                point2 = points[i];
                // Masking with the edge keeps only this edge's side bit, so a nonzero AND of the
                // two codes means both ends are outside this edge and the segment is dropped.
                code = GetOutCode(point, bounds) & edge;
                code2 = GetOutCode(point2, bounds) & edge;
                if ((code & code2) == OutCode.None) {
                    if ((code | code2) == OutCode.None) {
                        // Both inside: only the start vertex is added. The end vertex is added
                        // later, when it becomes the start of the next edge.
                        list.Add(point);
                    } else {
                        // Entering: the outside start is moved onto the edge, and only that
                        // crossing point is emitted.
                        if (code != OutCode.None) {
                            MoveToEdge(ref point, point2, bounds, edge);
                            list.Add(point);
                        }

                        // Leaving: the inside start vertex is kept, followed by the crossing point
                        // on the edge.
                        if (code2 != OutCode.None) {
                            MoveToEdge(ref point2, point, bounds, edge);
                            list.Add(point);
                            list.Add(point2);
                        }
                    }
                }
                // Reloads the start from the array, because MoveToEdge may have rewritten point
                // through its ref parameter.
                point = points[i];
            }
            return list.ToArray();
        }

        /// <summary>
        /// Slides point along the line toward other until it lies on the given edge. It is only
        /// called when the two ends straddle that edge, so the divisor on the relevant axis is
        /// nonzero.
        /// </summary>
        private static void MoveToEdge(ref System.Drawing.Point point, System.Drawing.Point other, System.Drawing.Rectangle bounds, OutCode edge) {
            if ((edge & (OutCode.Left | OutCode.Right)) != 0) {
                // slope is the negated screen slope. Example for the left edge at x=0 with point
                // (-10,0) and other (10,20): slope=-1, intercept=-10, y=-(-1*0-10)=10, giving
                // (0,10).
                double slope = (double)(-other.Y + point.Y) / (double)(other.X - point.X);
                double intercept = -(point.X * slope + point.Y);
                int x;
                if ((edge & OutCode.Left) != 0) {
                    x = bounds.Left;
                } else {
                    x = bounds.Right;
                }

                // The cast truncates toward zero, so crossing points can be off by up to one
                // pixel.
                int y = -(int)(slope * x + intercept);
                point.Y = y;
                point.X = x;
            }

            if ((edge & (OutCode.Top | OutCode.Bottom)) != 0) {
                double slope2 = (double)(-other.Y + point.Y) / (double)(other.X - point.X);
                double intercept2 = point.X * slope2 + point.Y;
                int y2;
                if ((edge & OutCode.Top) != 0) {
                    y2 = bounds.Top;
                } else {
                    y2 = bounds.Bottom;
                }

                // A vertical segment keeps its X. Otherwise, for point (0,-10), other (10,10) and
                // top 0: slope2=-2, intercept2=-10, x2=(-10-0)/-2=5, giving (5,0).
                int x2 = other.X == point.X ? point.X : (int)((intercept2 - y2) / slope2);
                point.Y = y2;
                point.X = x2;
            }
        }

        /// <summary>
        /// Builds a bit mask of the sides of bounds that the point lies beyond. A point can be
        /// beyond two sides at once, such as Left|Top.
        /// </summary>
        private static OutCode GetOutCode(System.Drawing.Point point, System.Drawing.Rectangle bounds) {
            OutCode result = OutCode.None;
            if (point.X < bounds.Left) {
                result |= OutCode.Left;
            }

            if (point.X > bounds.Right) {
                result |= OutCode.Right;
            }

            if (point.Y < bounds.Top) {
                result |= OutCode.Top;
            }

            if (point.Y > bounds.Bottom) {
                result |= OutCode.Bottom;
            }

            return result;
        }

        /// <summary>
        /// Single-bit flags, so codes can be combined with | and tested with &amp;.
        /// </summary>
        private enum OutCode {
            None = 0,
            Bottom = 1,
            Top = 2,
            Right = 4,
            Left = 8
        }
    }

    /// <summary>
    /// Plain mutable record with no logic of its own; it only carries a shape together with its
    /// position, size, point lists, tag, paint host and origin.
    /// </summary>
    sealed class BufferedImageGraphics {
        public AreaShape Shape;

        public int Left;

        public int Top;

        public int Width;

        public int Height;

        public System.Drawing.Point[] Points;

        public System.Drawing.PointF[] PointsF;

        public object Tag;

        public DravoTec.WebForms.Internal.IPaintDCHost PaintHost;

        public System.Drawing.Point Origin;
    }

    /// <summary>
    /// Expandable in a property grid. Width and Height changes and the two flag options trigger a
    /// layout recalculation through the ambient; Quality, Sizeable, TagAttributes and ToolTips only
    /// store their value.
    /// </summary>
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public sealed class ImageSettings : DravoTec.WebForms.Internal.IRequiresAmbient, DravoTec.WebForms.Internal.IPersistable, DravoTec.WebForms.Internal.IImageSettings {
        private DravoTec.WebForms.Internal.IAmbientDisplay ambient;
        private int quality;
        private bool sizeable;

        private int width;

        private int height;

        private string tagAttributes;

        private ImageToolTipStyle toolTips;

        /// <summary>
        /// Bit s.b backs Interactive and bit s.c backs ExcludeMarkersFromMap.
        /// </summary>
        private s flags;

        /// <summary>
        /// Flags start as s.b, so Interactive is true and ExcludeMarkersFromMap false by default.
        /// </summary>
        public ImageSettings(DravoTec.WebForms.Internal.IAmbientDisplay ambient, int width, int height) {
            this.width = width;
            this.height = height;
            this.flags = s.b;
            this.toolTips = ImageToolTipStyle.AsTitle;
            this.ambient = ambient;
        }

        /// <summary>
        /// Default size is 375 by 250 with no ambient, so layout changes go nowhere until
        /// SetAmbient is called.
        /// </summary>
        public ImageSettings() : this(null, 375, 250) {
        }

        internal ImageSettings(DravoTec.WebForms.Internal.IAmbientDisplay ambient) : this(ambient, 375, 250) {
        }

        /// <summary>
        /// The defaults passed here match the constructor's defaults. Width and height are skipped
        /// when the persist flags include Size.
        /// </summary>
        void DravoTec.WebForms.Internal.IPersistable.Serialize(bool reading, DravoTec.WebForms.Internal.IPersistBase persist) {
            if ((persist.Flags & DravoTec.WebForms.Internal.PersFlags.Size) == 0) {
                persist.Serialize((string)null, ref width, 375);
                persist.Serialize((string)null, ref height, 250);
            }

            persist.Serialize((string)null, ref quality, 0);
            persist.Serialize((string)null, ref sizeable, false);
            persist.Serialize((string)null, ref tagAttributes);
            // Flags and ToolTips go through their properties, whose setters only assign the field
            // and do not recalculate layout.
            Flags = (s)persist.Serialize((string)null, Flags, s.b);
            ToolTips = (ImageToolTipStyle)persist.Serialize((string)null, ToolTips, ImageToolTipStyle.AsTitle);
        }

        void DravoTec.WebForms.Internal.IRequiresAmbient.SetAmbient(DravoTec.WebForms.Internal.IAmbient ambient) {
            this.ambient = (DravoTec.WebForms.Internal.IAmbientDisplay)ambient;
        }

        /// <summary>
        /// Clearing masks the bit out with its complement, so other flags stay intact.
        /// </summary>
        private void SetFlag(s flag, bool value) {
            if (value) {
                flags |= flag;
            } else {
                flags = (s)((int)flags & ~(int)flag);
            }
        }

        internal s Flags {
            get {
                return flags;
            }

            set {
                flags = value;
            }
        }

        /// <summary>
        /// A no-op while ambient is null.
        /// </summary>
        private void RecalcLayout() {
            if (ambient != null) {
                ambient.RecalcLayout();
            }
        }

        public override string ToString() {
            return "Image Settings";
        }

        [DravoTec.WebForms.Internal.EldevexDescriptionAttribute("ImageSettings.Quality"),
            System.ComponentModel.DefaultValue(0),
            System.ComponentModel.NotifyParentPropertyAttribute(true)]
        public int Quality {
            get {
                return quality;
            }

            set {
                this.quality = value;
            }
        }

        /// <summary>
        /// Hidden from the property grid and designer serialization, while Serialize still persists
        /// it unless the Size flag is set.
        /// </summary>
        [System.ComponentModel.Browsable(false),
            System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public int Width {
            get {
                return this.width;
            }

            set {
                this.width = value;
                this.RecalcLayout();
            }
        }

        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden),
            System.ComponentModel.Browsable(false)]
        public int Height {
            get {
                return this.height;
            }

            set {
                this.height = value;
                this.RecalcLayout();
            }
        }

        [System.ComponentModel.NotifyParentPropertyAttribute(true),
            DravoTec.WebForms.Internal.EldevexDescriptionAttribute("ImageSettings.Sizeable"),
            System.ComponentModel.DefaultValue(false)]
        public bool Sizeable {
            get {
                return this.sizeable;
            }

            set {
                this.sizeable = value;
            }
        }

        [DravoTec.WebForms.Internal.EldevexDescriptionAttribute("ImageSettings.TagAttributes"),
            System.ComponentModel.DefaultValue(null),
            System.ComponentModel.NotifyParentPropertyAttribute(true)]
        public string TagAttributes {
            get {
                return this.tagAttributes;
            }

            set {
                this.tagAttributes = value;
            }
        }

        [System.ComponentModel.DefaultValue(ImageToolTipStyle.AsTitle),
            System.ComponentModel.NotifyParentPropertyAttribute(true),
            DravoTec.WebForms.Internal.EldevexDescriptionAttribute("ImageSettings.TagAttributes")]
        public ImageToolTipStyle ToolTips {
            get {
                return this.toolTips;
            }

            set {
                this.toolTips = value;
            }
        }

        /// <summary>
        /// Reads bit s.b. Setting it recalculates layout even when the value does not change.
        /// </summary>
        [System.ComponentModel.DefaultValue(true),
            DravoTec.WebForms.Internal.EldevexDescriptionAttribute("ImageSettings.Interactive"),
            System.ComponentModel.NotifyParentPropertyAttribute(true)]
        public bool Interactive {
            get {
                return (flags & s.b) != 0;
            }
            set {
                SetFlag(s.b, value);
                RecalcLayout();
            }
        }

        [System.ComponentModel.DefaultValue(false),
            DravoTec.WebForms.Internal.EldevexDescriptionAttribute("ImageSettings.ExcludeMarkersFromMap"),
            System.ComponentModel.NotifyParentPropertyAttribute(true)]
        public bool ExcludeMarkersFromMap {
            get {
                return (flags & s.c) != 0;
            }
            set {
                SetFlag(s.c, value);
                RecalcLayout();
            }
        }
    }

    /// <summary>
    /// Write-only, non-seekable filter over a PNG-formatted stream. Bytes pass to inner except for
    /// gAMA and cHRM chunks, which are dropped until an IDAT chunk is seen; after that, everything
    /// is copied unchanged.
    /// </summary>
    sealed class StreamWrapper : System.IO.Stream {
        System.IO.Stream inner;
        long position;
        long length;
        /// <summary>
        /// Once set, all further writes bypass chunk parsing.
        /// </summary>
        bool dataReached;
        /// <summary>
        /// Bytes still expected from a leading block or a chunk that began in an earlier Write;
        /// copyPending says whether they are copied or dropped.
        /// </summary>
        int pending;
        bool copyPending;

        /// <summary>
        /// Length and position are taken from inner at construction. The first 8 bytes written pass
        /// through before any chunk header is parsed.
        /// </summary>
        public StreamWrapper(System.IO.Stream inner) {
            this.inner = inner;
            this.position = inner.Position;
            this.length = inner.Length;
            this.pending = 8;
            this.copyPending = true;
        }

        public override bool CanRead {
            get {
                return false;
            }
        }

        public override bool CanWrite {
            get {
                return true;
            }
        }

        public override bool CanSeek {
            get {
                return false;
            }
        }

        public override long Length {
            get {
                return length;
            }
        }

        public override long Position {
            get {
                return position;
            }

            // Forwards to inner, so this throws if inner cannot seek.
            set {
                position = value;
                inner.Position = value;
            }
        }

        public override int Read(byte[] buffer, int offset, int count) {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin) {
            throw new NotSupportedException();
        }

        public override void SetLength(long value) {
            throw new NotSupportedException();
        }

        public override void Flush() {
        }

        /// <summary>
        /// Reads a chunk header at offset: a big-endian 4-byte length and a 4-byte type. The whole
        /// chunk spans length plus 12 bytes (length, type and CRC). For example, a gAMA chunk with
        /// length 4 gives chunkSize 16 and returns false. The 8 header bytes must lie within
        /// buffer.
        /// </summary>
        public bool KeepChunk(byte[] buffer, int offset, out int chunkSize) {
            int len;
            byte type1, type2, type3, type4;
            len = (buffer[offset++] << 24) + (buffer[offset++] << 16) + (buffer[offset++] << 8) + buffer[offset++];
            chunkSize = 12 + len;
            type1 = buffer[offset++];
            type2 = buffer[offset++];
            type3 = buffer[offset++];
            type4 = buffer[offset++];
            if (type1 == 'g' && type2 == 'A' && type3 == 'M' && type4 == 'A') {
                return false;
            }

            if (type1 == 'c' && type2 == 'H' && type3 == 'R' && type4 == 'M') {
                return false;
            }

            // IDAT is kept and switches the stream to pass-through mode.
            if (type1 == 'I' && type2 == 'D' && type3 == 'A' && type4 == 'T') {
                dataReached = true;
            }

            return true;
        }

        /// <summary>
        /// Keeps parsing state across calls, so a chunk may be split over several writes. The
        /// header of each new chunk is read from the current buffer.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count) {
            int current, chunkSize, remaining;
            if (dataReached) {
                inner.Write(buffer, offset, count);
                return;
            }

            remaining = count;
            if (pending == 0) {
                current = offset;
            } else {
                // The whole buffer still belongs to the pending block, so it is copied or skipped
                // and the count is reduced.
                if (count <= pending) {
                    if (copyPending) {
                        inner.Write(buffer, offset, count);
                    }

                    pending -= count;
                    return;
                }

                // Finishes the pending block and then parses chunks starting right after it.
                if (copyPending) {
                    inner.Write(buffer, offset, pending);
                }

                remaining -= pending;
                current = offset + pending;
                pending = 0;
            }

            while (true) {
                if (KeepChunk(buffer, current, out chunkSize)) {
                    // Data has started, so the rest of this buffer is written as is.
                    if (dataReached) {
                        inner.Write(buffer, current, remaining);
                        return;
                    }

                    // A kept chunk that runs past this buffer is written partially, and its
                    // remainder is marked to be copied on later writes.
                    if (chunkSize >= remaining) {
                        inner.Write(buffer, current, remaining);
                        pending = chunkSize - remaining;
                        copyPending = true;
                        return;
                    }

                    inner.Write(buffer, current, chunkSize);
                } else if (chunkSize >= remaining) {
                    pending = chunkSize - remaining;
                    copyPending = false;
                    return;
                }

                // Example: with remaining 30 and a 16-byte chunk, parsing moves on with 14 bytes
                // left for the next header.
                current += chunkSize;
                remaining -= chunkSize;
            }
        }
    }

    /// <summary>
    /// String label collection on top of LabelAwareCollection. When UseData is set and an ambient
    /// exists, indices are translated through the ambient's data before items are read or written.
    /// </summary>
    public sealed class LabelCollection : LabelAwareCollection, DravoTec.WebForms.Internal.IRequiresAmbient, DravoTec.WebForms.Internal.ILabelCollection {
        private bool useData;

        public LabelCollection() : this(null) {
        }

        /// <summary>
        /// Passes repaint flags for data, label names, excluded markers and options to the base
        /// collection.
        /// </summary>
        internal LabelCollection(DravoTec.WebForms.Internal.IAmbient ambient) : base(ambient, false, DravoTec.WebForms.Internal.RepaintFlags.Data | DravoTec.WebForms.Internal.RepaintFlags.LabelNames | DravoTec.WebForms.Internal.RepaintFlags.ToggleExcludeMarker | DravoTec.WebForms.Internal.RepaintFlags.Options) {
        }

        /// <summary>
        /// Stores the ambient and then asks it to reload the legend box.
        /// </summary>
        void DravoTec.WebForms.Internal.IRequiresAmbient.SetAmbient(DravoTec.WebForms.Internal.IAmbient ambient) {
            Ambient = ambient;
            ambient.ReloadLegendBox();
        }

        /// <summary>
        /// New items start as empty strings.
        /// </summary>
        protected override object NewItem() {
            return string.Empty;
        }

        internal bool UseData {
            get {
                return useData;
            }
            set {
                this.useData = value;
            }
        }

        /// <summary>
        /// Pads with empty strings so that index becomes valid. For example, Count 2 and index 4
        /// adds three items, giving Count 5.
        /// </summary>
        private void EnsureCount(int index) {
            int count, i;
            count = index + 1;
            for (i = Count; i < count; i++) {
                Add(string.Empty);
            }
        }

        public string this[int index] {
            get {
                // The range check uses the raw index before any data mapping; an out-of-range
                // index yields an empty string instead of throwing.
                if (index < 0 || index >= Count) {
                    return string.Empty;
                }

                if (useData && Ambient != null) {
                    index = Ambient.ScaleInfo.m_data.GetPointIndex(index);
                }

                return (string)base[index];
            }

            set {
                // A non-negative index is treated as an offset and mapped with
                // GetPointIndexFromOffset when UseData applies.
                if (index >= 0) {
                    if (useData && Ambient != null) {
                        DravoTec.WebForms.Internal.IData m_data = Ambient.ScaleInfo.m_data;
                        index = m_data.GetPointIndexFromOffset(index);
                    }
                } else {
                    // A negative index encodes a point index as -(i+1): -1 means 0 and -5 means 4.
                    // It is then mapped with GetPointIndex instead.
                    index = -(index + 1);
                    if (useData && Ambient != null) {
                        index = Ambient.ScaleInfo.m_data.GetPointIndex(index);
                    }
                }

                // The list is grown before UpdateText and the store, so the mapped index always
                // exists when it is written.
                EnsureCount(index);
                UpdateText(index, value);
                base[index] = value;
            }
        }

        string DravoTec.WebForms.Internal.ILabelCollection.this[int index] {
            get {
                return this[index];
            }

            set {
                this[index] = value;
            }
        }

        /// <summary>
        /// Calls ClearCount before Clear, so the count state is reset before the items are removed.
        /// </summary>
        void DravoTec.WebForms.Internal.ILabelCollection.Clear() {
            ClearCount();
            Clear();
        }

        /// <summary>
        /// Empty override: no per-item preparation happens on add.
        /// </summary>
        protected override void PrepareItemBeforeAdding(object item, int index) {
        }

        public void Add(string item) {
            base.Add(item);
        }

        public void AddRange(string[] items) {
            base.AddRange(items);
        }

        public void Insert(int index, string item) {
            base.Insert(index, item);
        }

        public void CopyTo(string[] items, int index) {
            base.CopyTo(items, index);
        }
    }

    /// <summary>
    /// Inert ILabelCollection: zero counts, empty text and extent, and writes and Clear are
    /// ignored.
    /// </summary>
    sealed class LabelFactory : DravoTec.WebForms.Internal.ILabelCollection {
        static DravoTec.WebForms.Internal.ILabelCollection instance;

        /// <summary>
        /// Creates one shared instance lazily on first use and returns it afterward.
        /// </summary>
        internal static DravoTec.WebForms.Internal.ILabelCollection GetInstance() {
            if (instance == null) {
                instance = new LabelFactory();
            }

            return instance;
        }

        int DravoTec.WebForms.Internal.ILabelCollection.Count {
            get { return 0; }
        }

        int DravoTec.WebForms.Internal.ILabelCollection.CountNotEmpty {
            get { return 0; }
        }

        System.Drawing.Size DravoTec.WebForms.Internal.ILabelCollection.GetTextExtent(DravoTec.WebForms.Internal.IGraphicsEx graphics, System.Drawing.Font font, bool vertical, out bool multiLine) {
            multiLine = false;
            return System.Drawing.Size.Empty;
        }

        bool DravoTec.WebForms.Internal.ILabelCollection.IsEmpty {
            get { return true; }
        }

        string DravoTec.WebForms.Internal.ILabelCollection.this[int index] {
            get { return string.Empty; }
            set {
            }
        }

        void DravoTec.WebForms.Internal.ILabelCollection.Clear() {
        }
    }
}
