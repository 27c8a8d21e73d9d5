/*
 * Holds a permission set made of ordered rules, per-component exceptions and permitted server
 * actions, plus admin and device flags, and converts it to and from an XML string. The string
 * constructor creates empty containers and then fills them in one forward pass of an
 * XmlTextReader. That pass dispatches on element names through a private enum, which GetXMLString
 * also uses to name what it writes. Both directions swallow every exception, so bad input leaves a
 * partly filled object and a failed write returns an empty string. Rule lookups check rules in
 * stored order, and the first full match decides the level.
 */
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Permissions.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace FENROBEX.Data.Permissions
{
    public class Permission
    {
        /// <summary>
        /// GetRullPermission checks these in stored order, so a rule's position decides which one
        /// wins when several match. SetRulesContainer swaps in a whole container.
        /// </summary>
        public PermissionRuleContainer Rules { get; private set; }

        /// <summary>
        /// Component-keyed levels that are saved and loaded with the XML; GetRullPermission does
        /// not consult them.
        /// </summary>
        public PermissionExceptionContainer Exceptions { get; private set; }

        /// <summary>
        /// Permitted actions and query period; IsOperationAuthorized answers from this container
        /// alone.
        /// </summary>
        public ServerActionsContainer ServerActions { get; private set; }

        /// <summary>
        /// Starts with empty containers and both flags false. GetXMLString writes that state as a
        /// Permissions element holding only an empty ServerActions element with an empty
        /// QueryPeriod attribute.
        /// </summary>
        public Permission()
        {
            Rules = new PermissionRuleContainer();
            Exceptions = new PermissionExceptionContainer();
            ServerActions = new ServerActionsContainer();
        }

        public Permission(string xmlString)
        {
            Rules = new PermissionRuleContainer();
            Exceptions = new PermissionExceptionContainer();
            ServerActions = new ServerActionsContainer();
            // The containers above must exist first, because the reader methods add into them
            // rather than create them.
            GetPermissionDataFromXMLString(xmlString);
        }

        /// <summary>
        /// When true, GetXMLString writes only this flag and leaves rules, exceptions and server
        /// actions out of the output, even though they stay in memory.
        /// </summary>
        public bool IsAdmin { get; set; }

        /// <summary>
        /// Written only when IsAdmin is false; if both are true, only IsAdmin reaches the XML.
        /// </summary>
        public bool IsDevice { get; set; }

        /// <summary>
        /// Writes indented XML into a memory stream and decodes it as UTF-8. For a normal user the
        /// output is a Permissions element containing, in order: Rules, with one Rule per rule
        /// (Permission attribute) holding RulePart elements (TagName, TagType, TagValue);
        /// Exceptions, with ComponentID and Permission attributes; and ServerActions, with a
        /// QueryPeriod attribute and one ServerAction child per action. Empty Rules and Exceptions
        /// wrappers are left out, and every attribute count matches exactly what the reader methods
        /// require.
        /// </summary>
        public string GetXMLString()
        {
            string insertString = string.Empty;
            try
            {
                using (MemoryStream memFileStream = new MemoryStream())
                {
                    XmlWriterSettings settings = new XmlWriterSettings() { Indent = true };
                    using (XmlWriter permissionWriter = XmlWriter.Create(memFileStream, settings))
                    {
                        permissionWriter.WriteStartElement(PermissionXMLNodesAndAttributes.Permissions.ToString());
                        if (IsAdmin)
                        {
                            // bool.ToString gives "True", which bool.TryParse in
                            // ReadAdminDeviceFlags accepts.
                            permissionWriter.WriteAttributeString(PermissionXMLNodesAndAttributes.IsAdmin.ToString(), IsAdmin.ToString());
                        }
                        else if (IsDevice)
                        {
                            permissionWriter.WriteAttributeString(PermissionXMLNodesAndAttributes.IsDevice.ToString(), IsDevice.ToString());
                        }
                        else
                        {
                            // Left out when empty; the reader works from Rule elements and does
                            // not need the wrapper.
                            if (Rules.Count != 0)
                            {
                                permissionWriter.WriteStartElement(PermissionXMLNodesAndAttributes.Rules.ToString());
                                foreach (PermissionRule rule in Rules)
                                {
                                    permissionWriter.WriteStartElement(PermissionXMLNodesAndAttributes.Rule.ToString());
                                    // The level is written by enum name and read back with
                                    // Enum.TryParse in ReadRulePermission.
                                    permissionWriter.WriteAttributeString(PermissionXMLNodesAndAttributes.Permission.ToString(), rule.Permission.ToString());
                                    // A rule enumerates its parameter/value parts. Each part
                                    // becomes one RulePart with exactly three attributes, the
                                    // count ReadRuleParts insists on.
                                    foreach (ConfigurationParameterAndValue ruleParts in rule)
                                    {
                                        permissionWriter.WriteStartElement(PermissionXMLNodesAndAttributes.RulePart.ToString());
                                        // Parameter text and type are both written so
                                        // ReadRuleParts can rebuild the parameter through
                                        // ConfigurationParametersUtils.GetConfigurationBase, and
                                        // the value through GetConfigurationValue with the same
                                        // type.
                                        permissionWriter.WriteAttributeString(PermissionXMLNodesAndAttributes.TagName.ToString(), ruleParts.ConfigurationParameter.ToString());
                                        permissionWriter.WriteAttributeString(PermissionXMLNodesAndAttributes.TagType.ToString(), ruleParts.ConfigurationParameter.ParameterType.ToString());
                                        permissionWriter.WriteAttributeString(PermissionXMLNodesAndAttributes.TagValue.ToString(), ruleParts.ConfigurationValue.ToString());
                                        permissionWriter.WriteEndElement();
                                    }
                                    permissionWriter.WriteEndElement();
                                }
                                permissionWriter.WriteEndElement();
                            }

                            if (Exceptions.Count != 0)
                            {
                                permissionWriter.WriteStartElement(PermissionXMLNodesAndAttributes.Exceptions.ToString());
                                foreach (PermissionException exception in Exceptions)
                                {
                                    permissionWriter.WriteStartElement(PermissionXMLNodesAndAttributes.Exception.ToString());
                                    // The Guid is written in its default hyphenated form, which
                                    // Guid.TryParse accepts when reading.
                                    permissionWriter.WriteAttributeString(PermissionXMLNodesAndAttributes.ComponentID.ToString(), exception.ComponentID.ToString());
                                    permissionWriter.WriteAttributeString(PermissionXMLNodesAndAttributes.Permission.ToString(), exception.Permission.ToString());
                                    permissionWriter.WriteEndElement();
                                }
                                permissionWriter.WriteEndElement();
                            }

                            // Always written for a normal user, even with no actions, so the query
                            // period survives a round trip.
                            permissionWriter.WriteStartElement(PermissionXMLNodesAndAttributes.ServerActions.ToString());
                            // Invariant culture keeps a period such as 2.5 as "2.5" under any
                            // current culture. A null period becomes an empty string, which the
                            // reader cannot parse, so QueryPeriod stays null on reading.
                            var queryPeriod = ServerActions.QueryPeriod.HasValue ? ServerActions.QueryPeriod.Value.ToString(CultureInfo.InvariantCulture) : "";
                            // Must be the only attribute on ServerActions, because the reader
                            // looks for it only when the attribute count is one.
                            permissionWriter.WriteAttributeString(PermissionXMLNodesAndAttributes.QueryPeriod.ToString(), queryPeriod);

                            if (ServerActions.Count != 0)
                            {
                                foreach (ServerActionsEnum serverAction in ServerActions)
                                {
                                    permissionWriter.WriteStartElement(PermissionXMLNodesAndAttributes.ServerAction.ToString());
                                    permissionWriter.WriteAttributeString(PermissionXMLNodesAndAttributes.ActionName.ToString(), serverAction.ToString());
                                    permissionWriter.WriteEndElement();
                                }
                            }
                            permissionWriter.WriteEndElement();
                        }
                        permissionWriter.WriteEndElement();
                    }
                    // Read only after the writer's using block has closed it, so all buffered
                    // output has been flushed into the stream.
                    insertString = Encoding.UTF8.GetString(memFileStream.ToArray());
                }
            }
            catch
            {
            }
            // Stays empty if anything above threw, because it is assigned only after the writer
            // has finished.
            return insertString;
        }

        /// <summary>
        /// Maps a configuration parameter to the server action that grants it; three different
        /// parameters all depend on CreateTask. Any other parameter returns false, and IsAdmin is
        /// not checked here.
        /// </summary>
        public bool IsOperationAuthorized(StandardConfiguration operationParameter)
        {
            switch (operationParameter.ParameterEnum)
            {
                case StandardConfigurationEnum.STD_IS_ADD_REMOVE_COMPONENT_ALLOWED:
                    return ServerActions.IsActionExists(ServerActionsEnum.AddRemoveComponent);
                case StandardConfigurationEnum.STD_IS_OVERVIEW_SELECT_EDIT_ALLOWED:
                case StandardConfigurationEnum.STD_IS_SELECT_COMPONENT_TREE_ALLOWED:
                case StandardConfigurationEnum.STD_IS_SELECT_EVENT_LOG_TO_CONFIGURE_ALLOWED:
                    return ServerActions.IsActionExists(ServerActionsEnum.CreateTask);
                case StandardConfigurationEnum.STD_IS_RESET_PASSWORD_ALLOWED:
                    return ServerActions.IsActionExists(ServerActionsEnum.ResetPassword);
            }
            return false;
        }

        public void SetRulesContainer(PermissionRuleContainer rules)
        {
            // Keeps the caller's container by reference, so later changes made through it show up
            // in this permission.
            this.Rules = rules;
        }

        /// <summary>
        /// Returns the level of the first rule whose parts all match the given values, or Deny when
        /// none match. Example: rules [Read if A=1] then [another level if A=1 and B=2] with values
        /// A=1, B=2 give Read, because the first rule is checked first. A rule with no parts
        /// matches any values.
        /// </summary>
        public PermissionLevel GetRullPermission(ConfigurationParameterAndValueContainer values)
        {
            foreach (PermissionRule rule in Rules)
            {
                if (rule.DoObeyRull(values))
                {
                    return rule.Permission;
                }
            }
            return PermissionLevel.Deny;
        }

        public List<ConfigurationParameterAndValueContainer> GetRulsOfPermission(PermissionLevel permission)
        {
            // Each entry comes from PermissionRule.GetTagValues, which builds a new container for
            // every matching rule.
            return Rules.GetRulsOfPermission(permission);
        }

        public void RemoveTags(IEnumerable<ConfigurationParameterBase> tasgToRemove)
        {
            // Removes parts with these parameters from every rule, and drops any rule left without
            // parts.
            Rules.RemoveTags(tasgToRemove);
        }

        /// <summary>
        /// Member names are the literal XML element and attribute names. They are written with
        /// ToString and matched on reading with a case-sensitive Enum.TryParse, so renaming a
        /// member changes the stored format and stops existing XML from being read.
        /// </summary>
        private enum PermissionXMLNodesAndAttributes
        {
            Permissions,
            Permission,
            Rules,
            Rule,
            RulePart,
            Exceptions,
            Exception,
            ComponentID,
            TagName,
            TagType,
            TagValue,
            ServerActions,
            ServerAction,
            ActionName,
            IsAdmin,
            IsDevice,
            QueryPeriod
        }

        /// <summary>
        /// Visits every node once. Names that are not enum members, and wrappers such as Rules and
        /// Exceptions that have no case, are passed over, while their children are handled one by
        /// one. Any exception ends the walk silently and keeps whatever was already added.
        /// </summary>
        private void GetPermissionDataFromXMLString(string xmlString)
        {
            try
            {
                using (Stream stringStream = GenerateStreamFromString(xmlString))
                {
                    using (XmlTextReader permissionReader = new XmlTextReader(stringStream))
                    {
                        // DTDs in the input are skipped and, with no resolver, no external
                        // resources are fetched.
                        permissionReader.DtdProcessing = DtdProcessing.Ignore;
                        permissionReader.XmlResolver = null;
                        while (permissionReader.Read())
                        {
                            // Skips whitespace, comments and the declaration. End tags also carry
                            // names, so a closing ServerActions tag reaches the switch too; it is
                            // ignored there only because it has no attributes.
                            permissionReader.MoveToContent();
                            PermissionXMLNodesAndAttributes xmlNodesAndAttributes;
                            if (!Enum.TryParse(permissionReader.Name, out xmlNodesAndAttributes))
                            {
                                continue;
                            }

                            switch (xmlNodesAndAttributes)
                            {
                                case PermissionXMLNodesAndAttributes.Permissions:
                                    // The closing Permissions tag also lands here and clears both
                                    // flags. The flags are therefore read back only when
                                    // Permissions is an empty element, which is how GetXMLString
                                    // writes an admin or device permission.
                                    ReadAdminDeviceFlags(permissionReader);
                                    break;
                                case PermissionXMLNodesAndAttributes.Rule:
                                    ReadRulePermission(permissionReader);
                                    break;
                                case PermissionXMLNodesAndAttributes.Exception:
                                    ReadExceptionPermission(permissionReader);
                                    break;
                                case PermissionXMLNodesAndAttributes.ServerActions:
                                    // An extra attribute on ServerActions makes this whole check
                                    // skip, leaving QueryPeriod unchanged.
                                    if (permissionReader.HasAttributes && permissionReader.AttributeCount == 1)
                                    {
                                        permissionReader.MoveToAttribute(0);
                                        PermissionXMLNodesAndAttributes xmlNodesAndAttribute;
                                        if (Enum.TryParse(permissionReader.Name, out xmlNodesAndAttribute) && xmlNodesAndAttribute == PermissionXMLNodesAndAttributes.QueryPeriod)
                                        {
                                            // NumberStyles.Any with invariant culture accepts
                                            // forms such as " 2.5 " or "1,000.5". Any failure,
                                            // including an empty value, leaves QueryPeriod as it
                                            // was.
                                            if (double.TryParse(permissionReader.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var queryPeriod))
                                            {
                                                ServerActions.QueryPeriod = queryPeriod;
                                            }
                                        }
                                    }
                                    break;
                                case PermissionXMLNodesAndAttributes.ServerAction:
                                    ReadServerAction(permissionReader);
                                    break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Both flags are reset before reading. IsAdmin takes precedence: when that attribute
        /// exists, IsDevice is not read at all. A value that bool.TryParse rejects leaves the flag
        /// false.
        /// </summary>
        private void ReadAdminDeviceFlags(XmlTextReader permissionReader)
        {
            IsAdmin = false;
            IsDevice = false;
            if (permissionReader.MoveToAttribute(PermissionXMLNodesAndAttributes.IsAdmin.ToString()))
            {
                var isAdmin = false;
                if (bool.TryParse(permissionReader.Value, out isAdmin))
                {
                    IsAdmin = isAdmin;
                }
            }
            else if (permissionReader.MoveToAttribute(PermissionXMLNodesAndAttributes.IsDevice.ToString()))
            {
                var isDevice = false;
                if (bool.TryParse(permissionReader.Value, out isDevice))
                {
                    IsDevice = isDevice;
                }
            }
        }

        /// <summary>
        /// Needs exactly two attributes, in any order; names other than ComponentID and Permission
        /// are ignored. An invalid Guid or level drops the exception silently, and a second
        /// exception for the same component replaces the first through AddException.
        /// </summary>
        private void ReadExceptionPermission(XmlTextReader permissionReader)
        {
            string componentIDString = string.Empty;
            string permissionString = string.Empty;
            if (permissionReader.HasAttributes && permissionReader.AttributeCount == 2)
            {
                for (int i = 0; i < permissionReader.AttributeCount; i++)
                {
                    permissionReader.MoveToAttribute(i);
                    PermissionXMLNodesAndAttributes xmlNodesAndAttributes;
                    if (Enum.TryParse(permissionReader.Name, out xmlNodesAndAttributes))
                    {
                        switch (xmlNodesAndAttributes)
                        {
                            case PermissionXMLNodesAndAttributes.ComponentID:
                                componentIDString = permissionReader.Value;
                                break;
                            case PermissionXMLNodesAndAttributes.Permission:
                                permissionString = permissionReader.Value;
                                break;
                        }
                    }
                }

                if (!Guid.TryParse(componentIDString, out var componentID))
                {
                    return;
                }

                if (!Enum.TryParse<PermissionLevel>(permissionString, out var permission))
                {
                    return;
                }

                PermissionException exception = new PermissionException(componentID, permission);
                Exceptions.AddException(exception);
            }
        }

        /// <summary>
        /// Needs exactly one attribute, named ActionName; an unknown action is skipped. AddAction
        /// does not check for repeats, so a repeated ServerAction element adds the action twice.
        /// </summary>
        private void ReadServerAction(XmlTextReader permissionReader)
        {
            string actionString = string.Empty;
            if (permissionReader.HasAttributes && permissionReader.AttributeCount == 1)
            {
                for (int i = 0; i < permissionReader.AttributeCount; i++)
                {
                    permissionReader.MoveToAttribute(i);
                    PermissionXMLNodesAndAttributes xmlNodesAndAttributes;
                    if (Enum.TryParse(permissionReader.Name, out xmlNodesAndAttributes))
                    {
                        switch (xmlNodesAndAttributes)
                        {
                            case PermissionXMLNodesAndAttributes.ActionName:
                                actionString = permissionReader.Value;
                                break;
                        }
                    }
                }
                if (!Enum.TryParse<ServerActionsEnum>(actionString, out var action))
                {
                    return;
                }

                ServerActions.AddAction(action);
            }
        }

        /// <summary>
        /// A Rule element without attributes is skipped entirely, its RulePart children included,
        /// because the outer loop has no case for them. A missing Permission attribute leaves the
        /// level at Read. A value that fails to parse sets the level to the enum's zero value,
        /// because Enum.TryParse resets its out argument on failure.
        /// </summary>
        private void ReadRulePermission(XmlTextReader permissionReader)
        {
            if (permissionReader.HasAttributes)
            {
                PermissionLevel permission = PermissionLevel.Read;
                for (int i = 0; i < permissionReader.AttributeCount; i++)
                {
                    permissionReader.MoveToAttribute(i);
                    PermissionXMLNodesAndAttributes xmlNodesAndAttributes;
                    if (Enum.TryParse(permissionReader.Name, out xmlNodesAndAttributes))
                    {
                        switch (xmlNodesAndAttributes)
                        {
                            case PermissionXMLNodesAndAttributes.Permission:
                                Enum.TryParse(permissionReader.Value, out permission);
                                break;
                        }
                    }
                }
                PermissionRule rule = new PermissionRule(permission);
                // Moves back from the last attribute to the element itself, so IsEmptyElement is
                // read from the element and ReadRuleParts starts reading after it.
                permissionReader.MoveToElement();
                // An empty Rule has no end tag, so reading parts here would swallow the next Rule
                // element instead.
                if (!permissionReader.IsEmptyElement)
                {
                    ReadRuleParts(permissionReader, rule);
                }
                // Added even when it has no parts; such a rule matches any values in
                // GetRullPermission.
                Rules.AddRule(rule);
            }
        }

        /// <summary>
        /// Reads forward while nodes are named RulePart and stops at the first other name, normally
        /// the closing Rule tag, which the outer loop then steps past. Parts without exactly three
        /// attributes are skipped.
        /// </summary>
        private static void ReadRuleParts(XmlTextReader permissionReader, PermissionRule rule)
        {
            string name = string.Empty;
            string type = string.Empty;
            string value = string.Empty;
            while (permissionReader.Read())
            {
                permissionReader.MoveToContent();
                if (permissionReader.Name != PermissionXMLNodesAndAttributes.RulePart.ToString())
                {
                    break;
                }
                if (permissionReader.HasAttributes && permissionReader.AttributeCount == 3)
                {
                    for (int i = 0; i < permissionReader.AttributeCount; i++)
                    {
                        permissionReader.MoveToAttribute(i);
                        PermissionXMLNodesAndAttributes xmlNodesAndAttributes;
                        if (Enum.TryParse(permissionReader.Name, out xmlNodesAndAttributes))
                        {
                            switch (xmlNodesAndAttributes)
                            {
                                case PermissionXMLNodesAndAttributes.TagName:
                                    name = permissionReader.Value;
                                    break;
                                case PermissionXMLNodesAndAttributes.TagType:
                                    type = permissionReader.Value;
                                    break;
                                case PermissionXMLNodesAndAttributes.TagValue:
                                    value = permissionReader.Value;
                                    break;
                            }
                        }
                    }

                    // If either helper throws, the exception ends the whole parse in
                    // GetPermissionDataFromXMLString's catch, and the rule being built is never
                    // added.
                    var configBase = ConfigurationParametersUtils.GetConfigurationBase(name, type);
                    var configValue = ConfigurationParametersUtils.GetConfigurationValue(type, value);
                    rule.AddRulePart(new ConfigurationParameterAndValue(configBase, configValue));
                }
            }
        }

        /// <summary>
        /// Encodes the string as UTF-8 without a byte-order mark and rewinds to position 0, so the
        /// reader starts at the beginning. The StreamWriter is flushed but not disposed, because
        /// disposing it would also close the stream; the caller's using block disposes the stream.
        /// </summary>
        private Stream GenerateStreamFromString(string s)
        {
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream, new UTF8Encoding(false));
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
    }
}
