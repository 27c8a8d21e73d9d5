using System;

namespace FENROBEX.CommonUI.ViewModels {
    /// <summary>
    /// Event and property names keep their existing spelling and casing, so implementers must match
    /// them exactly.
    /// </summary>
    public interface IActivateViewModel
    {
        /// <summary>
        /// Raised when an activation is requested
        /// </summary>
        event EventHandler RequestAcviate;

        /// <summary>
        /// Whether activating is allowed and possible. <br/> 
        /// Implementer should make sure Activate won't throw an exception if CanActivate is true
        /// </summary>
        bool canActivate { get; }

        /// <summary>
        /// Activates
        /// </summary>
        /// <remarks>This method should be public and accept no parameters to prevent a runtime exception</remarks>
        void Activate();
    }
}
