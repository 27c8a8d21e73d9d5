/*
 * Enumerates the integers 0 through count-1 as boxed objects without storing them; Reset returns
 * to the start so the sequence can be enumerated again.
 */
using System.Collections;

namespace DravoTec.WebForms.Internal
{
	public sealed class CommandVirtualList : IEnumerator
	{
		int count;
		int i;

		internal CommandVirtualList(int count)
		{
			this.count = count;
			this.i = -1;
		}

		#region IEnumerator Members

		object IEnumerator.Current
		{
			get
			{
				return i;
			}
		}

		int Current
		{
			get
			{
				return i;
			}
		}

		bool IEnumerator.MoveNext()
		{
			// A count of 0 or less yields nothing; for example, a count of 3 yields 0, 1, 2.
			if(i < count - 1)
			{
				i ++;
				return true;
			}

			return false;
		}

		void IEnumerator.Reset()
		{
			i = -1;
		}

		#endregion
	}
}
