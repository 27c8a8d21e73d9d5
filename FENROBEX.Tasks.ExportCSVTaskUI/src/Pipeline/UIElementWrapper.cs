/*
 * Connects the export wizard's view model to its view and passes the view model's wizard-state
 * changes on to this wrapper's own subscribers, with the wrapper as sender. The constructor sets
 * the view's data context and subscribes to the view model. Dispose undoes both and also clears
 * the view model's pages.
 */
namespace FENROBEX.Tasks.ExportCSVTaskUI.Pipeline
{
    using FENROBEX.AddOn.TaskUI.AddOnView;
    using FENROBEX.AddOn.TaskUI.AddOnView.Events;
    using FENROBEX.CommonUI.ViewModels.Wizard;
    using FENROBEX.Tasks.ExportCSVTaskUI.ViewModels;
    using System;

    /// <summary>
    /// 包装UIElement以实现真正的UI元素，IUIElementWrapper
    /// </summary>
    class UIElementWrapper : IUIElementWrapper
    {
        /// <summary>
        /// Set only by the constructor. Dispose needs it to unsubscribe and clear pages.
        /// </summary>
        ExportCSVWizardViewModel _wizardVM = null;

        /// <summary>
        /// 获取或设置FrameworkElement
        /// </summary>
        public UIElementView FrameworkElement { get; set; }

        /// <summary>
        /// 向导状态改变
        /// </summary>
        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;

        /// <summary>
        /// 初始化<see cref="UIElementWrapper"/>类的新实例
        /// </summary>
        /// <param name="wizardVM">向导视图模型</param>
        /// <param name="frameworkElement">向导视图</param>
        public UIElementWrapper(ExportCSVWizardViewModel wizardVM, UIElementView frameworkElement)
        {
            this._wizardVM = wizardVM;
            FrameworkElement = frameworkElement;
            FrameworkElement.DataContext = this._wizardVM;//设置向导数据上下文
            // This subscription keeps the wrapper reachable from the view model until Dispose
            // removes it.
            this._wizardVM.WizardStateChangedEvent += OnWizardStateChangedEvent;
        }

        void OnWizardStateChangedEvent(object sender, WizardStateChangedEventArgs e)
        {
            if (null != WizardStateChangedEvent)
            {
                // Any handler exception is swallowed here, so it never reaches the view model's
                // raise. Handlers after the throwing one in the invocation list are skipped.
                try
                {
                    WizardStateChangedEvent(this, e);
                }
                catch { }
            }
        }

        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            // Detach first so later state changes no longer reach this wrapper's subscribers.
            this._wizardVM.WizardStateChangedEvent -= OnWizardStateChangedEvent;
            this._wizardVM.Pages.Clear();
            // Clearing the data context drops the view's binding reference to the view model.
            FrameworkElement.DataContext = null;
        }
    }
}
