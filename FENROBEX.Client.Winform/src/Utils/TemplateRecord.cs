/*
 * Mutable record of an event template's settings: name and ID, selected event and parameter
 * display names, sample rates, pre- and post-trigger margins, duration limit and associated
 * component. Every property is a plain get/set over its backing field.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Winform.Utils
{
    public class TemplateRecord
    {
        private string _TemplateName;
        //Template ID is an int
        private int _TemplateId;
        //Selected Events contains the display value of items not their pqsids
        private List<string> _SelectedEvents;
        //Selected Parameters contains the display value of items not their pqsids
        private List<string> _SelectedParameters;
        /// <summary>
        /// Rates are stored as given, with no range check.
        /// </summary>
        private double _OtherSamplesPerSecond;
        private double _WaveFormSamplesPerSecond;
        /// <summary>
        /// Margins are TimeSpan.Zero until set.
        /// </summary>
        private TimeSpan _PreTriggerMargin;
        private TimeSpan _PostTriggerMargin;
        private FENROBEX.Server.Common.Data.EventTemplates.EventDurationLimitation _DurationLimitation;
        /// <summary>
        /// Component stays null until assigned.
        /// </summary>
        private SolsaVelRecord _Component;

        public TimeSpan PostTriggerMargin
        {
            get { return _PostTriggerMargin; }
            set { _PostTriggerMargin = value; }
        }
        public TimeSpan PreTriggerMargin
        {
            get { return _PreTriggerMargin; }
            set { _PreTriggerMargin = value; }
        }
        public double WaveFormSamplesPerSecond
        {
            get { return _WaveFormSamplesPerSecond; }
            set { _WaveFormSamplesPerSecond = value; }
        }

        public double OtherSamplesPerSecond
        {
            get { return _OtherSamplesPerSecond; }
            set { _OtherSamplesPerSecond = value; }
        }

        public string TemplateName
        {
            get { return _TemplateName; }
            set { _TemplateName = value; }
        }

        public int TemplateId
        {
            get { return _TemplateId; }
            set { _TemplateId = value; }
        }

        /// <summary>
        /// The getter hands out the stored list itself, so callers adding to SelectedEvents change
        /// this record directly.
        /// </summary>
        public List<string> SelectedEvents
        {
            get { return _SelectedEvents; }
            set { _SelectedEvents = value; }
        }

        public List<string> SelectedParameters
        {
            get { return _SelectedParameters; }
            set { _SelectedParameters = value; }
        }

        public FENROBEX.Server.Common.Data.EventTemplates.EventDurationLimitation DurationLimitation
        {
            get { return _DurationLimitation; }
            set { _DurationLimitation = value; }
        }

        public SolsaVelRecord Component
        {
            get { return _Component; }
            set { _Component = value; }
        }

        /// <summary>
        /// Only the two lists are created here, so a new record exposes empty SelectedEvents and
        /// SelectedParameters; their setters still accept null, and TemplateName stays null and
        /// TemplateId 0 until set.
        /// </summary>
        public TemplateRecord()
        {
            _SelectedEvents = new List<string>();
            _SelectedParameters = new List<string>();
        }
    }
}
