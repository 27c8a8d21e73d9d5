/*
 * Carries the threshold, cancel condition, hysteresis, transient type, cancel swell and delta
 * steady state values of an event settings change as one EventArgs object. The constructor copies
 * each argument into the property of the same role, and every property stays settable afterwards.
 */
using System;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.Client.SystemModule.Events
{
    public class EventSettingsDataChangedEventArgs : EventArgs
    {
        public double Threshold { get; set; }
        public double CancelCondition { get; set; }
        public double Hysteresis { get; set; }
        public EventTransientTypeEnum SelectedTransientType { get; set; }
        public double CancelSwell { get; set; }
        public double DeltaSteadyState { get; set; }

        public EventSettingsDataChangedEventArgs(double threshold, double cancelCondition, double hysteresis,
                                                 EventTransientTypeEnum transientType, double cancelSwell, double deltaSteadyState)
        {
            Threshold = threshold;
            CancelCondition = cancelCondition;
            Hysteresis = hysteresis;
            SelectedTransientType = transientType;
            CancelSwell = cancelSwell;
            DeltaSteadyState = deltaSteadyState;
        }
    }
}
