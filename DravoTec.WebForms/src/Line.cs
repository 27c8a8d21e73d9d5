/*
 * Holds a line's drawing settings, namely width, color, dash style and end caps, and turns them
 * into a GDI+ Pen through CreatePen. The color is an AmbientColor resolved against the ambient
 * given at construction or through IRequiresAmbient. Each property setter asks for a repaint
 * through that ambient when one is attached, and Serialize reads or writes all five settings with
 * their defaults.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace DravoTec.WebForms
{
    using Internal;

    /// <include file='RC.xml' path="Item[@id='Object:Line']/*" />
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Line : System.MarshalByRefObject, IPersistable, IRequiresAmbient
    {
        /// <summary>
        /// Null until the internal constructor or SetAmbient supplies one; Repaint does nothing
        /// while it is null.
        /// </summary>
        IAmbient ambient;

        /// <summary>
        /// Pen width, 1 by default in both the constructor and Serialize.
        /// </summary>
        int thick;
        AmbientColor color;
        DashStyle dashStyle;
        LineCap startCap, endCap;

        /// <include file='RC.xml' path="Item[@id='ConstructorM:Line.#ctor']/*" />
        public Line()
            : this(null, default(ElementColor))
        {
        }
        /// <include file='RC.xml' path="Item[@id='ConstructorM:Line.#ctor(DravoTec.WebForms.Internal.ElementColor)']/*" />
        public Line( ElementColor elementColor)
            : this(null, elementColor)
        {
        }
        internal Line(IAmbient ambient, ElementColor elementColor)
        {
            this.ambient = ambient;
            thick = 1;
            // Color starts from the element color passed in; the public parameterless constructor
            // passes default(ElementColor).
            color = new AmbientColor(elementColor);
        }
        void IPersistable.Serialize(bool bStoring, IPersistBase pers)
        {
            Serialize(pers);
        }
        /// <include file='RC.xml' path="Item[@id='MethodM:Line.Serialize(DravoTec.WebForms.Internal.IPersistBase)']/*" />
        protected void Serialize(IPersistBase pers)
        {
            pers.Serialize("Width", ref thick, 1);
            color.Serialize("Color", pers);
            // The default comes from the virtual DefaultStyle, so a subclass with another default
            // persists against its own value.
            dashStyle = (DashStyle)pers.Serialize("Style",dashStyle,DefaultStyle);
            startCap = (LineCap)pers.Serialize("StartCap", startCap, LineCap.Flat);
            endCap = (LineCap)pers.Serialize("EndCap", endCap, LineCap.Flat);
        }

        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            SetAmbient(ambient);
        }
        /// <include file='RC.xml' path="Item[@id='MethodM:Line.SetAmbient(DravoTec.WebForms.Internal.IAmbient)']/*" />
        protected void SetAmbient(IAmbient ambient)
        {
            this.ambient = ambient;
        }

        /// <include file='RC.xml' path="Item[@id='PropertyM:Line.Ambient']/*" />
        protected IAmbient Ambient
        {
            get
            {
                return ambient;
            }
        }

        /// <include file='RC.xml' path="Item[@id='MethodM:Line.Repaint']/*" />
        protected void Repaint()
        {
            if (ambient != null)
            {
                ((IAmbientDisplay)ambient).Repaint();
            }
        }

        /// <include file='RC.xml' path="Item[@id='MethodM:Line.CreatePen(System.Drawing.Color)']/*" />
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        public Pen CreatePen(Color color)
        {
            Pen pen;
            // An empty color argument means the line's own color, resolved against the ambient;
            // any other argument overrides it for this pen only.
            if (color.IsEmpty)
            {
                color = this.color.Get(this.ambient);
            }
            pen = new Pen(color, (float)thick);
            // Custom is never assigned, so the new pen keeps the Pen default of Solid in that
            // case.
            if (dashStyle != DashStyle.Custom)
            {
                pen.DashStyle = dashStyle;
            }
            pen.StartCap = startCap;
            pen.EndCap = endCap;
            // A new pen is created on each call, so the caller owns it and must dispose it.
            return pen;
        }

        /// <internalonly/>
        protected virtual DashStyle DefaultStyle { get { return DashStyle.Solid; } }

        /// <include file='RC.xml' path="Item[@id='MethodM:Line.ToString']/*" />
        public override string ToString()
        {
            return "Line attributes";
        }

        /// <include file='RC.xml' path="Item[@id='PropertyM:Line.Color']/*" />
        [NotifyParentProperty(true)]
        [EldevexDescription("Line.Color")]
        public Color Color
        {
            get
            {
                // Resolved through the ambient on every read instead of being cached here.
                return color.Get(ambient);
            }
            set
            {
                // Like the other setters, this stores the value and then calls Repaint, which acts
                // only when an ambient is attached.
                this.color.Set(value);
                Repaint();
            }
        }

        /// <include file='RC.xml' path="Item[@id='PropertyM:Line.Width']/*" />
        [NotifyParentProperty(true)]
        [DefaultValue(1)]
        [EldevexDescription("Line.Width")]
        public int Width
        {
            get
            {
                return thick;
            }
            set
            {
                thick = value;
                Repaint();
            }
        }

        /// <include file='RC.xml' path="Item[@id='PropertyM:Line.Style']/*" />
        [NotifyParentProperty(true)]
        [EldevexDescription("Line.Style")]
        public DashStyle Style
        {
            get
            {
                return dashStyle;
            }
            set
            {
                dashStyle = value;
                Repaint();
            }
        }

        /// <include file='RC.xml' path="Item[@id='PropertyM:Line.StartCap']/*" />
        [NotifyParentProperty(true)]
        [DefaultValue(LineCap.Flat)]
        [EldevexDescription("Line.StartCap")]
        public LineCap StartCap
        {
            get
            {
                return startCap;
            }
            set
            {
                startCap = value;
                Repaint();
            }
        }

        /// <include file='RC.xml' path="Item[@id='PropertyM:Line.EndCap']/*" />
        [NotifyParentProperty(true)]
        [DefaultValue(LineCap.Flat)]
        [EldevexDescription("Line.EndCap")]
        public LineCap EndCap
        {
            get
            {
                return endCap;
            }
            set
            {
                endCap = value;
                Repaint();
            }
        }

        /// <internalonly/>
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeColor()
        {
            // Designer persistence writes Color only when it is not taken from the ambient.
            return !this.color.IsFromAmbient;
        }
        /// <internalonly/>
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeStyle()
        {
            // Style is persisted only when it differs from DefaultStyle, which subclasses may
            // override.
            return this.Style != DefaultStyle;
        }
    }
}
