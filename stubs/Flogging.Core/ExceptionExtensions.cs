// Stand-in for Flogging.Core's exception extension (the library is not served by any registry): the
// text of an exception for a log column, with its type, message, data and stack trace, and the same for
// each inner exception.
using System;
using System.Collections;
using System.Text;

namespace Flogging.Core
{
    public static class ExceptionExtensions
    {
        public static string ToBetterString(this Exception ex)
        {
            StringBuilder text = new StringBuilder();
            for (int level = 0; ex != null; level++, ex = ex.InnerException)
            {
                if (level > 0)
                {
                    text.AppendLine("--- Inner exception " + level + " ---");
                }
                text.AppendLine(ex.GetType().FullName + ": " + ex.Message);
                foreach (DictionaryEntry entry in ex.Data)
                {
                    text.AppendLine("Data[" + entry.Key + "] = " + entry.Value);
                }
                if (ex.StackTrace != null)
                {
                    text.AppendLine(ex.StackTrace);
                }
            }
            return text.ToString();
        }
    }
}
