/*
 * Collects DALRequest objects in the order AddRequest receives them and hands them back in that
 * order through enumeration.
 */
using System.Collections.Generic;

namespace FENROBEX.DAL.Request
{
    /// <summary>
    /// 数据访问请求包
    /// </summary>
    public class DALRequestPackage:IEnumerable<DALRequest>
    {
        /// <summary>
        /// Duplicates and null entries are accepted. There is no way to remove a request once it is
        /// added.
        /// </summary>
        private List<DALRequest> _Requests; //包含的请求

        /// <summary>
        /// 构造新的实例
        /// </summary>
        public DALRequestPackage()
        {
            _Requests = new List<DALRequest>();
        }

        /// <summary>
        /// 添加一个请求
        /// </summary>
        /// <param name="Request">数据访问请求</param>
        public void AddRequest(DALRequest Request)
        {
            _Requests.Add(Request);
        }

        /// <summary>
        /// 返回一个枚举器
        /// </summary>
        /// <returns></returns>
        public IEnumerator<DALRequest> GetEnumerator()
        {
            // This is the list's own enumerator, so adding a request during enumeration makes the
            // next MoveNext throw InvalidOperationException.
            return _Requests.GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator walks the same list as the generic one.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _Requests.GetEnumerator();
        }
    }
}
