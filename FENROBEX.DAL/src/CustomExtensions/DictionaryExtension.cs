/*
 * Adds a sequence of key/value pairs to any dictionary one at a time, and throws ArgumentException
 * when a key is already present.
 */
namespace CustomExtensions {
  public static class DictionaryExtension {
    public static void AddRange<T, U>(this System.Collections.Generic.IDictionary<T, U> D,
                                       System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<T, U>> V) {
      foreach (System.Collections.Generic.KeyValuePair<T, U> pair in V) {
        // The check also catches keys repeated within V, because earlier pairs are already added.
        if (D.ContainsKey(pair.Key)) {
          // Pairs added before the duplicate stay in D, since nothing is rolled back.
          throw new System.ArgumentException("An item with the same key has already been added.");
        } else {
          ((System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<T, U>>)D).Add(pair);
        }

      }
    }
  }
}
