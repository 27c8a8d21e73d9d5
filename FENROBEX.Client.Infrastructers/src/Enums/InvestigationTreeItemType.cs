/*
 * Lists the kinds of nodes that can appear in the investigation tree, as an int-backed enum
 * numbered by declaration order from Component at 0. Members from Component through NotDefined
 * carry a LocalizedDescription with an Investigation_ key and display text. PQEvent and every
 * member after it have none. Inserting a member shifts the values of all members after it.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Type of Items in Investigation tree.
    /// </summary>
    public enum InvestigationTreeItemType
    {
        /// <summary>
        /// The keys use the Investigation_ prefix, not Inf_.
        /// </summary>
        [LocalizedDescription("Investigation_InvestigationTreeItemType_Component", "Component")]
        Component,

        [LocalizedDescription("Investigation_InvestigationTreeItemType_Group", "Group")]
        Group,

        /// <summary>
        /// The display text here is CalculationBase with no space, matching the member name.
        /// </summary>
        [LocalizedDescription("Investigation_InvestigationTreeItemType_CalculationBase", "CalculationBase")]
        CalculationBase,

        [LocalizedDescription("Investigation_InvestigationTreeItemType_Harmonic", "Harmonic")]
        Harmonic,

        [LocalizedDescription("Investigation_InvestigationTreeItemType_Channel", "Channel")]
        Channel,

        [LocalizedDescription("Investigation_InvestigationTreeItemType_Feeder", "Feeder")]
        Feeder,

        [LocalizedDescription("Investigation_InvestigationTreeItemType_Phase", "Phase")]
        Phase,

        [LocalizedDescription("Investigation_InvestigationTreeItemType_Parameter", "Parameter")]
        Parameter,

        /// <summary>
        /// The display text expands PQ to Power Quality.
        /// </summary>
        [LocalizedDescription("Investigation_InvestigationTreeItemType_PQ", "Power Quality")]
        PQ,

        [LocalizedDescription("Investigation_InvestigationTreeItemType_System", "System")]
        System,

        /// <summary>
        /// IO covers digital and analog inputs/outputs and relays under one node.
        /// </summary>
        [LocalizedDescription("Investigation_InvestigationTreeItemType_IO", "Digital I/O, Analog I/O and Relay")]
        IO,

        [LocalizedDescription("Investigation_InvestigationTreeItemType_Custom", "Custom")]
        Custom,

        [LocalizedDescription("Investigation_InvestigationTreeItemType_Series", "Series")]
        Series,

        /// <summary>
        /// Resolution is value 13, so NotDefined after it is 14.
        /// </summary>
        [LocalizedDescription("Investigation_InvestigationTreeItemType_Resolution", "Resolution")]
        Resolution,

        /// <summary>
        /// NotDefined is last rather than 0, so default(InvestigationTreeItemType) is Component.
        /// </summary>
        [LocalizedDescription("Investigation_InvestigationTreeItemType_NotDefined", "Not Defined")]
        NotDefined,
        // Names the server and other parts use.
        PQEvent,
        /// <summary>
        /// CustomEvent is 16, and like PQEvent before it, it and all following members have no
        /// LocalizedDescription.
        /// </summary>
        CustomEvent,
        UncheckedFeederEvents,
        UncheckedChannelEvents,
        SystemEvent,
        IOEvent,
        /// <summary>
        /// PQEvents at 21 is a separate value from PQEvent at 15, so the singular and plural forms
        /// are distinct members and a match must use the exact one.
        /// </summary>
        PQEvents,
        CustomEvents,
        NotDefinedItems,
        SystemEvents,
        IOEvents,
        MonitorItem,
        CalcBase,
        NetworkFeeder,
        ParameterItem,
        Events,
        NotDefinedItemsComponentLabel,
        EventLabel,
        FlickerLabel,
        RapidVoltageChangeLabel,
        EventsSeries,
        ScatterParametersChart,
        ParameterGroup,
        ScatterDataParameters,
        /// <summary>
        /// MchFeederChoice is the last member, value 39, and appending after it keeps all earlier
        /// values.
        /// </summary>
        MchFeederChoice
    }
}
