/*
 * Describes one event as a time span built from phases. The constructor fixes the start, and each
 * AddPhaseEvent call records a phase's start and end, can push the event end later, and marks that
 * phase as the last one. Events sort by start time, then by end time.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Site.Common.CommonObjects
{
    public class InterstingEvent : IComparable<InterstingEvent>
    {
        /// <summary>
        /// Valeurs calculées
        /// </summary>
        public DateTime EventStartTime { get; private set; }
        /// <summary>
        /// Starts equal to EventStartTime and only grows, keeping the largest end time among the
        /// added phases.
        /// </summary>
        public DateTime EventEndTime { get; private set; }
        public Dictionary<CodesPhase, DateTime> StartTimePerPhaseCollection { get; private set; }
        public Dictionary<CodesPhase, DateTime> EndTimePerPhaseCollection { get; private set; }
        /// <summary>
        /// Holds the phase from the most recent AddPhaseEvent call, which is not necessarily the
        /// phase that ends last.
        /// </summary>
        public CodesPhase LastPhase { get; private set; }

        /// <summary>
        /// Consutructeur qui prend en parametre la date de debut de l'evenement
        /// </summary>
        public InterstingEvent(DateTime startTime)
        {
            EventStartTime = startTime;
            EventEndTime = startTime;

            StartTimePerPhaseCollection = new Dictionary<CodesPhase, DateTime>();
            EndTimePerPhaseCollection = new Dictionary<CodesPhase, DateTime>();
        }

        /// <summary>
        /// Ajoute un evenement phase en parametre
        /// </summary>
        public void AddPhaseEvent(CodesPhase Phase, DateTime startTime, DateTime endTime)
        {
            // Each phase can be added only once, and a duplicate throws before anything changes,
            // so both dictionaries keep the same keys.
            if (StartTimePerPhaseCollection.ContainsKey(Phase))
                throw new Exception("Phase allready insert!");

            if (startTime < EventStartTime || endTime < EventStartTime)
                throw new Exception("Phase event duration invalid!");
            LastPhase = Phase;
            StartTimePerPhaseCollection.Add(Phase, startTime);
            EndTimePerPhaseCollection.Add(Phase, endTime);

            if (endTime > EventEndTime)
                EventEndTime = endTime;
        }

        /// <summary>
        /// Duré total de l'evenement
        /// </summary>
        public TimeSpan EventDuration
        {
            get
            {
                // With no phases this is zero, because the constructor sets the end equal to the
                // start.
                return EventEndTime - EventStartTime;
            }
        }

        #region IComparable Implementation
        public int CompareTo(InterstingEvent other)
        {
            if (other == null)
                throw new Exception("Comparer object cannot be null!");

            // When two events share a start time, the one with the earlier end sorts first.
            if (other.EventStartTime == EventStartTime)
                return EventEndTime.CompareTo(other.EventEndTime);
            else
                return EventStartTime.CompareTo(other.EventStartTime);
        }
        #endregion
    }
}
