using System;
using System.Collections;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	///<summary>
	/// Add this class to <see cref="DravoTec.WebForms.Command"/>.
	///</summary>
	///<remarks>
	///This is an array of sub commands.</br><br>Members are added with the methods:</br><see cref="Add()"/>, <see cref="CopyTo()"/>, <see cref="Insert()"/>. Members are retrieved with the property <see cref="Item()"/><as type="property"/>.</br>
	///Use instances of <see cref="SubCommandCollection"/> to re-use a set of sub commands in several <see cref="DravoTec.WebForms.Command"/>.
	///</remarks>
	public sealed class SubCommandCollection : ISubCommandList, IPersistable, ICollection
	{
		ArrayList arrList;
		int nSelectedIndex;
		int VirtualCnt;

		CommandCollection m_com_col;
		int wDropId;

		///<summary>
		/// Initialize a instance of <see cref="DravoTec.WebForms.SubCommandCollection"/>.
		///</summary>
		public SubCommandCollection()
		{
			arrList = new ArrayList();
			nSelectedIndex = -1;
			// -1 means no virtual count: items come from arrList. Any other value switches Count,
			// the indexer and enumeration to virtual mode.
			VirtualCnt = -1;
		}
		
		internal SubCommandCollection(int wDropId, CommandCollection m_com_col) : this ()
		{
			this.m_com_col	= m_com_col;
			this.wDropId	= wDropId;
		}

		void IPersistable.Serialize ( bool w, IPersistBase helper)
		{
			// VirtualCount is persisted with -1 as its default.
			helper.Serialize("VirtualCount", ref VirtualCnt, -1);

			if(w == true)
			{
				int[] tag = (int[])arrList.ToArray(typeof(int));
				helper.Serialize("Items", tag, null, ObjFlags.Vector1Dim);
			}
			else
			{
				// Items read back are appended to what the list already holds, not swapped in.
				int[] tag = (int[])helper.Serialize("Items", null, null, ObjFlags.Vector1Dim);
				arrList.AddRange(tag);
			}
		}

		/// <summary>
		/// Every access fires an Enquire2 event at the owner and caches its answer in VirtualCnt.
		/// An owner must be set.
		/// </summary>
		int VirtualCount
		{
			get
			{
				CommandsEventArgs args = new CommandsEventArgs(wDropId, VirtualCnt);
				args.nNotify = CommandEventNotify.Enquire2;
				m_com_col.InvokeCommandEvent(args);

				return VirtualCnt = args.nID2;
			}
		}
		/// <summary>
		/// Past the end the value is inserted at dest. A dest greater than Count makes ArrayList
		/// throw.
		/// </summary>
		internal void SetItem(int dest, int value)
		{
			if(dest < arrList.Count)
			{
				arrList[dest] = value;
			}
			else
			{
				arrList.Insert(dest, value);
			}
		}
		/// <summary>
		/// Drops all stored IDs, sets SelectedIndex to 0 and puts the list in virtual mode with the
		/// given count.
		/// </summary>
		internal void ResetVirtualCount(int count)
		{
			VirtualCnt = count;
			arrList.Clear();
			nSelectedIndex = 0;

		}
		internal int CommandId 
		{
			get {return wDropId;} 
			set {wDropId = value;}
		}

		/// <summary>
		/// Moves the list to the command now at index of its collection, so the list answers for
		/// that command.
		/// </summary>
		internal void Rebase(int index)
		{
			wDropId = ((ICommandCollection)m_com_col).GetCommandFromIndex(index).ID;
		}

		internal CommandCollection Commands
		{
			get {return m_com_col;} 
			set {m_com_col = value;} 
		}

		////////////////////////////////////////////////////
		// ISubCommandList implementation
		int ISubCommandList.VirtualCount 
		{
			get {return VirtualCnt;}
		}

		private void checkDirty()
		{
			if(m_com_col != null)
			{
				Command c = m_com_col[wDropId];
				c.UpdateState(CommandStates.Dirty);
			}
		}
		
		/// <summary>
		/// Only a parent styled Selector links children. It stamps every listed child with the
		/// parent's index and ParentChanged, then marks the new child Group and SelectorChild.
		/// </summary>
		private void checkParent(int nSubCommand)
		{
			if(nSubCommand == -1)
				return;

			Command c = m_com_col[wDropId];
			if((c.Style & CommandStyles.Selector) == 0)
				return;

			int nParent	= ((ICommandCollection)m_com_col).GetCommandIndexFromID(wDropId); 
			SetChildrenParent(nParent);
			m_com_col[nSubCommand].Style |= ( CommandStyles.Group | CommandStyles.SelectorChild );
		}

		private void checkCommand(int commandId)
		{
			if(m_com_col == null)
				throw new InvalidOperationException("The command must be added to the Commands collection");

			// -1 is accepted without a lookup. Any other ID must resolve in the owning collection.
			if(commandId != -1 && m_com_col[commandId] == null)
				throw new ArgumentOutOfRangeException("commandId");
		}
		
		internal void SetChildrenParent(int parent)
		{
			foreach(int children in arrList)
			{
				ICommand cmd = m_com_col[children];
				cmd.ParentIndex = parent;
				cmd.State |= CommandStates.ParentChanged;
			}
		}

		////////////////////////////////////////////////////
		// ICollection implementation
		void ICollection.CopyTo(Array dest, int nIndex)
		{
			arrList.CopyTo(dest, nIndex);
		}


		bool ICollection.IsSynchronized
		{
			get {return arrList.IsSynchronized;}
		}

		object ICollection.SyncRoot 
		{
			get {return arrList.SyncRoot;}
		}

		////////////////////////////////////////////////////
		// IEnumerable implementation
		IEnumerator IEnumerable.GetEnumerator()
		{
			if(VirtualCnt == -1)
			{
				return arrList.GetEnumerator();
			}
			// In virtual mode the owner's current count is enquired and the enumerator comes from
			// that, not from arrList.
			return new CommandVirtualList(VirtualCount);
		}

		///<summary>
		/// Gets the number of sub commands in this instance.
		///</summary>
		///<value>An integer.</value>
		public int Count 
		{
			get {
				if(VirtualCnt == -1)
				{
					return arrList.Count;
				}
				return VirtualCount;
			}
		}

		///<summary>
		/// Gets/sets the command ID at the specified index.
		///</summary>
		public int this [ int n ]
		{
			get
			{
				if(VirtualCnt != -1)
				{
					// A virtual item maps index n to ID n, checked against the cached count
					// without querying the owner.
					if(n < VirtualCnt)
						return n;
					return -1;
				}

				if(n >= arrList.Count)
					return -1;

				return (int)arrList[n];
			}
			set
			{
				// The parent is marked dirty before the change, and child linking runs after the
				// ID is stored.
				checkDirty();
				SetItem(n, value);
				checkParent(value);
			}
		}

		///<summary>
		/// Gets/sets the selected sub command with the index.
		///</summary>
		public int SelectedIndex
		{
			get
			{
				return nSelectedIndex;
			}
			set
			{
				// Clamps into 0..Count-1, so an empty list yields 0. With Count 5, a value of 9
				// gives 4 and -3 gives 0.
				nSelectedIndex = Math.Max(Math.Min(value, this.Count-1), 0);
			}
		}


		/////////////////////////////
		// New Methods
		///<summary>
		/// Adds an array of command IDs to this instance.
		///</summary>
		///<param name="commands">An array of command IDs.</param>
		public void AddRange(int[] commands)
		{
			// Unlike Add and Insert, IDs are not validated through checkCommand here.
			arrList.AddRange(commands);

			foreach(int c in commands)
			{
				checkParent(c);
			}
			checkDirty();
		}

		///<summary>
		/// Adds a command ID to the end of this instance.
		///</summary>
		///<param name="commandId">The ID number of this command.</param>
		public void Add(int commandId)
		{
			checkCommand(commandId);
			arrList.Add(commandId);
			checkParent(commandId);
			checkDirty();
		}

		///<summary>
		/// Adds a command ID to the end of this instance.
		///</summary>
		///<param name="commandId">The unique identifier of this command.</param>
		public void Add(CommandId commandId)
		{
			Add((int)commandId);
		}

		///<summary>
		/// Inserts an element into the collection at the specified index.
		///</summary>
		///<param name="index">A 32-bit signed integer that represents the location at which to insert value into this collection.</param>
		///<param name="commandId">The command ID to insert at the specified index.</param>
		public void Insert(int index, int commandId)
		{

			checkCommand(commandId);
			arrList.Insert(index, commandId);
			checkParent(commandId);
			checkDirty();
		}

		///<summary>
		/// Inserts an element into the collection at the specified index.
		///</summary>
		///<param name="index">A 32-bit signed integer that represents the location at which to insert value into this collection.</param>
		///<param name="commandId">The command ID to insert at the specified index.</param>
		public void Insert(int index, CommandId commandId)
		{
			Insert(index, (int)commandId);
		}

		///<summary>
		/// Copies the entire collection to a compatible one-dimensional array, starting at the specified index of the target array.
		///</summary>
		///<param name="items">A one-dimensional array that is the destination of this collection.</param>
		///<param name="index">The index in this collection at which copying is begun.</param>
		public void CopyTo(int[] items, int index)
		{
			arrList.CopyTo(items, index);
		}

		///<summary>
		/// Removes all elements from the collection.
		///</summary>
		public void Clear()
		{
			// Removal leaves the ParentIndex stamped on former children unchanged.
			checkDirty();
			arrList.Clear();
		}

		///<summary>
		/// Removes an element at the specified index
		/// from the collection.
		///</summary>
		///<param name="index">A 32-bit signed integer that represents
		/// the index of the element to remove.</param>
		public void RemoveAt(int index)
		{
			checkDirty();
			arrList.RemoveAt(index);
		}

		///<summary>
		/// Returns the index value of the first occurrence of a specified
		/// element in the collection.
		///</summary>
		///<param name="commandId">The Id of this command.</param>
		public int IndexOf(int commandId)
		{	
			// Linear scan that returns the first match, so with duplicate IDs later ones are never
			// found.
			int stop = arrList.Count;
			for(int index = 0; index < stop; index++)
			{
				if(commandId == (int)arrList[index])
				{
					return index;
				}
			}
			return -1;
		}

		///<summary>
		/// Determines whether a value is in collection.
		///</summary>
		///<param name="commandId"><c>int</c> The unique identifier of the command.</param>
		///<returns><see langword="true"/> if item is found in the collection, <see langword="false"/> if not found.</returns>
		public bool Contains(int commandId)
		{
			return IndexOf(commandId) >= 0;
		}
	}
}
