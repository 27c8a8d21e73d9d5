/*
 * Holds an export's chosen events and the time margins around them. Standard event classes go in
 * one list, and custom ones go in another list, each paired with a uint. The parameterless
 * constructor starts with empty lists and zero-second margins. The other constructor stores the
 * given standard list and margins and always creates an empty custom list.
 */
using FENROBEX.Data.Events.Enums;
using TelroLor;
using System;
using System.Collections.Generic;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.SelectedEvents
{
    public class SelectedEventsWithMargins
    {
        /// <summary>
        /// Zero, so a default instance starts with no margin on either side of an event.
        /// </summary>
        private const float DEFAULT_MARGIN_IN_SECONDS = 0.0f;
        /// <summary>
        /// Used for standart event type save
        /// </summary>
        public List<EventClass> SelectedEvents { get; set; }
        /// <summary>
        /// Used for custom event type save
        /// </summary>
        public List<Tuple<EventClass, uint>> SelectedCustomEVents { get; set; }
        public PQZTimeSpan PreEventMargin { get; set; }
        public PQZTimeSpan PostEventMargin { get; set; }
        public SelectedEventsWithMargins()
        {
            SelectedEvents = new List<EventClass>();
            SelectedCustomEVents = new List<Tuple<EventClass, uint>>();
            PreEventMargin = PQZTimeSpan.FromSeconds(DEFAULT_MARGIN_IN_SECONDS);
            PostEventMargin = PQZTimeSpan.FromSeconds(DEFAULT_MARGIN_IN_SECONDS);
        }
        public SelectedEventsWithMargins(List<EventClass> selectedEvents, PQZTimeSpan preEventMargin,
            PQZTimeSpan postEventMargin)
        {
            // Stored as passed, not copied, so the caller's later changes show here; a null
            // argument leaves this list null.
            SelectedEvents = selectedEvents;
            PreEventMargin = preEventMargin;
            PostEventMargin = postEventMargin;
            SelectedCustomEVents = new List<Tuple<EventClass, uint>>();
        }
    }
}
