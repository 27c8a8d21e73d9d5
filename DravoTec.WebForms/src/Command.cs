using System;
using System.Collections;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{	
	/// <summary>
	/// Walks a CommandCollection by position from 0 to Count-1, reading Count again on every
	/// MoveNext. Current before the first MoveNext asks GetCommand for position -1.
	/// </summary>
	internal sealed class CommandEnumerator : IEnumerator
	{
		int pos = -1;
		CommandCollection aux_coll;
		public CommandEnumerator(CommandCollection aux_coll) {this.aux_coll=aux_coll;}
		
		 object IEnumerator.Current 
		{
			get {return aux_coll.GetCommand(pos); }
		}
		public bool MoveNext() 
		{
			pos++;
			return pos < aux_coll.Count;
		}
		public void Reset() 
		{
			pos = -1;
		}
	};

	///<summary>
	/// Add this class to <see cref="DravoTec.WebForms.CommandCollection"/>.
	///</summary>
	///<remarks>
	/// Use this class to define a command. A <see cref="DravoTec.WebForms.Command"/> is a client command.<br>Use the property <see cref="DravoTec.WebForms.Command.ID"/> to programatically control it.</br>
	/// The nested commands are defined in <see cref="DravoTec.WebForms.Command.SubCommands"/>.
	///</remarks>
	public sealed class Command : ICommand , DravoTec.WebForms.Internal.IPersistable
	{
		string text;
		int imgIndex;
		int idCommand;
		DravoTec.WebForms.Internal.CommandStates state;
		CommandStyles CommandStyles;
		SubCommandCollection m_col_submit ;
		int commandIndex;

		CommandCollection m_p_com_col_owner;

		int parentIndex;
		string	scriptStr			= null;
		bool	noPostback			= false;

		string	imageName			= null;
		Type	dhtmlResourcesType	= null;

		///<summary>
		/// Initialize a new instance of <see cref="DravoTec.WebForms.Command"/>.
		///</summary>
		///<param name="id">The unique identifier of this command.</param>
		public Command(int id)
		{
			idCommand			= id;
		}

		internal Command(CommandCollection m_com_col_owner, int Pos, int Id)
		{
			this.m_p_com_col_owner	= m_com_col_owner;
			this.commandIndex		= Pos;
			this.idCommand			= Id;
		}

		internal Command(CommandCollection m_com_col_owner)
		{
			this.m_p_com_col_owner	= m_com_col_owner;
		}

		/// <summary>
		/// Builds a command from one 16-byte record of the packed resource buffer. The command ID
		/// is TopCommands plus the record index, so record IDs are relative to TopCommands.
		/// </summary>
		internal Command(CommandCollection m_com_col_owner, ref DravoTec.WebForms.Internal.ResourceBundle helper, int Pos, int Index, int TopCommands, int StringsOfs)
		{
			this.m_p_com_col_owner	= m_com_col_owner;
			this.commandIndex		= Pos;
			this.idCommand			= TopCommands + Index;

			// Records start after a 4-byte header and hold four Int32s: image, style, offset,
			// count. For example, Index 3 starts at byte 4 + 3*16 = 52.
			helper.Buffer.Position = 4 + Index * 16;
			imgIndex = helper.Reader.ReadInt32();

			// -1 means no image and is kept as is. Any other index is shifted by StringsOfs.
			if(imgIndex != -1)
			{
				imgIndex += StringsOfs;
			}

			CommandStyles = (CommandStyles)helper.Reader.ReadInt32();
    
			int		Ofs		= helper.Reader.ReadInt32();
			int		Count	= helper.Reader.ReadInt32();

			if(Count != 0)
			{
				// For a selector child the count field holds the parent index, not a sub-command
				// count.
				if((CommandStyles & CommandStyles.SelectorChild) != 0)
				{
					parentIndex = Count;
				}
				else if(Count > 0)
				{
					// The SubCommands getter creates the list here with this command's ID and
					// owner.
					SubCommandCollection col = SubCommands;
					// reset to proper position
					helper.Buffer.Position = Ofs;

					for(int i = 0; i < Count; i++)
					{
						int subI = helper.Reader.ReadInt32();
						// -1 entries are stored unshifted. Every other entry is made absolute by
						// adding TopCommands.
						if(subI != -1)
						{
							subI += TopCommands;
						}
						col.SetItem(i, subI);
					}
				}
				else
				{
					// A negative count marks a virtual list of -Count items with no stored IDs.
					SubCommands.ResetVirtualCount(-Count);
				}
			}
			// Text is looked up under the record index, formatted with the owner's culture, so an
			// owner is required here.
			text = helper.Resources.GetString(Index.ToString(m_p_com_col_owner.Culture));
		}

		void DravoTec.WebForms.Internal.IPersistable.Serialize(bool w, DravoTec.WebForms.Internal.IPersistBase helper)
		{
			// Pos is always handled first. When it is 0 or less, nothing else is written or read
			// for this command.
			helper.Serialize("Pos", ref commandIndex, 0);
			if(commandIndex <= 0)
				return;

			helper.Serialize("ID", ref idCommand, 0);
			helper.Serialize("Text", ref text);
			helper.Serialize("Picture", ref imgIndex, 0);
			helper.Serialize("Script", ref scriptStr);
			state = (DravoTec.WebForms.Internal.CommandStates)helper.Serialize("State", state, DravoTec.WebForms.Internal.CommandStates.fxStateNormal);
			CommandStyles = (CommandStyles)helper.Serialize("Style", CommandStyles, CommandStyles.None);
			m_col_submit = (SubCommandCollection)helper.Serialize("SubCommands", m_col_submit, "SubCommandCollection", DravoTec.WebForms.Internal.ObjFlags.None);

			// GeneratePostBack only exists from file version 2 on. Older files keep the field's
			// current value.
			if(helper.FileVersion >= 2)
			{
				helper.Serialize("GeneratePostBack", ref noPostback, false);
			}

			// On read, the restored sub-command list is relinked to the owner and this ID, because
			// neither is persisted.
			if(w || m_col_submit == null)
				return;

			m_col_submit.Commands = m_p_com_col_owner;
			m_col_submit.CommandId = idCommand ;
		}

		internal void Attach(CommandCollection m_com_col_owner, int Index)
		{			
			int ParentIndex;

			commandIndex		= Index;
			this.m_p_com_col_owner	= m_com_col_owner;
			// Passing 0 only adds the Command flag, and only when the owner reports the ID through
			// MarkIdOutOfRange.
			UpdateState(0);

			// A command that arrives already checked is run through the owner's tree processing so
			// the rest of the tree reflects it.
			if(Checked)
			{
				m_p_com_col_owner.ProcessCommandTree(null, commandIndex, this, out ParentIndex);
			}
		}

		internal void UpdateState(DravoTec.WebForms.Internal.CommandStates Flags)
		{
			// Flags are only ever OR-ed in here, never cleared. Without an owner the call does
			// nothing.
			if(m_p_com_col_owner != null && m_p_com_col_owner.MarkIdOutOfRange(idCommand))
			{
				state |= ( Flags | CommandStates.Command );
			}
		}
		DravoTec.WebForms.Internal.CommandStates ICommand.State
		{
			set
			{
				state = value;
			}
			get
			{
				return state;
			}
		}
		DravoTec.WebForms.Internal.ISubCommandList ICommand.SubCommands 
		{
			get {return m_col_submit;}
		}

		ICommandCollection ICommand.Commands 
		{
			get {return m_p_com_col_owner;}
		}

		int ICommand.ParentIndex 
		{
			get {return parentIndex; }
			set {parentIndex = value; }
		}

		int ICommand.Position 
		{
			get {return commandIndex; }
		}

		int ICommand.ImageIndex 
		{
			get {return imgIndex; }
			set {imgIndex = value; }
		}
		string ICommand.Text 
		{
			get {return text; }
			set {text = value; }
		}

		///<summary>
		/// Gets an instance of <see cref="DravoTec.WebForms.Command"/> in a string format.
		///</summary>
		public override string ToString()
		{
			return text;
		}

		///<summary>
		/// Enables or disables the command.
		///</summary>
		public bool Enabled
		{
			get
			{
				if(((int)state & (int)DravoTec.WebForms.Internal.CommandStates.Disabled) == 0)
				{
					return true;
				}

				return false;
			}
			set
			{
				if(value)
				{
					// Setting the same value returns early, so the owner is notified only on a
					// real change.
					if((state & DravoTec.WebForms.Internal.CommandStates.Disabled) == 0)
						return;

					state &= ~( DravoTec.WebForms.Internal.CommandStates.Disabled );
				}
				else
				{
					if((state & DravoTec.WebForms.Internal.CommandStates.Disabled) != 0)
						return;

					state |= DravoTec.WebForms.Internal.CommandStates.Disabled;
				}

				if(m_p_com_col_owner != null)
				{
					((ICommandCollection)m_p_com_col_owner).OnCommandChange(this, commandIndex, idCommand, -1, -1);
				}
			}
		}

		///<summary>
		/// Gets/sets the state of command to Checked.
		///</summary>
		public bool Checked
		{
			get
			{
				if(((int)state & (int)DravoTec.WebForms.Internal.CommandStates.Checked) == 0)
				{
					return false;
				}

				return true;
			}
			set
			{
				int ParentIndex;

				if(value)
				{
					// The Checked bit is not changed by this setter itself. A change is passed to
					// the owner's ProcessCommandTree, and without an owner the call has no effect.
					if((state & DravoTec.WebForms.Internal.CommandStates.Checked) != 0)
						return;
				}
				else
				{
					if((state & DravoTec.WebForms.Internal.CommandStates.Checked) == 0)
						return;
				}

				if(m_p_com_col_owner == null)
					return;

				m_p_com_col_owner.ProcessCommandTree(null, commandIndex, this, out ParentIndex);
			}
		}

		///<summary>
		/// Gets the unique identifier of this command.
		///</summary>
		public int ID
		{
			get
			{
				return idCommand;
			}
		}

		///<summary>
		/// Gets/sets the picture index to show on this instance of <see cref="DravoTec.WebForms.Command"/>.
		///</summary>
		public int ImageIndex 
		{
			get {return imgIndex; }
			set 
			{
				imgIndex = value; 
				UpdateState(0);
			}
		}
		
		///<summary>
		/// Gets/sets the text to display on this instance of <see cref="DravoTec.WebForms.Command"/>.
		///</summary>
		public string Text 
		{
			get {return text; }
			set 
			{
				text = value; 
				UpdateState(0);
			}
		}

		///<summary>
		/// Gets/sets the <see cref="DravoTec.WebForms.CommandStyles"/> for this command.
		///</summary>
		public CommandStyles Style 
		{
			get {return CommandStyles; }
			set 
			{
				CommandStyles = value; 
				UpdateState(0);
			}
		}

		///<summary>
		/// Get the <see cref="DravoTec.WebForms.SubCommandCollection"/> for this instance.
		///</summary>
		public SubCommandCollection SubCommands 
		{
			get 
			{
				if(m_col_submit == null)
				{
					// Created on first access with the ID and owner current at that moment.
					m_col_submit = new SubCommandCollection(idCommand, m_p_com_col_owner);
				}
				return m_col_submit;
			}
		}
		///<summary>
		/// Returns True if the command is predefined.
		///</summary>
		public bool Predefined
		{
			get 
			{
				// A command with no owner counts as predefined.
				return m_p_com_col_owner == null || m_p_com_col_owner.IsInRange(idCommand);
			}
		}

		///<summary>
		/// Gets/sets the custom script for this command.
		///</summary>
		///<remarks>
		/// You can inject custom vbScript into the client on a command event. The client script inteface contains a set of predefined Java Script functions to work on this script capability.<br>e.g: <code>MyScript =  function ({IdCommand} ScriptInterface si, Chart cht) {/* your code here */}</code></br>
		/// The <see cref="DravoTec.WebForms.Command.Script"/> property contains <em>{IdCommand}</em>.<br>It will be replaced automatically when you have allocated your own command or when that command was not automatically allocated.</br>This property can also be used to send information back to DravoTec.
		/// <list type="number">
		/// 	<item> Declare your function incl. <em>{IdCommand}</em>.
		/// <code>function <em>{IdCommand}</em>_DoAction(affectedObject)
		/// {
		///		/* your code */
		/// }</code></item>
		/// <item> Write this function back to command:
		/// 		<code>
		///  		ScriptOut("something");
		///  		ScriptOut(" = {IdCommand}_DoAction(affectedObject);");
		/// 		</code>
		/// 	</item>
		/// 	<item> Use the result:
		/// 		<code>something = j2u(dispCommand("{UID}CommandInterface *", {CIA}));</code>
		/// 	</item>
		/// </list>
		/// See the demo <em>ScriptSample01.aspx</em> for a working example of this property.
		///</remarks>
		public string Script
		{
			get 
			{
				return scriptStr;
			}
			set 
			{
				scriptStr = value;
			}
		}

		///<summary>
		/// Gets/sets a value indicating whether or not a <see cref="DravoTec.WebForms.Command.Click"/> event on a <see cref="DravoTec.WebForms.Command"/> causes DravoTec to post back to the server.
		///</summary>
		public bool GeneratePostBack	
		{
			get
			{
				return noPostback;
			}
			set
			{
				noPostback = value;
				UpdateState(0);
			}
		}

		string ICommand.ImageName 
		{
			get {return imageName; }			
			set {imageName = value; }
		}
			
		Type ICommand.DhtmlResourcesType
		{
			get {return dhtmlResourcesType; }			
			set {dhtmlResourcesType = value; }
		}

	}
}
