using Quartz.Util;

namespace Quartz
{
    /// <summary>
    /// Implementers can apply a test to a
    /// comparable object to see if they match, used in several key places
    /// throughout the scheduler.
    /// </summary>
    public interface IMatcher<T>
        where T : Key<T>
    {
        /// <summary>
        /// Equals and GetHashCode are restated so implementations define value equality; two
        /// matchers built from the same key should compare equal.
        /// </summary>
        bool IsMatch(T key);

        int GetHashCode();
        bool Equals(object obj);
    }
}
