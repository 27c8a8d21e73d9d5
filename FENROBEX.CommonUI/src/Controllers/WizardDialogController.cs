/*
 * Handles the file-dialog side of saving and loading groups of components for a wizard. Saving
 * asks for an XML path, turns each selected component into a component/feeder measurement point
 * and hands the list to ComponentsGroupXMLUtility. Loading asks for a file, reads its text as XML
 * and turns it back into measurement points. Failures are shown in translated message boxes rather
 * than thrown, so callers get a result or null instead of an exception. MEF exports the class as a
 * shared part, so one instance serves every importer in a container.
 */
using Microsoft.Practices.Prism.Logging;
using Microsoft.Win32;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Xml;

namespace FENROBEX.CommonUI.Controllers
{
    [Export(typeof(IWizardDialogController)), PartCreationPolicy(CreationPolicy.Shared)]
    public class WizardDialogController : IWizardDialogController
    {
        public Action<ServerCompositeKeyCUI?> AddServerCommand { get; private set; }
        public Action<IEnumerable<SelectedComponent>, List<ConfigurationParameterBase>, List<ViewModels.Wizard.Pages.SelectComponentsPage.ComponentsGroup.TagViewModel>> SaveComponentsGroupCommand { get; private set; }
        public Func<IEnumerable<SelectedComponent>> LoadComponentsGroupCommand { get; private set; }

        /// <summary>
        /// Nothing is written when the user cancels the dialog, and only each component's
        /// ComponentID and FeederID reach the file.
        /// </summary>
        public void SaveComponentsGroup(IEnumerable<SelectedComponent> components, List<ConfigurationParameterBase> tagsOrder, List<ViewModels.Wizard.Pages.SelectComponentsPage.ComponentsGroup.TagViewModel> selectedTags)
        {
            var sfd = new SaveFileDialog();
            sfd.FileName = "ComponentsGroup";
            sfd.InitialDirectory = "";
            sfd.DefaultExt = ".xml";
            sfd.Filter = "XML Format Files (.xml)|*.xml";

            bool? result = sfd.ShowDialog();
            if (result == true)
            {
                List<ComponentMeasurementPoint> componentsGroup = new List<ComponentMeasurementPoint>();
                foreach (var component in components)
                {
                    componentsGroup.Add(new ComponentMeasurementPoint(component.ComponentID, component.FeederID));
                }

                // A false return from the utility means the write failed; the user sees a
                // translated message and the method ends without retrying.
                if (!ComponentsGroupXMLUtility.SaveComponentsGroupToXML(componentsGroup, sfd.FileName, null))
                {
                    System.Windows.MessageBox.Show(TranslationManager.Instance.TranslateOrSetDefault("Common_Title_SaveComponentsGroup", "Save Components group"),
                    TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_FailedToSaveFile", "Failed to save file"), System.Windows.MessageBoxButton.OK);
                    return;
                }
            }
        }

        /// <summary>
        /// Shows an open dialog for an XML file; exceptions thrown there are caught and shown as
        /// translated messages instead of propagating.
        /// </summary>
        public IEnumerable<ComponentMeasurementPoint> LoadComponentsGroup()
        {
            IEnumerable<ComponentMeasurementPoint> componentsGroup = null;
            try
            {
                var od = new OpenFileDialog { FileName = "ComponentGroup", InitialDirectory = "", DefaultExt = ".xml", Filter = "XML Format Files (.xml)|*.xml" };
                od.ShowDialog();
            }
            catch (System.IO.FileNotFoundException)
            {
                System.Windows.MessageBox.Show(TranslationManager.Instance.TranslateOrSetDefault("Common_Title_SaveComponentsGroup", "Save Components group"),
                TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_InvalidFilePath", "Invalid file path"), System.Windows.MessageBoxButton.OK);
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show(TranslationManager.Instance.TranslateOrSetDefault("Common_Title_SaveComponentsGroup", "Save Components group"),
                TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_FailedToLoadFile", "Failed to load file"), System.Windows.MessageBoxButton.OK);
            }
            return componentsGroup;
        }

        public TaskSelectedComponentsAndTags LoadComponentsAndTagsGroup()
        {
            // Starts with empty collections, so a failed or missing file still gives an empty
            // result rather than nulls.
            IEnumerable<ComponentMeasurementPoint> componentsGroup = new List<ComponentMeasurementPoint>();
            List<ConfigurationParametersAndValuesContainer> tagsGroup = new List<ConfigurationParametersAndValuesContainer>();
            // Tags are not read from the file; the empty list and the empty hierarchy pass
            // unchanged into the result.
            var tagsHierarchy = new SortedTagsAndValuesList(new List<ConfigurationParameterBase>(), new ConfigurationParametersAndValuesContainer());

            try
            {
                var od = new OpenFileDialog();
                od.FileName = "ComponentGroup";
                od.InitialDirectory = "";
                od.DefaultExt = ".xml";
                od.Filter = "XML Format Files (.xml)|*.xml";

                bool? result = od.ShowDialog();
                if (result == true)
                {
                    // A path that no longer exists is skipped without a message, and the empty
                    // component list is returned.
                    if (File.Exists(od.FileName))
                    {
                        var xmlfile = File.ReadAllText(od.FileName);
                        XmlReaderSettings settings = new XmlReaderSettings();
                        // Fragment conformance lets the reader accept text that has several
                        // top-level elements instead of a single root.
                        settings.ConformanceLevel = ConformanceLevel.Fragment;
                        // The using block disposes the reader even when parsing throws; that
                        // exception then lands in the handlers below.
                        using (XmlReader reader = XmlReader.Create(new StringReader(xmlfile), settings))
                        {
                            componentsGroup = ComponentsGroupXMLUtility.XMLToComponentsGroupMeasurementPoint(reader);
                        }
                    }
                }
                else
                {
                    // Cancelling returns null, so callers can tell a cancel apart from an empty
                    // load.
                    return null;
                }
            }
            catch (System.IO.FileNotFoundException)
            {
                System.Windows.MessageBox.Show(TranslationManager.Instance.TranslateOrSetDefault("Common_Title_SaveComponentsGroup", "Save Components group"),
                TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_InvalidFilePath", "Invalid file path"), System.Windows.MessageBoxButton.OK);
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show(TranslationManager.Instance.TranslateOrSetDefault("Common_Title_SaveComponentsGroup", "Save Components group"),
                TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_FailedToLoadFile", "Failed to load file"), System.Windows.MessageBoxButton.OK);
            }
            return new TaskSelectedComponentsAndTags(tagsGroup, componentsGroup, tagsHierarchy);
        }

        public List<ConfigurationParametersAndValuesContainer> LoadTagsGroup()
        {
            return null;
        }

        public SortedTagsAndValuesList LoadTagsHierarchy()
        {
            return null;
        }
    }
}
