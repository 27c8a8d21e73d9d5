namespace FENROBEX.Common
{
    /// <summary>
    /// Supports the event called everytime some action which is lengthy is done
    /// </summary>
    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
}
