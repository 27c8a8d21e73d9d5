using Microsoft.Practices.Prism.ViewModel;

namespace FENROBEX.CommonUI.ViewModels
{
    /// <summary>
    /// 
    /// base class for a view model capable or reporting
    /// a name.  This is often used by regions and views
    /// that need a name ... it provides the displayname
    /// for the general region and view docking software.
    /// 
    /// This base class is also important as the default
    /// namer for regions that simply use the type of the
    /// object as the name.  If this type is a view model,
    /// it is important that particular regions understand
    /// type inheritence when doing their regiles.
    /// </summary>
    public class BaseNamedViewModel : NotificationObject
    {
        #region protected members

        /// <summary>
        /// 
        /// name of the module
        /// </summary>
        protected string _name;
        #endregion

        #region constructor

        /// <summary>
        /// 
        /// instance of a view model base
        /// </summary>
        /// <param name="ViewModuleName"></param>
        public BaseNamedViewModel(string ViewModuleName)
        {
            // Goes through the virtual setter, so a derived override of DisplayName runs before
            // the derived constructor body.
            DisplayName = ViewModuleName;
        }
        #endregion



        /// <summary>
        /// 
        /// name of the workspace
        /// </summary>
        public virtual string DisplayName
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("DisplayName");
            }
        }
    }
}
