/*
 * Pairs a CanInvoke flag with Invoke, for Enter-key form handling.
 */
namespace FENROBEX.CommonUI.ViewModels {
    public interface IInvokeFormOnEnterKeyViewModel {
        bool CanInvoke { get; }
        void Invoke();
    }
}
