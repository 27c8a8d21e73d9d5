/*
 * Arranges the text labels drawn beside chart points so that fewer of them overlap. A render calls
 * Reset, then AddLabel once per point, then DrawLabels, then DisposeLabels. AddLabel pairs each
 * new label with the kept layout entry at the same index, and clears that layout (m_SavedLabels)
 * on any mismatch. DrawLabels measures the labels and runs DoPositioning only when AutoArrange is
 * on and no layout is kept. DoPositioning moves colliding labels to other slots around their
 * anchors and hides those still overlapping. Setters that affect layout clear the kept layout and
 * ask the ambient display to repaint.
 */
namespace DravoTec.WebForms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Collections;
	using DravoTec.WebForms.Internal;

	/// <summary>
	/// Settings persist through IPersistable, while the label lists live only for a render;
	/// IRequiresAmbient supplies the display that Repaint notifies.
	/// </summary>
	public class PointLabelOrganizer : IRequiresAmbient, IPersistable
	{
		/// <summary>
		/// Millisecond budget for the collision loop in DoPositioning, compared against differences
		/// of Environment.TickCount.
		/// </summary>
		int m_MaximumTime;
		/// <summary>
		/// Share of labels that may still collide after arranging; with 20 labels and 0.5, more
		/// than 10 colliding labels makes DoPositioning fall back to the live item list.
		/// </summary>
		double m_MaximumCollisions;
		bool m_Enabled;
		bool m_AutoArrange;
		/// <summary>
		/// When false, ending a render also drops the kept layout, so the next render arranges
		/// again.
		/// </summary>
		bool m_Cache;
		/// <summary>
		/// AutoArrange value held between SuspendAutoArrange and ResumeAutoArrange; a second
		/// Suspend before Resume overwrites it.
		/// </summary>
		bool m_Undo;
		IAmbient m_Ambient;
		/// <summary>
		/// Labels of the current render in AddLabel order, created by Reset and set to null by
		/// DisposeLabels.
		/// </summary>
		ArrayList m_Labels;
		/// <summary>
		/// Layout kept from the last arrangement, or null when DrawLabels must compute one.
		/// </summary>
		ArrayList m_SavedLabels;
		int m_Elapsed;
		/// <summary>
		/// Index of the next AddLabel call, used to pair each new label with the kept entry at the
		/// same position.
		/// </summary>
		int m_LabelIndex;
		const int m_DefaultMaximumTime = 50;
		const double m_DefaultMaximumCollisions = 0.5;

		/// <summary>
		/// These defaults match the defaults passed to Serialize, so an unpersisted instance and a
		/// freshly loaded one agree.
		/// </summary>
		public PointLabelOrganizer()
		{
			m_MaximumTime = m_DefaultMaximumTime;
			m_MaximumCollisions = m_DefaultMaximumCollisions;
			m_Cache = true;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			m_Ambient = ambient;
		}

		/// <summary>
		/// bLoading is not read here; iBase decides per key whether to load or store, with the
		/// given default.
		/// </summary>
		void IPersistable.Serialize(bool bLoading, IPersistBase iBase)
		{
			iBase.Serialize("Cache", ref m_Cache, true);
			iBase.Serialize("Enabled", ref m_Enabled, false);
			iBase.Serialize("AutoArrange", ref m_AutoArrange, false);
			iBase.Serialize("MaximumCollisions", ref m_MaximumCollisions, m_DefaultMaximumCollisions);
			iBase.Serialize("MaximumTime", ref m_MaximumTime, m_DefaultMaximumTime);
		}

		[NotifyParentProperty(true)]
		[EldevexDescription("PointLabelOrganizer.MaximumTime")]
		[DefaultValue(m_DefaultMaximumTime)]
		public int MaximumTime
		{
			get
			{
				return m_MaximumTime;
			}
			set
			{
				m_MaximumTime = value;
			}
		}

		[EldevexDescription("PointLabelOrganizer.MaximumCollisions")]
		[DefaultValue(m_DefaultMaximumCollisions)]
		[NotifyParentProperty(true)]
		public double MaximumCollisions
		{
			get
			{
				return m_MaximumCollisions;
			}
			set
			{
				m_MaximumCollisions = value;
				Invalidate();
				Repaint();
			}
		}

		[EldevexDescription("PointLabelOrganizer.Enabled")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool Enabled
		{
			get
			{
				return m_Enabled;
			}
			set
			{
				m_Enabled = value;
				Invalidate();
				Repaint();
			}
		}

		[EldevexDescription("PointLabelOrganizer.AutoArrange")]
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		public bool AutoArrange
		{
			get
			{
				return m_AutoArrange;
			}
			set
			{
				m_AutoArrange = value;
				// Turning arrangement on forces Enabled on; turning it off leaves Enabled as it
				// was.
				if (m_AutoArrange)
				{
					m_Enabled = true;
				}
				Invalidate();
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		[EldevexDescription("PointLabelOrganizer.Cache")]
		[DefaultValue(true)]
		public bool Cache
		{
			get
			{
				return m_Cache;
			}
			set
			{
				m_Cache = value;
				// Turning caching off drops the kept layout at once; turning it on keeps it and
				// requests no repaint.
				if (!m_Cache)
				{
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Must run before AddLabel, which adds to m_Labels; restarting the index makes pairing
		/// begin at the first kept entry.
		/// </summary>
		internal void Reset()
		{
			m_LabelIndex = 0;
			m_Labels = new ArrayList();
		}

		/// <summary>
		/// Iterates m_Labels, so it needs a preceding Reset; a second call without Reset throws on
		/// the null list.
		/// </summary>
		internal void DisposeLabels()
		{
			foreach (PointLabelItem label in m_Labels)
			{
				label.Dispose();
			}
			m_Labels = null;
			if (!m_Cache)
			{
				Invalidate();
			}
		}

		internal void AddLabel(DrawText text, string label, Point center, int radius, Font font, Brush brush, Pen pen)
		{
			PointLabelItem item = new PointLabelItem(text, label, center, radius, font, brush, pen);
			m_Labels.Add(item);
			// The kept layout survives only while each new label equals the kept one at the same
			// index (same center, text, font, home slot and radius). The kept item then takes the
			// new brush and pen, since the ones it shares through cloning were disposed with an
			// earlier render's labels. A mismatch, or AutoArrange off, drops the layout.
			if (m_AutoArrange && m_SavedLabels != null && m_LabelIndex < m_SavedLabels.Count && item.Equals(m_SavedLabels[m_LabelIndex]))
			{
				((PointLabelItem)m_SavedLabels[m_LabelIndex]).CopyStyleFrom(item);
			}
			else
			{
				Invalidate();
			}
			m_LabelIndex++;
		}

		internal void DrawLabels(IGraphicsEx graphics, bool presetSlots)
		{
			// FloatBounds depends on m_Width and m_Height, so sizes must be set before any overlap
			// test or drawing.
			MeasureLabels(graphics);
			// A kept layout with more labels than this render holds entries of removed points.
			if (m_SavedLabels != null && m_SavedLabels.Count != m_Labels.Count)
			{
				Invalidate();
			}
			// With a layout kept, the saved positions are redrawn without recomputing.
			if (m_SavedLabels == null && m_AutoArrange)
			{
				DoPositioning(presetSlots, false, false);
			}
			// DoPositioning always leaves m_SavedLabels set, so a null list here means arrangement
			// did not run and labels draw at their home slots.
			ArrayList list = m_SavedLabels;
			if (list == null)
			{
				list = m_Labels;
			}
			StringFormat format = new StringFormat();
			// Measure truncates sizes to integers, so NoWrap and NoClip keep text on one line even
			// when the box is slightly narrower than the string.
			format.FormatFlags |= (StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
			format.Trimming = StringTrimming.None;
			foreach (PointLabelItem l in list)
			{
				if (l.IsVisible)
				{
					l.Draw(graphics, format);
				}
			}
			format.Dispose();
		}

		void MeasureLabels(IGraphicsEx graphics)
		{
			foreach (PointLabelItem label in m_Labels)
			{
				label.Measure(graphics);
			}
		}

		/// <summary>
		/// Builds m_SavedLabels in stages: optional preset slots, a collision loop bounded by
		/// MaximumTime, and a pass that hides labels still overlapping.
		/// </summary>
		void DoPositioning(bool presetSlots, bool weighted, bool tryUniform)
		{
			// The list shares the item objects with m_Labels, so slot and distance changes below
			// also affect the live items.
			m_SavedLabels = new ArrayList(m_Labels);
			int tickCount = Environment.TickCount;
			ArrayList labels = m_SavedLabels;
			// Treats the anchors in add order as a polyline and picks each interior label's slot
			// from the slopes of its incoming and outgoing segments.
			if (presetSlots)
			{
				float x = float.NaN;
				float y = float.NaN;
				float prevX = float.NaN;
				float prevY = float.NaN;
				PointLabelItem previous = null;
				int turns = 0;
				foreach (PointLabelItem label in labels)
				{
					Point anchor = label.Anchor;
					float nextX = anchor.X;
					float nextY = anchor.Y;
					// Runs only once three anchors have been read, so only interior labels are
					// assigned here and the first and last labels keep their home slots.
					if (!float.IsNaN(x) && !float.IsNaN(prevX))
					{
						// Slopes are horizontal change over vertical change, so a vertical segment
						// gives 0 and a horizontal one gives an infinite slope.
						double slopeIn = (x - prevX) / (y - prevY);
						double slopeOut = (nextX - x) / (nextY - y);
						// Opposite signs mark a turn in the line; the label then goes to Top or
						// Bottom by the sign of the incoming slope, e.g. slopeIn -1 with slopeOut
						// 2 gives Top.
						if (slopeIn * slopeOut < 0)
						{
							previous.Slot = (slopeIn < 0) ? LabelSlot.Top : LabelSlot.Bottom;
						}
						else
						{
							// The outgoing slope flips sign on every other assigned label, so
							// labels along a straight run alternate sides; with slope 2
							// throughout, labels go LowerRight, UpperLeft, LowerRight and so on.
							if (turns % 2 == 1)
							{
								slopeOut *= -1;
							}
							if (slopeOut < 0)
							{
								// Slope magnitudes fall into bands below 0.25, 0.25 to 1, 1 to 4
								// and above 4; e.g. -0.5 gives UpperRight.
								if (slopeOut > -1)
								{
									previous.Slot = (slopeOut > -0.25) ? LabelSlot.Left : LabelSlot.UpperRight;
								}
								else
								{
									previous.Slot = (slopeOut < -4) ? LabelSlot.Top : LabelSlot.UpperLeft;
								}
							}
							else
							{
								if (slopeOut < 1)
								{
									previous.Slot = (slopeOut < 0.25) ? LabelSlot.Right : LabelSlot.LowerLeft;
								}
								else
								{
									previous.Slot = (slopeOut > 4) ? LabelSlot.Bottom : LabelSlot.LowerRight;
								}
							}
						}
						// m_Placement holds blocked sides, so every side except the chosen one is
						// blocked; in the collision loop TryPlace then cannot change this label's
						// slot and pushes it outward instead.
						previous.Placement = LabelPlacement.All & ~previous.SlotPlacement;
						turns++;
					}
					prevX = x;
					prevY = y;
					x = nextX;
					y = nextY;
					previous = label;
				}
			}
			else if (tryUniform)
			{
				double bestCost = double.PositiveInfinity;
				LabelSlot bestSlot = LabelSlot.Top;
				LabelSlot slot = LabelSlot.Top;
				foreach (PointLabelItem label in labels)
				{
					label.Slot = LabelSlot.Top;
				}
				do
				{
					double cost = 0.0;
					foreach (PointLabelItem label in labels)
					{
						if (!label.IsPlacementFree())
						{
							cost = double.PositiveInfinity;
							break;
						}
						foreach (PointLabelItem that in labels)
						{
							double area = label.OverlapArea(that);
							cost += weighted ? area : ((area > 0) ? 1 : 0);
						}
					}
					if (cost < bestCost)
					{
						bestCost = cost;
						bestSlot = slot;
					}
					foreach (PointLabelItem label in labels)
					{
						label.NextSlot();
						slot = label.Slot;
					}
				}
				while (slot != LabelSlot.Top);
				if (!double.IsPositiveInfinity(bestCost))
				{
					foreach (PointLabelItem label in labels)
					{
						label.Slot = bestSlot;
					}
				}
			}
			// Counts labels that overlap at least one other, not pairs; this is the baseline the
			// first loop pass compares against.
			int collisions = 0;
			foreach (PointLabelItem label in labels)
			{
				bool colliding = false;
				foreach (PointLabelItem that in labels)
				{
					if (label != that && label.Overlaps(that))
					{
						colliding = true;
					}
				}
				if (colliding)
				{
					collisions++;
				}
			}
			bool moved;
			for (;;)
			{
				moved = false;
				int previousCollisions = collisions;
				collisions = 0;
				// An exception clears moved, so the loop stops and the method returns at the moved
				// check, keeping whatever m_SavedLabels held last.
				try
				{
					foreach (PointLabelItem label in labels)
					{
						bool colliding = false;
						foreach (PointLabelItem that in labels)
						{
							if (label != that && label.Overlaps(that))
							{
								colliding = true;
								// A label may be re-placed once for each label it overlaps within
								// a single pass, each call adding another blocked side.
								if (label.TryPlace(that))
								{
									moved = true;
								}
							}
						}
						if (colliding)
						{
							collisions++;
						}
					}
				}
				catch
				{
					moved = false;
				}
				// A worse pass stops before snapshotting, so m_SavedLabels keeps the previous
				// pass's clones, or on the first pass the shared item list.
				if (collisions > previousCollisions)
				{
					break;
				}
				// Clones freeze the positions reached by this pass while later passes keep
				// changing the live items.
				m_SavedLabels = new ArrayList();
				foreach (PointLabelItem label in labels)
				{
					m_SavedLabels.Add(label.Clone());
				}
				m_Elapsed = Environment.TickCount - tickCount;
				// With the default budget of 50, a pass ending 60 ms after the start stops the
				// loop even while labels are still moving.
				if (m_Elapsed > m_MaximumTime || !moved)
				{
					break;
				}
			}
			// When the last pass moved nothing, the snapshot is kept without the collision limit
			// check or the hiding pass.
			if (!moved)
			{
				return;
			}
			// Both lists hold the same number of labels; e.g. 7 colliding labels out of 12 exceed
			// 12 × 0.5 = 6, and the live items are kept instead.
			if (collisions > m_SavedLabels.Count * m_MaximumCollisions)
			{
				m_SavedLabels = m_Labels;
			}
			// Walking in list order, each still-visible label hides every visible label it
			// overlaps, so earlier labels win and a hidden label no longer hides others.
			foreach (PointLabelItem label in m_SavedLabels)
			{
				foreach (PointLabelItem that in m_SavedLabels)
				{
					if (label.IsVisible && that.IsVisible && label != that && label.Overlaps(that))
					{
						that.IsVisible = false;
					}
				}
			}
		}

		/// <summary>
		/// A null layout is the only signal that DrawLabels must arrange again.
		/// </summary>
		void Invalidate()
		{
			m_SavedLabels = null;
		}

		/// <summary>
		/// The ambient must also implement IAmbientDisplay, or the cast throws.
		/// </summary>
		void Repaint()
		{
			if (m_Ambient != null)
			{
				((IAmbientDisplay)m_Ambient).Repaint();
			}
		}

		/// <summary>
		/// Turns arrangement off without changing Enabled or the kept layout; pair with
		/// ResumeAutoArrange.
		/// </summary>
		internal void SuspendAutoArrange()
		{
			m_Undo = m_AutoArrange;
			m_AutoArrange = false;
		}

		/// <summary>
		/// The kept layout is always dropped, so the next render re-arranges, but a repaint is
		/// requested only if arrangement is on.
		/// </summary>
		internal void ResumeAutoArrange()
		{
			m_AutoArrange = m_Undo;
			Invalidate();
			if (m_AutoArrange)
			{
				Repaint();
			}
		}

		/// <summary>
		/// One bit per side, so a label's blocked sides combine into a mask; All sets all eight
		/// bits.
		/// </summary>
		enum LabelPlacement
		{
			UpperLeft = 1,
			Top = 2,
			UpperRight = 4,
			Left = 8,
			Right = 16,
			LowerLeft = 32,
			Bottom = 64,
			LowerRight = 128,
			All = 255
		}

		/// <summary>
		/// Values index m_Specs, so their order must match that array's order.
		/// </summary>
		enum LabelSlot
		{
			Top,
			Bottom,
			Right,
			Left,
			UpperLeft,
			UpperRight,
			LowerLeft,
			LowerRight
		}

		class PointLabelItem : IDisposable
		{
			Point m_Center;
			int m_Width;
			int m_Height;
			string m_Label;
			Brush m_Brush;
			Pen m_Pen;
			Color m_Color;
			Font m_Font;
			/// <summary>
			/// Gap between anchor and box; starts at the radius and grows by one each time TryPlace
			/// finds every side blocked.
			/// </summary>
			int m_Distance;
			int m_Radius;
			int m_Slot;
			/// <summary>
			/// Slot TryPlace returns to before each search; only the Slot setter and the
			/// constructor change it.
			/// </summary>
			int m_HomeSlot;
			/// <summary>
			/// Sides this label may not use; a set bit makes IsPlacementFree reject a slot on that
			/// side.
			/// </summary>
			LabelPlacement m_Placement;
			/// <summary>
			/// Blocked set that TryPlace restores once every side has become blocked.
			/// </summary>
			LabelPlacement m_HomePlacement;
			bool m_Visible;

			struct PlacementSpec
			{
				public StringAlignment HorizontalAlign;
				public StringAlignment VerticalAlign;
				public LabelPlacement Side;
				public double Angle;
				public PlacementSpec(StringAlignment horizontalAlign, StringAlignment verticalAlign, LabelPlacement side, double angle)
				{
					HorizontalAlign = horizontalAlign;
					VerticalAlign = verticalAlign;
					Side = side;
					Angle = angle;
				}
			}

			/// <summary>
			/// For each slot: the text alignment pair that selects it in the constructor, the side
			/// it sits on, and the angle in degrees used to offset the box by m_Distance;
			/// FloatBounds subtracts dy, so 90 degrees points toward smaller y.
			/// </summary>
			static PlacementSpec[] m_Specs =
			  {
				new PlacementSpec(StringAlignment.Center, StringAlignment.Far, LabelPlacement.Top, 90.0),
				new PlacementSpec(StringAlignment.Center, StringAlignment.Near, LabelPlacement.Bottom, 270.0),
				new PlacementSpec(StringAlignment.Near, StringAlignment.Center, LabelPlacement.Right, 0.0),
				new PlacementSpec(StringAlignment.Far, StringAlignment.Center, LabelPlacement.Left, 180.0),
				new PlacementSpec(StringAlignment.Far, StringAlignment.Far, LabelPlacement.UpperLeft, 135.0),
				new PlacementSpec(StringAlignment.Near, StringAlignment.Far, LabelPlacement.UpperRight, 45.0),
				new PlacementSpec(StringAlignment.Far, StringAlignment.Near, LabelPlacement.LowerLeft, 225.0),
				new PlacementSpec(StringAlignment.Near, StringAlignment.Near, LabelPlacement.LowerRight, 315.0)
			};

			public PointLabelItem(DrawText text, string label, Point center, int radius, Font font, Brush brush, Pen pen)
			{
				m_Label = label;
				m_Center = center;
				m_Radius = m_Distance = radius;
				m_Visible = true;
				m_Font = font;
				m_Brush = brush;
				m_Pen = pen;
				m_Color = text.Color;
				// Chooses the slot whose alignment pair matches the text's; with no match the slot
				// stays 0, Top.
				for (int i = 0; i < m_Specs.Length; ++i)
				{
					if (m_Specs[i].HorizontalAlign == text.Alignment && m_Specs[i].VerticalAlign == text.LineAlignment)
					{
						m_HomeSlot = m_Slot = i;
					}
				}
			}

			public void Dispose()
			{
				if (m_Brush != null)
				{
					m_Brush.Dispose();
				}
				if (m_Pen != null)
				{
					m_Pen.Dispose();
				}
			}

			public void CopyStyleFrom(PointLabelItem that)
			{
				m_Brush = that.m_Brush;
				m_Pen = that.m_Pen;
			}

			/// <summary>
			/// Decides in AddLabel whether a kept label can stand for a new one; slots are compared
			/// through the home slot, which TryPlace never changes, so a label moved by it still
			/// matches.
			/// </summary>
			public override bool Equals(object o)
			{
				PointLabelItem that = o as PointLabelItem;
				if (that != null)
				{
					if (m_Center == that.m_Center)
					{
						if (m_Label == that.m_Label)
						{
							if (m_Font == that.m_Font)
							{
								if (m_HomeSlot == that.m_HomeSlot)
								{
									return m_Radius == that.m_Radius;
								}
							}
						}
					}
				}
				return false;
			}

			public override int GetHashCode()
			{
				return base.GetHashCode();
			}

			public Point Anchor
			{
				get
				{
					return m_Center;
				}
			}

			public LabelPlacement Placement
			{
				get
				{
					return m_Placement;
				}
				set
				{
					m_HomePlacement = m_Placement = value;
				}
			}

			public Rectangle Bounds
			{
				get
				{
					RectangleF bounds = FloatBounds;
					return new Rectangle((int)bounds.Left, (int)bounds.Top, (int)bounds.Width, (int)bounds.Height);
				}
			}

			/// <summary>
			/// The angle gives an integer offset (dx, dy) of length m_Distance, and the side
			/// decides which corner or edge midpoint of the box sits at that offset. Example: Right
			/// slot, distance 5, size 40×12, anchor (100,50) gives dx 5, dy 0 and a box at
			/// (105,44).
			/// </summary>
			public RectangleF FloatBounds
			{
				get
				{
					double angle = m_Specs[m_Slot].Angle;
					LabelPlacement side = m_Specs[m_Slot].Side;
					double radians = angle / 180 * Math.PI;
					int dx = (int)(Math.Cos(radians) * m_Distance);
					int dy = (int)(Math.Sin(radians) * m_Distance);
					float x = m_Center.X;
					float y = m_Center.Y;
					switch (side)
					{
						case LabelPlacement.UpperLeft:
							x -= m_Width - dx;
							y -= m_Height + dy;
							break;
						case LabelPlacement.Top:
							x -= (m_Width + 1) / 2;
							y -= m_Height + dy;
							break;
						case LabelPlacement.UpperRight:
							x += dx;
							y -= m_Height + dy;
							break;
						case LabelPlacement.Left:
							x -= m_Width - dx;
							y -= (m_Height + 1) / 2;
							break;
						case LabelPlacement.Right:
							x += dx;
							y -= (m_Height + 1) / 2;
							break;
						case LabelPlacement.LowerLeft:
							x -= m_Width - dx;
							y -= dy;
							break;
						case LabelPlacement.Bottom:
							x -= (m_Width + 1) / 2;
							y -= dy;
							break;
						case LabelPlacement.LowerRight:
							x += dx;
							y -= dy;
							break;
					}
					return new RectangleF(x, y, m_Width, m_Height);
				}
			}

			/// <summary>
			/// Point on the box edge facing the anchor, where Draw starts the line to the anchor.
			/// </summary>
			public Point AttachPoint
			{
				get
				{
					LabelPlacement side = m_Specs[m_Slot].Side;
					Rectangle bounds = Bounds;
					switch (side)
					{
						case LabelPlacement.UpperLeft:
							return new Point(bounds.Right, bounds.Bottom);
						case LabelPlacement.Top:
							return new Point((bounds.Left + bounds.Right + 1) / 2, bounds.Bottom);
						case LabelPlacement.UpperRight:
							return new Point(bounds.Left, bounds.Bottom);
						case LabelPlacement.Left:
							return new Point(bounds.Right, (bounds.Bottom + bounds.Top + 1) / 2);
						case LabelPlacement.Right:
							return new Point(bounds.Left, (bounds.Bottom + bounds.Top + 1) / 2);
						case LabelPlacement.LowerLeft:
							return new Point(bounds.Right, bounds.Top);
						case LabelPlacement.Bottom:
							return new Point((bounds.Left + bounds.Right + 1) / 2, bounds.Top);
						case LabelPlacement.LowerRight:
							return new Point(bounds.Left, bounds.Top);
					}
					return Point.Empty;
				}
			}

			/// <summary>
			/// True when the two boxes intersect while both are visible, or when either box covers
			/// the other's anchor taken as a 6×6 square, whatever the visibility.
			/// </summary>
			public bool Overlaps(PointLabelItem that)
			{
				RectangleF rectangleF = FloatBounds;
				RectangleF rectangleF_2 = that.FloatBounds;
				if (m_Visible && that.m_Visible && rectangleF.IntersectsWith(rectangleF_2))
				{
					return true;
				}
				Point center = Anchor;
				RectangleF a = new RectangleF(center.X - 3, center.Y - 3, 6, 6);
				Point other = that.Anchor;
				RectangleF b = new RectangleF(other.X - 3, other.Y - 3, 6, 6);
				if (rectangleF.IntersectsWith(b))
				{
					return true;
				}
				return rectangleF_2.IntersectsWith(a);
			}

			public double OverlapArea(PointLabelItem that)
			{
				RectangleF rectangleF = FloatBounds;
				RectangleF rectangleF_2 = that.FloatBounds;
				Point center = Anchor;
				RectangleF a = new RectangleF(center.X - 3, center.Y - 3, 6, 6);
				Point other = that.Anchor;
				RectangleF b = new RectangleF(other.X - 3, other.Y - 3, 6, 6);
				rectangleF.Intersect(b);
				rectangleF_2.Intersect(a);
				RectangleF c = rectangleF;
				c.Intersect(rectangleF_2);
				return c.Width * c.Height + rectangleF.Width * rectangleF.Height + rectangleF_2.Width * rectangleF_2.Height;
			}

			/// <summary>
			/// Setting the slot also makes it the home slot that TryPlace returns to.
			/// </summary>
			public LabelSlot Slot
			{
				get
				{
					return (LabelSlot)m_Slot;
				}
				set
				{
					m_HomeSlot = m_Slot = (int)value;
				}
			}

			public bool IsVisible
			{
				get
				{
					return m_Visible;
				}
				set
				{
					m_Visible = value;
				}
			}

			public override string ToString()
			{
				return m_Label;
			}

			public void Measure(IGraphicsEx graphics)
			{
				SizeF size = graphics.MeasureString(m_Label, m_Font);
				m_Width = (int)size.Width;
				m_Height = (int)size.Height;
			}

			public bool IsPlacementFree()
			{
				return (SlotPlacement & m_Placement) == 0;
			}

			/// <summary>
			/// Wraps from the last slot, LowerRight, back to Top.
			/// </summary>
			public void NextSlot()
			{
				m_Slot = (m_Slot + 1) % m_Specs.Length;
			}

			public LabelPlacement SlotPlacement
			{
				get
				{
					return m_Specs[m_Slot].Side;
				}
			}

			public void FitWithin(RectangleF boundaries)
			{
				int original = m_Slot;
				m_HomePlacement = 0;
				for (m_Slot = 0; m_Slot < m_Specs.Length; m_Slot++)
				{
					if (!boundaries.Contains(Bounds))
					{
						m_HomePlacement |= m_Specs[m_Slot].Side;
					}
				}
				m_Slot = original;
				m_Placement = m_HomePlacement;
			}

			/// <summary>
			/// The direction from this anchor to the other selects one side bit in 45-degree
			/// sectors, and that bit and the current side are blocked; e.g. the other anchor 10
			/// units further along both x and y gives 45 degrees, blocking UpperRight.
			/// </summary>
			public bool TryPlace(PointLabelItem that)
			{
				Point center = Anchor;
				Point other = that.Anchor;
				double azimuth = Math.Atan2(other.Y - center.Y, other.X - center.X);
				double azimuthInDegrees = azimuth * 57.29577951308232;
				if (azimuthInDegrees < 0)
				{
					azimuthInDegrees += 360;
				}
				if (azimuthInDegrees < 22)
				{
					m_Placement |= LabelPlacement.Right;
				}
				else if (azimuthInDegrees < 67.5)
				{
					m_Placement |= LabelPlacement.UpperRight;
				}
				else if (azimuthInDegrees < 112.5)
				{
					m_Placement |= LabelPlacement.Top;
				}
				else if (azimuthInDegrees < 157.5)
				{
					m_Placement |= LabelPlacement.UpperLeft;
				}
				else if (azimuthInDegrees < 202.5)
				{
					m_Placement |= LabelPlacement.Left;
				}
				else if (azimuthInDegrees < 247.5)
				{
					m_Placement |= LabelPlacement.LowerLeft;
				}
				else if (azimuthInDegrees < 292.5)
				{
					m_Placement |= LabelPlacement.Bottom;
				}
				else if (azimuthInDegrees < 337.5)
				{
					m_Placement |= LabelPlacement.LowerRight;
				}
				else
				{
					m_Placement |= LabelPlacement.Right;
				}
				m_Placement |= SlotPlacement;
				// With every side blocked, the label returns to its home slot one unit further out
				// and its blocked set resets, so later calls can try sides again; this counts as a
				// move.
				if (m_Placement == LabelPlacement.All)
				{
					m_Distance++;
					m_Placement = m_HomePlacement;
					m_Slot = m_HomeSlot;
					return true;
				}
				// The search restarts from home each time and ends because at least one side is
				// still free; it reports a move only if the home slot was blocked.
				m_Slot = m_HomeSlot;
				bool result = false;
				while (!IsPlacementFree())
				{
					NextSlot();
					result = true;
				}
				return result;
			}

			/// <summary>
			/// MemberwiseClone makes a shallow copy that shares font, brush and pen with this item.
			/// </summary>
			public PointLabelItem Clone()
			{
				PointLabelItem item = (PointLabelItem)MemberwiseClone();
				m_Placement = m_HomePlacement;
				m_Slot = 0;
				return item;
			}

			/// <summary>
			/// Brush and pen are optional; the pen also draws the line from AttachPoint to the
			/// anchor, and the text brush is made per call from the color captured at construction.
			/// </summary>
			public void Draw(IGraphicsEx graphics, StringFormat format)
			{
				Rectangle bounds = Bounds;
				if (m_Brush != null)
				{
					graphics.FillRectangle(m_Brush, bounds);
				}
				if (m_Pen != null)
				{
					graphics.DrawRectangle(m_Pen, bounds);
					Point pole = AttachPoint;
					graphics.DrawLine(m_Pen, pole.X, pole.Y, m_Center.X, m_Center.Y);
				}
				Brush brush = new SolidBrush(m_Color);
				graphics.DrawString(m_Label, m_Font, brush, (RectangleF)bounds, format);
				brush.Dispose();
			}
		}
	}
}
