/*
 * Holds the chart-wide series attributes in one AttributesBase record, persists them through
 * IPersistable, and manages the gallery (chart type) used by all series or by groups of series. A
 * gallery change starts in the Gallery setter. SetAttribute may ask for confirmation in design
 * mode and clears per-series overrides, then UpdateSeriesForGallery resolves a gallery-type
 * object, applies it globally or to a run of series, recomputes orientation and requests one
 * combined repaint. Gallery-type objects are cached in a 20-slot array indexed by gallery value
 * minus one. The constructor must run InitializeAttributes before AttachChart, because AttachChart
 * writes into the record InitializeAttributes creates.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;
using System.Web;
using System.Web.UI;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms {
	/// <summary>
	/// Series number -1 in the base constructor marks this object as the global attribute set
	/// rather than one series.
	/// </summary>
	public sealed class GlobalAttributes : SeriesAttributes, IDisposable, IPersistable {
		/// <summary>
		/// Repaint flag sets that are OR-ed together and passed to Repaint or Ambient.Repaint
		/// depending on what changed; UpdateSeriesForGallery starts every gallery change from
		/// RepaintGalleryChange and adds the others case by case.
		/// </summary>
		private const RepaintFlags RepaintGalleryChange = (RepaintFlags)2031664;
		private const RepaintFlags RepaintGalleryLayout = (RepaintFlags)4111;
		private const RepaintFlags RepaintOrientation = (RepaintFlags)524288;
		private const RepaintFlags RepaintSingleSeries = (RepaintFlags)32768;
		private const RepaintFlags RepaintStacked = (RepaintFlags)2097152;
		private const RepaintFlags RepaintMultipleColors = (RepaintFlags)4912;
		private const RepaintFlags RepaintStackedChange = (RepaintFlags)2097184;
		private const RepaintFlags RepaintHorizontalChange = (RepaintFlags)2031679;

		/// <summary>
		/// Bit masks applied to GalleryProp values cast to long, so that only the masked bits of an
		/// old and a new gallery's properties are compared when deciding on extra repaints or on
		/// multi-series compatibility.
		/// </summary>
		private const long GalleryPropLayoutMask = 268439552L;
		private const long GalleryPropMultiMask = 4096L;
		private const long GalleryPropStackMask = 16L;

		private AttributesBase _attr;
		/// <summary>
		/// One shared SeriesAttributes handed out by GetSeriesAttributes, whose Series number is
		/// overwritten on every call.
		/// </summary>
		private SeriesAttributes _saRef;
		private Chart _s;
		/// <summary>
		/// Cache of gallery-type objects, created lazily with 20 slots; slot i holds the object for
		/// gallery value i + 1.
		/// </summary>
		private IGalleryType[] _gtaRef;
		/// <summary>
		/// Nesting counter raised around internal gallery application; while it is nonzero
		/// SetAttribute skips the design-mode warning and the clearing of per-series overrides.
		/// </summary>
		private int _psaCount;
		private bool _fWarnOfGalleryChange;
		private PointLabelOrganizer _pointLabelOrganizer;

		internal GlobalAttributes (Chart _chart) : base (_chart, -1) {
			this.InitializeAttributes (_chart);
			this.AttachChart (_chart);
		}

		/// <summary>
		/// Ambient is read while building the link, so the base constructor must already have set
		/// it.
		/// </summary>
		internal void InitializeAttributes (IAmbient _chart) {
			_attr = new AttributesBase ();
			_attr.source = this;

			_saRef = new SeriesAttributes (_chart, -1);

			_attr.markerFont = new Font ("Wingdings", 8);
			_attr.pointLabels.borderWidth = 1;
			_attr.link = new Link (this, (ILinkHost)Ambient, Ambient.HasEvent);
			// The initial gallery is None, while Serialize and ShouldSerializeGallery treat Lines
			// as the default value.
			_attr.gallery = Gallery.None;
			_fWarnOfGalleryChange = true;
		}

		internal void AttachChart (Chart _chart) {
			_s = _chart;
			_attr.axisX = _s.AxisX;
			_attr.axisY = _s.AxisY;
			AmbientUtils.SetAmbient (_pointLabelOrganizer, _chart);
		}

		internal AttributesBase Attributes {
			get{ return _attr; }
		}

		#region IDisposable interface
		void IDisposable.Dispose () {
			base.Dispose ();
			if (_saRef != null)	((IDisposable)_saRef).Dispose ();
			DrawingHelper.DisposeFont(ref _attr.pointLabels.font, false);
			DrawingHelper.DisposeFont(ref _attr.markerFont, true);
			_gtaRef = null;
		}
		#endregion

		#region IPersistable

		/// <summary>
		/// Each field is passed in and reassigned from the call's result, so one method covers both
		/// directions. Colors and styles, point labels and general settings are handled in that
		/// order, each gated by the FileContents bits.
		/// </summary>
		void IPersistable.Serialize (bool _defaults, IPersistBase _pb) {
			FileContents _fc = (FileContents)_pb.FileContents;
			uint _inFlags = 0;

			if ((_fc & FileContents.ColorsAndStyles) != 0) {
				// In VML output the flag word is copied to _inFlags, each bit is handled as its
				// own named value, and the result is stored back at the end of the branch, so bits
				// handled inside the Border element are kept.
				if ((_pb.Flags & PersFlags.WritingVML) != 0) {
					_inFlags = (uint)_attr.flags;
					_inFlags = DrawingHelper.SerializeFlags (_pb, "Horizontal", _inFlags, (uint)AttributesFlags.Horizontal, false, true);
					_inFlags = DrawingHelper.SerializeFlags (_pb, "MultipleColors", _inFlags, (uint)AttributesFlags.EachBar, false, true);

					if (_pb.OpenElement ("Border")) {
						_pb.Serialize ("Width", ref _attr.border.width, (short)1);
						_pb.Serialize ("Color", ref _attr.border.color);
						_attr.border.dashStyle = (DashStyle)_pb.Serialize ("Style", _attr.border.dashStyle, DashStyle.Solid);
						_attr.borderEffect = (BorderEffect)_pb.Serialize ("Effect", _attr.borderEffect, BorderEffect.Dark);
						_inFlags = DrawingHelper.SerializeFlags (_pb, "Visible", _inFlags, (uint)AttributesFlags.Visible, true, false);
						_inFlags = DrawingHelper.SerializeFlags (_pb, "UseForLines", _inFlags, (uint)AttributesFlags.UseForLines, false, true);
						_inFlags = DrawingHelper.SerializeFlags (_pb, "BetweenSegments", _inFlags, (uint)AttributesFlags.BetweenSegments, false, true);
						_pb.CloseElement ();
					}

					if (_pb.OpenElement ("Line")) {
						_pb.Serialize ("Width", ref _attr.line.width, (short)2);
						_attr.line.dashStyle = (DashStyle)_pb.Serialize ("Style", _attr.line.dashStyle, DashStyle.Solid);
						_attr.line.startCap = (LineCap)_pb.Serialize ("StartCap", _attr.line.startCap, LineCap.Flat);
						_attr.line.endCap = (LineCap)_pb.Serialize ("EndCap", _attr.line.endCap, LineCap.Flat);
						_pb.CloseElement ();
					}

					_attr.flags = (AttributesFlags)_inFlags;
				} else {
					// Outside VML the whole flag word and the multi mask are handled as unnamed
					// raw values; the mask only when series or per-point attributes are part of
					// the file contents.
					_attr.flags = (AttributesFlags)_pb.Serialize ((string)null, _attr.flags, AttributesFlags.None);

					if ((_fc & (FileContents.SeriesAttributes | FileContents.PerPointAttributes)) != 0)
						_attr.multiMask = (MultiFlag)_pb.Serialize ((string)null, _attr.multiMask, default (MultiFlag));

					_attr.border.Serialize (_defaults, _pb);
					_attr.borderEffect = (BorderEffect)_pb.Serialize ((string)null, _attr.borderEffect, BorderEffect.Dark);
					_attr.line.Serialize (_defaults, _pb);
				}

				_pb.Serialize ("Color", ref _attr.color);
				_attr.fillMode = (FillMode)_pb.Serialize ("FillMode", _attr.fillMode, FillMode.Solid);
			}

			if (_pb.OpenElement ("PointLabels")) {
				_attr.pointLabels.Serialize (_defaults, _pb);
				_pb.CloseElement ();
			}

			if ((_fc & FileContents.General) != 0) {
				_gtaRef = (IGalleryType[])_pb.Serialize ("GalleryArray", (object)_gtaRef, (string)null, ObjFlags.OnlyAttributes | ObjFlags.MoveUp);
				_pb.Serialize ("Volume", ref _attr.volume, (short)75);
				_pb.Serialize ("MarkerSize", ref _attr.markerSize, (short)3);
				_attr.markerShape = (MarkerShape)_pb.Serialize ("MarkerShape", _attr.markerShape, MarkerShape.Marble);
				_attr.barShape = (BarShape)_pb.Serialize ("BarShape", _attr.barShape, BarShape.Rectangle);
				_pb.Serialize ("Picture", ref _attr.image);
				_attr.link = Link.SerializeLink (_pb, _attr.link);
				_attr.stacked = (Stacked)_pb.Serialize ("Stacked", _attr.stacked, Stacked.No);
				_pb.Serialize ("MarkerStep", ref _attr.markerStep, (short)1);
				Gallery _g = (Gallery)_pb.Serialize ("Gallery", _attr.gallery, Gallery.Lines);
				_pointLabelOrganizer = (PointLabelOrganizer)_pb.Serialize ("PointLabelOrganizer", (object)_pointLabelOrganizer, "PointLabelOrganizer", 0);

				IGalleryType _gtRef = null;
				// Values above 20 are extension galleries (UpdateSeriesForGallery looks them up by
				// key); for those the stored index and attribute object are used, while built-in
				// galleries leave _gtRef null so the type is resolved later.
				if ((int)_g > 20) {
					if ((_pb.Flags & PersFlags.WritingVML) == 0) {
						_pb.Serialize ("GalleryIndex", ref _attr.galleryIndex, 0);
						_attr.galleryType = (IGalleryType)_pb.Serialize ("GalleryAttributes", (object)_attr.galleryType, (string)null, ObjFlags.LeaveEmpty);
					}
					_gtRef = _attr.galleryType;
				}

				// With _defaults set, the gallery read above is not applied.
				if (_defaults)
					return;

				// Forced application skips the Activate calls, and the raised counter keeps
				// SetAttribute from warning or clearing overrides during this internal change.
				_psaCount++;
				ApplyGalleryType (_g, (int)_g, _gtRef, _gtRef as IGalleryTypeEx, true);
				AmbientUtils.SetAmbient (_attr.galleryType, Ambient);
				_psaCount--;

				// Then every other cached gallery type gets the ambient too, skipping the active
				// one, which was handled just above.
				IGalleryType[] _gtaList = _gtaRef;
				for (int i = 0; i < _gtaList.Length; i++)
					if (_gtaList [i] != _attr.galleryType)
						AmbientUtils.SetAmbient (_gtaList [i], Ambient);
			}
		}
		#endregion

		internal MultiFlag MultiMask {
			get { return _attr.multiMask; }
			set { _attr.multiMask = value; }
		}

		/// <summary>
		/// With fallback, the value is resolved through GetFinalValue for series -1 and point -1;
		/// without it, the raw value stored in the record is returned.
		/// </summary>
		protected internal override Object GetAttribute (AttributeCode attributeCode, bool fallback) {
			return fallback ?
				GetFinalValue (attributeCode, -1, -1, this) :
				_attr.GetAttribute (attributeCode);
		}

		/// <summary>
		/// Returns false only when the design-mode user declines, in which case nothing is stored.
		/// Otherwise the value is always stored, even when the counter is raised or designer output
		/// is loading and the checks are skipped.
		/// </summary>
		protected internal override bool SetAttribute (AttributeCode attributeCode, Object attributeValue) {
			if ((_psaCount == 0) && !_s.IsInitializingFromDesignerOutput) {
				if (Ambient.DesignMode
					&& _fWarnOfGalleryChange
					&& HasMultiFlag (AttributesBase.AttributeCodeToMultiFlag (attributeCode))) {
					string strNoAndNotCombine = Ambient.GetStringFromTable ("ChangeGlobalProp");
					string strMessage = String.Format (Ambient.Culture, strNoAndNotCombine, attributeCode);
					string strCaption = Ambient.GetStringFromTable ("Warning");
					if (MessageBox.Show(strMessage, strCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, _s.GetMessageBoxOptions ()) != DialogResult.Yes) return false;
				}
				// When the chart reports that it cleared per-series values for this attribute, the
				// whole multi mask is reset, so no attribute is marked as overridden any more.
				if (_s.ClearAttribute (attributeCode))
					MultiMask = 0;
			}
			_attr.SetAttribute (attributeCode, attributeValue);
			return true;
		}

		#region Gallery implementation

		/// <summary>
		/// Unless forced, the extended gallery is deactivated before ApplyGallery and activated
		/// after it; the property is read at each point, so if ApplyGallery replaces it, the old
		/// object is deactivated and the new one activated.
		/// </summary>
		internal void ApplyGalleryType (Gallery _g, int _nSeries, IGalleryType _gtRef, IGalleryTypeEx _gtexRef, bool force) {
			if (!force && (GalleryTypeEx != null))
				GalleryTypeEx.Activate (_nSeries, false, -1, _s);

			ApplyGallery (_g, _nSeries, _gtRef, _gtexRef);
			OptionalWrite ();

			if (!force && (GalleryTypeEx != null))
				GalleryTypeEx.Activate (_nSeries, true, -1, _s);
		}

		/// <summary>
		/// Gallery value g goes to slot g - 1, so only values 1 to 20 fit; for example Gallery
		/// value 1 lands in slot 0. Without force the object is only cached, not applied.
		/// </summary>
		internal void StoreGalleryType (Gallery _g, IGalleryType _gtRef, bool force) {
			if (_gtaRef == null)
				_gtaRef = new IGalleryType [20];

			AmbientUtils.SetAmbient(_gtRef, Ambient);
			_gtaRef[(int)_g - 1] = _gtRef;

			if (force) {
				ApplyGallery (_g, (int)_g, _gtRef, _gtRef as IGalleryTypeEx);
				OptionalWrite ();
			}
		}

		/// <summary>
		/// Copies the current gallery state into the attribute record so that the record matches
		/// the applied gallery.
		/// </summary>
		private void OptionalWrite() {
			_attr.galleryType	 = GalleryType;
			_attr.galleryTypeEx  = GalleryTypeEx;
			_attr.galleryIndex	 = (int)Gallery;
			_attr.typeProp		 = TypeProp;
		}

		/// <summary>
		/// Looks first at the active gallery when it matches, then at the cache, and only then
		/// creates a new object. Several gallery values share one class, and unknown values fall to
		/// Bar. A new object is cached without being applied.
		/// </summary>
		internal void ResolveGalleryType(Gallery _g, out IGalleryType _gtRef, out IGalleryTypeEx _gtexRef) {
			_gtexRef = null;

			if ((_g == _attr.gallery) && (GalleryType != null)) {
				_gtRef	 = GalleryType;
				_gtexRef = GalleryTypeEx;
				return;
			}

			if (_gtaRef != null) {
				_gtRef = GetGalleryType (_g);
				if (_gtRef != null) {
					_gtexRef = _gtRef as IGalleryTypeEx;
					return;
				}
			}

			switch (_g) {
				case Gallery.Lines:
				case Gallery.Step:		_gtRef = new Galleries.Line ();		break;

				case Gallery.Area:		_gtRef = new Galleries.Area ();		break;

				case Gallery.Scatter:	_gtRef = new Galleries.Scatter ();	break;

				case Gallery.Pie:
				case Gallery.Doughnut:	_gtRef = new Galleries.Pie ();		break;

				case Gallery.Curve:
				case Gallery.CurveArea:	_gtRef = new Galleries.Curve ();	break;

				case Gallery.Pareto:	_gtRef = new Galleries.Pareto ();	break;
				case Gallery.Radar:		_gtRef = new Galleries.Radar ();	break;

				case Gallery.HighLowClose:
				case Gallery.OpenHighLowClose:
				case Gallery.Candlestick:	_gtRef = new Galleries.HighLow ();		break;

				case Gallery.Pyramid:	_gtRef = new Galleries.Pyramid ();		break;

				case Gallery.Bubble:	_gtRef = new Galleries.Bubble ();		break;

				case Gallery.Surface:
				case Gallery.Contour:	_gtRef = new Galleries.Surface ();		break;

				case Gallery.Bar:
				case Gallery.Cube:
				case Gallery.Gantt:
				default:				_gtRef = new Galleries.Bar ();		break;
			}

			StoreGalleryType (_g, _gtRef, false);
			_gtexRef = _gtRef as IGalleryTypeEx;
		}

		/// <summary>
		/// Returns false when the change is rejected; every false return comes before any gallery
		/// is applied, so a rejection leaves the series unchanged. A true return means a repaint
		/// and a legend reload were requested.
		/// </summary>
		internal bool UpdateSeriesForGallery (SeriesAttributes _sa, Gallery _g, bool _fMultiSeries) {
			IGalleryType _gtRef = null;
			IGalleryTypeEx _gtexRef;
			int _nGallery;

			if (_s.IsInitializingFromDesignerOutput)
				_fMultiSeries = false;

			// Extension galleries are found by key and report their own index; built-in galleries
			// use their value as the index.
			if ((int)_g > 20)
				_gtRef = _s.Extensions.GetGalleryByKey ((int)_g, out _nGallery);
			else
				_nGallery = (int)_g;

			int _cData = 1;

			if (_gtRef != null)
				_gtexRef = _gtRef as IGalleryTypeEx;
			else
				ResolveGalleryType (_g, out _gtRef, out _gtexRef);

			int _cSeries = _gtRef.GetNumSeries ((int)_g);
			GalleryProp _gpRef = _gtRef.GetProperties ((int)_g);
			int _nSeries = _sa.Series;

			// _cSeries is how many series one instance of the new gallery consumes, and _cData is
			// how many series the data holds. Globally the count must divide evenly: a 3-series
			// gallery over 7 raw series gives 7 % 3 = 1 and is rejected.
			if (_fMultiSeries) {
				if ((_gtexRef != null) && !_gtexRef.CanActivate ((int)_sa.Gallery, _nSeries))
					return false;

				if (_nSeries != -1)
					_cData = ((IDualData)_s).Data.Series;
				else
					_cData = ((IDualData)_s).RawData.Series;

				if (_cSeries > _cData)
					return false;

				if ((_nSeries == -1) && ((_cData % _cSeries) != 0))
					return false;

				// Falls back to a global change when the gallery forbids multiple instances, when
				// it would consume every series and no extended gallery is active, or when its
				// multi bit differs from the current global type.
				if (((_gpRef & GalleryProp.NoMulti) != 0)
					|| ((_cSeries == _cData) && (GalleryTypeEx == null))
					|| (((long)_gpRef & GalleryPropMultiMask) != ((long)TypeProp & GalleryPropMultiMask)))
					_nSeries = -1;
			}

			Gallery _gOld = _sa.Gallery;
			IGalleryType _gtOld = _sa.GalleryType;
			GalleryProp _gpOld = _gtOld.GetProperties ((int)_gOld);
			RepaintFlags _fpRef = RepaintGalleryChange;

			// A global change adds the layout repaint only when the masked layout bits of the old
			// and new galleries differ.
			if (_nSeries == -1) {
				_fMultiSeries = false;
				if (((long)_gpOld & GalleryPropLayoutMask) != ((long)_gpRef & GalleryPropLayoutMask))
					_fpRef |= RepaintGalleryLayout;
				ApplyGalleryType (_g, _nGallery, _gtRef, _gtexRef, false);
			}

			// Walks backward to the first series of the run that shares the old gallery. If the
			// old gallery uses 3 series, _nSeries is 5 and series 4 and 3 show it, _nFirst becomes
			// 3.
			if (_fMultiSeries) {
				int _cOldSeries = _gtOld.GetNumSeries ((int)_gOld);
				int _nFirst = _nSeries;

				for (int i = 1; (i < _cOldSeries) && (i <= _nSeries) && (_s.GetSeriesAttributes2 (_nSeries - i).Gallery == _gOld); i++)
					_nFirst--;

				if ((_nFirst + _cSeries) > _cData)
					return false;

				// A wider new gallery may only take series that all show the old gallery. A
				// narrower one covers the largest multiple of its size within the old run: old 3
				// and new 2 give 3 - 1 = 2 series.
				if (_cSeries > _cOldSeries) {
					for (int i = 0; i < _cSeries; i++)
						if (_s.GetSeriesAttributes2 (_nFirst + i).Gallery != _gOld)
							return false;
				} else
					_cSeries = _cOldSeries - (_cOldSeries % _cSeries);

				int k = 0;
				for (; k < _cSeries; k++)
					_s.GetSeriesAttributes2 (_nFirst + k).ApplyGallery (_g, _nGallery, _gtRef, _gtexRef);
				// Series left over from the old run are reset to Lines with index 1.
				for (; k < _cOldSeries; k++)
					_s.GetSeriesAttributes2 (_nFirst + k).ApplyGallery (Gallery.Lines, 1, null, null);

				// When X values exist and the new gallery is not XY while the global type is, the
				// global gallery is switched too, with the counter raised.
				if (_s.Data.X.HasData && ((_gpRef & GalleryProp.XY) == 0) && ((TypeProp & GalleryProp.XY) != 0)) {
					_psaCount++;
					ApplyGalleryType (_g, _nGallery, _gtRef, _gtexRef, false);
					_psaCount--;
				}
			} else if (_nSeries != -1)
				_sa.ApplyGallery (_g, _nGallery, _gtRef, _gtexRef);

			// Orientation depends on the gallery, so it is recomputed after every change and adds
			// the orientation repaint only if it flipped.
			bool _fWasHorizontal = Ambient.ScaleInfo.m_bHorizontal;
			Ambient.ScaleInfo.m_bHorizontal = ComputeHorizontal ();
			if (_fWasHorizontal != Ambient.ScaleInfo.m_bHorizontal)
				_fpRef |= RepaintOrientation;

			if (!_fMultiSeries)
				_fpRef |= RepaintSingleSeries;

			// The stacked repaint is added only for a global change with stacking on, when the
			// stack bit differs between the old gallery and the newly applied one.
			if ((_nSeries == -1) && (_attr.stacked != 0)
				&& (((long)_gpOld & GalleryPropStackMask) != ((long)GalleryType.GetProperties ((int)_g) & GalleryPropStackMask)))
				_fpRef |= RepaintStacked;

			Ambient.Repaint (_fpRef);
			Ambient.ReloadLegendBox ();
			return true;
		}

		/// <summary>
		/// Requires the cache to exist and the gallery value to be from 1 to 20.
		/// </summary>
		internal IGalleryType GetGalleryType (Gallery _gType) {
			return _gtaRef [(int)_gType-1];
		}

		/// <summary>
		/// An explicit Horizontal flag wins; otherwise the chart is horizontal only when the
		/// gallery properties ask for it and no series overrides the gallery.
		/// </summary>
		internal bool ComputeHorizontal () {
			if (_attr.IsFlag (AttributesFlags.Horizontal))
				return true;
			if ((_attr.typeProp & GalleryProp.AlwaysHorz) == 0)
				return false;
			return !HasMultiFlag (MultiFlag.Gallery);
		}

		internal bool HasMultiFlag (MultiFlag _flag) {
			return (MultiMask & _flag) != 0;
		}

		#endregion

		/// <summary>
		/// Every caller receives the same instance, so a later call changes the Series of an object
		/// returned earlier.
		/// </summary>
		internal SeriesAttributes GetSeriesAttributes (int _nSeries) {
			_saRef.Series = _nSeries;
			return _saRef;
		}

		internal void SetGalleryActive (bool status) {
			if (GalleryTypeEx != null)
				GalleryTypeEx.Activate (GalleryIndex, status, -1, _s);
		}

		internal bool WarnOfGalleryChange {
			set { _fWarnOfGalleryChange = value; }
			get { return _fWarnOfGalleryChange; }
		}

		#region Public

		public override string ToString () {
			return "Global Attributes";
		}

		#region Hidden from developers

		/// <include file='doc-pa.xml' path='//Property[@name="Horizontal"]/Docs/*'/>
		[Browsable (false)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		public bool Horizontal {
			get { return _attr.IsFlag (AttributesFlags.Horizontal); }
			// Only an actual change recomputes the scale orientation, which also depends on the
			// gallery, and repaints.
			set {
				if (Horizontal != value) {
					_attr.SetFlag (AttributesFlags.Horizontal, value);
					Ambient.ScaleInfo.m_bHorizontal = ComputeHorizontal ();
					Repaint (RepaintHorizontalChange);
				}
			}
		}

		/// <include file='doc-pa.xml' path='//Property[@name="Stacked"]/Docs/*'/>
		[EldevexDescription("GlobalAttributes.Stacked")]
		[DefaultValue(Stacked.No)]
		[NotifyParentProperty(true)]
		public Stacked Stacked {
			get { return _attr.stacked; }
			// Goes through SetAttribute so the design-mode confirmation and the clearing of
			// per-series overrides apply here too.
			set {
				if (_attr.stacked != value) {
					SetAttribute (AttributeCode.Stacked, value);
					Repaint (RepaintStackedChange);
				}
			}

		}

		/// <include file='doc-pa.xml' path='//Property[@name="Gallery"]/Docs/*'/>
		[EldevexDescription("GlobalAttributes.Gallery")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.All)]
		public Gallery Gallery {
			get { return _attr.gallery; }
			// SetAttribute has already stored the new value, so the old one is restored before
			// UpdateSeriesForGallery, which reads the current gallery as the old one and compares
			// against it. In design mode the sample data is refreshed for the new type.
			set {
				Gallery _gOld = _attr.gallery;
				if (SetAttribute (AttributeCode.Gallery, value)) {
					_attr.gallery = _gOld;
					this.UpdateSeriesForGallery (this, value, false);
					if (Ambient.DesignMode) _s.RandomData.Update ();
				}
			}
		}

		/// <include file='doc-pa.xml' path='//Property[@name="MultipleColors"]/Docs/*'/>
		[DefaultValue(false)]
		[EldevexDescription("GlobalAttributes.MultipleColors")]
		[NotifyParentProperty(true)]
		public bool MultipleColors {
			get { return _attr.IsFlag (AttributesFlags.EachBar); }
			// No change check here: every set reloads the legend and repaints.
			set {
				_attr.SetFlag (AttributesFlags.EachBar, value);
				Ambient.ReloadLegendBox ();
				Repaint (RepaintMultipleColors);
			}
		}

		/// <include file='doc-dx.xml' path='//Property[@name="Link_Prop"]/Docs/*'/>
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[EldevexDescription("PointAttributes.Link")]
		[NotifyParentProperty(true)]
		[Browsable(true)]
		public Link Link {
			get { return _attr.link; }
		}

		#region Public but hidden from user
		/// <include file='doc-pa.xml' path='//Property[@name="PointLabelOrganizer"]/Docs/*'/>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PointLabelOrganizer PointLabelOrganizer {
			// Created on first access and given the chart as its ambient.
			get { 
				if (_pointLabelOrganizer == null) {
					_pointLabelOrganizer = new PointLabelOrganizer ();
					AmbientUtils.SetAmbient (_pointLabelOrganizer, _s);
				}
				return _pointLabelOrganizer; 
			}
		}

		/// <summary>
		/// These members only re-expose base members with attributes that hide them from the
		/// designer and the property grid.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		new public string Text {
			get {
				return base.Text;
			}
			set  {
				base.Text = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public Color Color{
			get{
				return base.Color;
			}
			set{
				base.Color = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public Color AlternateColor{
			get{
				return base.AlternateColor;
			}
			set{
				base.AlternateColor = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public HatchStyle Pattern{
			get{
				return base.Pattern;
			}
			set{
				base.Pattern = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public AxisX AxisX {
			get { return base.AxisX; }
			set { base.AxisX = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public AxisY AxisY {
			get { return base.AxisY; }
			set { base.AxisY = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public Pane Pane {
			get { return base.Pane; }
			set { base.Pane = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public bool Visible {
			get{
				return base.Visible;
			}
			set{
				base.Visible = value;
			}
		}
		#endregion
		#endregion

		[EditorBrowsable (EditorBrowsableState.Never)]
		public override bool ShouldSerializeGallery () {
			Gallery _g = _attr.gallery;
			return (_g != Gallery.Lines) && ((int)_g <= 20);
		}

		[EditorBrowsable (EditorBrowsableState.Never)]
		public override bool ShouldSerializeMarkerStep () {
			return (_attr.markerStep != 1);
		}

		[EditorBrowsable (EditorBrowsableState.Never)]
		public override bool ShouldSerializeBarShape () {
			return (_attr.barShape != BarShape.Rectangle);
		}

		[EditorBrowsable (EditorBrowsableState.Never)]
		public override bool ShouldSerializeMarkerShape () {
			return (_attr.markerShape != MarkerShape.Marble);
		}

		[EditorBrowsable (EditorBrowsableState.Never)]
		public override bool ShouldSerializeMarkerSize () {
			return (_attr.markerSize != 3);
		}

		[EditorBrowsable (EditorBrowsableState.Never)]
		public override bool ShouldSerializePattern () {
			// The pattern is written unless it equals (HatchStyle)(-1), the value this method
			// treats as the default.
			return (_attr.pattern != (HatchStyle)(-1));
		}

		[EditorBrowsable (EditorBrowsableState.Never)]
		public override bool ShouldSerializeFillMode () {
			return (_attr.fillMode != FillMode.Solid);
		}

		[EditorBrowsable (EditorBrowsableState.Never)]
		public override bool ShouldSerializeVolume () {
			return (_attr.volume != 75);
		}

		[EditorBrowsable (EditorBrowsableState.Never)]
		public override bool ShouldSerializeAlternateColor () {
			return !_attr.alternateColor.IsEmpty;
		}
		[EditorBrowsable (EditorBrowsableState.Never)]
		public override bool ShouldSerializeColor () {
			return !_attr.color.IsEmpty;
		}

		#endregion
	}
}
