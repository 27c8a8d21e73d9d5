namespace DravoTec.WebForms 
{
	using System;
	using DravoTec.WebForms.Internal;

	/// <summary>
	/// Defines the mode of real time data plotting.
	/// </summary>
	public class RealTimeSettings : DravoTec.WebForms.Internal.IPersistable {
		#region Fields
		private IDataEx data;
		private IDataAmbient ambient;

		private Line loopMarker;	// loop marker line
		private int bufferSize = 0;	// buffer size
		private RealTimeMode mode; // mode

		private int bufferHead; 		// head shift
		private int addedPoints; 		// added points
		private int dataOffset;		// x offset
		private int labelOffset;		// x offset of labels
		private int startPoint;		// points before adding
		private RealTimeFlags flags;			// flags
		#endregion

		#region Constructors

		/// <summary>
		/// Constructs RealTimeSettings with its default values.
		/// </summary>
		public RealTimeSettings() { }

		#endregion

		#region Internal methods
		internal RealTimeSettings(DataValues values) {
			this.Attach(values);
		}

		internal void Attach(DataValues values) {
			this.data = values;
			this.ambient = values.Ambient;
		}
		#endregion

		#region IPersistable Members

		/// <internalonly/>
		void DravoTec.WebForms.Internal.IPersistable.Serialize(bool reading, DravoTec.WebForms.Internal.IPersistBase persist) {
			persist.Serialize("BufferSize", ref this.bufferSize, 0);
			persist.Serialize("BufferHead", ref this.bufferHead, 0);
			persist.Serialize("AddedPoints", ref this.addedPoints, 0);
			persist.Serialize("DataOffset", ref this.dataOffset, 0);
			persist.Serialize("LabelOffset", ref this.labelOffset, 0);
			this.mode = (RealTimeMode)persist.Serialize("Mode", this.mode, RealTimeMode.Scroll);
			this.flags = (RealTimeFlags)persist.Serialize("Flags", this.flags, RealTimeFlags.None);
			this.loopMarker = (Line)persist.Serialize("LoopMarker", this.loopMarker, "Line", 0);
		}
		#endregion
	
		#region Internal members
		/// <summary>
		/// Sets the head and offsets back to zero. Under a pending push-back that has not filled
		/// the buffer, the points being added are shifted back out first.
		/// </summary>
		internal void ResetBuffer() {
			this.bufferHead = 0;
			this.dataOffset = this.labelOffset = 0;
			
			if ((this.flags & RealTimeFlags.PushBack) != 0 && (this.flags & RealTimeFlags.BufferFull) == 0) {
				this.data.ShiftData(this.addedPoints);
			}

			// Cleared last, because the shift decision above reads the flag before it is cleared.
			this.flags &= ~RealTimeFlags.BufferFull;
		}

		/// <summary>
		/// Maps a logical position to a slot in the circular buffer, e.g. index 3 with head 8 and
		/// size 10 gives slot 1. Requires a nonzero bufferSize unless absolute is true.
		/// </summary>
		internal int OffsetIndex(int index, bool absolute) {
			if (absolute) {
				return index;
			}

			return (index + bufferHead) % this.bufferSize;
		}
	
		internal int GetPhysicalIndex(int index) {
			bool full;
			int physical;
			
			// With no buffer, indexes run past the points that existed before the current
			// BeginAddData.
			if (bufferSize == 0) {
				return index + this.startPoint;
			}

			full = (flags & RealTimeFlags.BufferFull) != 0;

			// Wraps indexes beyond the buffer, so any logical index lands inside it.
			index = index % bufferSize;

			if ((this.flags & RealTimeFlags.PushFront) != 0) {
				// Before the buffer fills, front-pushed points are counted from the end of the
				// data. Once it is full, the rotating head supplies the ordering instead.
				physical = full ? index : data.Points - index - 1;
			} else if ((this.flags & RealTimeFlags.PushBack) != 0 && full) {
				// Reverses order within a full buffer. Index is already below bufferSize, so
				// physical ranges from 0 to bufferSize - 1.
				physical = bufferSize - index - 1;

				if (physical < 0) {
					physical += bufferSize;
				}
			} else {
				physical = index;
			}

			return this.OffsetIndex(physical, false);
		}

		internal bool AddingValues { get { return (flags & (RealTimeFlags.PushFront | RealTimeFlags.PushBack)) != 0; } }
		internal int BufferHead { get { return bufferHead; } }
		internal int DataOffset { get { return dataOffset; } }
		internal int LabelOffset { get { return labelOffset; } }
		#endregion

		#region Private members

		private void Repaint(RepaintFlags repaintFlags) {
			if (ambient != null) {
				ambient.Repaint(repaintFlags);
			}
		}

		#endregion

		#region  Properties
		
		/// <summary> 
		/// Gets or sets the size of the cyclic buffer.
		/// </summary>
		public int BufferSize { 
			get { return bufferSize; }
			set { 
				// Changing the size discards all data but keeps the series count and at most
				// bufferSize points. SuspendUpdate keeps Clear and the resizing from redrawing in
				// between.
				bufferSize = value;
				int series = data.Series;
				int points = data.Points;
				data.SuspendUpdate();
				data.Clear();
				data.Series = series;
				data.Points = Math.Min(points, bufferSize);
				data.ResumeUpdate();
				this.Repaint(RepaintFlags.DataAll | RepaintFlags.CalculateAreas);
			}
		}

		/// <summary>
		/// Gets or sets the mode of real time data plotting.
		/// </summary>
		public RealTimeMode Mode { get { return mode; } set { mode = value; this.Repaint(RepaintFlags.CalculateAreas); } } 

		/// <summary>
		/// Gets marker of loop position.
		/// </summary>
		public Line LoopMarker {
			get {
				if (loopMarker == null) {
					this.loopMarker = new Line(ambient, ElementColor.ElementLine);
				}

				return loopMarker;
			}
		}

		/// <summary>
		/// Gets whether the circular buffer is full.
		/// </summary>
		public bool IsBufferFull { get { return (flags & RealTimeFlags.BufferFull) != 0; } }

		/// <summary>
		/// Gets or sets if the fast scoll is performed while data are being added
		/// See also <seealso cref="RealTimeSettings.Mode"/>.
		/// </summary>
		public bool FastScroll { 
			get { return (flags & RealTimeFlags.FastScroll) != 0; }
			set {
				if (value) {
					this.flags |= RealTimeFlags.FastScroll;
				} else {
					this.flags &= ~RealTimeFlags.FastScroll;
				}

				this.Repaint(RepaintFlags.ChartArea | RepaintFlags.CalculateAreas);
			}
		}
	
		#endregion

		/// <summary>
		/// Starts adding data to the plot.
		/// See also <seealso cref="RealTimeSettings.EndAddData"/>.
		/// </summary>
		/// <param name="points">Gets or sets the number of points to be added.</param>
		/// <param name="action">Gets or sets the <see cref="RealTimeAction">RealTimeAction</see>.</param>
		public void BeginAddData(int points, RealTimeAction action) {
			// Begin/End must alternate. Either push flag still set means an EndAddData is
			// outstanding.
			if ((this.flags & (RealTimeFlags.PushFront | RealTimeFlags.PushBack)) != 0) {
				throw new InvalidOperationException("BeginAddData and EndAddData must be called in pairs");
			}
			
			this.flags |= (action == RealTimeAction.PushFront) ? RealTimeFlags.PushFront : RealTimeFlags.PushBack;
			this.startPoint = data.Points;
			this.addedPoints = points;

			// Total point count after adding, e.g. 8 existing + 5 new = 13. With a buffer of 10
			// this marks the buffer full and caps the count at 10.
			points += this.startPoint;

			if (this.bufferSize != 0) {
				if (points > this.bufferSize) {
					this.flags |= RealTimeFlags.BufferFull;
					points = this.bufferSize;
				}
			}

			// Resized before SuspendUpdate, so the point count change is applied right away.
			this.data.Points = points;
			this.data.SuspendUpdate();
		}

		/// <summary>
		/// Ends adding data to the plot.
		/// See also <seealso cref="RealTimeSettings.BeginAddData"/>.
		/// <param name="scrollLabels">Gets or sets whether to scroll also the labels or not.</param>
		/// <param name="scrollToEnd">If true scolling to the end of plot is performed.</param>
		/// </summary>
		public void EndAddData(bool scrollLabels, bool scrollToEnd) {
			bool full;
			bool pushFront;
			int head;
			bool repaint;
			Axis axis;
			int markerWidth;
			int index;
			int count;
		
			if ((this.flags & (RealTimeFlags.PushFront | RealTimeFlags.PushBack)) == 0) {
				throw new InvalidOperationException("BeginAddData and EndAddData must be called in pairs");
			}

			full = (this.flags & RealTimeFlags.BufferFull) != 0;
			pushFront = (this.flags & RealTimeFlags.PushFront) != 0;
			head = this.bufferHead;
		
			if (full) {
				if (pushFront) {
					// Rotates the head by the number of added points. Pushing back moves it the
					// opposite way; adding bufferSize keeps the operand non-negative for %, e.g.
					// head 2, size 10, 5 added gives 7.
					this.bufferHead = (head + this.addedPoints) % bufferSize;
				} else {
					this.bufferHead = (head + bufferSize - this.addedPoints % bufferSize) % bufferSize;
				}
			}

			repaint = true;
			axis = this.ambient.GlobalAttributes.axisX;

			// When scrolling or wrapping, the repaint is narrowed to what changed instead of a
			// full recalculation.
			if (axis.ScrollSize != 0 || full) {
				repaint = false;

				if (this.mode == RealTimeMode.Loop) {
					markerWidth = 0;

					if ((this.ambient.GlobalAttributes.typeProp & GalleryProp.Marker) != 0) {
						markerWidth = this.ambient.GlobalAttributes.markerSize;

						if (this.loopMarker == null) {
							// With no loop marker created, one pixel is assumed as its width.
							markerWidth++;
						} else {
							markerWidth += this.loopMarker.Width;
						}
					}

					// Invalidates the slots just written, starting at the slot where the new
					// points begin.
					index = pushFront ? head : this.bufferHead;
					count = 0;

					while (count < this.addedPoints) {
						ambient.InvalidatePoint(index, ambient.GlobalAttributes.typeProp, true, scrollLabels, markerWidth);
						index++;
						count++;
					}
				} else if (full) {
					// Records how far the view has shifted so data and, optionally, labels can be
					// drawn relative to it.
					this.dataOffset += this.addedPoints;
					this.ambient.ScrollPlotArea(pushFront ? this.addedPoints : -this.addedPoints, scrollLabels, false);

					if (scrollLabels) {
						this.labelOffset = this.dataOffset;
					}

					if (scrollToEnd) {
						axis.ScrollPosition = pushFront ? axis.ScrollSize : 0;
					}
				} else if (scrollToEnd) {
					// Not yet full: the scroll range still grows by the added points, so the new
					// points are included in the scroll target.
					axis.ScrollPosition = pushFront ? axis.ScrollSize + this.addedPoints : 0;
					repaint = true;
				}
			}

			// Cleared before ResumeUpdate so the pairing check accepts the next BeginAddData even
			// if updating throws.
			this.flags &= ~(RealTimeFlags.PushFront | RealTimeFlags.PushBack);
			this.addedPoints = 0;
			this.data.ResumeUpdate();
				
			if (repaint) {
				this.Repaint(RepaintFlags.CalculateAreas | RepaintFlags.DataAdded);
			} else {
				this.Repaint(RepaintFlags.None);
			}
		}
	}
}
