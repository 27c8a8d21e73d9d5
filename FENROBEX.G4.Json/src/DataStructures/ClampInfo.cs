/*
 * Describes one clamp channel: its type, the simulation behaviors and ranges it offers, and the
 * one selected from each.
 */
using FENROBEX.Data.Device.G4.Enums;
using System;
using System.Collections.Generic;

namespace FENROBEX.G4.Json.DataStructures
{
    public struct ClampInfo
    {
        public uint Channel;
        public ClampTypeEnum Type;
        /// <summary>
        /// Copies of this struct share these list objects.
        /// </summary>
        public List<SimulationBehaviorTypeEnum> OptionalSimulationBehavior;
        public SimulationBehaviorTypeEnum SelectedSimulationBehavior;
        public List<double> OptionalRange;
        public double SelectedRange;
    }
}
