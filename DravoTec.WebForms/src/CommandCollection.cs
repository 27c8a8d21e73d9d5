/*
 * Holds an indexed array of Command objects. Most are built lazily from a binary "Commands"
 * resource and a shared image strip; others are added in code or merged from further resource
 * sets. Init must run before lookups: it opens a reader over the resource bytes, sets the reserved
 * id range and loads the strip, and GetCommand then builds each missing resource command from that
 * reader on first access. Ids map to array slots by subtracting the first reserved id, or else by
 * a linear scan of the slots after the resource block. ProcessCommandTree updates check state for
 * toggle, radio and group commands before events are raised, and IPersistable.Serialize stores
 * only modified commands and a changed image.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;

using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
    /// <summary>
    /// The CommandCollection class represents a collection of commands, which are encapsulated in the Command class.
    /// </summary>
	public sealed class CommandCollection : MarshalByRefObject, ICollection, ICommandCollection, IDisposable, IPersistable 
	{
		/// <summary>
		/// Bit flags kept in iFlags; Initialized and OutOfRange record which part of the id space
		/// has been dirtied and decide whether Serialize writes command data at all.
		/// </summary>
		[Flags]
		internal enum CommandFlags : int
		{
			None				= 0x00,
			Initialized			= 0x01,
			ImageChanged		= 0x02,
			OutOfRange			= 0x04,
			IgnoreDirty			= 0x10,
			Interactive			= 0x20,
			/// <summary>
			/// Active has the same bit as Interactive, so setting or testing one does the same to
			/// the other.
			/// </summary>
			Active				= 0x20
		};

		/// <summary>
		/// Current resource set plus the stream and reader over its "Commands" bytes; passed by ref
		/// to Command constructors so they read their data from it.
		/// </summary>
		private ResourceBundle iData;
		/// <summary>
		/// Number of slots in use in iCommands and the value of Count; it can be smaller than the
		/// array length after growth.
		/// </summary>
		private int iCountMax;
		/// <summary>
		/// Number of commands in the primary resource block; slots 0 to iCountResource - 1 map
		/// directly to ids iReservedFirst onward.
		/// </summary>
		private int iCountResource;
		private Command[] iCommands;
		/// <summary>
		/// Inclusive id range owned by the primary resources, as tested by IsInRange.
		/// </summary>
		private int iReservedFirst;
		private int iReservedLast;
		/// <summary>
		/// iReservedStart is where id reservation begins and iReservedNext is the next id
		/// ReserveCommands hands out; ResetReserved rewinds the second to the first.
		/// </summary>
		private int iReservedStart;
		private int iReservedNext;
		/// <summary>
		/// Horizontal strip with one image per command, each iImageWidth pixels wide;
		/// iCommandHeight is taken from the strip height.
		/// </summary>
		private Image iImage;
		private int iImageWidth;
		private int iCommandHeight;
		private ICommandPaint iPaint;
		private CommandFlags iFlags;
		/// <summary>
		/// Static UI host shared by every collection; SIsClient caches its IsClient value at the
		/// moment CmdUI is set.
		/// </summary>
		private static ICommandUI SCmdUI;
		private static bool SIsClient;
		private CultureInfo iCulture;
		private ILinkHost iLinkHost;

        // -------------------------------------------
		#region UI Impl

        /// <summary>This method is for internal use only.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static ICommandUI CmdUI
		{
			get { return SCmdUI; }
			set 
			{ 
				SCmdUI = value;
				SIsClient = SCmdUI.IsClient;
				// PaintXP keeps its own static reference to the same UI object.
				PaintXP.commandUi = value;
			}
		}

        // -------------------------------------------
		#endregion UI Impl

        // -------------------------------------------
		#region Constructors and Destructor

		/// <summary>
		/// Initializes the command collection.
		/// </summary>
		public CommandCollection() 
		{
			// Starts with the XP painter, the invariant culture for formatting resource keys, and
			// only the Interactive flag, which is the default Serialize compares against.
			iPaint = new PaintXP();
			iCulture = System.Globalization.CultureInfo.InvariantCulture;
			iFlags = CommandFlags.Interactive;
		}
		#endregion

        // -------------------------------------------
		#region IDisposable Members

		/// <summary>
		/// Releases all resources used by this Commands.
		/// </summary>
		public void Dispose() 
		{
			// Painter and image are nulled after disposal so a repeated call skips them; the
			// resource reader and stream exist only after Init has opened them.
			if( iPaint != null ) 
			{
				iPaint.Dispose();
				iPaint = null;
			}
			if( iImage != null ) 
			{
				iImage.Dispose();
				iImage = null;
			}
			if( iData.Reader != null ) 
			{
				iData.Reader.Close();
				iData.Buffer.Close();
			}
		}

		// -------------------------------------------
		#region Serializer

		void IPersistable.Serialize( bool lSerial, IPersistBase lpbase ) 
		{
			// Nothing is persisted while the designer drives the serializer.
			if( ( lpbase.Flags & PersFlags.Designer ) != 0 ) 
			{
				return;
			}
			// Flags are written or read first, with Interactive as default, so the reader learns
			// whether command and image data follow.
			iFlags = (CommandFlags) ( (object) lpbase.Serialize( "Flags", (Enum) iFlags, (Enum) CommandFlags.Interactive ) );
            // Command data is present only when MarkIdOutOfRange has dirtied some id.
            if( ( iFlags & ( CommandFlags.Initialized | CommandFlags.OutOfRange ) ) != 0 ) 
			{
				if( lSerial ) 
				{
					int lcount = iCountMax;
					// When an id inside the reserved range is dirty, all slots are scanned; if
					// only out-of-range ids are dirty, the scan starts after the resource block.
					// Example: iCountResource 40, iCountMax 45 and only OutOfRange set, so slots
					// 40 to 44 are checked.
					int lstart = ( ( iFlags & CommandFlags.Initialized ) != 0 ) ? 0 : iCountResource;
					lpbase.Serialize( "CommandCount", ref iCountMax, 0 );
					for( int i = lstart; i < lcount; i++ ) 
					{
						Command lcmdx = iCommands[i];
						if( lcmdx != null && ( ((ICommand)lcmdx).State & CommandStates.Modified ) != 0 ) 
						{
							lpbase.Serialize( "Command", lcmdx, (string) null, ObjFlags.None );
						}
					}
					// A command with position -1 ends the list, and the reading branch stops on
					// it.
					Command lend = new Command( this, -1, 0 );
					lpbase.Serialize( "Command", lend, (string) null, ObjFlags.None );
				}
				else 
				{
					int lcount = 0;
					lpbase.Serialize( "CommandCount", ref lcount, 0 );
					// The array grows only when the stored count exceeds the current length, but
					// iCountMax takes the stored value either way.
					if( lcount > iCountMax ) 
					{
						SetCommandsSize( lcount );
					}
					iCountMax = lcount;
					for( ; ; ) 
					{
						// Each entry is read into a fresh Command and placed at the position it
						// carries, so unmodified slots keep their existing or lazily built
						// commands.
						ICommand lcmdx = new Command( this );
						lpbase.Serialize( "Command", lcmdx, "Command", ObjFlags.None );
						if( lcmdx.Position == -1 ) 
						{
							break;
						}
						iCommands[lcmdx.Position] = (Command) lcmdx;
					}
				}
			}

			// The image strip is stored only after ReplaceImage or AppendImage changed it.
			if( ( iFlags & CommandFlags.ImageChanged ) != 0 ) 
			{
				lpbase.Serialize( "Picture", ref iImage );
			}
		}

		/// <summary>
		/// Reads a named image from whatever resource set iData currently holds, which Merge swaps
		/// temporarily.
		/// </summary>
		private Image LoadImage( string name ) 
		{
			return (Image) iData.Resources.GetObject( name );
		}

		private void LoadImage() 
		{
			// An image already present, for example from deserialization, is kept rather than
			// reloaded.
			if( iImage == null ) 
			{
				iImage = LoadImage( "Image" );
			}

			// The strip height becomes the command height, and the painter gets the strip with the
			// per-image width set by Init.
			Size lsize = iImage.Size;
			iCommandHeight = lsize.Height;
			iPaint.SetImage( iImage, iImageWidth, iCommandHeight );
		}

		/// <summary>
		/// Allocates an array of the given length and copies the first iCountMax slots into it;
		/// lsize must be at least iCountMax for Array.Copy to succeed.
		/// </summary>
		private void SetCommandsSize( int lsize ) 
		{
			Command[] lcommandsNew = new Command[lsize];
			if( iCommands != null ) 
			{
				Array.Copy( iCommands, 0, lcommandsNew, 0, iCountMax );
			}
			iCommands = lcommandsNew;
		}
		#endregion

		#endregion

        // -------------------------------------------
		#region Misc Routines

		internal bool IsInRange( int lcommandId ) 
		{
			// Inclusive on both ends: with first 100 and last 139, ids 100 and 139 are in range
			// and 140 is not.
			return ( !( lcommandId < iReservedFirst ) && !( lcommandId > iReservedLast ) );
		}

		/// <summary>
		/// Records which kind of id was dirtied so Serialize knows what to write; returns false
		/// without recording anything when IgnoreDirty is set.
		/// </summary>
		internal bool MarkIdOutOfRange( int lcommandId ) 
		{
			if( ( iFlags & CommandFlags.IgnoreDirty ) != 0 ) 
			{
				return false;
			}
			if( IsInRange( lcommandId ) ) 
			{
				iFlags |= CommandFlags.Initialized;
			}
			else 
			{
				iFlags |= CommandFlags.OutOfRange;
			}
			return true;
		}

		/// <summary>
		/// Resource commands are found by offset: with iReservedFirst 100 and iCountResource 40, id
		/// 105 maps to slot 5. Any other id, including those below the range, falls through to a
		/// linear search of the added or merged slots, and -1 means not found.
		/// </summary>
		private int GetCommandIndex( int lid ) 
		{
			if( lid >= iReservedFirst ) 
			{
				int lindex = lid - iReservedFirst;
                if( lindex < iCountResource )
                    return lindex;
            } 
            for( int i = iCountResource; i < iCountMax; i++ ) 
            {
                Command cmd = iCommands[i];
                if( cmd != null && cmd.ID == lid )
                    return i;
            }
            return -1;
		}

		/// <summary>
		/// A null slot is filled by constructing a Command from iData, with the slot as both
		/// position and resource index and image index 0, and the result is cached there.
		/// </summary>
		internal Command GetCommand( int lindex ) 
		{
            Command cmd = iCommands[lindex];
            if( cmd == null )
                iCommands[lindex] = cmd = new Command( this, ref iData, lindex, lindex, iReservedFirst, 0 );
            return cmd;
		}

		int ICommandCollection.ProcessPush( object source, int position, ICommand cmd, out int parentindex ) {
			return ProcessCommandTree( source, position, cmd, out parentindex );
		}

		/// <summary>
		/// Applies the state change of pushing cmd and returns the id the command event should
		/// report. Virtual lists report minus the position. Radio children uncheck the checked
		/// sibling, check themselves, and report the parent id with their own id in parentindex.
		/// Plain two-state commands toggle. Group members clear the previously checked member and
		/// report the group head id, with the offset from the head in parentindex.
		/// </summary>
		internal int ProcessCommandTree( object source, int position, ICommand cmd, out int parentindex ) 
		{
			int lidSrc = cmd.ID;
			bool lchanged = false;
			int lprevIndex = -1;
			int lprevId = -1;
			int lid;
			parentindex = 0;
			if( ( cmd.Style & CommandStyles.VirtualList ) != 0 ) 
			{
				// Example: pushing position 3 selects -3 and returns -3 as the id.
				cmd.SubCommands.SelectedIndex = -position;
				lchanged = true;
				lid = -position;
			}
			else 
			{
				lid = lidSrc;
				if( ( cmd.Style & ( CommandStyles.TwoState | CommandStyles.Group ) ) != 0 ) 
				{
					bool lgroup = ( cmd.Style & CommandStyles.Group ) != 0;
					// A ParentIndex of 0 means no parent; the radio branch below reads from the
					// parent.
					Command lparent = ( cmd.ParentIndex != 0 ) ? GetCommand( cmd.ParentIndex ) : null;

					if( ( cmd.State & CommandStates.Radio ) != 0 ) 
					{
						// Only the first checked sibling is cleared, and its slot and id are kept
						// for the change event.
						foreach( int lchildid in lparent.SubCommands ) 
						{
							int lchildindex = GetCommandIndex( lchildid );
							if( lchildindex == -1 ) 
							{
								continue;
							}
							Command lchildcmd = GetCommand( lchildindex );
							if( ( ((ICommand)lchildcmd).State & CommandStates.Checked ) != 0 ) 
							{
								lprevIndex = lchildindex;
								lprevId = lchildid;
								((ICommand)lchildcmd).State &= ~CommandStates.Checked;
								break;
							}
						}
						cmd.State |= CommandStates.Checked;
						parentindex = lidSrc;
						lid = lparent.ID;
					}
					else if( ( cmd.State & CommandStates.Checked ) != 0 && !lgroup ) 
					{
						// A checked toggle outside a group is just unchecked, and lid stays the
						// command's own id.
						cmd.State &= ~CommandStates.Checked;
					}
					else 
					{
						if( lgroup ) 
						{
							// Walks back from position to the group head, clearing every checked
							// member on the way; parentindex becomes the distance to the head.
							// Example: head at slot 10 and push at 13 give parentindex 3.
							for( int i = position; i >= 0; i-- ) 
							{
								Command lcmd = GetCommand( i );
								if( ( ((ICommand)lcmd).State & CommandStates.Checked ) != 0 ) 
								{
									((ICommand)lcmd).State &= ~CommandStates.Checked;
									lprevIndex = i;
									lprevId = lcmd.ID;
								}
								if( ( lcmd.Style & CommandStyles.GroupHead ) == CommandStyles.GroupHead ) 
								{
									parentindex = position - i;
									break;
								}
							}

							// If nothing before the pushed command was checked, the members after
							// it are searched up to the next group head or the first non-group
							// command.
							if( lprevIndex == -1 ) 
							{
								for( int i = position + 1; i < iCountMax; i++ ) 
								{
									Command lcmd = GetCommand( i );
									if( ( lcmd.Style & CommandStyles.GroupHead ) == CommandStyles.GroupHead || ( lcmd.Style & CommandStyles.Group ) == 0 ) 
									{
										break;
									}
									if( ( ((ICommand)lcmd).State & CommandStates.Checked ) != 0 ) 
									{
										((ICommand)lcmd).State &= ~CommandStates.Checked;
										lprevIndex = i;
										lprevId = lcmd.ID;
										break;
									}
								}
							}
						}
						cmd.State |= CommandStates.Checked;
						// Reports the id at cmd.Position minus the offset, which is the group
						// head; for a non-group toggle being checked, parentindex is 0 and this is
						// the command's own id.
						lid = iCommands[cmd.Position - parentindex].ID;
					}

					lchanged = true;
					// A selector parent records which child was pushed and, with ChildImage, shows
					// that child's image.
					if( lparent != null && ( lparent.Style & CommandStyles.Selector ) != 0 ) 
					{
						lparent.SubCommands.SelectedIndex = lparent.SubCommands.IndexOf( lidSrc );
						if( ( lparent.Style & CommandStyles.ChildImage ) != 0 ) 
						{
							lparent.ImageIndex = cmd.ImageIndex;
						}
					}
				}
			}

			// CommandChange is raised only on the client, with the pushed slot and id and the
			// previously checked slot and id, both -1 when nothing was unchecked.
			if( lchanged && SIsClient && CommandChange != null ) 
			{
				DoOnCommandChange( source, cmd.Position, lidSrc, lprevIndex, lprevId );
			}
			return lid;
		}

		#endregion

		#region IData

		#region IData Events

		/// <summary>
		/// Private events, reachable only through the explicit ICommandCollection accessors below.
		/// </summary>
		private event CommandEventHandler CommandEvent;
		private event CommandEventHandler CommandChange;

		private event DrawItemCmdEventHandler DrawItem;
		private event MeasureItemCmdEventHandler MeasureItem;
		private event RenderItemCmdEventHandler RenderItem;
		event CommandEventHandler ICommandCollection.CommandEvent 
		{
			add { CommandEvent += value; }
			remove { CommandEvent -= value; }
		}
		event CommandEventHandler ICommandCollection.CommandChange 
		{
			add { CommandChange += value; }
			remove { CommandChange -= value; }
		}
		event DrawItemCmdEventHandler ICommandCollection.DrawItem 
		{
			add { DrawItem += value; }
			remove { DrawItem -= value; }
		}
		event MeasureItemCmdEventHandler ICommandCollection.MeasureItem 
		{
			add { MeasureItem += value; }
			remove { MeasureItem -= value; }
		}
		event RenderItemCmdEventHandler ICommandCollection.RenderItem 
		{
			add { RenderItem += value; }
			remove { RenderItem -= value; }
		}
		#endregion

		#region IData Properties

		/// <summary>
		/// Gets or sets the font to be used for rendering the commands.
		/// </summary>
		public Font Font
		{
			get { return iPaint.Font; }
			set { iPaint.Font = value; }
		}

		internal CultureInfo Culture 
		{
			get { return iCulture; }
		}

		ICommandPaint ICommandCollection.Painter 
		{
			get { return iPaint; }
			set { iPaint = value; }
		}

		ILinkHost ICommandCollection.LinkHost 
		{
			get { return iLinkHost; }
		}

		/// <summary>
		/// Gets a command from the collection using the command ID.
		/// </summary>
		public Command this[CommandId commandId]
		{
			// Forwards to the int indexer.
			get { return this[(int) commandId]; }
		}

		/// <summary>
		/// Gets a command from the collection using the command ID.
		/// </summary>
		public Command this[int commandId]
		{
			get
			{
				int lpos;
				// Uses the same offset shortcut as GetCommandIndex but goes through GetCommand, so
				// a resource command is built on demand; unknown ids give null.
				if( commandId >= iReservedFirst ) 
				{
					lpos = commandId - iReservedFirst;
					if( lpos < iCountResource ) 
					{
						return GetCommand( lpos );
					}
				} 

				lpos = GetCommandIndex( commandId );
				if( lpos == -1 ) 
				{
					return null;
				}
				return iCommands[lpos];
			}
		}

		/// <summary>
		/// Replaces the specified image.
		/// </summary>
		/// <param name="index">The index of the image to be replaced.</param>
		/// <param name="image">The new image.</param>
		public void ReplaceImage( int index, Image image ) 
		{
            ((ICommandCollection) this).DelayedInit( true );
            // The image is marked dirty for Serialize unless IgnoreDirty is set.
            if( ( iFlags & CommandFlags.IgnoreDirty ) == 0 )
                iFlags |= CommandFlags.ImageChanged;
			Graphics lgrp = Graphics.FromImage( iImage );
			// Draws into slot index at x = iImageWidth * index over the existing pixels without
			// clearing them first.
			lgrp.DrawImageUnscaled( image, iImageWidth * index, 0, image.Width, iImage.Height );
			lgrp.Dispose();
		}

		/// <summary>
		/// Append the given image to the internal image strip.
		/// </summary>
		/// <param name="image">Image to append.</param>
		/// <returns>Index of the appended image.</returns>
		public int AppendImage( Image image ) 
		{
            ((ICommandCollection) this).DelayedInit( true );
            if( ( iFlags & CommandFlags.IgnoreDirty ) == 0 )
                iFlags |= CommandFlags.ImageChanged;
            // The strip grows by the new image's width at the same height. Example: a 160-pixel
            // strip of 16-pixel images plus a 32-pixel image gives 192 pixels and returns index
            // 10.
            int lwOld = iImage.Width, lhOld = iImage.Height, lwAdd = image.Width;
			Bitmap bmpNew = new Bitmap( lwOld + lwAdd, lhOld );
			Graphics lgrp = Graphics.FromImage( bmpNew );
            lgrp.DrawImageUnscaled(iImage, 0, 0, lwOld, lhOld);
			lgrp.DrawImageUnscaled( image, lwOld, 0, lwAdd, lhOld );
			lgrp.Dispose();
			// The old strip is disposed after copying, so an Image obtained earlier from the Image
			// property refers to a disposed bitmap.
			iImage.Dispose();
			iImage = bmpNew;
			iPaint.SetImage( iImage, iImageWidth, iCommandHeight );
			return lwOld / iImageWidth;
		}

		/// <summary>
		/// Gets the image being used for painting commands.
		/// </summary>
		public Image Image
		{
			get { return iImage; }
		}
		#endregion

		#region IData Methods

		/// <summary>
		/// Appends the specified commands to the end of the current collection.
		/// </summary>
		/// <param name="items">The commands to be appended.</param>
		public void AddRange(Command[] items) 
		{
			// Grows the array once up front so that Add fills slots without further growth.
			SetCommandsSize( iCountMax + items.Length );
			foreach( Command lcommand in items ) 
			{
				Add( lcommand );
			}
		}

		/// <summary>
		/// Adds a new command to the collection.
		/// </summary>
		/// <param name="command"></param>
		public void Add(Command command) 
		{
			// Grows in steps of ten slots when full or not yet allocated.
			if( iCommands == null || iCountMax == iCommands.Length ) 
			{
				SetCommandsSize( iCountMax + 10 );
			}
			iCommands[iCountMax] = command;
			// Attach gives the command its owner and slot; the count is raised afterwards, so the
			// position equals the old Count.
			command.Attach( this, iCountMax ) ;
			iCountMax++;
		}

		#endregion

		#region IData Methods Internals

		/// <summary>
		/// Loads the image strip lazily: it does nothing once an image exists, and otherwise loads
		/// only on the client or when forced. Returns true only when it loaded.
		/// </summary>
		bool ICommandCollection.DelayedInit( bool force ) 
		{
			if( iImage != null ) 
			{
				return false;
			}
			if( SIsClient || force ) 
			{
				LoadImage();
				return true;
			}
			return false;
		}

		void ICommandCollection.Init( ResourceSet resources, int imageWidth, int firstId, int lastId, int reservedStart, ILinkHost linkHost ) 
		{
			// When Init runs again with firstId -1, only the text of already built resource
			// commands is refreshed from the new set, keyed by slot number formatted with the
			// invariant culture.
			ResourceSet lprevious = iData.Resources;
			iData.Resources = resources;
			// The command data may be stored either as a base64 string or as raw bytes.
			object lcommands = iData.Resources.GetObject( "Commands" );
			string lencoded = lcommands as string;
			byte[] lbytes;
			if( lencoded != null ) 
			{
				lbytes = Convert.FromBase64String( lencoded );
			}
			else 
			{
				lbytes = (byte[]) lcommands;
			}
			iData.Buffer = new MemoryStream( lbytes, false );
			iData.Reader = new BinaryReader( iData.Buffer );

			if( lprevious != null && firstId == -1 ) 
			{
				for( int i = 0; i < iCountResource; i++ ) 
				{
					Command lcmd = iCommands[i];
					if( lcmd != null ) 
					{
						lcmd.Text = resources.GetString( i.ToString( iCulture ) );
					}
				}
				return;
			}

			// The first Int32 of the data is the resource command count; a nonzero iCountMax, for
			// example from deserialization, is kept.
			iCountResource = iData.Reader.ReadInt32();
			if( iCountMax == 0 ) 
			{
				iCountMax = iCountResource;
			}
			iReservedFirst = firstId;
			// A lastId of -1 sets the range end to the id of the last resource command.
			iReservedLast = ( lastId == -1 ) ? firstId + iCountResource - 1 : lastId;
			// Ids reserved for later merges start at reservedStart.
			iReservedStart = iReservedNext = reservedStart;
			if( iCommands == null ) 
			{
				iCommands = new Command[iCountMax];
			}
			iImageWidth = imageWidth;
			LoadImage();
			iLinkHost = linkHost;
		}

		/// <summary>
		/// Adds a further resource set's commands after the current ones. Its image strip is
		/// appended to the shared strip, count ids are reserved from iReservedNext, and count
		/// commands are read eagerly while iData points to the new resources. The previous resource
		/// set, stream and reader are restored afterwards so lazy loading of primary commands
		/// continues.
		/// </summary>
		int ICommandCollection.Merge( ResourceSet resources, int count ) 
		{
			((ICommandCollection) this).DelayedInit( true );
			ResourceSet lresources = iData.Resources;
			MemoryStream lbuffer = iData.Buffer;
			BinaryReader lreader = iData.Reader;
			iData.Resources = resources;
			object lcommands = iData.Resources.GetObject( "Commands" );
			byte[] lbytes;
			if( lcommands is string ) 
			{
				lbytes = Convert.FromBase64String( (string) lcommands );
			}
			else 
			{
				lbytes = (byte[]) lcommands;
			}
			iData.Buffer = new MemoryStream( lbytes, false );
			iData.Reader = new BinaryReader( iData.Buffer );

			Image limage = LoadImage( "Image" );
			int limageIndex = AppendImage( limage );
			limage.Dispose();

			// Example: iReservedNext 5000 and count 8 reserve ids 5000 to 5007 and return 5000.
			int lfirstId = ((ICommandCollection) this).ReserveCommands( count );
			int lfirst = iCountMax;
			SetCommandsSize( iCountMax + count );
			for( int i = 0; i < count; i++ ) 
			{
				// Each command is read now because the merged reader is closed below; it gets its
				// slot, its index within the merged data, the first reserved id and the image
				// offset.
				Command lcmd = new Command( this, ref iData, iCountMax, i, lfirstId, limageIndex );
				iCommands[iCountMax++] = lcmd;
			}

			iData.Buffer.Close();
			iData.Reader.Close();
			iData.Resources = lresources;
			iData.Buffer = lbuffer;
			iData.Reader = lreader;

			// Selector sublists are rebased to their command's own slot once all merged commands
			// exist.
			for( int i = 0; i < count; i++ ) 
			{
				Command lcmd = iCommands[lfirst + i];
				if( ( lcmd.Style & CommandStyles.Selector ) != 0 ) 
				{
					lcmd.SubCommands.Rebase( lfirst + i );
				}
			}
			return lfirstId;
		}

		void ICommandCollection.Remove( int id ) 
		{
			int lindex = GetCommandIndex( id );
			if( lindex == -1 ) 
			{
				return;
			}
			// The slot is cleared; Count shrinks only when the last slot is removed, so earlier
			// removals leave null gaps.
			iCommands[lindex] = null;
			if( lindex == iCountMax - 1 ) 
			{
				iCountMax--;
			}
		}

		int ICommandCollection.GetCommandIndexFromID( int id ) 
		{
			return GetCommandIndex( id );
		}

		Command ICommandCollection.GetCommandFromIndex( int lindex ) 
		{
			return GetCommand( lindex );
		}

		bool ICommandCollection.PushCommand( object source, int position, ICommand cmd, bool notifySubCommands, IUIObject obj ) 
		{
			if( cmd == null ) 
			{
				return false;
			}
			int lparentindex;
			int lid = ProcessCommandTree( source, position, cmd, out lparentindex );
			ISubCommandList lsubcommands = cmd.SubCommands;
			// A command with subcommands returns true without an event when notifySubCommands is
			// false, which the caller takes as a cue to show the submenu; otherwise CommandEvent
			// gets its own id as source.
			if( lsubcommands != null && lsubcommands.Count != 0 ) 
			{
				if( !notifySubCommands ) 
				{
					return true;
				}
				DoOnCommandEvent( cmd.ID, lid, obj );
				return false;
			}
			// Leaf commands raise CommandEvent with the id from ProcessCommandTree and the
			// parentindex value; both event cases return false.
			DoOnCommandEvent( lid, lparentindex, obj );
			return false;
		}

		void ICommandCollection.PushCommand( object source, int position, ICommand cmd, Point point, CommandEventHandler handler, CommandMenuFlags flags ) 
		{
			ICommandCollection lcommands = this;
			// The menu is shown only when PushCommand reported a command with subcommands.
			if( !lcommands.PushCommand( source, position, cmd, false, null ) ) 
			{
				return;
			}
			lcommands.ShowCommandMenu( cmd, position, source, point, handler, flags, null );
		}

		void ICommandCollection.ShowCommandMenu( ICommand cmd, int position, object source, Point point, CommandEventHandler handler, CommandMenuFlags flags, IUIObject obj ) 
		{
			if( cmd == null ) 
			{
				cmd = GetCommand( position );
			}
			// The UI receives the CommandEvent delegate as it stands at this moment.
			SCmdUI.ShowMenu( source, point, this, cmd, handler, flags, CommandEvent, obj );
		}

        void ICommandCollection.ResetReserved()
        {
            // Later reservations hand out ids from reservedStart again.
            iReservedNext = iReservedStart;
        }

        bool ICommandCollection.IgnoreDirty
        {
            get { return ( iFlags & CommandFlags.IgnoreDirty ) != 0; }
            set 
            {
                if( value )
                    iFlags |= CommandFlags.IgnoreDirty;
                else
                    iFlags &= ~CommandFlags.IgnoreDirty;
            }
        }

		void ICommandCollection.OnCommandEvent( CommandsEventArgs e ) {
			InvokeCommandEvent( e );
		}

		internal void InvokeCommandEvent( CommandsEventArgs e ) 
		{
			if( CommandEvent != null ) 
			{
				CommandEvent( this, e );
			}
		}

		/// <summary>
		/// Nothing is allocated when no handler is attached; source and id fill the event arguments
		/// in that order.
		/// </summary>
		private void DoOnCommandEvent( int source, int id, IUIObject obj ) 
		{
			CommandsEventArgs lcmdargs;

			if( CommandEvent != null ) 
			{
				lcmdargs = new CommandsEventArgs( source, id );
				lcmdargs.uiObject = obj;
				CommandEvent( this, lcmdargs );
			}
		}

        void ICommandCollection.OnCommandChange(object sender, int source, int id, int subid, int subindex)
        {
            DoOnCommandChange( sender, source, id, subid, subindex );
        }

        private void DoOnCommandChange( object sender, int source, int id, int subid, int subindex ) 
		{
			if( CommandChange != null ) 
			{
				CommandChange( this, new CommandsEventArgs( sender, source, id, subid, subindex ) );
			}
		}

		void ICommandCollection.OnDrawItem( Graphics device, Font font, int lHandle, int lid, int lx, int ly, int lwidth, int lheigth, DrawItemCmdState lstate, int lrelpos ) 
		{
			if( DrawItem != null ) 
			{
				DrawItem( this, new DrawItemCmdEventArgs( device, font, new Rectangle( lx, ly, lwidth, lheigth ), lHandle, lstate, lid, lrelpos ) );
			}
		}
		void ICommandCollection.OnMeasureItem( MeasureItemCmdEventArgs e ) 
		{
			// The default item size is 18 logical units each way, scaled to the screen, before
			// handlers may change it.
			int lsize = ScaleInfoBase.LogicalToScreen( 18 );
			e.ItemWidth = lsize;
			e.ItemHeight = lsize;
			if( MeasureItem != null ) 
			{
				MeasureItem( this, e );
			}
		}

		void ICommandCollection.OnRederItem( RenderItemCmdEventArgs e ) 
		{
			if( RenderItem != null ) 
			{
				RenderItem( this, e );
			}
		}
		Image ICommandCollection.LoadImage( string name ) 
		{
			return LoadImage( name );
		}

		bool ICommandCollection.IsReserved( int idLookup ) 
		{
			// Inclusive on both ends, so iReservedNext itself, the next id to hand out, also
			// counts as reserved.
			return ( ( idLookup >= iReservedStart ) && ( idLookup <= iReservedNext ) );
		}

		bool ICommandCollection.Interactive 
		{
			get 
			{
				return ( iFlags & CommandFlags.Interactive ) != 0;
			}
			set 
			{
				if( value ) 
				{
					iFlags |= CommandFlags.Interactive;
				} 
				else 
				{
					iFlags &= ~CommandFlags.Interactive;
				}
			}
		}

		int ICommandCollection.ReserveCommands( int nCount ) 
		{
			// Returns the first id of the block and advances iReservedNext past it.
			int nReserve = iReservedNext;
			iReservedNext += nCount;
			return nReserve;
        }
		
		/// <summary>
		/// Walks back from the command's slot to the nearest slot whose style has all GroupHead
		/// bits, returning that head's id with the distance in childposition; returns -1 when no
		/// head is found or the id is unknown.
		/// </summary>
		int ICommandCollection.GetGroupHead( ICommand cmd, out int childposition ) 
		{
			childposition = 0;
			int lidSrc = GetCommandIndex( cmd.ID );
			int lidDest = lidSrc;
			for( ; lidDest >= 0; --lidDest ) 
			{
				Command cmdx = GetCommand( lidDest );
				if( ( cmdx.Style & CommandStyles.GroupHead ) == CommandStyles.GroupHead ) 
				{
					childposition = lidSrc - lidDest;
					return cmdx.ID;
				}
			}
			return -1;
		}


		#endregion

		#endregion

		#region IList Members

		/// <summary>
		/// Copies the contents of this CommandCollection to the specified array.
		/// </summary>
		/// <param name="items"></param>
		/// <param name="index"></param>
		public void CopyTo( Command[] items, int index ) 
		{
			// The first Count slots are copied, including null gaps left by Remove.
			Array.Copy( iCommands, 0, items, index, iCountMax );
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator() 
		{
		    // The enumerator receives the collection itself, and CommandEnumerator sets the order.
		    return new CommandEnumerator( this ) ;
		}

		#endregion

		#region ICollection Members

		void ICollection.CopyTo( Array array, int index ) 
		{
			// Copies the raw slots, so resource commands not yet built by GetCommand appear as
			// null.
			Array.Copy( iCommands, 0, array, index, iCountMax ) ;
		}

		/// <summary>
		/// Gets the number of commands in the collection.
		/// </summary>
		public int Count 
		{
			// Counts used slots, including null slots left by Remove or not yet built.
			get { return iCountMax; }
		}

		bool ICollection.IsSynchronized 
		{
			// Synchronization is delegated to the backing array, which is replaced whenever the
			// array grows.
			get { return iCommands.IsSynchronized; }
		}


		object ICollection.SyncRoot 
		{
			get { return iCommands.SyncRoot; }
		}

		#endregion
	}
}
