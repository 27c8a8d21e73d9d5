namespace FENROBEX.PQDIFEngine.Common.Data
{
    /// <summary>
    /// An item held inside a PQDIF data source: its monitor settings record or one of its
    /// observation records. The writer tells them apart by their class.
    /// </summary>
    public interface IInnerDataSourceDataAndInfo
    {
    }
}
