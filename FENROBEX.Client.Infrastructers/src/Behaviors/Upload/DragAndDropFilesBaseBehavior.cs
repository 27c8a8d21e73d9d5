/*
 * Shows a dashed overlay with a translated "drop files" message while files are dragged over the
 * attached element, and passes the dropped paths to derived classes. On Loaded it creates one
 * DropAdorner. A DragEnter carrying a file list adds that adorner to the element's adorner layer
 * and makes the layer visible. The adorner is the drop target. Its Drop handler copies the paths
 * into a list and calls the virtual DropFiles. Its DragLeave calls back into HideAdorner, which
 * removes the adorner and hides the layer. DragEnter relies on Loaded having already created the
 * adorner.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Translator;
using System.Windows.Interactivity;

#pragma warning disable 1591

namespace FENROBEX.Client.Infrastructers.Behaviors.Upload
{
    public class DragAndDropFilesBaseBehavior : Behavior<FrameworkElement>
    {
        #region Properties
        /// <summary>
        /// Created on the first Loaded and reused for every later drag. It is the object that
        /// DragEnter adds to the layer.
        /// </summary>
        private DropAdorner _dfa;
        /// <summary>
        /// Looked up lazily on the first file DragEnter and then cached. Until then it is null, so
        /// HideAdorner does nothing.
        /// </summary>
        private AdornerLayer _adornerLayer = null;
        #region Dispatcher
        /// <summary>
        /// Dispatcher.CurrentDispatcher returns the dispatcher of the thread that constructs the
        /// behavior, and creates one if that thread has none. It is kept for derived classes.
        /// </summary>
        protected Dispatcher _dispatcher;
        #endregion
        #endregion

        #region Ctor

        public DragAndDropFilesBaseBehavior()
        {
            _ = ServiceLocator.Current;
            _dispatcher = Dispatcher.CurrentDispatcher;

        }

        #endregion

        #region Overrides
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.DragEnter += AssociatedObject_DragEnter;
            this.AssociatedObject.Loaded += AssociatedObject_Loaded;
        }
        #endregion


        #region Helping functions
        void AssociatedObject_DragLeave(object sender, DragEventArgs e)
        {
            HideAdorner();
        }
        #endregion

        #region Event Handling
        void DropFilesAdorner_Drop(object sender, DragEventArgs e)
        {
            // Only DataObject payloads that carry a file drop list are handled. Any other drop is
            // ignored without logging.
            if ((e.Data != null) && (e.Data is DataObject) && ((DataObject)e.Data).ContainsFileDropList())
            {
                try
                {
                    List<string> dropedPaths = new List<string>();
                    // GetFileDropList returns a StringCollection, which is copied into a list so
                    // that DropFiles receives an IEnumerable<string>. An exception thrown by an
                    // override is logged here and not rethrown.
                    foreach (string filename in ((DataObject)e.Data).GetFileDropList())
                    {
                        dropedPaths.Add(filename);
                    }
                    DropFiles(dropedPaths);

                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            }
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once for the same element. Only the first call builds the
            // adorner.
            if (_dfa == null)
            {
                _dfa = new DropAdorner(this.AssociatedObject, DropFilesAdorner_Drop, TranslationManager.Instance.TranslateOrSetDefault("Infr_DropFileHereMessage","Drop files here"));
                // Lets the adorner's DragLeave run this behavior's HideAdorner, so the layer it
                // cached is cleared.
                _dfa.HideAdorner = () => { HideAdorner(); };
            }
        }
        void AssociatedObject_DragEnter(object sender, DragEventArgs e)
        {
            // A derived class can veto the drag here. When it does, no overlay appears, and
            // because the adorner is the drop target, DropFiles is not reached.
            if (!DragAllowed()) return;
            if ((e.Data != null) && (e.Data is DataObject) && ((DataObject)e.Data).ContainsFileDropList())
            {
                try
                {
                    if (_adornerLayer == null)
                    {
                        // GetAdornerLayer searches up the visual tree. It returns null when no
                        // adorner layer exists above the element, in which case nothing is shown.
                        _adornerLayer = AdornerLayer.GetAdornerLayer(this.AssociatedObject);
                    }
                    if (_adornerLayer != null)
                    {
                        _adornerLayer.Add(_dfa);
                        _adornerLayer.Visibility = Visibility.Visible;
                        
                    }
                }
                catch (Exception ex)
                {
                    // After a failure the layer is hidden again, so a half-shown overlay does not
                    // stay on screen.
                    UILoggerUtils.LogException(ex, false);
                    HideAdorner();
                }

            }
        }
        #endregion

        #region Virtual Methods


        /// <summary>
        /// The base implementation accepts every file drag.
        /// </summary>
        protected virtual bool DragAllowed() { return true; }

        /// <summary>
        /// occur on drop
        /// </summary>
        /// <param name="filesToDrop"></param>
        protected virtual void DropFiles(IEnumerable<string> filesToDrop)
        { }


        #endregion

        #region Methods

        protected void HideAdorner()
        {
            try
            {
                if (_adornerLayer != null)
                {
                    ClearAdornerLayer();
                    // This hides the whole layer, including any other adorners on it. The next
                    // file DragEnter sets it back to Visible.
                    _adornerLayer.Visibility = Visibility.Hidden;

                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }
        private void ClearAdornerLayer()
        {
            if (_adornerLayer != null)
            {
                var myAdorners = _adornerLayer.GetAdorners(this.AssociatedObject);
                if (myAdorners != null)
                {
                    // Only the first adorner found on the element is removed. GetAdorners returns
                    // null when the element has none, and the check above covers that case.
                    var myAdorner = myAdorners[0];
                    _adornerLayer.Remove(myAdorner);
                }
            }
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.DragEnter -= AssociatedObject_DragEnter;
            base.OnDetaching();
        }
        #endregion

    }
}
