using System.Collections.Generic;

namespace FENROBEX.Server.Common
{
    /// <summary>
    /// Extension forms of the string helpers, as the DAL calls them: "{0} text".With(arg) formats,
    /// list.CollectionToString(",") joins the items (see StringUtils.CollectionToString).
    /// </summary>
    public static class StringExtensions
    {
        public static string With(this string Format, params object[] Args)
        {
            return string.Format(Format, Args);
        }

        public static string CollectionToString<T>(this ICollection<T> Collection, string Separator)
        {
            return StringUtils.CollectionToString(Collection, Separator, string.Empty, string.Empty);
        }
    }
}
