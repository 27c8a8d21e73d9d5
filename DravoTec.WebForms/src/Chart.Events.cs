namespace DravoTec.WebForms {
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Runtime.Serialization;
using DravoTec.WebForms.Internal;
using DravoTec.WebForms.Adornments;
using System.Globalization;
using System.Security.Permissions;
using System.ComponentModel.Design;

	/// <summary>
    /// DravoTec ASP.Net 2.0 control, a native server control that can be placed on any ASP.Net web page.
    /// </summary>
    public partial class Chart : DataBoundControl, 
        IDeserializationCallback, 
        IFrameClient, 
        IAdornmentHost,
        IContainerX,
        IDualData,
        IDataAmbient,
        IPaintDCHost,
        IPersistable,
        IPersonalizable, 
        IStateManager, 
        IPostBackEventHandler, 
        ICallbackEventHandler, 
        IServerControl,
        IMapHost {

		#region IPaintDCHost Members
		/// <summary>
		/// Turns a hit-test result into a UI object. A SeriesPointIndex becomes a point hit
		/// element, and any other IUIObject is returned as is.
		/// </summary>
		IUIObject IPaintDCHost.BuildUIObject (object obj) {
			SeriesPointIndex spIdx = obj as SeriesPointIndex;
			if (spIdx != null) {
				// A hit counts if either index is set. A result with both indices negative,
				// meaning nothing was hit, gives null.
				if (spIdx.series >= 0 || spIdx.point >= 0)
					return new PointHitElement(this, spIdx.series, spIdx.point, !spIdx.inBetween, spIdx.inBetween);
				return null;
			}
			IUIObject uio = obj as IUIObject;
			return uio;
		}
		#endregion
		#region IContainerX Members
		/// <summary>
		/// Decides whether an add-on extension may run by reading the extension's field from the
		/// licence info. It returns no flags when the extension is fully licensed, Trial while a
		/// trial is still running, and Invalid, alone or with other flags, otherwise. When it
		/// fails, eMessage carries text to show the user.
		/// </summary>
		LicenseTypes IContainerX.CheckExtension (string plugin, out string eMessage) {
			eMessage = null;
			string license = this.licenseInfo.GetExtraField (plugin);
			if (license == null || license.Length == 0) {
				eMessage = string.Format (Culture, "Invalid {0} License", plugin);
				return LicenseTypes.Invalid;
			}
			try {
				// The first character picks the licence kind. Any character not listed below falls
				// out of the switch and ends up Invalid.
				char c = license[0];
				switch (c) {
					case 'B':
					case 'T':
						// The version field starts at index 2, so the character at index 1 is
						// skipped. If no comma follows, IndexOf gives -1 and Substring gets a
						// negative length. That throws ArgumentOutOfRangeException, which is
						// caught below and turns into Invalid.
						int v1 = 2;
						int v2 = license.IndexOf (',', v1);
						int version = int.Parse (license.Substring (v1, v2 - v1), CultureInfo.InvariantCulture);
						v1 = v2 + 1;
						v2 = license.IndexOf (',', v1);
						// The days field may be the last one in the string, so a missing comma
						// means it runs to the end.
						if (v2 == -1)
							v2 = license.Length;
						int days = int.Parse (license.Substring (v1, v2 - v1), CultureInfo.InvariantCulture);
						// Both ends of the window are OLE Automation day numbers. For example,
						// version 100 and days 30 give a start of 37722 and an end of 37752. Both
						// bounds are inclusive, so the trial is valid on every day in that range.
						double start = version + 37622d;
						double now = System.DateTime.Now.ToOADate ();
						if (now >= start && now <= start + days)
							return LicenseTypes.Trial;
						eMessage = string.Format (Culture, "{0} License has expired", plugin);
						// An expired trial returns Invalid, Trial and Expired together. Callers
						// can then tell it apart from a licence that is simply missing or
						// unreadable, which gets Invalid alone.
						return LicenseTypes.Invalid | LicenseTypes.Trial | LicenseTypes.Expired;
					case 'L':
						// This kind of licence also requires the control itself to be a registered
						// version before it returns no flags.
						this.AssertRegisteredVersion (false, true, true);
						return 0;
					case 'I':
					case 'P':
					case 'R':
					case 'S':
					case 'W':
						return 0;
				}
			}
			catch (ArgumentOutOfRangeException) {
				return LicenseTypes.Invalid;
			}
			catch (FormatException) {
				return LicenseTypes.Invalid;
			}
			return LicenseTypes.Invalid;
		}

		/// <summary>
		/// Builds attributes for one series or point, starting from a clone of the global
		/// attributes so the shared defaults are never changed. It returns null when there are no
		/// global attributes.
		/// </summary>
		DravoTec.WebForms.Internal.AttributesBase IContainerX.GetAttributesBase (int seriesIdx, int pointIdx, object pAtt) {
			if( globalAttributes == null) return null;

			AttributesBase old = globalAttributes.Attributes.Clone();

			// Default colour and pattern are filled in only when both indices are given. A -1 in
			// either index returns the plain clone, with only pAtt applied on top.
			if( (old != null) && (seriesIdx != -1) && (pointIdx != -1)){
				int index = seriesIdx;
				// Galleries that show one series, and bars coloured one by one, vary by point
				// instead of by series. That way each point gets its own colour.
				bool byPoint = ((globalAttributes.TypeProp & GalleryProp.OneSeries) != 0) || old.IsFlag( AttributesFlags.EachBar);
				if( byPoint) index = pointIdx;
				// The pattern is the index cast directly to HatchStyle. Series 0 gets the first
				// hatch value, series 1 the next, and so on.
				old.pattern = (HatchStyle)index;
				old.color = ( this as IAmbient).GetDefaultSeriesColor( index);
				// The alternate colour comes from the main colour, so it must be set after the
				// colour above.
				old.alternateColor = DrawingHelper.GetBorderColor( BorderEffect.Opposite, old.color);
				// Series settings are applied first, then point settings, then rg when it is
				// present. Because later steps override earlier ones, changing this order changes
				// which setting wins.
				Series.a( seriesIdx, old);
				Points.a( seriesIdx, pointIdx, old);
				if( rg != null) rg.a( old);
			}

			// This is an explicit cast, so a non-null pAtt of any other type throws
			// InvalidCastException. A null pAtt just skips the final overrides.
			PointAttributes pa = (PointAttributes)pAtt;
			if( (pa != null) && (old != null)){
				pa.Apply( old);
			}
			return old;
		}
		/// <summary>
		/// The r flag is stored inverted. When it is set, gallery validation is off, and setting
		/// true clears it.
		/// </summary>
		bool IContainerX.ValidateSeriesGallery {
			get {
				return (stateFlags & DravoTec.WebForms.ChartStateFlags.r) == 0;
			}
			set {
				if (value)
					stateFlags &= ~DravoTec.WebForms.ChartStateFlags.r;
				else
					stateFlags |= DravoTec.WebForms.ChartStateFlags.r;
			}
		}

		void IContainerX.SetDirty () {
			// Any change an interface client reports counts as a user change.
			RaiseChangedByUser ();
		}
		string[] IContainerX.PaletteNames {
			get {
				// Palettes are loaded before reading, so the getter never returns names that have
				// not been initialised. The setter replaces them without loading.
				InitializePalettes ();
				return activePaletteNames;
			}
			set {
				activePaletteNames = value;
			}
		}
		#endregion

		#region Events
		#region PrePaint
		/// <summary>
		/// Raised before DravoTec performs a paint, where custom painting code can be added to run before and after DravoTec draws the chart.
		/// </summary>
		/// <remarks>
		/// To draw between the chart's points and markers and gridlines, use the inherited Chart.Paint event - a convenience wrapper for drawing between the chart's markers and grids.<br/>
		/// To draw behind everything (chart background/border adornments), use the PrePaint event - the code in this event will be called first.<br/>
		/// If you want to draw on top of everything use the PostPaint event - the code in this event will be called after DravoTec has finished drawing.<br/>
		/// When using PrePaint and PostPaint events (or inherited Chart.Paint event) for drawing custom graphics onto a chart, please be aware that any direct modifications to any of DravoTec's APIs from within these events will result in undefined behaviour. 
		///</remarks>
		/// <example>
		/// This sample uses the PrePaint event handler to override the default color of series 0.
		/// <list type="bullet">
		/// <item>
		///		<term>Csharp</term> 
		///		<description>
		///			<code>
		///<![CDATA[
		/// private void chart_PrePaint(object sender, CustomPaintEventArgs e) {
		///		foreach (Series s in chart.Series) {
		///			if (s.Index != 0) {
		///				continue;
		///			}
		///			s.Color = Color.Blue;
		///		}
		/// }
		/// ]]>
		///  </code>
		///</description>
		///</item>
		///<item>
		///<term>Visual Basic</term> 
		///<description>
		///<code>
		///<![CDATA[
		/// Private Sub chart_PrePaint(ByVal sender As Object, ByVal e As CustomPaintEventArgs)
		///		For Each s As Series In chart.Series
		///			If s.Index <> 0 Then
		///				Continue For
		///			End If
		///             s.Color = Color.Blue
		///		Next
		/// End Sub
		/// ]]>
		///   </code>
		///  </description>
		/// </item>
		/// </list>
		/// </example>
		public event CustomPaintEventHandler PrePaint {
			[MethodImpl (MethodImplOptions.Synchronized)]
			add {
				customPaintBefore += value;
			}
			[MethodImpl (MethodImplOptions.Synchronized)]
			remove {
				customPaintBefore -= value;
			}
		}

		/// <summary>
		/// Raised after DravoTec performs a paint, where custom painting code can be added to run before and after DravoTec draws the chart.
		/// </summary>
		/// <remarks>
		/// To draw between the chart's points and markers and gridlines, use the inherited Chart.Paint event - a convenience wrapper for drawing between the chart's markers and grids.<br/>
		/// To draw behind everything (chart background/border adornments), use the PrePaint event - the code in this event will be called first.<br/>
		/// If you want to draw on top of everything use the PostPaint event - the code in this event will be called after DravoTec has finished drawing.<br/>
		/// When using PrePaint and PostPaint events (or inherited Chart.Paint event) for drawing custom graphics onto a chart, please be aware that any direct modifications to any of DravoTec's APIs from within these events will result in undefined behaviour. 
		///</remarks>
		/// <example>
		/// This sample uses the PostPaint event handler to draw an Ellipse over the chart using the custom Graphics object provided by DravoTec inside the e parameter.
		/// <list type="bullet">
		/// <item>
		///		<term>Csharp</term> 
		///		<description>
		///			<code>
		///<![CDATA[
		/// private void chart_PostPaint(object sender, DravoTec.WebForms.CustomPaintEventArgs e) {
		///		Graphics g = e.DrawingArea.Graphics;
		///		g.DrawEllipse(new Pen(Color.Red, 5), e.DrawingArea.AbsoluteBounds);
		/// }
		///]]>
		///</code>
		///</description>
		///</item>
		///<item>
		///<term>Visual Basic</term> 
		///<description>
		///<code>
		///<![CDATA[
		/// Private Sub chart_PostPaint(ByVal sender As Object, ByVal e As CustomPaintEventArgs)
		///		Dim g As Graphics = e.DrawingArea.Graphics
		///		g.DrawEllipse(New Pen(Color.Red, 5), e.DrawingArea.AbsoluteBounds)
		/// End Sub
		/// ]]>
		///</code>
		///</description>
		/// </item>
		///</list>
		/// </example>
		public event CustomPaintEventHandler PostPaint {
			[MethodImpl (MethodImplOptions.Synchronized)]
			add {
				customPaintAfter += value;
			}
			[MethodImpl (MethodImplOptions.Synchronized)]
			remove {
				customPaintAfter -= value;
			}
		}
		#endregion
        #region GetAxisLabel
		/// <summary>
		/// Raised for every Axis that is visible.
		/// </summary>
        /// <remarks>
		/// The event is raised <em>BEFORE</em> the label has been set internally and allows the developer to specify a custom string value to override the existing one if neceassary. This event is raised for every series that is charted against an axis.
        /// </remarks>
        public event AxisLabelEventHandler GetAxisLabel {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                axisLabelHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                axisLabelHandler -= value;
            }
        }
        #endregion
        #region GetPointLabel
		/// <summary>
		/// Gets a data label of a point.
		/// </summary>
		/// <remarks>
		/// Gets or sets the point value of a label which was either specified manually or was automatically generated by DravoTec.
		/// </remarks>
        public event PointLabelEventHandler GetPointLabel {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                pointLabelHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                pointLabelHandler -= value;
            }
        }
        #endregion
        #region PaintMarker
		/// <summary>
		/// Raised before a marker is being painted by DravoTec.
		/// </summary>
		public event PaintMarkerEventHandler PrePaintMarker {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                paintMarkerBefore += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                paintMarkerBefore -= value;
            }
        }

		/// <summary>
		/// Raised after a marker was painted by DravoTec.
		/// </summary>
		public event PaintMarkerEventHandler PaintMarker {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                paintMarkerAfter += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                paintMarkerAfter -= value;
            }
        }
        #endregion
        #region ConditionalAttributesCallback
        /// <summary>
        /// Like the other events, it is backed by a private delegate. Add and remove are
        /// synchronized on the instance so that adding and removing handlers at the same time
        /// cannot lose one.
        /// </summary>
        public event ConditionalAttributesEventHandler ConditionalAttributesCallback {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                conditionalAttributesHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                conditionalAttributesHandler -= value;
            }
        }
        #endregion
        #region InternalCommand
        public event CommandUIEventHandler InternalCommand {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                commandUIBefore += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                commandUIBefore -= value;
            }
        }

        public event CommandUIEventHandler UserCommand {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                commandUIAfter += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                commandUIAfter -= value;
            }
        }
        #endregion
        #region ChangedByUser
		/// <summary>
		/// Raised for every change made by the user, such as resize, interactive editing.
		/// </summary>
		/// <example>
		/// This sample uses the ChangedByUser event handler to change the title of the chart when a particular series of points was dragged by the user.
		/// <list type="bullet">
		/// <item>
		///		<term>Csharp</term> 
		///		<description>
		///			<code>
		///<![CDATA[
		/// private void chart_ChangedByUser(object sender, DravoTec.WebForms.ChangedByUserEventArgs e) {
		///		PointsEditing pe = e as PointsEditing;
		///		if (pe == null) {
		///			return;
		///		}
		///		Series series = pe.GetSeries(0);
		///		if (series != null) {
		///			chart.Titles[0].Text = "Series A example";
		///		}
		/// }
		/// ]]>
		///  </code>
		///</description>
		///</item>
		///<item>
		///<term>Visual Basic</term> 
		///<description>
		///<code>
		///<![CDATA[
		/// Private Sub chart_ChangedByUser(ByVal sender As Object, ByVal e As DravoTec.WebForms.ChangedByUserEventArgs)
		///		Dim pe As PointsEditing = TryCast(e,PointsEditing)
		///		If pe Is Nothing Then
		///			Return
		///		End If
		///     Dim series As Series = pe.GetSeries(0)
		///     If series IsNot Nothing Then
		///			chart.Titles(0).Text = "Series A example"
		///		End If
		///   End Sub
		/// ]]>
		///   </code>
		///  </description>
		/// </item>
		/// </list>
		/// </example>
		public event ChangedByUserEventHandler ChangedByUser {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                changedByUserHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                changedByUserHandler -= value;
            }
        }
        #endregion
        #region UserScroll
		/// <summary>
		/// Raised after user has scrolled the axis.
		/// </summary>
		public event AxisEventHandler UserScroll {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                axisHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                axisHandler -= value;
            }
        }
        #endregion
        #region UserZoom
		/// <summary>
		/// Raised after user has completed an interactive zoom action.
		/// </summary>
		/// <remarks>
		/// DravoTec raises this event when the user has interactively zoomed in or out by using the keyboard, mouse or zoom toolbar buttons.
		/// </remarks>
        public event EventHandler UserZoom {
            // This event is stored in the initHandler field, so OnUserZoom is the method that
            // raises it.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                initHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                initHandler -= value;
            }
        }

		/// <summary>
		/// Provides a last chance for the user to change the axis scale before it is applied to the chart.
		/// </summary>
		/// <remarks>
		/// DravoTec raises this event before the value(s) are set for the axis scale after a zoom action has completed by the user using the keyboard, mouse or zoom toolbar buttons.<br/>
		/// Because this event is raised before the new zoom values are set for the axis scale, any change in the event argument values will be accepted by the chart.<br/>
		/// This means that the user can cancel or adjust the new zoom levels for any axis scale if necessary by implementing this event.
		/// </remarks>
		/// <example>
		/// The sample code shows how to cancel interactive zooming for any axis which has a scale minimum value specified.
		/// <list type="bullet">
		/// <item>
		///		<term>Csharp</term> 
		///		<description>
		///			<code>
		///<![CDATA[
		/// private void chart_UserZooming(object sender, DravoTec.WebForms.UserZoomingEventArgs e) {
		///		if (!e.Scale.AllowUserZooming) {
		///			return;
		///		}
		///		if (e.Minimum.HasValue && e.Minimum.Value != 0) {
		///			e.Cancel = true;
		///		}
		///		if (e.Maximum.HasValue && e.Maximum.Value != 100) {
		///			e.Cancel = true;
		///		}
		///	}
		/// ]]>
		///  </code>
		///</description>
		///</item>
		///<item>
		///<term>Visual Basic</term> 
		///<description>
		///<code>
		///<![CDATA[
		///	Private Sub chart_UserZooming(ByVal sender As Object, ByVal e UserZoomingEventArgs)
		///		If Not e.Scale.AllowUserZooning Then
		///			Return
		///		End If
		///		If e.Minimum IS Specified AndAlso e.Minimum.Value <> 0 Then
		///			e.Cancel = True
		///		End If
		///		If e.Maximum IS Specified AndAlso e.Maximum.Value <> 100 Then
		///			e.Cancel = True
		///		End If
		///	End Sub
		/// ]]>
		///   </code>
		///  </description>
		/// </item>
		/// </list>
		/// </example>
		public event UserZoomingEventHandler UserZooming {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                userZoomingHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                userZoomingHandler -= value;
            }
        }
        #endregion
        #region AttributesChanged
        [EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public event EventHandler AttributesChanged {
			[MethodImpl(MethodImplOptions.Synchronized)]
            add {
				attributesChangedHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
				attributesChangedHandler -= value;
            }
        }
        #endregion
        #endregion

        #region Event Handling

        #region OnPrePaint
        /// <summary>
        /// Each On method below does nothing while AllowEvents is false. Handlers added at that
        /// time are kept but not called.
        /// </summary>
        protected internal void OnPrePaint(CustomPaintEventArgs e) {
            if (customPaintBefore != null && AllowEvents) {
                customPaintBefore(this, e);
            }
        }
        #endregion
        #region OnPostPaint
        protected internal void OnPostPaint(CustomPaintEventArgs e) {
            if (customPaintAfter != null && AllowEvents) {
                customPaintAfter(this, e);
            }
        }
        #endregion
        #region OnGetAxisLabel
        protected internal void OnGetAxisLabel(AxisLabelEventArgs e) {
            if (axisLabelHandler != null && AllowEvents) {
                axisLabelHandler(this, e);
            }
        }
        #endregion
        #region OnGetPointLabel
        protected internal void OnGetPointLabel(PointLabelEventArgs e) {
            if (pointLabelHandler != null && AllowEvents) {
                pointLabelHandler(this, e);
            }
        }
        #endregion
        #region OnPrePaintMarker
        protected internal void OnPrePaintMarker(PaintMarkerEventArgs e) {
            if (paintMarkerBefore != null && AllowEvents) {
                paintMarkerBefore(this, e);
            }
        }
        #endregion
        #region OnPaintMarker
        protected internal void OnPaintMarker(PaintMarkerEventArgs e) {
            if (paintMarkerAfter != null && AllowEvents) {
                paintMarkerAfter(this, e);
            }
        }
        #endregion
        #region OnUserScroll
        protected internal void OnUserScroll(AxisEventArgs e) {
            if (axisHandler != null && AllowEvents) {
                axisHandler(this, e);
            }
        }
        #endregion
        #region OnUserZoom
        protected internal void OnUserZoom(EventArgs e) {
            // This raises the handlers added through UserZoom.
            if (initHandler != null && AllowEvents) {
                initHandler(this, e);
            }
        }
        #endregion
        #region OnUserZooming
        /// <summary>
        /// It is raised before new zoom values are applied, so changes a handler makes to e are
        /// seen by the caller.
        /// </summary>
        protected internal void OnUserZooming(UserZoomingEventArgs e) {
            if (userZoomingHandler != null && AllowEvents) {
                userZoomingHandler(this, e);
            }
        }
        #endregion
        #region OnInternalCommand
        protected internal void OnInternalCommand(CommandUIEventArgs e) {
            if (commandUIBefore != null && AllowEvents) {
                commandUIBefore(this, e);
            }
        }
        protected internal void OnUserCommand(CommandUIEventArgs e) {
            if (commandUIAfter != null && AllowEvents) {
                commandUIAfter(this, e);
            }
        }
        #endregion
        #region OnChangedByUser
        protected internal void OnChangedByUser(ChangedByUserEventArgs e) {
            if (changedByUserHandler != null && AllowEvents) {
                changedByUserHandler(this, e);
            }
        }
        #endregion
        #region OnConditionalAttributes
        protected internal void OnConditionalAttributes(ConditionalAttributesEventArgs e) {
            if (conditionalAttributesHandler != null && AllowEvents) {
                conditionalAttributesHandler(this, e);
            }
        }
        #endregion
        #region OnAttributesChanged
        protected internal void OnAttributesChanged(EventArgs e) {
            if (attributesChangedHandler != null && AllowEvents) {
                attributesChangedHandler(this, e);
            }
        }
        #endregion

        #endregion

        #region IAdornmentHost
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColor() {
            // Colours that come from the ambient are left out of the saved page. They are then
            // taken from the ambient again on load, not frozen.
            return !backColorAmbient.IsFromAmbient;
        }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeForeColor() {
            return !foreColorAmbient.IsFromAmbient;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializePlotAreaColor() {
            return !plotAreaColorAmbient.IsFromAmbient;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetPlotAreaColor() {
			// An empty colour clears the colour set here, so the plot area falls back to its
			// default.
			PlotAreaColor = System.Drawing.Color.Empty;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBorder () {
			// Only an image border of the Client type with its default colour is left out. Every
			// other border, and any border that is not an ImageBorder, is always saved.
			ImageBorder ib = frame.Border as ImageBorder;
			if (ib != null)
				return ib.Type != ImageBorderType.Client ? true : ib.ShouldSerializeColor ();
			return true;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetBorder () {
			(this as IAdornmentHost).OnAdornmentDirty (true, true);
			SetDefaultBorder ();
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackground () {
			// A gradient background is left out only when it is the from-and-to type and both of
			// its colours are default. Any other background is always saved.
			GradientBackground gb = frame.Background as GradientBackground;
			if (gb != null)
				return gb.Type != GradientType.ColorFromAndTo || gb.ShouldSerializeColorFrom () || gb.ShouldSerializeColorTo ();
			return true;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetBackground () {
			(this as IAdornmentHost).OnAdornmentDirty (true, true);
			SetDefaultBackground ();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializePageColor() {
			// An empty page colour means none is set, so it is not saved.
			return !pageColor.IsEmpty;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetPageColor() {
			PageColor = System.Drawing.Color.Empty;
        }
		#endregion

		#region IDataAmbient
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeSeries () {
			// Series are saved only when there is a multi mask and the q flag is clear. Without a
			// multi mask they are never saved here.
			if (HasMultiMask ()) {
                return (InternalFlag & ChartStateFlags.q) == 0;
			}
			return false;
		}
		#endregion
	}
}
