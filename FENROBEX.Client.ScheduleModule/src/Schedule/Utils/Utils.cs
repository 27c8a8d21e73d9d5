/*
 * Turns schedule selections into configuration XML. Each helper fills a
 * ConfigurationParameterAndValueContainer with standard parameters and writes it with
 * PQZxmlWriter. FillTagsConfiguration is shared by the tag-only and full schedule builders, so
 * both add the same three tag parameters.
 */
using FENROBEX.Client.ScheduleModule.ViewModels.Components;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Tasks;
using FENROBEX.PQZxml;
using System;
using System.Collections.Generic;
using TelroLor;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;

namespace FENROBEX.Client.Schedule.Utils
{
    public static class Utils
    {
        /// <summary>
        /// Converts a list of IDs to an xml string
        /// </summary>
        /// <param name="components">Components to be converted</param>
        /// <returns>Xml string</returns>
        public static string ConvertListOfComponentsToConfigurationString(IEnumerable<Guid> components)
        {
            // The list gets each ID's string form in the order the sequence yields them, and goes
            // in as one List-typed value under SELECTED_COMPONENTS_TREE; an empty sequence still
            // adds that parameter, with no items.
            ListValuesContainer<string> list = new ListValuesContainer<string>();
            FENROBEXValue<ListValuesContainer<string>> value = new FENROBEXValue<ListValuesContainer<string>>(list, FENROBEXType.List);

            foreach (var field in components)
            {
                list.Add(field.ToString());
            }

            ConfigurationParameterAndValueContainer configurationContainer = new ConfigurationParameterAndValueContainer();
            configurationContainer.Add(StandardConfigurationEnum.SELECTED_COMPONENTS_TREE, value);
            string configurationXml = null;
            try
            {
                // If the writer throws, the exception is dropped and the method returns null, so
                // callers must handle a null result.
                configurationXml = PQZxmlWriter.WriteParameterAndValueContainer(configurationContainer, true, false);
            }
            catch (Exception)
            {
            }
            return configurationXml;
        }

        internal static string ConvertTagMapToConfigurationString(ScheduleServerTreeItemViewModel ser)
        {
            // A null tree item gives null. An item without selected tags still writes a container
            // with no parameters, and writer exceptions reach the caller here.
            if (ser == null)
                return null;
            ConfigurationParameterAndValueContainer configurationContainer = new ConfigurationParameterAndValueContainer();
            FillTagsConfiguration(ref configurationContainer, ser);
            return PQZxmlWriter.WriteParameterAndValueContainer(configurationContainer, true, false);
        }

        internal static void FillTagsConfiguration(ref ConfigurationParameterAndValueContainer configurationContainer, ScheduleServerTreeItemViewModel ser)
        {
            // Both the item and its tag selection must be present, or the container is left as it
            // was. The tag selection goes in twice, as its own XML string and as its tag list
            // written through the parameter list writer, followed by the display tags.
            if (ser != null && ser.SelectedTagsValuesAndComponents != null)
            {
                configurationContainer.AddParamWithValue(StandardConfigurationEnum.SCHEDULE_TAGS_TYPES, ser.SelectedTagsValuesAndComponents.GetXMLString());
                configurationContainer.AddParamWithValue(StandardConfigurationEnum.SCHEDULE_TAGS_TYPES_STRING, PQZxmlWriter.WriteConfigurationParametersList(
                    ser.SelectedTagsValuesAndComponents.GetTags(), false, true));
                configurationContainer.AddParamWithValue(StandardConfigurationEnum.SCHEDULE_DISPLAY_TAGS, ser.DisplayTags);
            }
        }

        internal static string BuildConfiguration(ScheduleServerTreeItemViewModel scheduleServerTreeItemViewModel, SwitchToTasksArgs sttargs, bool isLocal)
        {
            if (scheduleServerTreeItemViewModel == null)
            {
                return null;
            }
            ConfigurationParameterAndValueContainer configurationContainer = new ConfigurationParameterAndValueContainer();
            // IS_LOCAL goes first, then the tag parameters, then the components, time range and
            // UTC offset taken from the switch arguments; the offset is stored as TicksTelroLor.
            configurationContainer.AddParamWithValue(StandardConfigurationEnum.IS_LOCAL, isLocal);
            FillTagsConfiguration(ref configurationContainer, scheduleServerTreeItemViewModel);
            string selectedComponents = TaskXMLUtility.WriteTaskComponentsAndTags(sttargs.ComponentIDs, false);
            configurationContainer.AddParamWithValue(StandardConfigurationEnum.SCHEDULE_COMPONENTS_TREE, selectedComponents);
            configurationContainer.AddParamWithValue(StandardConfigurationEnum.SCHEDULE_START, sttargs.Start);
            configurationContainer.AddParamWithValue(StandardConfigurationEnum.SCHEDULE_END, sttargs.End);
            configurationContainer.AddParamWithValue(StandardConfigurationEnum.SELECTED_TIME_OFFSET, sttargs.UTCOffset.TicksTelroLor);
            return PQZxmlWriter.WriteParameterAndValueContainer(configurationContainer, true, false);
        }

    }
}
