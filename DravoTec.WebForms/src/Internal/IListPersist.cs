/*
 * Persists a list through integer index arrays: GetIndexes names the indexes, SetItem stores and
 * ItemFromIndex fetches, and EnumeratedItemToIndex splits one entry.
 */
namespace DravoTec.WebForms.Internal
{
	public interface IListPersist
	{
		int GetIndexes(out string[] indexesNames);
		void SetItem(int[] index, object item);
		void EnumeratedItemToIndex(object enumeratedItem, out int[] index, out object item);
		void Clear();
		object ItemFromIndex(int[] index);
	}
}
