/*
 * A toolbar entry that binds to a command by numeric ID and resolves that ID against the owning
 * toolbar's command collection once a toolbar is attached. Before that, the raw ID waits in
 * m_nCommandIndex, and assigning ToolBar feeds it back through CommandId. Persistence writes the
 * resolved command's ID and reads it back through the same setter.
 */
namespace DravoTec.WebForms
{
	using System.Drawing;
	using DravoTec.WebForms.Internal;
	/// <summary>
	/// Summary description for ToolBarItem.
	/// </summary>
	public sealed class ToolBarItem : IPersistable
	{
		ToolBar m_toolbar;
		/// <summary>
		/// Holds the pending ID while no toolbar is attached, and the collection index once one is.
		/// </summary>
		int m_nCommandIndex;
		ICommand m_command=null;
		internal Rectangle Bounds;

		/// <summary>
		/// Internal use.
		/// </summary>
		public ToolBarItem()
		{
		}

		/// <summary>
		/// Internal use.
		/// </summary>
		/// <param name="commandId"></param>
		public ToolBarItem(int commandId)
		{
			m_nCommandIndex=commandId;
		}

		/// <summary>
		/// Internal use.
		/// </summary>
		/// <param name="commandId"></param>
		public ToolBarItem(CommandId commandId): this((int)commandId)
		{
		}

		/// <summary>
		/// Internal use.
		/// </summary>
		/// <param name="toolBar"></param>
		internal ToolBarItem(ToolBar toolBar)
		{
			m_toolbar=toolBar;
		}

		/// <summary>
		/// Internal use.
		/// </summary>
		/// <param name="toolBar"></param>
		/// <param name="commandId"></param>
		internal ToolBarItem(ToolBar toolBar,int commandId): this(toolBar)
		{
			CommandId=commandId;
		}

		void IPersistable.Serialize(bool bSerializing,IPersistBase pb)
		{
			int ID=0;
			if(bSerializing)
				ID=(m_command!=null)?m_command.ID:-1;	//-1=null custom command
			pb.Serialize("Cmd",ref ID,0);
			if(!bSerializing)
				CommandId=ID;
		}
		
		internal int CommandIndex{get{return m_nCommandIndex;}}
		internal ICommand Command{get{return m_command;}}
		/// <summary>
		/// On a toolbar change, an already resolved command's ID is looked up again in the new
		/// toolbar's collection. Otherwise the pending ID is used.
		/// </summary>
		internal ToolBar ToolBar{get{return m_toolbar;}set{if(m_toolbar!=value){m_toolbar=value;CommandId=(m_command!=null)?m_command.ID:m_nCommandIndex;}}}
		/// <summary>
		/// Identifier of the command member.
		/// </summary>
		public int CommandId
		{
			get
			{
				if(m_command==null)
					return -1;
				return m_command.ID;
			}
			set
			{
				// -1 clears both fields, so the getter then also returns -1.
				if(value==-1)
				{
					m_nCommandIndex=-1;
					m_command=null;
					return;
				}
				if(m_toolbar==null)
				{
					m_nCommandIndex=value;
					return;
				}
				ICommandCollection col=((IToolBar)m_toolbar).Commands;
				m_nCommandIndex=col.GetCommandIndexFromID(value);
				m_command=col.GetCommandFromIndex(m_nCommandIndex);
				if(m_command!=null)
				{
					// Selector commands request a relayout. A virtual list selects its first
					// entry. Otherwise each checked subcommand syncs the image, so when several
					// are checked the last one wins.
					if((m_command.Style&CommandStyles.Selector)!=0)
					{
						ISubCommandList subCommandList=m_command.SubCommands;
						m_toolbar.RequestRelayout();
						if((m_command.Style&CommandStyles.VirtualList)!=0)
						{
							subCommandList.SelectedIndex=0;
						}
						else
						{
							int count=subCommandList.Count;
							for(int c=0;c<count;c++)
							{
								ICommand command=col[subCommandList[c]];
								if(command.Checked)
									m_toolbar.SyncCommandImage(m_command,c);
							}
						}
					}
				}
				// Repaints even when the lookup found no command.
				m_toolbar.Repaint();
			}
		}
		
	}
}
