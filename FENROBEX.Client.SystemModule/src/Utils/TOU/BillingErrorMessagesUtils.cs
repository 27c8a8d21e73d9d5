/*
 * Validates the names in an id-to-name map of records and writes translated messages into an error
 * list owned by the caller. Each check adds its message at most once when it finds a problem and
 * removes it when it does not. Calling the checks again after each edit therefore keeps the list
 * in step with the current data. AreCollectionNamesValid runs the empty-name check and then the
 * duplicate check, and Guid-keyed and int-keyed overloads follow the same pattern.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Translator;
namespace FENROBEX.Client.SystemModule.Utils.TOU
{
    /// <summary>
    /// This class houses all the validation General Use methods for error messages
    /// </summary>
    public static class BillingErrorMessagesUtils
    {
        /// <summary>
        /// Returns true only when neither check finds a problem. The results are stored first
        /// instead of being joined with &amp;&amp;, so the duplicate check still runs, and
        /// refreshes its message, even when a name is empty.
        /// </summary>
        public static bool AreCollectionNamesValid(Guid elemID, string elemName, Dictionary<Guid, string> idToNameMap, List<string> errors)
        {
            var isNameEmpty = IsNameEmpty(elemID, elemName, idToNameMap, errors);
            var isDuplicated = IsNameDuplicated(elemName, idToNameMap, errors);
            return !isNameEmpty && !isDuplicated;
        }

        /// <summary>
        /// Same flow as the Guid overload, for maps keyed by int.
        /// </summary>
        public static bool AreCollectionNamesValid(int elemID, string elemName, Dictionary<int, string> idToNameMap, List<string> errors)
        {
            var isNameEmpty = IsNameEmpty(elemID, elemName, idToNameMap, errors);
            var isDuplicated = IsNameDuplicated(elemName, idToNameMap, errors);
            return !isNameEmpty && !isDuplicated;
        }

        /// <summary>
        /// Validate the data Name
        /// </summary>
        public static bool IsNameEmpty(Guid elemID, string elemName, Dictionary<Guid, string> objectIdToNameMap, List<string> errors)
        {
            var rt = false;
            // The same translated string is later used for Contains and Remove, so lookup and
            // removal depend on it matching the text that was added.
            var dataCannotEmpty = TranslationManager.Instance.TranslateOrSetDefault("Investigation_RenameView_Msg_NameCannotbeEmpty", "Name can not be empty");

            if (string.IsNullOrEmpty(elemName))
            {
                rt = true;
                if (!errors.Contains(dataCannotEmpty))
                {
                    errors.Add(dataCannotEmpty);
                }
            }
            else
            {
                // elemName is not empty here, so the map is scanned for any other record with an
                // empty name; the entry keyed by elemID is skipped because elemName is checked for
                // it instead.
                foreach (var elem in objectIdToNameMap)
                {
                    if (elem.Key != elemID && string.IsNullOrEmpty(elem.Value))
                    {
                        rt = true;
                        break;
                    }
                }
            }

            // The message is cleared only when no name at all is empty, so one left over from an
            // earlier call disappears once every name is filled.
            if (!rt)
            {
                errors.Remove(dataCannotEmpty);
            }
            return rt;
        }

        public static bool IsNameEmpty(int elemID, string elemName, Dictionary<int, string> objectIdToNameMap, List<string> errors)
        {
            var rt = false;
            var dataCannotEmpty = TranslationManager.Instance.TranslateOrSetDefault("Investigation_RenameView_Msg_NameCannotbeEmpty", "Name can not be empty");

            if (string.IsNullOrEmpty(elemName))
            {
                rt = true;
                if (!errors.Contains(dataCannotEmpty))
                {
                    errors.Add(dataCannotEmpty);
                }
            }
            else
            {
                foreach (var elem in objectIdToNameMap)
                {
                    // For example, with the map {1:"A", 2:""}, elemID 1 and elemName "A", entry 2
                    // matches, the method returns true and the message is added.
                    if (elem.Key != elemID && string.IsNullOrEmpty(elem.Value))
                    {
                        rt = true;
                        if (!errors.Contains(dataCannotEmpty))
                        {
                            errors.Add(dataCannotEmpty);
                        }
                        break;
                    }
                }
            }

            if (!rt)
            {
                errors.Remove(dataCannotEmpty);
            }
            return rt;
        }

        /// <summary>
        /// Validate the data Name
        /// </summary>
        public static bool IsNameDuplicated(string elemName, Dictionary<Guid, string> idToNameMap, List<string> errors)
        {
            var rt = false;
            var dataDuplicated = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_NameCannotBeTheSameToAnother", "Name can not be the same as another record");

            // Every non-empty name is compared with every other entry, so the work grows with the
            // square of the map size. The break only leaves the inner loop, and rt stays true once
            // it is set.
            foreach (var elem in idToNameMap)
            {
                // Empty names are skipped here, and they can never equal a non-empty name, so
                // empty names never count as duplicates.
                if (!string.IsNullOrEmpty(elem.Value))
                {
                    foreach (var elem1 in idToNameMap)
                    {
                        // String == compares ordinally and is case-sensitive: {1:"Peak", 2:"Peak"}
                        // gives true, but "Peak" and "peak" do not match.
                        if (elem1.Key != elem.Key && elem1.Value == elem.Value)
                        {
                            rt = true;
                            if (!errors.Contains(dataDuplicated))
                            {
                                errors.Add(dataDuplicated);
                            }
                            break;
                        }
                    }
                }
            }

            // Clearing the message when no duplicate remains lets a later call undo an error added
            // by an earlier one.
            if (!rt)
            {
                errors.Remove(dataDuplicated);
            }
            return rt;
        }

        public static bool IsNameDuplicated(string elemName, Dictionary<int, string> idToNameMap, List<string> errors)
        {
            var rt = false;
            var dataDuplicated = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_NameCannotBeTheSameToAnother", "Name can not be the same as another record");

            foreach (var elem in idToNameMap)
            {
                if (!string.IsNullOrEmpty(elem.Value))
                {
                    foreach (var elem1 in idToNameMap)
                    {
                        if (elem1.Key != elem.Key && elem1.Value == elem.Value)
                        {
                            rt = true;
                            if (!errors.Contains(dataDuplicated))
                            {
                                errors.Add(dataDuplicated);
                            }
                            break;
                        }
                    }
                }
            }

            if (!rt)
            {
                errors.Remove(dataDuplicated);
            }
            return rt;
        }
    }
}
