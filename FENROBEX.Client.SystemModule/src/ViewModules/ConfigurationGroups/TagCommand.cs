using System;
using System.Windows.Input;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    /// <summary>
    /// Command that hands its parameter to a tag-selection action; it never disables itself, so
    /// bound controls stay enabled.
    /// </summary>
    public class TagCommand : ICommand
    {
        private Action<BaseTagViewModel> _selectTag;
        public TagCommand(Action<BaseTagViewModel> selectTag)
        {
            this._selectTag = selectTag;
        }


        #region ICommand Members

        /// <summary>
        /// Called before a command is executed passing the parameter provided.
        /// </summary>
        /// <param name="parameter">The parameter to the command.</param>
        /// <returns>True if execute is allowed; otherwise, false.</returns>
        /// <seealso cref="System.Windows.Input.ICommand.CanExecute(Object)"/>
        public bool CanExecute(object parameter)
        {
            return true;
        }

#pragma warning disable 0067
        /// <summary>
        /// This implementation is not used.<br/>
        /// This event will never be raised.<br/>
        /// Since this object is so simple, you can assume that it can always be called and should never need a RiseCanExecuteChanged sort of method.<br/>
        /// This is mostly needed when a commanding system  should have it enabled/disabled state refreshed.
        /// </summary>
        /// <seealso cref="System.Windows.Input.ICommand.CanExecuteChanged"/>
        public event EventHandler CanExecuteChanged;
#pragma warning restore 0067

        /// <summary>
        /// Invokes the tag selection action with the parameter as a tag view model.
        /// </summary>
        /// <param name="parameter">The tag view model to select.</param>
        /// <seealso cref="System.Windows.Input.ICommand.Execute(Object)"/>
        public void Execute(object parameter)
        {
            // A parameter that is not a BaseTagViewModel reaches the action as null, so the action
            // must accept null.
            _selectTag.Invoke(parameter as BaseTagViewModel);
        }

        #endregion
    }
}
