/*
 * Re-saves an existing document through Word's COM automation, bound late by reflection so no Word
 * interop assembly is needed. It starts a hidden Word instance, opens the file, marks it as
 * changed, saves it in place and quits.
 */
using System;
using System.Reflection;

namespace FENROBEX.CommonUI.Utils
{
    public static class ExportUtils
    {
        public static void SaveDocWithWordApplication(string filePath)
        {
            // Any exception from the COM calls is caught and discarded, so callers get no sign of
            // failure.
            try
            {
                Type wordApplicationType = Type.GetTypeFromProgID("Word.Application");
                // GetTypeFromProgID returns null when Word is not registered, and the method then
                // does nothing.
                if (wordApplicationType != null)
                {
                    object wordApplicationInstance = Activator.CreateInstance(wordApplicationType);
                    if (wordApplicationInstance != null)
                    {
                        wordApplicationType.GetProperty("Visible").SetValue(wordApplicationInstance, false);

                        PropertyInfo documentsPropertyInfo = wordApplicationType.GetProperty("Documents");
                        object wordDocuments = documentsPropertyInfo.GetValue(wordApplicationInstance);
                        // Open takes the path plus fifteen optional parameters, each passed as
                        // Type.Missing to keep Word's defaults.
                        object wordSpecificDocument = documentsPropertyInfo.PropertyType
                                                                           .GetMethod("Open")
                                                                           .Invoke(wordDocuments, new object[] { filePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing });

                        Type wordSpecificDocumentType = wordSpecificDocument.GetType();
                        // Clearing Saved makes Save write the file even though nothing was edited.
                        wordSpecificDocumentType.GetProperty("Saved").SetValue(wordSpecificDocument, false);
                        wordSpecificDocumentType.GetMethod("Save").Invoke(wordSpecificDocument, new object[0]);

                        wordApplicationType.GetMethod("Quit").Invoke(wordApplicationInstance, new object[] { Type.Missing, Type.Missing, Type.Missing });
                    }
                }
            }
            catch (Exception)
            {
                //Suppressed
            }
        }
    }
}
