/*
 * Base configuration control that tracks unsaved edits and applies them on a background thread.
 * ApplyData sets an applying flag and starts an STA worker. The worker reads values on the UI
 * thread through OnUIGetDataToApply, passes them to one of the OnApplyData overrides, compares
 * what was accepted with what was sent, and reports the per-key results back on the UI thread.
 * While the flag is set, LoadData refuses to start. Field edits are kept in a name-to-label map
 * that drives label colours and the IsLocallyChanged flag, whose transitions are raised as an
 * event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

using System.Drawing.Imaging;
using System.Drawing;
using FENROBEX.Client.Winform.Utils;
using DevExpress.XtraTab;
using DevExpress.XtraEditors;

namespace FENROBEX.Client.Winform
{
    public partial class ucConfigBase : ucBase
    {
        /// <summary>
        /// Label colour states, mapped to concrete colours in SetLabelStatus.
        /// </summary>
        protected enum LabelStatus
        {
            Default,
            Changed,
            AppliedOK,
            Error
        }

        //////////////////////
        // definition delegate and driven delegates events
        public delegate void IsLocallyChangedFlagChangedHandler(ucConfigBase Sender, Boolean IsLocallyChanged);
        /// <summary>
        /// Raised on whichever thread sets IsLocallyChanged, which includes the apply worker when
        /// it clears the flag after a fully accepted apply.
        /// </summary>
        public event IsLocallyChangedFlagChangedHandler eIsLocallyChangedFlagChanged;
        protected void NotifyIsLocallyChangedFlagChanged(Boolean IsLocallyChanged)
        {
            if (eIsLocallyChangedFlagChanged != null)
            {
                eIsLocallyChangedFlagChanged(this, IsLocallyChanged);
            }
        }


        public delegate void DataChangedHandler(Object Sender);
        public event DataChangedHandler eDataChanged;
        /// <summary>
        /// The virtual hook runs before the event, so derived classes react before outside
        /// subscribers do.
        /// </summary>
        protected void NotifyDataChanged()
        {
            OnDataChanged();
            // notify hook
            if (eDataChanged != null)
            {
                eDataChanged(this);
            }
        }

        protected virtual void OnDataChanged() { }


        ///////////////////
        // data members

        // data management members
        private Boolean _IsLocallyChanged = false;
        /// <summary>
        /// Set in ApplyData and cleared either by the worker still registered in _ApplyingThread or
        /// by ApplyData itself when the thread cannot be started.
        /// </summary>
        private Boolean _IsApplyingData = false;
        /// <summary>
        /// Holds the most recent worker. The worker's finally block compares itself against this
        /// value to tell the current run from a superseded one.
        /// </summary>
        private Thread _ApplyingThread = null;

        // field changes management members
        private Dictionary<String, Control> _ChangedFields = null;

        //////////////////
        // overrided methods

        protected Thread ApplyingThread { get { return _ApplyingThread; } }

        /// <summary>
        /// Guards _IsApplyingData and the abort-and-replace of _ApplyingThread. By contrast, a
        /// worker holds _ApplyDataMethodLock for its whole run.
        /// </summary>
        Object _ApplyingDataFlagLock = new Object();
        // lock all methods that modify members or use it: ApplyData__thread, ApplyData__cancel, ApplyData, LoadData
        Object _ApplyDataMethodLock = new Object();
        public ucConfigBase() { InitializeComponent(); }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }



        public Boolean IsLocallyChanged
        {
            get
            {
                return _IsLocallyChanged;
            }
            set
            {
                // Assigning the current value does nothing, so the event fires only on real
                // transitions.
                if (_IsLocallyChanged != value)
                {
                    _IsLocallyChanged = value;
                    NotifyIsLocallyChangedFlagChanged(_IsLocallyChanged);
                }
            }
        }

        //////////////////
        // loading services methods
        protected override Progress LoadData(params Object[] Parameters)
        {
            lock (_ApplyingDataFlagLock)
            {
                // A load requested during an apply returns null instead of a Progress, so callers
                // of LoadData must expect null here.
                if (_IsApplyingData)
                {
                    return null;
                }
            }

            return base.LoadData(Parameters);
        }


        ///////////////////////////
        // applying configuration services methods


        

        /// <summary>
        /// if Components == null then don't apply on any component in particular
        /// </summary>
        /// <param name="Components"></param>
        protected virtual void ApplyData(List<String> Components)
        {
            // the current control isn't already applying data
            lock (_ApplyingDataFlagLock)
            {
                // An earlier apply that is still flagged is aborted and forgotten, so only the
                // newest request continues. The flag stays true throughout.
                if (_IsApplyingData && _ApplyingThread != null)
                {
                    _ApplyingThread.Abort();
                    _ApplyingThread = null;
                }

                _IsApplyingData = true;
            }

            // notify
            NotifyUIApplyStarted();

            try
            {
                // The thread is created after the flag lock is released. Because each worker takes
                // _ApplyDataMethodLock, a new worker waits while an earlier one still holds it.
                _ApplyingThread = new Thread(new ParameterizedThreadStart(ApplyData__thread));
                _ApplyingThread.SetApartmentState(ApartmentState.STA);
                // As a background thread, the worker does not keep the process alive at exit.
                _ApplyingThread.IsBackground = true;
                _ApplyingThread.Name = "ApplyData";

                // Components may be null, and the worker treats null like a single component.
                _ApplyingThread.Start(Components);

            }
            catch
            {
                // notify
                NotifyUIApplyCompleted();

                // If the thread cannot be created or started, completion is signalled to the UI,
                // the flag is cleared and the exception is rethrown to the caller.
                _IsApplyingData = false;
                throw;
            }

        }

        protected void ApplyData__thread(Object obj)
        {
            List<String> Components = obj as List<String>;

            // The lock is held for the whole run, including the finally block, so only one worker
            // at a time compares results and reports them.
            lock (_ApplyDataMethodLock)
            {
                try
                {
                    // Read synchronously on the UI thread. A null or empty result ends the run
                    // here, yet the finally block still signals completion, clears the flag and
                    // raises data changed.
                    Dictionary<Object, Object> DataToApply = UIGetDataToApply();
                    if (DataToApply == null || DataToApply.Count == 0)
                    {
                        return;
                    }

                    // A null, empty or one-name list takes the single path. For example, ["X"] and
                    // null both call OnApplyData(Dictionary<Object,Object>), while ["X","Y"]
                    // builds a per-component map.
                    if (Components == null || Components.Count <= 1)
                    {
                        Dictionary<Object, Object> DataAccepted = OnApplyData(DataToApply);
                        if (DataAccepted == null)
                        {
                            // The default OnApplyData returns null, so a derived class must
                            // override this overload. The throw is caught by the catch block
                            // below.
                            throw new InvalidOperationException("ApplyData cannot return null");
                        }

                        // determine differences
                        List<Object> AppliedOk = new List<Object>();
                        List<Object> Error = new List<Object>();

                        // Each key that was sent is judged. A key missing from the accepted map is
                        // an error. A byte array passes when the accepted value equals its length.
                        // Any other value passes when Equals reports a match.
                        foreach (Object Key in DataToApply.Keys)
                        {
                            if (!DataAccepted.ContainsKey(Key))
                            {
                                Error.Add(Key);
                            }
                            else if (DataToApply[Key] is Byte[])
                            {
                                // Example: a 256-byte array passes only if the accepted value is a
                                // boxed Int32 of 256. An accepted value of any other type makes
                                // the unboxing cast throw, and the run ends in the catch.
                                if (((Byte[])DataToApply[Key]).Length == (Int32)DataAccepted[Key])
                                {
                                    AppliedOk.Add(Key);
                                }
                                else
                                {
                                    Error.Add(Key);
                                }
                            }
                            else
                            {
                                if (DataAccepted[Key].Equals(DataToApply[Key]))
                                {
                                    AppliedOk.Add(Key);
                                }
                                else
                                {
                                    Error.Add(Key);
                                }
                            }
                        }

                        // notify
                        if (IsLoadingData)
                        {
                            // Any load still in progress is stopped on the worker thread before
                            // the result update is marshalled to the UI.
                            AbortLoadingDataThread();
                        }

                        //updates UI
                        UIUpdateApplyResults(AppliedOk, Error);
                        // IsLocallyChanged is cleared only when every key was accepted, and any
                        // error leaves it true.
                        if (Error.Count == 0)
                        {
                            IsLocallyChanged = false;
                        }
                    }
                    else
                    {
                        // generate arg: Dictionary<String, Dictionary<Object, Object>>
                        Dictionary<String, Dictionary<Object, Object>> ComponentsData = new Dictionary<String, Dictionary<Object, Object>>();
                        foreach (String Component in Components)
                        {
                            // Every component receives the same DataToApply instance, not a copy,
                            // so names A and B both map to one dictionary.
                            ComponentsData.Add(Component, DataToApply);
                        }

                        // The override must return an entry for each component name. A missing
                        // entry makes the indexer below throw KeyNotFoundException, which ends the
                        // run in the catch.
                        Dictionary<String, Dictionary<Object, Object>> ComponentsDataAccepted = OnApplyData(ComponentsData);

                        if (ComponentsDataAccepted == null)
                        {
                            throw new InvalidOperationException("ApplyData cannot return null");
                        }

                        // from Dictionary to 2 of its images
                        Dictionary<String, List<Object>> AppliedOk = new Dictionary<String, List<Object>>();
                        Dictionary<String, List<Object>> Error = new Dictionary<String, List<Object>>();
                        // Applies the same per-key rules as the single path, once per component.
                        // Each component gets its own AppliedOk and Error list, even when a list
                        // is empty.
                        foreach (KeyValuePair<String, Dictionary<Object, Object>> pair in ComponentsData)
                        {
                            List<Object> Error_list = new List<Object>();
                            List<Object> AppliedOk_list = new List<Object>();


                            foreach (Object Key in pair.Value.Keys)
                            {
                                if (!ComponentsDataAccepted[pair.Key].ContainsKey(Key))
                                {
                                    Error_list.Add(Key);
                                }
                                else if (ComponentsData[pair.Key][Key] is Byte[])
                                {
                                    if (((Byte[])ComponentsData[pair.Key][Key]).Length == (Int32)ComponentsDataAccepted[pair.Key][Key])
                                    {
                                        AppliedOk_list.Add(Key);
                                    }
                                    else
                                    {
                                        Error_list.Add(Key);
                                    }
                                }
                                else
                                {
                                    if (ComponentsDataAccepted[pair.Key][Key].Equals(ComponentsData[pair.Key][Key]))
                                    {
                                        AppliedOk_list.Add(Key);
                                    }
                                    else
                                    {
                                        Error_list.Add(Key);
                                    }
                                }
                            } // each key in component data

                            Error.Add(pair.Key, Error_list);
                            AppliedOk.Add(pair.Key, AppliedOk_list);
                        }


                        // notify
                        if (IsLoadingData)
                        {
                            AbortLoadingDataThread();
                        }

                        //updates UI
                        UIUpdateApplyResults(AppliedOk, Error);

                        // Becomes true when any component has at least one failed key.
                        // IsLocallyChanged is cleared only if it stays false.
                        Boolean Apply = false;
                        foreach (KeyValuePair<String, List<Object>> pair in Error)
                        {
                            if (Error[pair.Key].Count > 0)
                            {
                                Apply = true;
                            }
                        }
                        if (!Apply)
                        {
                            IsLocallyChanged = false;
                        }
                    } // multi components data


                }
                catch (Exception)
                {
                    // A failing override ends the run; the finally block still notifies completion.
                }
                finally
                {
                    // notify
                    NotifyUIApplyCompleted();

                    // Cleared under _ApplyingDataFlagLock, only by the current worker, after the
                    // completion notification, so LoadData may briefly still see the flag set.
                    lock (_ApplyingDataFlagLock)
                    {
                        if (_ApplyingThread == Thread.CurrentThread)
                        {
                            _IsApplyingData = false;
                        }
                    }

                    // notify data changed
                    this.NotifyDataChanged();
                }
            }// lock
            
            

        }

        /////////////////////
        // driving apply methods methods

        private delegate Dictionary<Object, Object> UIGetDataToApply_delegate();
        /// <summary>
        /// Called from the worker. Off the UI thread it blocks on Invoke until OnUIGetDataToApply
        /// returns there, so derived code may read controls directly.
        /// </summary>
        private Dictionary<Object, Object> UIGetDataToApply()
        {

            if (this.InvokeRequired)
            {
                return this.Invoke(new UIGetDataToApply_delegate(this.OnUIGetDataToApply)) as Dictionary<Object, Object>;

            }
            else
            {
                return OnUIGetDataToApply();
            }



        }


        /// <summary>
        /// The default yields an empty map, which makes an apply end before any OnApplyData call.
        /// </summary>
        protected virtual Dictionary<Object, Object> OnUIGetDataToApply() { return new Dictionary<Object, Object>(); }

        /// <summary>
        /// only one component
        /// </summary>
        /// <param name="DataToApply"></param>
        /// <returns>dictionary Item->Acepted</returns>
        protected virtual Dictionary<Object, Object> OnApplyData(Dictionary<Object, Object> DataToApply) { return null; }

        /// <summary>
        /// multi components
        /// </summary>
        /// <param name="DataToApply"></param>
        /// <returns>dictionary Component -> (dictionary Item->Acepted)</returns>
        protected virtual Dictionary<String, Dictionary<Object, Object>> OnApplyData(Dictionary<String, Dictionary<Object, Object>> DataToApply) { return null; }

        private delegate void UIUpdateApplyResults_delegate(List<Object> AppliedOk, List<Object> Errors);
        /// <summary>
        /// Marshals the single-component results to the UI thread and waits until
        /// OnUIUpdateApplyResults has finished.
        /// </summary>
        private void UIUpdateApplyResults(List<Object> AppliedOk, List<Object> Errors)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new UIUpdateApplyResults_delegate(this.OnUIUpdateApplyResults), new Object[] { AppliedOk, Errors });

            }
            else
            {
                OnUIUpdateApplyResults(AppliedOk, Errors);
            }
        }
        protected virtual void OnUIUpdateApplyResults(List<Object> AppliedOk, List<Object> Errors) { }

        private delegate void UIUpdateMultiApplyResults_delegate(Dictionary<String, List<Object>> AppliedOk, Dictionary<String, List<Object>> Errors);
        /// <summary>
        /// This overload is chosen for the multi-component dictionaries and uses the same
        /// synchronous marshalling into OnUIUpdateMultiApplyResults.
        /// </summary>
        private void UIUpdateApplyResults(Dictionary<String, List<Object>> AppliedOk, Dictionary<String, List<Object>> Errors)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new UIUpdateMultiApplyResults_delegate(this.OnUIUpdateMultiApplyResults), new Object[] { AppliedOk, Errors });

            }
            else
            {
                OnUIUpdateMultiApplyResults(AppliedOk, Errors);
            }
        }
        protected virtual void OnUIUpdateMultiApplyResults(Dictionary<String, List<Object>> AppliedOk, Dictionary<String, List<Object>> Errors) { }


        //////////////////////
        // change fields status methods

        protected void SetLabelStatus(Control Label, LabelStatus LabelStatus)
        {
            // Only LabelControl instances are coloured. Other controls, and null, are ignored.
            if (Label is LabelControl)
            {
                // The as expression has static type LabelControl, so the typed overload is chosen
                // rather than this method again.
                this.SetLabelStatus(Label as LabelControl, LabelStatus);
            }
        }

        protected void SetLabelStatus(LabelControl Label, LabelStatus LabelStatus)
        {
            // A value outside the four cases leaves the label's colour unchanged.
            switch (LabelStatus)
            {
                case LabelStatus.Default:
                    Label.Appearance.ForeColor = Color.Black;
                    break;

                case LabelStatus.Changed:
                    Label.Appearance.ForeColor = Color.FromArgb(143, 82, 41);
                    break;

                case LabelStatus.AppliedOK:
                    Label.Appearance.ForeColor = Color.Green;
                    break;

                case LabelStatus.Error:
                    Label.Appearance.ForeColor = Color.Red;
                    break;
            }
        }


        private delegate void UIApplyStarted_delegate();
        private void NotifyUIApplyStarted()
        {
            // Either branch runs synchronously, so OnUIApplyStarted has finished before the worker
            // thread is created.
            if (this.InvokeRequired)
            {
                this.Invoke(new UIApplyStarted_delegate(this.OnUIApplyStarted));
            }
            else
            {
                OnUIApplyStarted();
            }
        }

        protected virtual void OnUIApplyStarted() { }

        private delegate void UIApplyCompleted_delegate();
        private void NotifyUIApplyCompleted()
        {
            // Called from the worker's finally block, and it completes before the applying flag is
            // cleared there.
            if (this.InvokeRequired)
            {
                this.Invoke(new UIApplyCompleted_delegate(this.OnUIApplyCompleted));
            }
            else
            {
                OnUIApplyCompleted();
            }
        }

        protected virtual void OnUIApplyCompleted() { }


        // field changed management methods

        protected void SetFieldChanged(String Field, Control Label)
        {
            // Any single edit marks the control as locally changed, and the first such edit raises
            // the flag event.
            IsLocallyChanged = true;
            SetLabelStatus(Label, LabelStatus.Changed);

            if (_ChangedFields == null)
            {
                _ChangedFields = new Dictionary<String, Control>();
            }
            
            // Uses indexer assignment, so marking the same field twice keeps one entry that points
            // at the latest label.
            _ChangedFields[Field] = Label;
        }

        protected void SetFielApplied(String Field, Control Label)
        {
            // Unlike RemoveChangedField, this leaves IsLocallyChanged untouched even when no
            // changed fields remain.
            SetLabelStatus(Label, LabelStatus.AppliedOK);
            if (_ChangedFields != null)
            {
                _ChangedFields.Remove(Field);
            }
        }

        protected void RemoveChangedField(String Field, Control Label)
        {
            SetLabelStatus(Label, LabelStatus.Default);
            if (_ChangedFields != null)
            {
                _ChangedFields.Remove(Field);
            }

            // Clears the flag once the last tracked field is gone, or when nothing was ever
            // tracked.
            if (_ChangedFields == null || _ChangedFields.Count == 0)
            {
                IsLocallyChanged = false;
            }
        }

        protected ICollection<String> GetChangedFields()
        {
            if (_ChangedFields != null)
            {
                // Returns the map's live key collection, so later edits show through it, and
                // changing the map while enumerating it throws.
                return _ChangedFields.Keys;
            }
            return new List<String>();
        }

        protected void ClearChangedFields()
        {
            if (_ChangedFields != null)
            {
                // Label colours and IsLocallyChanged are left as they are.
                _ChangedFields.Clear();
            }
        }
    }
}
