namespace FENROBEX.CommonUI.ViewModels.Wizard
{
    /// <summary>
    /// A delegate method for invoking property changes.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="value"></param>
    public delegate void SelectionChangeDelegate<T>(T value);
}
