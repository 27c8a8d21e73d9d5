/*
 * Shows a modal list of extensions described under a registry key, lets the user tick the ones to
 * use, then loads each ticked assembly through the designer's type resolution service, creates its
 * component and adds it to the container. Launch builds the form, and InternalLaunch reads the
 * key, fills the owner-drawn list through ReadRegistryIntoItems and shows the dialog. After OK it
 * loads the components and writes the choices back with SaveRegistryFromItems. While the dialog is
 * open, the Load handler may start a worker thread that asks a web service for newer extensions
 * and hands them to the UI thread to append. The selected row is not painted; a detail panel is
 * parented into the list and placed over that row's bounds.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Globalization;
using System.Reflection;
using System.Threading;
using DravoTec.Designer.ExtensionService;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.IO;
using System.Drawing.Imaging;

namespace DravoTec.Designer {
	public class ExtensionManager : ShadowedForm {
		/// <summary>
		/// One list row, built from a registry subkey or from a web service entry. ToString returns
		/// Name so the list box has text for each item even though rows are drawn by hand.
		/// </summary>
		class ExtensionItem {
			public string Name;
			public string Description;
			public string AssemblyName;
			public string ClassName;
			public string MoreUrl;
			public Bitmap Icon;
			public bool NewControl;
			public bool Combinable;
			/// <summary>
			/// Ticked state, changed through the detail panel's check box and Use, and read after
			/// OK to decide which extensions get loaded.
			/// </summary>
			public bool InUse;
			public bool IsNew;
			public bool HasReferenceProblem;
			/// <summary>
			/// Set only when the assembly resolved; uninstalled items show no check box and are
			/// never loaded.
			/// </summary>
			public bool IsInstalled;

			public override string ToString() {
				return Name;
			}
		}

		/// <summary>
		/// Used with BeginInvoke so the list update runs on the UI thread.
		/// </summary>
		delegate void UpdateListCallback();

		ExtensionItem _selection;
		string _about, _aboutRef, _webServiceUrl;
		/// <summary>
		/// Timestamp sent to the web service. It keeps its fixed default unless the registry value
		/// parses, and is set to the current UTC time after new entries arrive.
		/// </summary>
		DateTime _lastInfoFromWebService = new DateTime(2005, 1, 1);
		bool _checkForNew;
		Image _imageNew;
		/// <summary>
		/// Guard set while the selection handler rebuilds rows; DrawItem, SelectedIndexChanged and
		/// the check box handler do nothing while it is true.
		/// </summary>
		bool _refreshNow;
		/// <summary>
		/// True only while the selected row is reinserted, so MeasureItem sizes that row to the
		/// detail panel.
		/// </summary>
		bool _measure;
		/// <summary>
		/// Hand-off from the worker thread to UpdateFromWebServiceOnMainThread, which clears it
		/// after use.
		/// </summary>
		ExtensionInfo[] _newEntries;
		IContainer m_components = null;
		ListBox m_extensionList;
		Panel m_panelSelection;
		Label m_labelDescription;
		LinkLabel m_linkMore;
		CheckBox m_checkBoxUse;
		Label m_labelTitle;
		LinkLabel m_linkNotReferenced;
		Label m_label1;
		LinkLabel m_linkLabelInfo;
		PictureBox m_imageSelected;
		Label m_labelNotInstalled;
		LinkLabel m_linkLabelOk;
		LinkLabel m_linkLabelCancel;
		/// <summary>
		/// Row currently shown expanded, or -1 before the first selection; used to shrink that row
		/// back when another row is chosen.
		/// </summary>
		int _selectionIndex = -1;

		public ExtensionManager() {
			InitializeComponent();

			Icon = DesignHelpers.LoadIconResource("charticon.ico");

			Moveable = true;

			// Scales the layout by DPI from a 96 DPI baseline.
			AutoScaleDimensions = new SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
		}

		/// <summary>
		/// Returns the created components, or null when the key is missing, the dialog is skipped
		/// or the user does not press OK.
		/// </summary>
		public static IComponent[] Launch(ITypeResolutionService typeResolution, IContainer container, Type componentType, bool newChart) {
			ExtensionManager manager = new ExtensionManager();
			return manager.InternalLaunch(typeResolution, container, componentType, newChart);
		}

		IComponent[] InternalLaunch(ITypeResolutionService typeResolution, IContainer container, Type componentType, bool newChart) {
			string infoKeyName	= string.Format(CultureInfo.InvariantCulture, @"{0}\Extensions", ProductInfo.RegistryPath);
			RegistryKey infoKey	= null;

			try {
				infoKey	= Registry.LocalMachine.OpenSubKey(infoKeyName);
			} catch ( Exception ex ) {
				MessageBox.Show(string.Format(CultureInfo.CurrentCulture, "Can not read extension information from the registry.\n{0}", ex.Message), "Error ...", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			// A missing key, or a read failure that has already been reported, means nothing is
			// configured.
			if ( infoKey == null )
				return null;

			int entries		= infoKey.SubKeyCount;

			bool showUI		= bool.Parse((string)infoKey.GetValue("ShowUI", "False"));

			// For a new chart the dialog appears only when ShowUI parses as true; otherwise it
			// appears whenever at least one subkey exists.
			if ( ( !showUI && newChart ) || ( entries == 0 ) ) {
				infoKey.Close();
				return null;
			}

			_about			= (string)infoKey.GetValue("AboutExtensions");
			_aboutRef		= (string)infoKey.GetValue("AboutReferences");
			_webServiceUrl	= (string)infoKey.GetValue("ServiceUrl");
			_checkForNew	= bool.Parse((string)infoKey.GetValue("CheckForNew", "True"));

			try {
				// A missing or unparsable value makes Parse throw, and the default is kept.
				_lastInfoFromWebService	= DateTime.Parse((string)infoKey.GetValue("LastInfoFromService"), CultureInfo.InvariantCulture);
			} catch {
			}

			// The prefix is matched against each extension's Platform value and forms the middle
			// part of the names built by GetAssemblyName.
			string assemblyPrefix		= PreviewController.FindComponentName("DravoTec", componentType);
			ExtensionItem[] items		= ReadRegistryIntoItems(infoKey, typeResolution, assemblyPrefix, newChart, entries);

			_imageNew					= DesignHelpers.LoadBitmapResource("new.gif");
			m_extensionList.Items.AddRange(items);
			// Cancel is offered only for an existing chart.
			m_linkLabelCancel.Visible	= !newChart;

			// Any result other than OK returns null without loading or saving anything.
			if ( ShowDialog() != DialogResult.OK )
				return null;

			_imageNew.Dispose();
			// Items are read back from the list because the web service may have appended entries
			// while the dialog was open.
			entries						= m_extensionList.Items.Count;
			ExtensionItem[] itemList	= new ExtensionItem[entries];
			m_extensionList.Items.CopyTo(itemList, 0);

			bool pathMismatch			= false;
			bool referenceWarning		= false;
			IComponent[] result			= new IComponent[entries];
			int resultCount				= 0;
			foreach ( ExtensionItem item in itemList ) {
				// Only ticked items whose assembly resolved are processed; entries from the web
				// service are never marked installed.
				if ( !item.InUse || !item.IsInstalled )
					continue;

				IComponent component	= null;

				try {
					AssemblyName chartName		= componentType.Assembly.GetName();
					AssemblyName extensionName	= new AssemblyName(GetAssemblyName(item.AssemblyName, assemblyPrefix));
					string chartPath			= Path.GetDirectoryName(typeResolution.GetPathOfAssembly(chartName));
					string extensionPath		= Path.GetDirectoryName(typeResolution.GetPathOfAssembly(extensionName));

					// A null extension path is not counted; only a known path in a different
					// folder from the chart assembly raises the warning shown later.
					if ( ( extensionPath != null ) && ( chartPath != extensionPath ) )
						pathMismatch = true;

					typeResolution.ReferenceAssembly(extensionName);

					Assembly assembly;

					// If the service cannot supply the assembly, it is loaded directly by name; a
					// failure there lands in the outer catch and is reported.
					try {
						assembly = typeResolution.GetAssembly(extensionName);

						// Related DravoTec assemblies are referenced too, so the project can
						// resolve the extension's own DravoTec dependencies.
						foreach ( AssemblyName referenced in assembly.GetReferencedAssemblies() ) {
							if ( referenced.Name.StartsWith("DravoTec.") )
								typeResolution.ReferenceAssembly(referenced);
						}
					} catch {
						assembly = Assembly.Load(extensionName);
					}

					// The class name is prefixed like the assembly name, so ClassName "Gauge" with
					// prefix "WinForms" requests type "DravoTec.WinForms.Gauge". A missing type,
					// or one that is not an IComponent, leaves component null and the item is
					// dropped.
					component = assembly.CreateInstance(GetAssemblyName(item.ClassName, assemblyPrefix)) as IComponent;
				} catch ( Exception ex ) {
					MessageBox.Show(string.Format(CultureInfo.CurrentCulture, "Can not load extension: {0}\n{1}", item.Name, ex.Message), "Error ...", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				// The warning flag is raised for each processed item whose HasReferenceProblem is
				// false, whether or not loading succeeded.
				if ( !item.HasReferenceProblem )
					referenceWarning = true;

				if ( component != null )
					result[resultCount++] = component;
			}

			// Choices are saved only after OK, before the components are added to the container.
			SaveRegistryFromItems(infoKeyName, itemList, newChart);

			// Trims the oversized array; for example, 5 list items with 2 successful loads give a
			// 2-element result.
			IComponent[] components	= new IComponent[resultCount];
			Array.Copy(result, components, resultCount);

			// With a null container the components are returned without being added anywhere.
			if ( container != null ) {
				foreach ( IComponent component in components )
					container.Add(component);
			}

			if ( pathMismatch || referenceWarning ) {
				WarnAboutReferenceProblem warnAboutReferenceProblem = new WarnAboutReferenceProblem();
				warnAboutReferenceProblem.ShowDialog();
			}

			return components;
		}

		/// <summary>
		/// Turns each subkey into an item, keeps those whose Platform value contains the prefix and
		/// probes whether each assembly resolves. infoKey is closed before returning, so the caller
		/// must not use it afterwards.
		/// </summary>
		ExtensionItem[] ReadRegistryIntoItems(RegistryKey infoKey, ITypeResolutionService typeResolution, string assemblyPrefix, bool newChart, int entries) {
			// ReferenceProblem is free text. When it contains this prefix and the chart already
			// exists, the stricter path check below applies.
			bool referenceProblem	= ((string)infoKey.GetValue("ReferenceProblem", string.Empty)).Contains(assemblyPrefix);

			RegistryKey extKey;
			string[] subKeyNames	= infoKey.GetSubKeyNames();
			ExtensionItem[] items	= new ExtensionItem[entries];

			int count				= 0;
			for ( int i = 0; i < entries; i++ ) {
				extKey				= infoKey.OpenSubKey(subKeyNames[i]);
				ExtensionItem item	= new ExtensionItem();

				item.Name			= subKeyNames[i];
				item.Description	= (string)extKey.GetValue("Description");
				// Assembly defaults to the subkey name, so subkey "Gauge" without an Assembly
				// value resolves to DravoTec.<prefix>.Gauge.
				item.AssemblyName	= (string)extKey.GetValue("Assembly", subKeyNames[i]);
				item.ClassName		= (string)extKey.GetValue("ClassName");
				item.MoreUrl		= (string)extKey.GetValue("MoreUrl");

				// Saved Use choices are restored only for new charts; for an existing chart every
				// item starts unticked.
				item.InUse			= newChart ? bool.Parse((string)extKey.GetValue("Use", "False")) : false;
				item.IsNew			= bool.Parse((string)extKey.GetValue("IsNew", "False"));
				item.Icon			= LoadImage((byte[])extKey.GetValue("Icon"));
				item.NewControl		= bool.Parse((string)extKey.GetValue("NewControl", "False"));
				item.Combinable		= bool.Parse((string)extKey.GetValue("Combinable", "False"));

				// With no Platform value the default list matches both "WinForms" and "WebForms";
				// the match is a plain substring test.
				string platform		= (string)extKey.GetValue("Platform", "WinForms,WebForms");

				extKey.Close();

				bool addItem		= platform.IndexOf(assemblyPrefix) >= 0;

				if ( !addItem )
					continue;

				AssemblyName name	= new AssemblyName(GetAssemblyName(item.AssemblyName, assemblyPrefix));
				Assembly assembly	= null;

				try {
					// WebForms assemblies are loaded directly, other prefixes go through the
					// designer service, and any failure leaves assembly null.
					if ( assemblyPrefix == "WebForms" )
						assembly	= Assembly.Load(name);
					else
						assembly	= typeResolution.GetAssembly(name);
				} catch {
				}

				// In the plain case both flags follow whether the assembly was found. Otherwise
				// HasReferenceProblem also needs the service to report a path for it.
				if ( newChart || !referenceProblem ) {
					item.IsInstalled = item.HasReferenceProblem = assembly != null;
				} else {
					string path		= null;

					if ( assembly != null ) {
						path				= typeResolution.GetPathOfAssembly(assembly.GetName());
						item.IsInstalled	= true;
					}

					item.HasReferenceProblem	= path != null;
				}

				items[count++]	= item;
			}

			infoKey.Close();

			// Shrinks the array to the kept items; for example, 6 subkeys with 4 platform matches
			// give 4 items.
			if ( count < entries ) {
				entries					= count;
				ExtensionItem[] temp	= new ExtensionItem[count];
				Array.Copy(items, temp, entries);
				items					= temp;
			}

			return items;
		}

		/// <summary>
		/// Items without a subkey, which are the web service entries, get one created with their
		/// descriptive values, and for new charts each item's Use value is written. Each icon is
		/// disposed here, so items must not be drawn afterwards.
		/// </summary>
		void SaveRegistryFromItems(string keyName, ExtensionItem[] items, bool newChart) {
			RegistryKey infoKey;

			try {
				infoKey = Registry.LocalMachine.OpenSubKey(keyName, true);
			} catch {
				return;
			}

			foreach ( ExtensionItem item in items ) {
				RegistryKey fileKey	= infoKey.OpenSubKey(item.Name, true);

				if ( fileKey == null ) {
					fileKey			= infoKey.CreateSubKey(item.Name);

					SetRegistryValue(fileKey, "Name",			item.Name);
					SetRegistryValue(fileKey, "Description",	item.Description);
					SetRegistryValue(fileKey, "AssemblyName",	item.AssemblyName);
					SetRegistryValue(fileKey, "Name",			item.Name);
					SetRegistryValue(fileKey, "MoreUrl",		item.MoreUrl);
					SetRegistryValue(fileKey, "Icon",			GetRegistryData(item.Icon));
					SetRegistryValue(fileKey, "InNew",			false);
				}

				// Mirrors ReadRegistryIntoItems, which restores Use only for new charts.
				if ( newChart )
					SetRegistryValue(fileKey, "Use",			item.InUse.ToString());

				fileKey.Close();

				if ( item.Icon != null )
					item.Icon.Dispose();
			}

			// Written with the invariant culture so the invariant-culture parse in InternalLaunch
			// reads it back.
			SetRegistryValue(infoKey, "LastInfoFromService", _lastInfoFromWebService.ToString(CultureInfo.InvariantCulture));
			infoKey.Close();
		}

		/// <summary>
		/// Decodes base64 text from the web service into a bitmap; null or undecodable data gives
		/// null.
		/// </summary>
		Bitmap LoadImage(string image) {
			if ( image == null )
				return null;

			try {
				byte[] imageData	= Convert.FromBase64String(image);

				return LoadImage(imageData);
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Encodes a bitmap as PNG bytes for a binary registry value. Null input or a failed save
		/// gives null, which SetRegistryValue then skips.
		/// </summary>
		byte[] GetRegistryData(Bitmap image) {
			if ( image == null )
				return null;

			try {
				using ( Stream stream = new MemoryStream() ) {
					image.Save(stream, ImageFormat.Png);
					stream.Flush();

					byte[] imageData	= new byte[stream.Length];
					// Save leaves the stream at its end, so it is rewound before the bytes are
					// read back.
					stream.Position		= 0;
					stream.Read(imageData, 0, imageData.Length);
					stream.Close();

					return imageData;
				}
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Builds a bitmap from a binary registry value; null or unreadable data gives null.
		/// </summary>
		Bitmap LoadImage(byte[] imageData) {
			if ( imageData == null )
				return null;

			try {
				using ( Stream stream = new MemoryStream(imageData, false) ) {
					Bitmap result		= new Bitmap(stream);
					stream.Close();

					return result;
				}
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Builds "DravoTec.&lt;prefix&gt;.&lt;name&gt;". For example, prefix "WinForms" and name
		/// "Gauge" give "DravoTec.WinForms.Gauge".
		/// </summary>
		string GetAssemblyName(string name, string prefix) {
			return string.Format(CultureInfo.InvariantCulture, "DravoTec.{0}.{1}", prefix, name);
		}

		/// <summary>
		/// Null values are skipped and a missing write permission is ignored, so saving is best
		/// effort.
		/// </summary>
		void SetRegistryValue(RegistryKey key, string valueName, string value) {
			if ( value != null ) {
				try {
					key.SetValue(valueName, value);
				} catch ( UnauthorizedAccessException ) {
				}
			}
		}

		/// <summary>
		/// Stored as "True" or "False" text, the form that bool.Parse reads back.
		/// </summary>
		void SetRegistryValue(RegistryKey key, string valueName, bool value) {
			try {
				key.SetValue(valueName, value.ToString());
			} catch ( UnauthorizedAccessException ) {
			}
		}

		void SetRegistryValue(RegistryKey key, string valueName, byte[] value) {
			if ( value != null ) {
				try {
					key.SetValue(valueName, value);
				} catch ( UnauthorizedAccessException ) {
				}
			}
		}

		#region Event handlers

		void m_extensionList_ItemCheck(object sender, ItemCheckEventArgs e) {
			((ExtensionItem)m_extensionList.Items[e.Index]).InUse = e.NewValue == CheckState.Checked;
		}

		/// <summary>
		/// Normal rows get the default height plus 4 pixels. While _measure is set, the row takes
		/// the panel's height so the panel fits over it.
		/// </summary>
		void Extensions_MeasureItem(object sender, MeasureItemEventArgs e) {
			if ( this._measure ) {
				e.ItemHeight	= m_panelSelection.Height;
			} else {
				e.ItemHeight	+= 4;
			}
		}

		/// <summary>
		/// Expands the newly selected row. It fills the detail panel, then removes and reinserts
		/// the row with _measure set so the list measures it again at panel height. It also
		/// reinserts the previously expanded row so that row shrinks back.
		/// </summary>
		void Extensions_SelectedIndexChanged(object sender, EventArgs e) {
			if ( _refreshNow )
				return;

			int selectedItem = m_extensionList.SelectedIndex;

			// Also stops the reinsertion below from reprocessing the same row.
			if ( selectedItem == _selectionIndex )
				return;

			_refreshNow											= true;
			m_extensionList.BeginUpdate();

			_selection											= (ExtensionItem)m_extensionList.SelectedItem;

			// If the mouse is inside a check-box-sized rectangle at the row's top-left when the
			// selection changes, the click toggles Use directly.
			if ( _selection.IsInstalled ) {
				Rectangle checkBounds							= m_extensionList.GetItemRectangle(selectedItem);
				checkBounds.Width								= m_checkBoxUse.Width;
				checkBounds.Height								= m_checkBoxUse.Height;

				if ( checkBounds.Contains(m_extensionList.PointToClient(Control.MousePosition)) )
					Use(!_selection.InUse);
			}

			// Parenting the panel into the list puts its location in list coordinates, the same
			// space as the bounds DrawItem receives.
			m_panelSelection.Parent								= m_extensionList;

			m_checkBoxUse.Visible								= _selection.IsInstalled;
			// The CheckedChanged this may raise is ignored because _refreshNow is still set.
			m_checkBoxUse.Checked								= _selection.InUse;
			m_labelTitle.Text									= _selection.Name;
			m_labelDescription.Text								= _selection.Description;
			m_linkNotReferenced.Visible							= _selection.IsInstalled && !_selection.HasReferenceProblem;
			m_labelNotInstalled.Visible							= !_selection.IsInstalled;
			m_imageSelected.Image								= _selection.Icon;

			_measure											= true;
			m_extensionList.Items.RemoveAt(selectedItem);
			m_extensionList.Items.Insert(selectedItem, _selection);
			m_extensionList.SelectedIndex						= selectedItem;
			_measure											= false;

			// Reinserting the old row makes the list measure it again, now at normal height.
			if ( _selectionIndex != -1 ) {
				object o										= m_extensionList.Items[_selectionIndex];
				m_extensionList.Items.RemoveAt(_selectionIndex);
				m_extensionList.Items.Insert(_selectionIndex, o);
			}

			m_extensionList.EndUpdate();
			_selectionIndex										= selectedItem;
			_refreshNow											= false;
		}

		/// <summary>
		/// The expanded item is not painted; the panel is moved onto its bounds. Other rows get a
		/// flat check box when installed, the name centred vertically after it and, for new items,
		/// the marker image after the measured name.
		/// </summary>
		void Extensions_DrawItem(object sender, DrawItemEventArgs e) {
			ExtensionItem ext;
			Rectangle bounds, textBounds;
			Brush brush;
			ButtonState state;
			StringFormat format;
			Size size;

			if ( _refreshNow )
				return;

			ext							= (ExtensionItem)m_extensionList.Items[e.Index];

			if ( ext == _selection ) {
				m_panelSelection.Location	= e.Bounds.Location;
				m_panelSelection.Width		= e.Bounds.Width;
				m_panelSelection.Show();
				return;
			}

			// A row in selected state that is not the expanded item is left unpainted.
			if ( ( e.State & DrawItemState.Selected ) != 0 )
				return;

			brush						= new SolidBrush(e.BackColor);

			e.Graphics.FillRectangle(brush, e.Bounds);
			brush.Dispose();

			bounds						= e.Bounds;
			bounds.Size					= SystemInformation.MenuCheckSize;

			if ( ext.IsInstalled ) {
				state					= ButtonState.Flat | ( ext.InUse ? ButtonState.Checked : ButtonState.Normal );
				ControlPaint.DrawCheckBox(e.Graphics, bounds, state);
			}

			textBounds					= e.Bounds;
			brush						= new SolidBrush(e.ForeColor);

			textBounds.X				+= bounds.Width + 2;

			format						= new StringFormat(StringFormat.GenericDefault);
			format.LineAlignment		= StringAlignment.Center;
			format.Alignment			= StringAlignment.Near;

			e.Graphics.DrawString(ext.Name, e.Font, brush, textBounds, format);
			format.Dispose();
			brush.Dispose();

			if ( ( _imageNew != null ) && ext.IsNew ) {
				SizeF sizef				= e.Graphics.MeasureString(ext.Name, e.Font);
				size					= sizef.ToSize();

				// Centres the marker vertically; a row spanning 40 to 60 with a 12-pixel image
				// gives (40 + 60 - 12) / 2 = 44.
				e.Graphics.DrawImageUnscaled(_imageNew, textBounds.X + size.Width, (e.Bounds.Y + e.Bounds.Bottom - _imageNew.Height) / 2);
			}
		}

		/// <summary>
		/// Selects the first ticked item, or the first item when none is ticked, and then calls the
		/// handler directly, which returns early if the event already handled that index. It then
		/// starts the web service query when enabled.
		/// </summary>
		void Extensions_Load(object sender, EventArgs e) {
			int index														= 0;
			int selected													= 0;

			foreach ( ExtensionItem item in m_extensionList.Items ) {
				if ( item.InUse ) {
					selected												= index;
					break;
				}
				index++;
			}

			if ( m_extensionList.Items.Count > 0 ) {
				m_extensionList.SelectedIndex								= selected;
				Extensions_SelectedIndexChanged(this, EventArgs.Empty);
			}

			if ( _checkForNew ) {
				Thread thread												= new Thread(new ThreadStart(UpdateFromWebService));
				thread.Start();
			}
		}

		void m_checkBoxUse_CheckedChanged(object sender, EventArgs e) {
			if ( ( _selection != null ) && ( !_refreshNow ) ) {
				Use(m_checkBoxUse.Checked);
			}
		}

		/// <summary>
		/// Turning on a non-combinable extension first unticks every non-combinable item and then
		/// ticks the selection, leaving combinable items unchanged. Refresh repaints the drawn
		/// check boxes.
		/// </summary>
		void Use(bool use) {
			if ( !_selection.Combinable && use ) {
				foreach ( ExtensionItem item in m_extensionList.Items ) {
					if ( !item.Combinable ) {
						item.InUse	= false;
					}
				}

				m_extensionList.Refresh();
			}

			_selection.InUse	= use;
		}

		void m_linkMore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			// The link targets come from registry values or web service entries.
			if ( _selection != null )
				DesignHelpers.OpenInBrowser(_selection.MoreUrl);
		}

		void m_linkNotReferenced_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			if ( _selection != null )
				DesignHelpers.OpenInBrowser(_aboutRef);
		}

		void m_linkLabelInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			DesignHelpers.OpenInBrowser(_about);
		}

		/// <summary>
		/// Setting DialogResult ends ShowDialog in InternalLaunch with OK.
		/// </summary>
		void m_linkLabelOk_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			DialogResult = DialogResult.OK;
			Close();
		}

		void m_linkLabelCancel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			DialogResult = DialogResult.Cancel;
			Close();
		}

		#endregion

		#region Web service

		/// <summary>
		/// Runs on the worker thread. It queries the service with the last timestamp and, if
		/// anything came back, posts the update to the UI thread through BeginInvoke. Any exception
		/// is swallowed, so a failed query leaves the list unchanged.
		/// </summary>
		void UpdateFromWebService() {
			try {
				UpdateListCallback updateDelegate					= new UpdateListCallback(UpdateFromWebServiceOnMainThread);

				WebService service									= new WebService();
				service.Url											= _webServiceUrl;
				_newEntries											= service.GetExtensionInfo(_lastInfoFromWebService);

				if ( _newEntries != null )
					this.BeginInvoke(updateDelegate);
			} catch {
			}
		}

		/// <summary>
		/// Appends each entry as new and not installed, so it shows the marker image and has no
		/// check box, then records the current UTC time for the next query.
		/// </summary>
		void UpdateFromWebServiceOnMainThread() {
			ExtensionInfo[] newEntries								= this._newEntries;
			ExtensionItem item;

			foreach ( ExtensionInfo info in newEntries ) {
				item												= new ExtensionItem();

				item.Name											= info.name;
				item.ClassName										= info.className;
				item.Description									= info.description;
				item.MoreUrl										= info.moreUrl;
				item.Icon											= LoadImage(info.uuCodedIcon);
				item.Combinable										= info.combinable;
				item.NewControl										= info.newControl;
				item.IsNew											= true;
				item.HasReferenceProblem							= false;
				item.IsInstalled									= false;

				m_extensionList.Items.Add(item);
			}

			_lastInfoFromWebService									= DateTime.UtcNow;
			this._newEntries										= null;
		}

		#endregion

		/// <summary>
		/// Gives the base form the title label's bold font.
		/// </summary>
		protected override Font CaptionFont {
			get {
				return m_labelTitle.Font;
			}
		}

		/// <summary>
		/// Disposes m_components when disposing and it is set.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if ( disposing && ( m_components != null ) ) {
				m_components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Builds the layout. The detail panel starts hidden until the selection handler moves it
		/// into the list, and the list's variable owner-draw mode makes MeasureItem run for each
		/// inserted item.
		/// </summary>
		void InitializeComponent() {
			this.m_linkLabelCancel = new System.Windows.Forms.LinkLabel();
			this.m_label1 = new System.Windows.Forms.Label();
			this.m_linkLabelInfo = new System.Windows.Forms.LinkLabel();
			this.m_extensionList = new System.Windows.Forms.ListBox();
			this.m_panelSelection = new System.Windows.Forms.Panel();
			this.m_imageSelected = new System.Windows.Forms.PictureBox();
			this.m_linkNotReferenced = new System.Windows.Forms.LinkLabel();
			this.m_labelTitle = new System.Windows.Forms.Label();
			this.m_checkBoxUse = new System.Windows.Forms.CheckBox();
			this.m_linkMore = new System.Windows.Forms.LinkLabel();
			this.m_labelDescription = new System.Windows.Forms.Label();
			this.m_labelNotInstalled = new System.Windows.Forms.Label();
			this.m_linkLabelOk = new System.Windows.Forms.LinkLabel();
			this.m_panelSelection.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_imageSelected)).BeginInit();
			this.SuspendLayout();
			// 
			// m_linkLabelCancel
			// 
			this.m_linkLabelCancel.AutoSize = true;
			this.m_linkLabelCancel.BackColor = System.Drawing.Color.Transparent;
			this.m_linkLabelCancel.LinkArea = new System.Windows.Forms.LinkArea(0, 7);
			this.m_linkLabelCancel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.m_linkLabelCancel.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(123)))), ((int)(((byte)(219)))));
			this.m_linkLabelCancel.Location = new System.Drawing.Point(500, 268);
			this.m_linkLabelCancel.Name = "m_linkLabelCancel";
			this.m_linkLabelCancel.Size = new System.Drawing.Size(35, 13);
			this.m_linkLabelCancel.TabIndex = 4;
			this.m_linkLabelCancel.TabStop = true;
			this.m_linkLabelCancel.Text = "&Cancel";
			this.m_linkLabelCancel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_linkLabelCancel_LinkClicked);
			// 
			// m_label1
			// 
			this.m_label1.AutoSize = true;
			this.m_label1.BackColor = System.Drawing.Color.Transparent;
			this.m_label1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_label1.Location = new System.Drawing.Point(13, 13);
			this.m_label1.Name = "label1";
			this.m_label1.Size = new System.Drawing.Size(254, 19);
			this.m_label1.TabIndex = 0;
			this.m_label1.Text = "Available DravoTec  Extensions";
			// 
			// m_linkLabelInfo
			// 
			this.m_linkLabelInfo.AutoSize = true;
			this.m_linkLabelInfo.BackColor = System.Drawing.Color.Transparent;
			this.m_linkLabelInfo.LinkArea = new System.Windows.Forms.LinkArea(0, 25);
			this.m_linkLabelInfo.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(123)))), ((int)(((byte)(219)))));
			this.m_linkLabelInfo.Location = new System.Drawing.Point(430, 18);
			this.m_linkLabelInfo.Name = "linkLabel1";
			this.m_linkLabelInfo.Size = new System.Drawing.Size(132, 13);
			this.m_linkLabelInfo.TabIndex = 2;
			this.m_linkLabelInfo.TabStop = true;
			this.m_linkLabelInfo.Text = "About DravoTec Extensions";
			this.m_linkLabelInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_linkLabelInfo_LinkClicked);
			// 
			// m_extensionList
			// 
			this.m_extensionList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.m_extensionList.FormattingEnabled = true;
			this.m_extensionList.IntegralHeight = false;
			this.m_extensionList.Location = new System.Drawing.Point(15, 39);
			this.m_extensionList.Name = "m_extensionList";
			this.m_extensionList.Size = new System.Drawing.Size(552, 218);
			this.m_extensionList.TabIndex = 1;
			this.m_extensionList.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.Extensions_DrawItem);
			this.m_extensionList.SelectedIndexChanged += new System.EventHandler(this.Extensions_SelectedIndexChanged);
			this.m_extensionList.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.Extensions_MeasureItem);
			// 
			// m_panelSelection
			// 
			this.m_panelSelection.BackColor = System.Drawing.SystemColors.Highlight;
			this.m_panelSelection.Controls.Add(this.m_imageSelected);
			this.m_panelSelection.Controls.Add(this.m_linkNotReferenced);
			this.m_panelSelection.Controls.Add(this.m_labelTitle);
			this.m_panelSelection.Controls.Add(this.m_checkBoxUse);
			this.m_panelSelection.Controls.Add(this.m_linkMore);
			this.m_panelSelection.Controls.Add(this.m_labelDescription);
			this.m_panelSelection.Controls.Add(this.m_labelNotInstalled);
			this.m_panelSelection.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.m_panelSelection.Location = new System.Drawing.Point(14, 129);
			this.m_panelSelection.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this.m_panelSelection.Name = "m_panelSelection";
			this.m_panelSelection.Size = new System.Drawing.Size(553, 76);
			this.m_panelSelection.TabIndex = 6;
			this.m_panelSelection.Visible = false;
			// 
			// m_imageSelected
			// 
			this.m_imageSelected.Location = new System.Drawing.Point(6, 20);
			this.m_imageSelected.Name = "m_imageSelected";
			this.m_imageSelected.Size = new System.Drawing.Size(48, 48);
			this.m_imageSelected.TabIndex = 6;
			this.m_imageSelected.TabStop = false;
			// 
			// m_linkNotReferenced
			// 
			this.m_linkNotReferenced.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_linkNotReferenced.LinkArea = new System.Windows.Forms.LinkArea(0, 21);
			this.m_linkNotReferenced.LinkColor = System.Drawing.SystemColors.HighlightText;
			this.m_linkNotReferenced.Location = new System.Drawing.Point(492, 4);
			this.m_linkNotReferenced.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.m_linkNotReferenced.Name = "m_linkNotReferenced";
			this.m_linkNotReferenced.Size = new System.Drawing.Size(61, 29);
			this.m_linkNotReferenced.TabIndex = 3;
			this.m_linkNotReferenced.TabStop = true;
			this.m_linkNotReferenced.Text = "Reference Problem ...";
			this.m_linkNotReferenced.Visible = false;
			this.m_linkNotReferenced.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_linkNotReferenced_LinkClicked);
			// 
			// m_labelTitle
			// 
			this.m_labelTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
			this.m_labelTitle.AutoSize = true;
			this.m_labelTitle.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_labelTitle.Location = new System.Drawing.Point(17, 1);
			this.m_labelTitle.Margin = new System.Windows.Forms.Padding(1, 3, 3, 3);
			this.m_labelTitle.Name = "m_labelTitle";
			this.m_labelTitle.Size = new System.Drawing.Size(28, 13);
			this.m_labelTitle.TabIndex = 1;
			this.m_labelTitle.Text = "Title";
			// 
			// m_checkBoxUse
			// 
			this.m_checkBoxUse.AutoSize = true;
			this.m_checkBoxUse.Location = new System.Drawing.Point(1, 1);
			this.m_checkBoxUse.Margin = new System.Windows.Forms.Padding(3, 3, 1, 1);
			this.m_checkBoxUse.Name = "m_checkBoxUse";
			this.m_checkBoxUse.Size = new System.Drawing.Size(15, 14);
			this.m_checkBoxUse.TabIndex = 0;
			this.m_checkBoxUse.CheckedChanged += new System.EventHandler(this.m_checkBoxUse_CheckedChanged);
			// 
			// m_linkMore
			// 
			this.m_linkMore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_linkMore.AutoSize = true;
			this.m_linkMore.LinkArea = new System.Windows.Forms.LinkArea(0, 8);
			this.m_linkMore.LinkColor = System.Drawing.SystemColors.HighlightText;
			this.m_linkMore.Location = new System.Drawing.Point(492, 57);
			this.m_linkMore.Name = "m_linkMore";
			this.m_linkMore.Size = new System.Drawing.Size(42, 13);
			this.m_linkMore.TabIndex = 4;
			this.m_linkMore.TabStop = true;
			this.m_linkMore.Text = "More ...";
			this.m_linkMore.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_linkMore_LinkClicked);
			// 
			// m_labelDescription
			// 
			this.m_labelDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
			this.m_labelDescription.Location = new System.Drawing.Point(61, 21);
			this.m_labelDescription.Margin = new System.Windows.Forms.Padding(3, 2, 1, 3);
			this.m_labelDescription.Name = "m_labelDescription";
			this.m_labelDescription.Size = new System.Drawing.Size(424, 52);
			this.m_labelDescription.TabIndex = 2;
			this.m_labelDescription.Text = "Description";
			// 
			// m_labelNotInstalled
			// 
			this.m_labelNotInstalled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_labelNotInstalled.Location = new System.Drawing.Point(492, 4);
			this.m_labelNotInstalled.Name = "m_labelNotInstalled";
			this.m_labelNotInstalled.Size = new System.Drawing.Size(55, 29);
			this.m_labelNotInstalled.TabIndex = 7;
			this.m_labelNotInstalled.Text = "Not Installed";
			// 
			// m_linkLabelOk
			// 
			this.m_linkLabelOk.AutoSize = true;
			this.m_linkLabelOk.BackColor = System.Drawing.Color.Transparent;
			this.m_linkLabelOk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_linkLabelOk.LinkArea = new System.Windows.Forms.LinkArea(0, 6);
			this.m_linkLabelOk.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.m_linkLabelOk.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(123)))), ((int)(((byte)(219)))));
			this.m_linkLabelOk.Location = new System.Drawing.Point(548, 268);
			this.m_linkLabelOk.Name = "m_linkLabelOk";
			this.m_linkLabelOk.Size = new System.Drawing.Size(21, 15);
			this.m_linkLabelOk.TabIndex = 5;
			this.m_linkLabelOk.TabStop = true;
			this.m_linkLabelOk.Text = "&OK";
			this.m_linkLabelOk.UseCompatibleTextRendering = true;
			this.m_linkLabelOk.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_linkLabelOk_LinkClicked);
			// 
			// ExtensionManager
			// 
			this.AcceptButton = this.m_linkLabelOk;
			this.CancelButton = this.m_linkLabelCancel;
			this.ClientSize = new System.Drawing.Size(586, 323);
			this.Controls.Add(this.m_linkLabelCancel);
			this.Controls.Add(this.m_linkLabelOk);
			this.Controls.Add(this.m_linkLabelInfo);
			this.Controls.Add(this.m_panelSelection);
			this.Controls.Add(this.m_extensionList);
			this.Controls.Add(this.m_label1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExtensionManager";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "DravoTec Extension Manager";
			this.Load += new System.EventHandler(this.Extensions_Load);
			this.m_panelSelection.ResumeLayout(false);
			this.m_panelSelection.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_imageSelected)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
