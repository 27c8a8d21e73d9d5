using System;
using System.ComponentModel;
using System.Web.UI;

using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	/// <summary>
	/// The 3D view of a chart: whether it is drawn in 3D, whether the view is rotated and by which
	/// angles, the perspective, the shadow, clustering of series, the depth as a percentage of
	/// the plot width and the thickness of the walls.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class Attributes3D : IPersistable, IRequiresAmbient
	{
		private const int DefaultAngleX = 30;
		private const int DefaultAngleY = 45;
		private const int DefaultDepth = 20;

		private IAmbient ambient;
		private bool enabled;
		private bool rotated;
		private bool cluster;
		private int angleX = DefaultAngleX;
		private int angleY = DefaultAngleY;
		private int perspective;
		private int depth = DefaultDepth;
		private int boxThickness;
		private Shadow shadow;

		internal Attributes3D(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		public Attributes3D() : this(null)
		{
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			persist.Serialize("Enabled", ref enabled, false);
			persist.Serialize("Rotated", ref rotated, false);
			persist.Serialize("Cluster", ref cluster, false);
			persist.Serialize("AngleX", ref angleX, DefaultAngleX);
			persist.Serialize("AngleY", ref angleY, DefaultAngleY);
			persist.Serialize("Perspective", ref perspective, 0);
			persist.Serialize("Depth", ref depth, DefaultDepth);
			persist.Serialize("BoxThickness", ref boxThickness, 0);
			shadow = (Shadow)persist.Serialize("Shadow", shadow, Shadow.None);
		}

		private void Repaint()
		{
			if (ambient != null)
				ambient.Repaint(RepaintFlags.View3DProps | RepaintFlags.Attributes | RepaintFlags.Scale | RepaintFlags.Layout);
		}

		[DefaultValue(false), NotifyParentProperty(true), EldevexDescription("Attributes3D.Enabled")]
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; Repaint(); }
		}

		[DefaultValue(false), NotifyParentProperty(true), EldevexDescription("Attributes3D.Rotated")]
		public bool Rotated
		{
			get { return rotated; }
			set { rotated = value; Repaint(); }
		}

		[DefaultValue(false), NotifyParentProperty(true), EldevexDescription("Attributes3D.Cluster")]
		public bool Cluster
		{
			get { return cluster; }
			set { cluster = value; Repaint(); }
		}

		/// <summary>The turn about the horizontal axis, in degrees, kept within 0 to 359.</summary>
		[DefaultValue(DefaultAngleX), NotifyParentProperty(true), EldevexDescription("Attributes3D.AngleX")]
		public int AngleX
		{
			get { return angleX; }
			set { angleX = NormalizeAngle(value); Repaint(); }
		}

		/// <summary>The turn about the vertical axis, in degrees, kept within 0 to 359.</summary>
		[DefaultValue(DefaultAngleY), NotifyParentProperty(true), EldevexDescription("Attributes3D.AngleY")]
		public int AngleY
		{
			get { return angleY; }
			set { angleY = NormalizeAngle(value); Repaint(); }
		}

		/// <summary>The perspective from 0 (none) to 100.</summary>
		[DefaultValue(0), NotifyParentProperty(true), EldevexDescription("Attributes3D.Perspective")]
		public int Perspective
		{
			get { return perspective; }
			set { perspective = value; Repaint(); }
		}

		/// <summary>The depth of the chart as a percentage of the plot width.</summary>
		[DefaultValue(DefaultDepth), NotifyParentProperty(true), EldevexDescription("Attributes3D.Depth")]
		public int Depth
		{
			get { return depth; }
			set { depth = value; Repaint(); }
		}

		[DefaultValue(0), NotifyParentProperty(true), EldevexDescription("Attributes3D.BoxThickness")]
		public int BoxThickness
		{
			get { return boxThickness; }
			set { boxThickness = value; Repaint(); }
		}

		[DefaultValue(Shadow.None), NotifyParentProperty(true), EldevexDescription("Attributes3D.Shadow")]
		public Shadow Shadow
		{
			get { return shadow; }
			set { shadow = value; Repaint(); }
		}

		/// <summary>
		/// The angle a round solid lying on its side starts at: the turn about the horizontal axis.
		/// </summary>
		internal int CombinedAngle
		{
			get { return angleX; }
		}

		private static int NormalizeAngle(int angle)
		{
			angle %= 360;
			return angle < 0 ? angle + 360 : angle;
		}

		/// <summary>
		/// Turns a point given about the view centre (y pointing up) by AngleY about the vertical
		/// axis and then by AngleX about the horizontal one.
		/// </summary>
		internal void a(ref Point3D point)
		{
			double b = GeometryMath.DegreesToRadians(angleY);
			double x = point.x * Math.Cos(b) + point.z * Math.Sin(b);
			double z = -point.x * Math.Sin(b) + point.z * Math.Cos(b);
			double c = GeometryMath.DegreesToRadians(angleX);
			double y = point.y * Math.Cos(c) - z * Math.Sin(c);
			z = point.y * Math.Sin(c) + z * Math.Cos(c);
			point.x = (int)Math.Round(x);
			point.y = (int)Math.Round(y);
			point.z = (int)Math.Round(z);
		}

		/// <summary>
		/// A copy of these settings with no ambient, so changing it repaints nothing.
		/// </summary>
		internal Attributes3D e()
		{
			Attributes3D copy = (Attributes3D)MemberwiseClone();
			copy.ambient = null;
			return copy;
		}

		public override string ToString()
		{
			return enabled ? "3D" : "2D";
		}
	}
}
