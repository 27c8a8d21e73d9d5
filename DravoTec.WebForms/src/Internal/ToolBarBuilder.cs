/*
 * Sets up the chart's command collection, fills toolbars with command ids, and adds or removes
 * gallery commands. InitializeCommands must run before the other helpers touch chart.Commands,
 * because it creates the shared CmdUI and loads the collection from resources. Gallery helpers
 * hang the commands they manage under the command at index 27. They suppress dirty tracking while
 * they work and restore the previous setting afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal
{
	internal static class ToolBarBuilder
	{
		internal static bool IsBarVisible( IDockableBar bar )
		{
			// A missing bar counts as hidden.
			if( bar == null ) return false;
			return bar.Visible;
		}
		internal static Command GetGalleryCommand( ICommandCollection commands, Gallery gallery )
		{
			// Gallery values map onto consecutive command indexes starting at 41; for example, a
			// gallery value of 3 gives index 3 - 1 + 41 = 43.
			return commands.GetCommandFromIndex( ( int )gallery - 1 + 41 );
		}
		internal static void EnsureCmdUi()
		{
			// The shared CmdUI is created once, on first need, and reused afterwards.
			if( CommandCollection.CmdUI == null )
				CommandCollection.CmdUI = new CommandUi();
		}
		internal static void InitializeCommands( Chart chart, bool handlerFlag, bool skipExtensions )
		{
			EnsureCmdUi();
			ResourceSet resourceset = chart.GetResourceSet( "Tools.Commands", ( System.Type )null );
			chart.InitCommandHandler( handlerFlag );
			CommandCollection commandcollection = chart.Commands;
			( ( ICommandCollection )commandcollection ).Init( resourceset, 16, 29440, 30207, 29952, chart );
			chart.RepaintIfReady( ( RepaintFlags )0xF0000 );
			// Scripts are attached only after Init, so these ids resolve against the freshly
			// loaded collection.
			commandcollection[ 29442 ].Script = "ELDEVEX_Print";
			commandcollection[ 29443 ].Script = "ELDEVEX_PrintDialog";
			commandcollection[ 29461 ].Script = "ELDEVEX_CopyBitmap";
			commandcollection[ 29462 ].Script = "ELDEVEX_CopyMetafile";
			commandcollection[ 29463 ].Script = "ELDEVEX_CopyData";
			commandcollection[ 29465 ].Script = "ELDEVEX_ShowFontDialog";
			// Extension commands are added only when the chart reports extensions worth
			// serializing and the caller has not asked to skip them.
			if( chart.ShouldSerializeExtensions() && !skipExtensions )
				chart.Extensions.InitializeAllCommands( commandcollection );
		}
		internal static void PopulateToolBar( ICommandCollection commands, IToolBar toolBar, bool compact, bool alternate )
		{
			int[] array;
			// Compact takes precedence over alternate. The two full lists share the same head and
			// differ only in their tail, ending in 29448, -1, 29449 versus 29553.
			if( compact )
				array = new int[] { 29470, 29457, 29471, 29458, 29472 };
			else if( !alternate )
				array = new int[]{ 29513, 29457, 29443, -1, 29467, 29517, 29518, -1, 29445, 29521, 29519, 29520, 29447, -1, 29522, 29466, 29453, 29456, 29448, -1, 29449 };
			else
				array = new int[]{ 29513, 29457, 29443, -1, 29467, 29517, 29518, -1, 29445, 29521, 29519, 29520, 29447, -1, 29522, 29466, 29453, 29456, 29553 };
			toolBar.Commands = commands;
			toolBar.Init( array );
		}
		internal static void BuildToolBar( ICommandCollection commands, IToolBar toolBar, bool compact, bool alternate )
		{
			// Only an existing toolbar with no items is filled, so a toolbar that is already
			// populated keeps its items.
			if( null != toolBar && !toolBar.HasItems )
				PopulateToolBar( commands, toolBar, compact, alternate );
		}
		internal static void AddGalleryCommands( Chart chart, IGalleryType galleryType )
		{
			Bitmap bitmap = ( Bitmap )galleryType.GetAttr( 0, GalleryAttribute.GalleryBitmap, ( object )0, null );
			// Gallery types without a bitmap add no commands.
			if( null == bitmap )
				return;
			string[] array = ( string[] )galleryType.GetAttr( 0, GalleryAttribute.GalleryStrings, ( object )0, null );
			int num = ( int )galleryType.GetAttr( 0, GalleryAttribute.NumTypes, ( object )0, null );
			CommandCollection commandcollection = chart.Commands;
			ICommandCollection icommandcollection = commandcollection;
			bool flag = icommandcollection.IgnoreDirty;
			// Dirty tracking is switched off for the whole batch and restored to its earlier value
			// at the end.
			icommandcollection.IgnoreDirty = true;
			int imageIndex = commandcollection.AppendImage( bitmap );
			bitmap.Dispose();
			Command command = icommandcollection.GetCommandFromIndex( 27 );
			// Command ids are reserved as one consecutive block of num ids starting at commandId.
			int commandId = icommandcollection.ReserveCommands( num );
			int[] commandIds = new int[ num ];
			for( int typeIndex = 0; typeIndex < num; typeIndex++ )
			{
				Command command2 = new Command( commandId );
				commandcollection.Add( command2 );
				// Each new command takes the next image index; if AppendImage returned 10 and num
				// is 3, the commands get images 10, 11 and 12.
				command2.ImageIndex = imageIndex++;
				command2.Text = array[ typeIndex ];
				ICommand icommand = command2;
				icommand.DhtmlResourcesType = galleryType.GetType();
				icommand.ImageName = ( string )bitmap.Tag;
				// Each reserved id is registered with the gallery type together with its position
				// in that type's list.
				chart.Extensions.RegisterGallery( commandId, galleryType, typeIndex );
				commandIds[ typeIndex ] = commandId;
				commandId++;
			}
			// The new ids become sub-commands of the command at index 27, in reservation order.
			command.SubCommands.AddRange( commandIds );
			icommandcollection.IgnoreDirty = flag;
		}
		internal static void RemoveSubCommand( Chart chart, int id )
		{
			CommandCollection commandcollection = chart.Commands;
			ICommandCollection icommandcollection = commandcollection;
			bool ignoreDirty = icommandcollection.IgnoreDirty;
			icommandcollection.IgnoreDirty = true;
			Command commandFromIndex = icommandcollection.GetCommandFromIndex( 27 );
			int index = commandFromIndex.SubCommands.IndexOf( id );
			// The id is dropped from the sub-command list only if present, but the command itself
			// is removed from the collection either way.
			if( index >= 0 )
				commandFromIndex.SubCommands.RemoveAt( index );
			icommandcollection.Remove( id );
			icommandcollection.IgnoreDirty = ignoreDirty;
		}
	}
}
