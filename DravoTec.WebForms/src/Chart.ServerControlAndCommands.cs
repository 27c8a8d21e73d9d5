/*
 * Implements the chart control's server-side glue: hosting properties for the client-side image
 * map, command dispatch for requests coming back from the browser, callback and postback state,
 * and the top-level paint sequence. Client requests name chart elements with comma-separated path
 * strings such as "X,0" or "G,3,X,0". FindUIObjectByPath and ResolveUIObject turn those strings
 * into live objects, which the command, hit-test and highlight handlers then use. The stateFlags
 * bits are shared across these members. BuildViewStateScript sets the Callback flag that
 * IMapHost.IsCallback and IMapHost.Interactive read, and UpdatePostBackState sets the PostBack bit
 * that ApplyOutputInfo checks.
 */
namespace DravoTec.WebForms
{
    #region Using directives

    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using DravoTec.WebForms;
    using DravoTec.WebForms.Internal;

    #endregion

    /// <summary>
    /// Represents an ASP.NET chart control.
    /// </summary>
    public partial class Chart : DataBoundControl, IDeserializationCallback, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, IPersonalizable, IStateManager, IPostBackEventHandler, ICallbackEventHandler, IServerControl, IMapHost
    {
        #region Internal methods

        internal bool IsDesignMode
        {
            get { return DesignMode; }
        }

        internal string CurrentViewState
        {
            get { return errorText; }
        }

