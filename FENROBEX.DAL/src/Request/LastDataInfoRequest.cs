namespace FENROBEX.DAL.Request
{
    /// <summary>
    /// 最后存储数据信息请求
    /// </summary>
    public class LastDataInfoRequest:DALRequest
    {
        /// <summary>
        /// 构造新的实例
        /// </summary>
        public LastDataInfoRequest()
        {

        }
    }
}
