/*
 * Adds command hooks to a chart's web rendering. On registration it adds a stylesheet link and a
 * startup script that lists the installed fonts and the font dialog URL, once per page. When the
 * cursor is valid, rendering tags a transparent rectangle covering the whole image with a
 * right-click menu object. ResolveLink replaces links on UI objects that have a command menu with
 * command links. Commands and toolbar items gathered during rendering are kept in lists, which
 * WriteOutputText then emits as hover icons and tooltip menus.
 */
using System;
using System.Collections.Generic;
using DravoTec.WebForms.Internal;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Web.UI;

namespace DravoTec.WebForms {
	internal class ChartWebRenderer : ICommandHost {
		/// <summary>
		/// Filled by GetCommandObject only while an object is selected, and never cleared here, so
		/// items remain across renders of this instance.
		/// </summary>
		private List<CommandRenderer> m_toolbarCmds;
		/// <summary>
		/// Passed to every CommandRenderer built here and emptied at each RenderOutput.
		/// </summary>
		private List<ICommand> m_dlgBoxCmds;
		/// <summary>
		/// Commands gathered by ResolveLink, kept unique by AddCommand.
		/// </summary>
		private List<ICommand> m_toolBarCmdsDisplayedLast;

		private ICommandCollection m_cmds;
		private string m_chartName;
		private bool m_isObjectSelected;
		private Page m_page;
		private bool m_isFontDialogScriptRegistered;

		internal ChartWebRenderer(ICommandCollection cmds) {
			m_cmds = cmds;
			m_toolbarCmds = new List<CommandRenderer>();
			m_dlgBoxCmds = new List<ICommand>();
			m_toolBarCmdsDisplayedLast = new List<ICommand>();
		}
		void ICommandHost.RegisterControl( Control control ) {
			m_page = control.Page;
			if ( m_page == null ) {
				return;
			}

			// This checks the same key RegisterFontDialog uses, so the CSS link and font script
			// are added only by the first control on the page. IsActive reports this value, so it
			// stays false for the host that does the registering.
			m_isFontDialogScriptRegistered = m_page.ClientScript.IsStartupScriptRegistered( typeof( ChartWebRenderer ), "IntializeFontDialog" );

			if ( m_isFontDialogScriptRegistered ) {
				return;
			}

			RegisterCSSFile();

			RegisterFontDialog(control);
		}
		private void RegisterCSSFile() {
			if ( m_page == null ) {
				return;
			}

			if ( m_page.Header == null ) {
				return;
			}

			string cssPath = ChartScripts.GetResourceUrl( m_page, "scripts.dravotecstyles.css" );
			System.Web.UI.HtmlControls.HtmlLink link = new System.Web.UI.HtmlControls.HtmlLink();
			link.Href = cssPath;
			link.Attributes.Add( "rel", "stylesheet" );
			link.Attributes.Add( "type", "text/css" );
			m_page.Header.Controls.Add( link );
		}

		private void RegisterFontDialog(Control control) {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			FontFamily[] fontArry = FontFamily.Families;
			foreach ( FontFamily s in fontArry ) {
				if ( s.IsStyleAvailable( FontStyle.Regular ) ) {
					if ( s.IsStyleAvailable( FontStyle.Bold | FontStyle.Italic | FontStyle.Underline ) ) {
						// Only families that offer both regular style and the combined bold,
						// italic and underline style are listed, each quoted and followed by a
						// comma, for example 'Arial','Verdana',.
						sb.Append( string.Format(System.Globalization.CultureInfo.InvariantCulture, "'{0}',", s.Name) );
					}
				}
			}
			// Removes the last comma so the text is a plain comma-separated array list.
			--sb.Length;
			ClientScriptBridge.RegisterArrayDeclaration( control, "ELDEVEX_fontNameArray", sb.ToString() );
			sb.Length = 0;
			sb.Append( string.Format(System.Globalization.CultureInfo.InvariantCulture, "var ELDEVEX_fontDialog='{0}';\n", ChartScripts.GetResourceUrl( m_page, "scripts.FontDialog.htm" ) ) );
			ClientScriptBridge.RegisterStartupScript( control, typeof( ChartWebRenderer ), "IntializeFontDialog", sb.ToString(), true );
		}

		private void AddToolTip(OutputText outPutText, ICommand cmd) {
			CommandRenderer toolbarItem = new CommandRenderer( m_chartName, cmd, null, m_page.ClientScript, m_dlgBoxCmds );
			toolbarItem.RenderMenu( outPutText, 1 );
		}
		void ICommandHost.RenderOutput(IGraphicsEx gr, ImageSettings settings, string chartName, bool cursorValid,  bool isContainer) {
			m_chartName = chartName;
			// A container render counts as no selection, which stops GetCommandObject from
			// collecting toolbar items.
			m_isObjectSelected = !isContainer;
			if ( cursorValid ) {
				gr.CurrentObject = new RightClickMenuObject( m_chartName, m_cmds[29474], null );
				// The fill draws nothing visible; it only carries the menu object as the current
				// object, making the whole chart area a right-click target.
				gr.FillRectangle( Brushes.Transparent, 0, 0, settings.Width, settings.Height );
				gr.CurrentObject = null;
			}
			m_dlgBoxCmds.Clear();
			return;
		}
		void ICommandHost.AppendOutputText( OutputText outPutText ) {
		}
		void ICommandHost.ResolveLink( IUIObject cmdObject, ref Link link ) {
			if ( cmdObject != null ) {
				int cmdIndex = cmdObject.GetCommandMenu();
				if ( cmdIndex != -1 ) {
					ICommand cmd = m_cmds.GetCommandFromIndex( cmdIndex );
					RightClickMenuObject commandObject = new RightClickMenuObject( m_chartName, cmd, cmdObject );
					Link newLink = ( Link )commandObject.GetValue( UIValue.Link );
					// Copies the caller's hover handlers onto the replacement link.
					if ( link != null ) {
						if ( link.OnMouseOver != null )
							newLink.OnMouseOver = link.OnMouseOver;

						if ( link.OnMouseOut != null )
							newLink.OnMouseOut = link.OnMouseOut;
					}

					link = newLink;
					// Records the command so WriteOutputText renders a tooltip menu for it.
					AddCommand( cmd );
				}
			}
		}
		void ICommandHost.WriteOutputText(OutputText outPutText) {

			foreach ( CommandRenderer cmdObject in m_toolbarCmds )
				cmdObject.RenderIconHover( outPutText );

			foreach ( ICommand cmd in m_toolBarCmdsDisplayedLast )
				AddToolTip( outPutText, cmd );
		}
		IUIObject ICommandHost.GetCommandObject( ICommand command, IUIObject uiObject, System.Drawing.Rectangle bounds ) {
			// If the control was not on a page, the renderer gets a null script manager.
			ClientScriptManager clientScript = ( m_page != null ) ? m_page.ClientScript : null;
			CommandRenderer toolbarItem = new CommandRenderer( m_chartName, command, uiObject, bounds, clientScript, m_dlgBoxCmds );
			if ( m_isObjectSelected && !m_toolbarCmds.Contains( toolbarItem ) ) {
				m_toolbarCmds.Add( toolbarItem );
			}

			return toolbarItem;
		}
		public void AddCommand( ICommand cmd ) {
			if ( !m_toolBarCmdsDisplayedLast.Contains( cmd ) ) {
				m_toolBarCmdsDisplayedLast.Add( cmd );
			}
		}

		#region ICommandHost Members


		bool ICommandHost.IsActive 
		{
			get { return m_isFontDialogScriptRegistered; }
		}

		#endregion
	}
}