        internal bool CanPaint(IGraphicsEx g)
        {
            // Returns true for every surface; the argument is not inspected.
            return true;
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are compiled away unless the
        /// calling code defines the NEVER symbol.
        /// </summary>
        [Conditional("NEVER")]
        internal void DebugTrace()
        {
        }

        [Conditional("NEVER")]
        internal void DebugLog()
        {
        }

        /// <summary>
        /// Does nothing in design mode or when a stored personalization can be restored. Otherwise,
        /// if restoring is enabled, the chart's current settings become the default.
        /// </summary>
        internal void InitializeDefaultState()
        {
            if (DesignMode)
            {
                return;
            }
            if (personalizeAttributes.CanRestore)
            {
                return;
            }
            if (personalizeAttributes.EnableRestore)
            {
                personalizeAttributes.SetAsDefault();
            }
        }

        internal void RaiseChangedByUser()
        {
            OnChangedByUser(new ChangedByUserEventArgs());
        }

        /// <summary>
        /// Returns false whenever the parent is not a WebPart. With checkDesignMode set, it also
        /// requires the page's WebPartManager to be in design display mode.
        /// </summary>
        internal bool ShouldRenderStandalone(bool checkDesignMode)
        {
            WebPart webPart = Parent as WebPart;
            if (webPart == null)
            {
                return false;
            }
            if (!checkDesignMode)
            {
                return true;
            }
            WebPartManager manager = WebPartManager.GetCurrentWebPartManager(Page);
            return manager.DisplayMode == WebPartManager.DesignDisplayMode;
        }

        #region Interface IMapHost

        IEnumerable IMapHost.ContextMenuCommands
        {
            get
            {
                // A null result, rather than an empty list, signals that context menus are off.
                if (!ContextMenus)
                {
                    return null;
                }
                CommandCollection commands = Commands;
                // Reading this property has a side effect: it disables these two numbered commands
                // in the shared Commands collection each time it is read.
                commands[29449].Enabled = false;
                commands[29450].Enabled = false;
                // The eight context-menu commands are returned in this fixed order.
                ArrayList collection = new ArrayList(8);
                collection.Add(commands[CommandId.ContextMenuAxis]);
                collection.Add(commands[CommandId.ContextMenuBack]);
                collection.Add(commands[CommandId.ContextMenuBar]);
                collection.Add(commands[CommandId.ContextMenuCustomGridLine]);
                collection.Add(commands[CommandId.ContextMenuSeries]);
                collection.Add(commands[CommandId.ContextMenuAxisSection]);
                collection.Add(commands[CommandId.ContextMenuTitle]);
                collection.Add(commands[CommandId.ContextMenuTool]);
                return collection;
            }
        }

        bool IMapHost.IsCallback
        {
            // The Callback bit is set by BuildViewStateScript, so this is true only after a
            // callback response has started.
            get { return ((stateFlags & ChartStateFlags.Callback) != 0); }
        }

        IEnumerable IMapHost.InvisibleCommands
        {
            get
            {
                ArrayList al = new ArrayList();
                // Toolbar commands are listed only when context menus are enabled and there is no
                // visible toolbar. Items with no command are skipped.
                if ((toolBar == null || !toolBar.Visible) && ContextMenus)
                {
                    foreach (ToolBarItem tbItem in (IEnumerable)ToolBar)
                    {
                        if (tbItem.Command != null)
                        {
                            al.Add(tbItem.Command);
                        }
                    }
                }
                // The four scroll commands are added only when the AllowScroll style is set.
                if (HasStyle(ChartStyles.AllowScroll))
                {
                    al.Add(Commands[CommandId.ScrollForward]);
                    al.Add(Commands[CommandId.ScrollForwardPage]);
                    al.Add(Commands[CommandId.ScrollBack]);
                    al.Add(Commands[CommandId.ScrollBackPage]);
                }
                return al;
            }
        }

        bool IMapHost.Interactive
        {
            get
            {
                // InteractiveImage must be on first. After that, any control with a Page is
                // interactive, and a control without one is interactive only during a callback.
                if (!InteractiveImage)
                {
                    return false;
                }
                if (Page != null)
                {
                    return true;
                }
                return ((stateFlags & ChartStateFlags.Callback) != 0);
            }
        }

        #endregion Interface IMapHost

        #region Interface IServerControl

        IPersistBase IServerControl.GetConfigReader(string sTag)
        {
            IPersistBase persist = OutputSettings.LoadConfig(sTag);
            // When LoadConfig returns null, a SerializerStub built with flag value 1 takes its
            // place, so callers always get a reader.
            if (persist == null)
            {
                persist = new SerializerStub((PersFlags)1);
            }
            return persist;
        }

        string IServerControl.GetStringFromTable(string sId)
        {
            return ResolveMask(sId);
        }

        IStateAndOutputHandler IServerControl.StateAndOutputHandler
        {
            get { return StateAndOutputHandler; }
        }

        bool IServerControl.SavingToWebForm
        {
            // This property reads and writes the same isDataBinding field that data binding uses.
            get { return isDataBinding; }
            set { isDataBinding = value; }
        }

        IOutputWriter IServerControl.OutputWriter
        {
            get
            {
                // The writer is created on first access, so outputWriter2 is never read before it
                // exists.
                EnsureOutputWriter();
                return outputWriter2;
            }
        }

        #endregion Interface IServerControl

        #endregion Internal methods

        #region Private properties

        private bool GenerateLicenseUrl
        {
            // True while the License bit is absent from contentFlags.
            get { return (contentFlags & FileContents.License) == 0; }
        }

        private bool HasUrls
        {
            get { return (stateFlags & ChartStateFlags.HasUrls) != 0; }
        }

        /// <summary>
        /// Gets the identifier of the client-side object.
        /// </summary>
        protected virtual string ClassId
        {
            get
            {
                // The ID is the download path, the client assembly name, and then
                // "#DravoTec.NetIEClient.Chart".
                return string.Format(CultureInfo.InvariantCulture, "{0}/{1}#DravoTec.NetIEClient.Chart", OutputSettings.GetDownloadPath(), "DravoTec.NetIEClient.dll");
            }
        }

        #endregion Private properties

        #region Command-related methods

        private void ApplyFontCommand(string sInfo)
        {
            // ParseCommand splits sInfo into a command id, an optional object path in sParams,
            // and, for font commands, the parsed font fields.
            string sParams;
            string[] aFontParams;
            CommandId cmdId = CommandSerializer.ParseCommand(sInfo, out sParams, out aFontParams);
            switch (cmdId)
            {
                case CommandId.Font:
                    {
                        if (aFontParams == null)
                        {
                            return;
                        }
                        // The fields are name, integer point size, then the bold, italic and
                        // underline flags. Only the exact lowercase text "true" turns a style on,
                        // and int.Parse throws if the size is not an integer.
                        FontStyle style = FontStyle.Regular;
                        if (aFontParams[2] == "true")
                        {
                            style |= FontStyle.Bold;
                        }
                        if (aFontParams[3] == "true")
                        {
                            style |= FontStyle.Italic;
                        }
                        if (aFontParams[4] == "true")
                        {
                            style |= FontStyle.Underline;
                        }
                        Font font = new Font(aFontParams[0], int.Parse(aFontParams[1], CultureInfo.InvariantCulture), style);
                        // If the path resolves to an object with a Font property of type Font, the
                        // font goes there and is cleared, so the chart's own Font is set only when
                        // no target took it.
                        if (sParams != null)
                        {
                            IUIObject obj = FindUIObjectByPath(sParams);
                            if (obj != null)
                            {
                                PropertyInfo info = obj.GetType().GetProperty("Font", typeof(Font));
                                if (info != null)
                                {
                                    info.SetValue(obj, font, null);
                                    font = null;
                                }
                            }
                        }
                        if (font != null)
                        {
                            Font = font;
                        }
                        break;
                    }

                case CommandId.ExportData:
                    {
                        // Exports the data as text into memory and decodes it as UTF-16. The
                        // resulting string holds charCount characters starting at index 1. For
                        // example, 10 bytes give 5 characters in a 6-slot array, and slots 1 to 5
                        // are used, so the first decoded character is dropped.
                        MemoryStream temporaryStream = new MemoryStream();
                        Export(FileFormat.Text, temporaryStream);
                        Decoder decoder = System.Text.Encoding.Unicode.GetDecoder();
                        byte[] bytes = temporaryStream.ToArray();
                        int charCount = decoder.GetCharCount(bytes, 0, bytes.Length);
                        char[] chars = new char[charCount + 1];
                        decoder.GetChars(bytes, 0, bytes.Length, chars, 0, true);
                        callbackOutput = CommandSerializer.BuildMarkedCommand(CommandId.ExportData, new string(chars, 1, chars.Length - 1));
                        break;
                    }

                case CommandId.HelpContents:
                    break;
            }
        }

        private void RaiseCommandEvent(string sInfo)
        {
            ((IDataEx)dataValues).RandomIfNeeded(RandomFlags.None);
            EnsureCommands(false, false, false);
            IUIObject uiObject = null;
            int iContainerPointIndex, iCommandNum;
            string doParams;
            // ParseIndexes extracts the command's container index, the command number, and an
            // optional object path. The path lets handlers receive the element the command was
            // invoked on.
            CommandSerializer.ParseIndexes(sInfo, out iContainerPointIndex, out iCommandNum, out doParams);
            if (doParams != null)
            {
                uiObject = FindUIObjectByPath(doParams);
            }
            HandleCommand(this, new CommandsEventArgs(commands[iContainerPointIndex], 0, iContainerPointIndex, 0, iCommandNum)
            {
                uiObject = uiObject
            });
        }

        private IUIObject FindUIObjectByPath(string itemDesc)
        {
            return ResolveUIObject(itemDesc.Split(','));
        }

        private IUIObject ResolveUIObject(string[] list)
        {
            // The first character of list[0] picks the element kind, and list[1] is its index. A
            // failed TryParse leaves num at 0.
            if (list.Length < 2)
            {
                return null;
            }
            int num;
            int.TryParse(list[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out num);
            switch (list[0][0])
            {
                case 'B':
                    return panes[num];

                case 'D':
                    // Docked bars are matched by their ZOrder value rather than by position; if no
                    // bar matches, the result is null.
                    foreach (DockableBar bar in frame.Bars)
                    {
                        if (bar.ZOrder == num)
                        {
                            return (object)bar as IUIObject;
                        }
                    }
                    return null;

                case 'E':
                    {
                        // Everything after the first two entries is passed to the extension, which
                        // resolves its own items.
                        IExtensionX extension = (IExtensionX)extensions[num];
                        string[] extensionItemNames = new string[list.Length - 2];
                        Array.Copy(list, 2, extensionItemNames, 0, extensionItemNames.Length);
                        return extension.GetUIObjectFromString(extensionItemNames);
                    }

                case 'G':
                    {
                        // Gridlines, sections, scroll bars and axis titles all recurse on the
                        // remaining entries to find their owner. For example, "G,3,X,0" resolves
                        // "X,0" to axesX[0] and then returns its CustomGridLines[3].
                        string[] sourceArray = new string[list.Length - 2];
                        Array.Copy(list, 2, sourceArray, 0, sourceArray.Length);
                        return ((Axis)ResolveUIObject(sourceArray)).CustomGridLines[num];
                    }

                case 'P':
                    {
                        int firstIndex = num;
                        // A point needs two indexes, so list[2] supplies the second one; it is
                        // parsed with the chart's Culture rather than the invariant culture.
                        int secondIndex = int.Parse(list[2], Culture);
                        return new PointHitElement(this, firstIndex, secondIndex, true, false);
                    }

                case 'S':
                    {
                        string[] sourceArray = new string[list.Length - 2];
                        Array.Copy(list, 2, sourceArray, 0, sourceArray.Length);
                        var axis = (Axis)ResolveUIObject(sourceArray);
                        return axis.Sections[num];
                    }

                case 'T':
                    return titles[num];

                case 'X':
                    return axesX[num];

                case 'Y':
                    // "Y,p,a" selects axis a of pane p.
                    int axisIndex = int.Parse(list[2], CultureInfo.InvariantCulture);
                    return panes[num].Axes[axisIndex];

                case 's':
                    // Here list[1] is a letter rather than a number: a leading 'H' passes true to
                    // GetScrollBar. For example, "s,H,B,0" asks panes[0] for that scroll bar.
                    string[] scrollBarParams = new string[list.Length - 2];
                    Array.Copy(list, 2, scrollBarParams, 0, scrollBarParams.Length);
                    var sc = (IScrollBarContainer)ResolveUIObject(scrollBarParams);
                    return sc.GetScrollBar(list[1][0] == 'H');

                case 't':
                    string[] baseparams = new string[list.Length - 2];
                    Array.Copy(list, 2, baseparams, 0, baseparams.Length);
                    return ((Axis)ResolveUIObject(baseparams)).Title;
            }

            // Any unrecognized kind letter yields null.
            return null;
        }

        /// <summary>
        /// Called when the user clicks the chart on the client side. The clicked element gets the
        /// command first; when it does not handle it, the OnClick event is raised.
        /// </summary>
        /// <param name="itemDesc">A string describing the object type and the item object.</param>
        internal void HandleHitTest(string itemDesc)
        {
            var o = FindUIObjectByPath(itemDesc);
            HitTestEventArgs e = new HitTestEventArgs(o);
            var commit = false;
            // The element may set commit to true to consume the click. In that case OnClick is not
            // raised.
            o.OnCommandEvent(this, new CommandsEventArgs(-1, 0), ref commit);
            if (!commit)
            {
                OnClick(e);
            }
        }

        private void HandlePersonalization(string sAction)
        {
            // Without a subscribed handler, personalization requests are ignored entirely.
            if (personalizeHandler == null)
            {
                return;
            }
            PersonalizeAction action = PersonalizeAttributes.ParseAction(sAction);
            Stream stream = null;
            // Only the action whose value is zero reads the posted request body into the event's
            // stream.
            if (action == (PersonalizeAction)0)
            {
                stream = GetPostedStream();
            }
            PersonalizeEventArgs e = new PersonalizeEventArgs(action, stream);
            personalizeHandler(this, e);
            // For Load, the handler supplies a stream in e.Stream, which is imported as a binary
            // template and replaces the chart's settings.
            if (action == PersonalizeAction.Load && e.Stream != null)
            {
                Import(FileFormat.BinaryTemplate, e.Stream);
            }
        }

        private void RaiseUserCallback(string sArgument)
        {
            UserCallbackEventArgs e = new UserCallbackEventArgs(sArgument);
            OnUserCallback(e);
            // The handler's result is stored so that BuildViewStateScript can send it back in the
            // callback response.
            callbackResult2 = e.Result;
        }

        private void HighlightUIObject(string itemDesc)
        {
            IUIObject uiObject = FindUIObjectByPath(itemDesc);
            if (uiObject == null)
            {
                // A path that resolves to nothing clears any existing highlight.
                Highlight.ClearHighlight(null);
                return;
            }
            // The layout is refreshed before the item is highlighted.
            RefreshLayout();
            Highlight.HighlightItem(uiObject);
        }

        internal string GetInfoString(string sClickedItem, HitType type, int imageX, int imageY, GetInfoStringFlag flags)
        {
            // The Title check takes precedence. When Title is set, the URL encodings are not added
            // even if Url is also requested. Titles are newline- and tag-encoded only for tooltip
            // style 2.
            if ((flags & GetInfoStringFlag.Title) != 0)
            {
                if (imageSettings.ToolTips == (ImageToolTipStyle)2)
                {
                    flags |= GetInfoStringFlag.EncodeNewLine | GetInfoStringFlag.EncodeTag;
                }
            }
            else if ((flags & GetInfoStringFlag.Url) != 0)
            {
                flags |= GetInfoStringFlag.EncodeWhite | GetInfoStringFlag.EncodeChar;
            }

            string sHyperText = null;
            if ((flags & GetInfoStringFlag.EncodeNewLine) != 0)
            {
                // With newline encoding, line breaks in the formatted text become the HTML "<br>"
                // tag.
                sHyperText = "<br>";
            }
            return FormatInfoString(sClickedItem, type, imageX, imageY, flags, sHyperText);
        }

        #endregion Command-related methods

        #region Client-server

        private string BuildViewStateScript()
        {
            // The Callback bit is set before the view state is saved, so both the saved state and
            // IMapHost.IsCallback see the callback.
            stateFlags |= ChartStateFlags.Callback;
            string viewState = (string)SaveViewState();
            OutputString scriptDeclarations = new OutputString(128, Culture);
            OutputString renderingInitializationString = new OutputString(1024, Culture);
            OutputInfo netOutputInfo = BuildOutputInfo(scriptDeclarations, renderingInitializationString, false, renderFormat, UniqueID);
            // The response packs the control's UniqueID, the script suffix, the view state, the
            // image content URL, the user callback result, and the rendering initialization script
            // into one string.
            return CommandSerializer.BuildCommandData(UniqueID, outputWriter2.ScriptSufix, viewState, netOutputInfo.ContentUrl, callbackResult2, renderingInitializationString.ToString());
        }

        private void UpdatePostBackState()
        {
            // The postback link is needed when a click handler is attached or the AlwaysPostBack
            // flag is set; otherwise both the flag and the link's PostBack setting are turned off.
            if (AttachedClick || (stateFlags & ChartStateFlags.AlwaysPostBack) != 0)
            {
                stateFlags |= ChartStateFlags.PostBack;
                BuildPostBackUrl(string.Empty, true);
                globalAttributes.Link.PostBack = true;
            }
            else
            {
                stateFlags &= (ChartStateFlags)(-1025);
                globalAttributes.Link.PostBack = false;
            }
            // Personalization uses the same postback URL, so BuildPostBackUrl can run twice when
            // both a click handler and personalization are attached.
            if (AttachedPersonalized)
            {
                personalizeAttributes.Flags |= PersonalizeFlags.Attached;
                BuildPostBackUrl(string.Empty, true);
            }
            else
            {
                personalizeAttributes.Flags &= (PersonalizeFlags)(-9);
            }
        }

        private void ApplyOutputInfo(OutputInfo outputInfo)
        {
            // The scale is recalculated only when the renderer has this pending-update bit set.
            if (((int)renderer.m_pendingUpdates & 2097152) != 0)
            {
                dataValues.RecalculateScale();
            }
            // Client state is kept only when personalization or postback is active. That relies on
            // UpdatePostBackState having set the PostBack bit first.
            if (!AttachedPersonalized && (stateFlags & ChartStateFlags.PostBack) == 0)
            {
                clientState = null;
            }
            // An unset personalization name defaults to the request path plus the control id, for
            // example "/app/page.aspx/Chart1". It stays null when there is no request.
            if (personalizeAttributes.Name == null)
            {
                HttpRequest request = OutputSettings.GetRequest(this);
                if (request != null)
                {
                    personalizeAttributes.Name = request.Path + "/" + outputInfo.controlId;
                }
            }
        }

        #endregion Client-server

        #region IContainerX/IPaintDCHost implementation

        private void ClearFrameSize()
        {
            frame.HasSize = false;
        }

        /// <summary>
        /// Renders the chart to the specified <b>graphics</b> surface, using the specified rectangle for the bounding box.
        /// </summary>
        /// <param name="page">The graphics surface to draw on.</param>
        /// <param name="r">The bounding rectangle for the chart.</param>
        /// <param name="forInteraction">If set to true, the rendering is performed just in order to establish the hit-testing information.</param>
        internal void PaintChart(IGraphicsEx page, Rectangle r, bool forInteraction)
        {
            // The rectangle is passed by reference through each step. The frame paints its bars
            // and returns the remaining area, the scale is painted into that area, and the client
            // area is painted last, so the order of these calls matters.
            page.CurrentHost = this;
            RenderInto(page, r, forInteraction);
            PaintBar areasToPaint = frame.Paint(page, ref r, GetPaintBarFlags());
            renderer.PaintScale(page, !(((int)areasToPaint & 4096) == 0), ref r);
            ((IFrameClient)this).PaintClient(areasToPaint, page, ref r);
            // The in-rendering object is cleared once painting ends, so it is not carried into
            // later calls.
            m_inRenderingObject = null;
        }

        private void Repaint()
        {
            // Each repaint uses this one fixed combination of repaint flags.
            ProcessRepaint((RepaintFlags)4198400);
        }

        #endregion IContainerX/IPaintDCHost implementation
    }
}
