/*
 * Shows the outcome of applying server settings on the configuration form, one label per setting.
 * The apply results arrive as collections of ServerParameter values: successes go through
 * SetFielApplied with a field name and a label, and failures go through SetLabelStatus with
 * LabelStatus.Error. The single-result and multi-result handlers share the same mapping; the
 * multi-result handler walks lists grouped under string keys. Both handlers process every success
 * before any error. A label shared by several parameters therefore ends with the error call when
 * any one of them failed. OnUIApplyCompleted then raises follow-up notifications from the form's
 * security and password state and restores the cursor.
 */
using System.Collections.Generic;
using DevExpress.XtraEditors;
using FENROBEX.Server.Common;
using System.Windows.Forms;
using FENROBEX.Server.Common.Server;
using FENROBEX.Client.Winform.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList;

namespace FENROBEX.Client.Winform.UIElements.Server
{
    public partial class ucServerConfig : ucComponentConfigBase
    {
        /// <summary>
        /// Runs over two flat lists of boxed ServerParameter values, first AppliedOk and then
        /// Errors. The order matters: a label reached from both lists gets SetLabelStatus(Error)
        /// last. For example, AppliedOk = [Reindex] and Errors = [ReindexInterval] both touch
        /// lblReindex, and the error call comes second. Empty lists do nothing, and a parameter
        /// missing from a switch is skipped with no effect on any label.
        /// </summary>
        protected override void OnUIUpdateApplyResults(List<object> AppliedOk, List<object> Errors)
        {
            

            // Each entry is unboxed to ServerParameter. An entry that is neither a boxed
            // ServerParameter nor its underlying integral type throws InvalidCastException, and a
            // null entry throws NullReferenceException, which stops the rest of the loop.
            foreach (object Succeeded in AppliedOk)
            {
                var item = (ServerParameter)Succeeded;
                // The switch has no default branch, so a value not listed here leaves every label
                // unchanged.
                switch (item)
                {
                    // The first argument is the field name handed to SetFielApplied and the second
                    // is the label that shows that field's state; the two are chosen per case and
                    // do not always match the enum name.
                    case ServerParameter.VirtualName:
                        this.SetFielApplied("VirtualName", lblVirtualName);
                        break;
                    case ServerParameter.ComponentsFolder:
                        this.SetFielApplied("ComponentsFolder", lblComponentsFolder);
                        break;
                    case ServerParameter.EnableDatabaseMaintenance:
                        this.SetFielApplied("EnableDatabaseMaintenance", lblEnableDatabaseMaintenance);
                        break;
                    // Reindex and ReindexInterval both mark lblReindex. This case passes "Reindex"
                    // while the interval case below passes "ReindexInterval", so SetFielApplied
                    // receives different names for the same label.
                    case ServerParameter.Reindex:
                        this.SetFielApplied("Reindex", lblReindex);
                        break;
                    case ServerParameter.ShrinkDatabase:
                        this.SetFielApplied("ShrinkDatabase", lblShrinkDatabase);
                        break;
                    case ServerParameter.ShrinkLog:
                        this.SetFielApplied("ShrinkLog", lblShrinkLog);
                        break;
                    case ServerParameter.TruncateLog:
                        this.SetFielApplied("TruncateLog", lblTruncateLog);
                        break;
                    // The interval setting has no label of its own and reports through the label
                    // of the option it belongs to.
                    case ServerParameter.ReindexInterval:
                        this.SetFielApplied("ReindexInterval", lblReindex);
                        break;
                    case ServerParameter.ShrinkDatabaseInterval:
                        this.SetFielApplied("ShrinkDatabaseInterval", lblShrinkDatabase);
                        break;
                    // Unlike the Reindex and ShrinkDatabase intervals, this case passes the base
                    // field name "ShrinkLog", so the call matches the ShrinkLog case exactly.
                    case ServerParameter.ShrinkLogInterval:
                        this.SetFielApplied("ShrinkLog", lblShrinkLog);
                        break;
                    case ServerParameter.TruncateLogInterval:
                        this.SetFielApplied("TruncateLog", lblTruncateLog);
                        break;
                    // EnableShrinkLogger and EnableShrinkLoggerInterval make the same call, so
                    // either success leaves lblEnableShrinkLogger in the same applied state.
                    case ServerParameter.EnableShrinkLogger:
                        this.SetFielApplied("EnableShrinkLogger", lblEnableShrinkLogger);
                        break;
                    case ServerParameter.EnableShrinkLoggerInterval:
                        this.SetFielApplied("EnableShrinkLogger", lblEnableShrinkLogger);
                        break;
                    // The parameter named ShrinkLoggerRowsNo is reported under the field name
                    // "ShrinkLoggerByRows" and its matching label, as is its interval variant
                    // further down.
                    case ServerParameter.ShrinkLoggerRowsNo:
                        this.SetFielApplied("ShrinkLoggerByRows", lblShrinkLoggerByRows);
                        break;
                    case ServerParameter.ShrinkLoggerByTime:     
                        this.SetFielApplied("ShrinkLoggerByTime", lblShrinkLoggerByTime);
                        break;
                    case ServerParameter.ShrinkLoggerRowsNoInterval:
                        this.SetFielApplied("ShrinkLoggerByRows", lblShrinkLoggerByRows);
                        break;
                    case ServerParameter.ShrinkLoggerByTimeInterval:        
                        this.SetFielApplied("ShrinkLoggerByTime", lblShrinkLoggerByTime);
                        break;
                    // RemoveNullRows is shown on the label named lblRemoteNullRows; the label name
                    // is used as it stands.
                    case ServerParameter.RemoveNullRows:               
                        this.SetFielApplied("RemoveNullRows", lblRemoteNullRows);
                        break;

                    //Email del satélite
                    case ServerParameter.SMTPGateway:
                        // Email settings follow; each maps to one label, and the sender address
                        // parameter uses lblDefaultSenderEmail.
                        this.SetFielApplied("SMTPGateway", lblSMTPGateway);
                        break;
                    case ServerParameter.DefaultServerEmail:
                        this.SetFielApplied("DefaultServerEmail", lblDefaultSenderEmail);
                        break;
                    case ServerParameter.AllowEmailAttachments:
                        this.SetFielApplied("AllowEmailAttachments", lblAllowAttachments);
                        break;
                    // Credential and proxy parameters each have their own label, including
                    // separate labels for the proxy's user name and password.
                    case ServerParameter.Username:
                        this.SetFielApplied("Username", lblUsername);
                        break;
                    case ServerParameter.Password:
                        this.SetFielApplied("Password", lblPassword);
                        break;
                    case ServerParameter.ProxyAddress:
                        this.SetFielApplied("ProxyAddress", lblProxy);
                        break;
                    case ServerParameter.ProxyUsername:
                        this.SetFielApplied("ProxyUsername", lblProxyUsername);
                        break;
                    case ServerParameter.ProxyPassword:
                        this.SetFielApplied("ProxyPassword", lblProxyPassword);
                        break;
                    case ServerParameter.EnableProxySettings:
                        this.SetFielApplied("EnableProxySettings", lblEnableProxySettings);
                        break;

                    //SMS del satélite
                    case ServerParameter.COMPort:
                        // COMPort reports on lblPorts, and the remaining serial settings each use
                        // the label of the same name.
                        this.SetFielApplied("COMPort", lblPorts);
                        break;
                    case ServerParameter.BaudRate:
                        this.SetFielApplied("BaudRate", lblBaudRate);
                        break;
                    case ServerParameter.DataBits:
                        this.SetFielApplied("DataBits", lblDataBits);
                        break;
                    case ServerParameter.Parity:
                        this.SetFielApplied("Parity", lblParity);
                        break;
                    case ServerParameter.StopBits:
                        this.SetFielApplied("StopBits", lblStopBits);
                        break;
                    case ServerParameter.FlowControl:
                        this.SetFielApplied("FlowControl", lblFlowControl);
                        break;
                    // The enum member has an underscore but the field name passed is
                    // "SMSSendReattempts", so any lookup by that name has to use the form without
                    // the underscore.
                    case ServerParameter.SMS_SendReattempts:
                        this.SetFielApplied("SMSSendReattempts", lblSMSSendReattempts);
                        break;

                    //Seguridad del satélite
                    case ServerParameter.EnableSecurity:
                        // Security settings follow; the bind type has no label of its own and is
                        // shown on one of two labels.
                        this.SetFielApplied("EnableSecurity", lblEnableSecurity);
                        break;
                    case ServerParameter.Remote:
                        this.SetFielApplied("Remote", lblRemote);
                        break;
                    // The label is chosen from the security control's current value at the moment
                    // the results arrive, not at the moment of applying. The cast requires
                    // EditValue to be a string or null; a null value fails the comparison and
                    // falls to the Remote branch.
                    case ServerParameter.BindType:
                        // The comparison is ordinal and case-sensitive. Only the exact text
                        // "local" selects lblLocal; any other value, such as "Local", marks
                        // lblRemote.
                        if ((string)rgSecurity.EditValue == "local")
                            this.SetFielApplied("Local", lblLocal);
                        else
                            this.SetFielApplied("Remote", lblRemote);
                        break;
                    // The local and remote admin passwords report on separate labels, so a failure
                    // on one leaves the other's label untouched.
                    case ServerParameter.AdminPassword:
                        this.SetFielApplied("AdminPassword", lblAdminPassword);
                        break;
                    case ServerParameter.RemoteAdminPassword:
                        this.SetFielApplied("RemoteAdminPassword", lblRemoteServerAdminPassword);
                        break;
                    case ServerParameter.EnablePasswordSecurity:
                        this.SetFielApplied("EnablePasswordSecurity", lblEnableSecurityPassword);
                        break;    
                };
            }

            // The foreach casts each element of the object list to ServerParameter, so a null or
            // other-typed entry throws here just as in the success loop.
            foreach (ServerParameter Errored in Errors)
            {
                ServerParameter item = Errored;
                // This switch mirrors the success switch label for label, so a failure is shown on
                // the same label that would have shown success.
                switch (item)
                {
                    
                    case ServerParameter.VirtualName:
                        this.SetLabelStatus(lblVirtualName, LabelStatus.Error);
                        break;
                    case ServerParameter.ComponentsFolder:
                        this.SetLabelStatus(lblComponentsFolder, LabelStatus.Error);
                        break;
                    case ServerParameter.EnableDatabaseMaintenance:
                        this.SetLabelStatus(lblEnableDatabaseMaintenance, LabelStatus.Error);
                        break;
                    case ServerParameter.Reindex:
                        this.SetLabelStatus(lblReindex, LabelStatus.Error);
                        break;
                    case ServerParameter.ShrinkDatabase:
                        this.SetLabelStatus(lblShrinkDatabase, LabelStatus.Error);
                        break;
                    case ServerParameter.ShrinkLog:
                        this.SetLabelStatus(lblShrinkLog, LabelStatus.Error);
                        break;
                    case ServerParameter.TruncateLog:
                        this.SetLabelStatus(lblTruncateLog, LabelStatus.Error);
                        break;
                    // The interval parameters fail onto their base option's label. This overwrites
                    // an applied mark left there by the base option in the loop above.
                    case ServerParameter.ReindexInterval:
                        this.SetLabelStatus(lblReindex, LabelStatus.Error);
                        break;
                    case ServerParameter.ShrinkDatabaseInterval:
                        this.SetLabelStatus(lblShrinkDatabase, LabelStatus.Error);
                        break;
                    case ServerParameter.ShrinkLogInterval:
                        this.SetLabelStatus(lblShrinkLog, LabelStatus.Error);
                        break;
                    case ServerParameter.TruncateLogInterval:
                        this.SetLabelStatus(lblTruncateLog, LabelStatus.Error);
                        break;
                    case ServerParameter.EnableShrinkLogger:
                        this.SetLabelStatus(lblEnableShrinkLogger, LabelStatus.Error);
                        break;
                    // Both the enable flag and its interval report failure on
                    // lblEnableShrinkLogger.
                    case ServerParameter.EnableShrinkLoggerInterval:
                        this.SetLabelStatus(lblEnableShrinkLogger, LabelStatus.Error);
                        break;
                    case ServerParameter.ShrinkLoggerRowsNo:
                        this.SetLabelStatus(lblShrinkLoggerByRows, LabelStatus.Error);
                        break;
                    case ServerParameter.ShrinkLoggerByTime:
                        this.SetLabelStatus(lblShrinkLoggerByTime, LabelStatus.Error);
                        break;
                    case ServerParameter.ShrinkLoggerRowsNoInterval:
                        this.SetLabelStatus(lblShrinkLoggerByRows, LabelStatus.Error);
                        break;
                    case ServerParameter.ShrinkLoggerByTimeInterval:
                        this.SetLabelStatus(lblShrinkLoggerByTime, LabelStatus.Error);
                        break;
                    // The label is the same one used by the RemoveNullRows success case.
                    case ServerParameter.RemoveNullRows:
                        this.SetLabelStatus(lblRemoteNullRows, LabelStatus.Error);
                        break;

                    //Email del satélite
                    case ServerParameter.SMTPGateway:
                        // Email failures reuse the success labels; for example, a failed
                        // DefaultServerEmail marks lblDefaultSenderEmail.
                        this.SetLabelStatus(lblSMTPGateway, LabelStatus.Error);
                        break;
                    case ServerParameter.DefaultServerEmail:
                        this.SetLabelStatus(lblDefaultSenderEmail, LabelStatus.Error);
                        break;
                    case ServerParameter.AllowEmailAttachments:
                        this.SetLabelStatus(lblAllowAttachments, LabelStatus.Error);
                        break;
                    case ServerParameter.Username:
                        this.SetLabelStatus(lblUsername, LabelStatus.Error);
                        break;
                    case ServerParameter.Password:
                        this.SetLabelStatus(lblPassword, LabelStatus.Error);
                        break;
                    case ServerParameter.ProxyAddress:
                        this.SetLabelStatus(lblProxy, LabelStatus.Error);
                        break;
                    case ServerParameter.ProxyUsername:
                        this.SetLabelStatus(lblProxyUsername, LabelStatus.Error);
                        break;
                    case ServerParameter.ProxyPassword:
                        this.SetLabelStatus(lblProxyPassword, LabelStatus.Error);
                        break;
                    case ServerParameter.EnableProxySettings:
                        this.SetLabelStatus(lblEnableProxySettings, LabelStatus.Error);
                        break;

                    //SMS del satélite
                    case ServerParameter.COMPort:
                        // A serial port failure marks lblPorts, the same label the success path
                        // uses for COMPort.
                        this.SetLabelStatus(lblPorts, LabelStatus.Error);
                        break;
                    case ServerParameter.BaudRate:
                        this.SetLabelStatus(lblBaudRate, LabelStatus.Error);
                        break;
                    case ServerParameter.DataBits:
                        this.SetLabelStatus(lblDataBits, LabelStatus.Error);
                        break;
                    case ServerParameter.Parity:
                        this.SetLabelStatus(lblParity, LabelStatus.Error);
                        break;
                    case ServerParameter.StopBits:
                        this.SetLabelStatus(lblStopBits, LabelStatus.Error);
                        break;
                    case ServerParameter.FlowControl:
                        this.SetLabelStatus(lblFlowControl, LabelStatus.Error);
                        break;
                    case ServerParameter.SMS_SendReattempts:
                        this.SetLabelStatus(lblSMSSendReattempts, LabelStatus.Error);
                        break;

                    //Seguridad del satélite
                    case ServerParameter.EnableSecurity:
                        // Security failures follow the same label choices as the success path.
                        this.SetLabelStatus(lblEnableSecurity, LabelStatus.Error);
                        break;
                    case ServerParameter.Remote:
                        this.SetLabelStatus(lblRemote, LabelStatus.Error);
                        break;
                    // As on the success path, the current security value decides the label. An
                    // exact "local" marks lblLocal, and anything else, including null, marks
                    // lblRemote.
                    case ServerParameter.BindType:
                        if ((string)rgSecurity.EditValue == "local")
                            this.SetLabelStatus(lblLocal, LabelStatus.Error);
                        else
                            this.SetLabelStatus(lblRemote, LabelStatus.Error);
                        break;
                    case ServerParameter.AdminPassword:
                        this.SetLabelStatus(lblAdminPassword, LabelStatus.Error);
                        break;
                    // The remote admin password fails onto lblRemoteServerAdminPassword, separate
                    // from the local admin password label.
                    case ServerParameter.RemoteAdminPassword:
                        this.SetLabelStatus(lblRemoteServerAdminPassword, LabelStatus.Error);
                        break;
                    case ServerParameter.EnablePasswordSecurity:
                        this.SetLabelStatus(lblEnableSecurityPassword, LabelStatus.Error);
                        break;    
                }
            }
           
        }

        /// <summary>
        /// Handles results grouped under string keys. The keys are never read; only each list of
        /// parameters is used. Every success list across all keys is handled before any error list,
        /// so as with the single-result handler, an error for a label wins over a success.
        /// Dictionary enumeration order is not defined, but that order does not change the final
        /// label state.
        /// </summary>
        protected override void OnUIUpdateMultiApplyResults(Dictionary<string, List<object>> AppliedOk, Dictionary<string, List<object>> Errors)
        {
            foreach (KeyValuePair<string, List<object>> succeededFiles in AppliedOk)
            {
                // Each item is unboxed the same way as in the single-result handler, with the same
                // exceptions for null or other-typed entries.
                foreach (var Succeeded in succeededFiles.Value)
                {
                    var item = (ServerParameter)Succeeded;
                    // The mapping matches the single-result handler with one difference: there is
                    // no BindType case, and the Remote case chooses between lblLocal and lblRemote
                    // from the security control.
                    switch (item)
                    {
                        case ServerParameter.VirtualName:
                            this.SetFielApplied("VirtualName", lblVirtualName);
                            break;
                        case ServerParameter.ComponentsFolder:
                            this.SetFielApplied("ComponentsFolder", lblComponentsFolder);
                            break;
                        case ServerParameter.EnableDatabaseMaintenance:
                            this.SetFielApplied("EnableDatabaseMaintenance", lblEnableDatabaseMaintenance);
                            break;
                        case ServerParameter.Reindex:
                            this.SetFielApplied("Reindex", lblReindex);
                            break;
                        case ServerParameter.ShrinkDatabase:
                            this.SetFielApplied("ShrinkDatabase", lblShrinkDatabase);
                            break;
                        case ServerParameter.ShrinkLog:
                            this.SetFielApplied("ShrinkLog", lblShrinkLog);
                            break;
                        case ServerParameter.TruncateLog:
                            this.SetFielApplied("TruncateLog", lblTruncateLog);
                            break;
                        // Here too the interval passes its own name, "ReindexInterval", while the
                        // ShrinkLog and TruncateLog intervals pass their base names.
                        case ServerParameter.ReindexInterval:
                            this.SetFielApplied("ReindexInterval", lblReindex);
                            break;
                        case ServerParameter.ShrinkDatabaseInterval:
                            this.SetFielApplied("ShrinkDatabaseInterval", lblShrinkDatabase);
                            break;
                        case ServerParameter.ShrinkLogInterval:
                            this.SetFielApplied("ShrinkLog", lblShrinkLog);
                            break;
                        case ServerParameter.TruncateLogInterval:
                            this.SetFielApplied("TruncateLog", lblTruncateLog);
                            break;
                        case ServerParameter.EnableShrinkLogger:
                            this.SetFielApplied("EnableShrinkLogger", lblEnableShrinkLogger);
                            break;
                        case ServerParameter.EnableShrinkLoggerInterval:
                            this.SetFielApplied("EnableShrinkLogger", lblEnableShrinkLogger);
                            break;
                        // The parameter is reported under the "ShrinkLoggerByRows" field name, as
                        // in the single-result handler.
                        case ServerParameter.ShrinkLoggerRowsNo:
                            this.SetFielApplied("ShrinkLoggerByRows", lblShrinkLoggerByRows);
                            break;
                        case ServerParameter.ShrinkLoggerByTime:
                            this.SetFielApplied("ShrinkLoggerByTime", lblShrinkLoggerByTime);
                            break;
                        case ServerParameter.ShrinkLoggerRowsNoInterval:
                            this.SetFielApplied("ShrinkLoggerByRows", lblShrinkLoggerByRows);
                            break;
                        case ServerParameter.ShrinkLoggerByTimeInterval:
                            this.SetFielApplied("ShrinkLoggerByTime", lblShrinkLoggerByTime);
                            break;
                        case ServerParameter.RemoveNullRows:
                            this.SetFielApplied("RemoveNullRows", lblRemoteNullRows);
                            break;

                        //Email del satélite
                        case ServerParameter.SMTPGateway:
                            this.SetFielApplied("SMTPGateway", lblSMTPGateway);
                            break;
                        case ServerParameter.DefaultServerEmail:
                            this.SetFielApplied("DefaultServerEmail", lblDefaultSenderEmail);
                            break;
                        case ServerParameter.AllowEmailAttachments:
                            this.SetFielApplied("AllowEmailAttachments", lblAllowAttachments);
                            break;
                        case ServerParameter.Username:
                            this.SetFielApplied("Username", lblUsername);
                            break;
                        case ServerParameter.Password:
                            this.SetFielApplied("Password", lblPassword);
                            break;
                        case ServerParameter.ProxyAddress:
                            this.SetFielApplied("ProxyAddress", lblProxy);
                            break;
                        case ServerParameter.ProxyUsername:
                            this.SetFielApplied("ProxyUsername", lblProxyUsername);
                            break;
                        case ServerParameter.ProxyPassword:
                            this.SetFielApplied("ProxyPassword", lblProxyPassword);
                            break;
                        case ServerParameter.EnableProxySettings:
                            this.SetFielApplied("EnableProxySettings", lblEnableProxySettings);
                            break;

                        //SMS del satélite
                        case ServerParameter.COMPort:
                            // The serial port setting reports on lblPorts here as well.
                            this.SetFielApplied("COMPort", lblPorts);
                            break;
                        case ServerParameter.BaudRate:
                            this.SetFielApplied("BaudRate", lblBaudRate);
                            break;
                        case ServerParameter.DataBits:
                            this.SetFielApplied("DataBits", lblDataBits);
                            break;
                        case ServerParameter.Parity:
                            this.SetFielApplied("Parity", lblParity);
                            break;
                        case ServerParameter.StopBits:
                            this.SetFielApplied("StopBits", lblStopBits);
                            break;
                        case ServerParameter.FlowControl:
                            this.SetFielApplied("FlowControl", lblFlowControl);
                            break;
                        // The field name drops the enum member's underscore, matching the
                        // single-result handler.
                        case ServerParameter.SMS_SendReattempts:
                            this.SetFielApplied("SMSSendReattempts", lblSMSSendReattempts);
                            break;

                        //Seguridad del satélite
                        case ServerParameter.EnableSecurity:
                            this.SetFielApplied("EnableSecurity", lblEnableSecurity);
                            break;
                        // In this handler a successful Remote parameter can mark lblLocal. The
                        // choice depends on whether the security control currently holds exactly
                        // the string "local"; a BindType value has no case here and changes no
                        // label.
                        case ServerParameter.Remote:
                            if ((string)rgSecurity.EditValue == "local")
                                this.SetFielApplied("Local", lblLocal);
                            else
                                this.SetFielApplied("Remote", lblRemote);
                            break;
                        case ServerParameter.AdminPassword:
                            this.SetFielApplied("AdminPassword", lblAdminPassword);
                            break;
                        case ServerParameter.RemoteAdminPassword:
                            this.SetFielApplied("RemoteAdminPassword", lblRemoteServerAdminPassword);
                            break;
                        case ServerParameter.EnablePasswordSecurity:
                            this.SetFielApplied("EnablePasswordSecurity", lblEnableSecurityPassword);
                            break;
                    }
                    ;
                }
            }

            // Failures are handled after all successes, so a failed parameter from any key
            // overrides an applied mark on a shared label.
            foreach (KeyValuePair<string, List<object>> erroredFiles in Errors)
            {
                // The explicit loop type casts each element; the same null and type rules apply as
                // in the other loops.
                foreach (ServerParameter Error in erroredFiles.Value)
                {
                    // This switch has the same label choices as the error switch in the
                    // single-result handler, except that Remote, not BindType, carries the
                    // local-or-remote branch.
                    switch (Error)
                    {
                        case ServerParameter.VirtualName:
                            this.SetLabelStatus(lblVirtualName, LabelStatus.Error);
                            break;
                        case ServerParameter.ComponentsFolder:
                            this.SetLabelStatus(lblComponentsFolder, LabelStatus.Error);
                            break;
                        case ServerParameter.EnableDatabaseMaintenance:
                            this.SetLabelStatus(lblEnableDatabaseMaintenance, LabelStatus.Error);
                            break;
                        case ServerParameter.Reindex:
                            this.SetLabelStatus(lblReindex, LabelStatus.Error);
                            break;
                        case ServerParameter.ShrinkDatabase:
                            this.SetLabelStatus(lblShrinkDatabase, LabelStatus.Error);
                            break;
                        case ServerParameter.ShrinkLog:
                            this.SetLabelStatus(lblShrinkLog, LabelStatus.Error);
                            break;
                        case ServerParameter.TruncateLog:
                            this.SetLabelStatus(lblTruncateLog, LabelStatus.Error);
                            break;
                        // The interval failure marks the base option's label, as in the
                        // single-result handler.
                        case ServerParameter.ReindexInterval:
                            this.SetLabelStatus(lblReindex, LabelStatus.Error);
                            break;
                        case ServerParameter.ShrinkDatabaseInterval:
                            this.SetLabelStatus(lblShrinkDatabase, LabelStatus.Error);
                            break;
                        case ServerParameter.ShrinkLogInterval:
                            this.SetLabelStatus(lblShrinkLog, LabelStatus.Error);
                            break;
                        case ServerParameter.TruncateLogInterval:
                            this.SetLabelStatus(lblTruncateLog, LabelStatus.Error);
                            break;
                        case ServerParameter.EnableShrinkLogger:
                            this.SetLabelStatus(lblEnableShrinkLogger, LabelStatus.Error);
                            break;
                        case ServerParameter.EnableShrinkLoggerInterval:
                            this.SetLabelStatus(lblEnableShrinkLogger, LabelStatus.Error);
                            break;
                        case ServerParameter.ShrinkLoggerRowsNo:
                            this.SetLabelStatus(lblShrinkLoggerByRows, LabelStatus.Error);
                            break;
                        case ServerParameter.ShrinkLoggerByTime:
                            this.SetLabelStatus(lblShrinkLoggerByTime, LabelStatus.Error);
                            break;
                        case ServerParameter.ShrinkLoggerRowsNoInterval:
                            this.SetLabelStatus(lblShrinkLoggerByRows, LabelStatus.Error);
                            break;
                        case ServerParameter.ShrinkLoggerByTimeInterval:
                            this.SetLabelStatus(lblShrinkLoggerByTime, LabelStatus.Error);
                            break;
                        case ServerParameter.RemoveNullRows:
                            this.SetLabelStatus(lblRemoteNullRows, LabelStatus.Error);
                            break;

                        //Email del satélite
                        case ServerParameter.SMTPGateway:
                            this.SetLabelStatus(lblSMTPGateway, LabelStatus.Error);
                            break;
                        case ServerParameter.DefaultServerEmail:
                            this.SetLabelStatus(lblDefaultSenderEmail, LabelStatus.Error);
                            break;
                        case ServerParameter.AllowEmailAttachments:
                            this.SetLabelStatus(lblAllowAttachments, LabelStatus.Error);
                            break;
                        case ServerParameter.Username:
                            this.SetLabelStatus(lblUsername, LabelStatus.Error);
                            break;
                        case ServerParameter.Password:
                            this.SetLabelStatus(lblPassword, LabelStatus.Error);
                            break;
                        case ServerParameter.ProxyAddress:
                            this.SetLabelStatus(lblProxy, LabelStatus.Error);
                            break;
                        case ServerParameter.ProxyUsername:
                            this.SetLabelStatus(lblProxyUsername, LabelStatus.Error);
                            break;
                        case ServerParameter.ProxyPassword:
                            this.SetLabelStatus(lblProxyPassword, LabelStatus.Error);
                            break;
                        case ServerParameter.EnableProxySettings:
                            this.SetLabelStatus(lblEnableProxySettings, LabelStatus.Error);
                            break;

                        //SMS del satélite
                        case ServerParameter.COMPort:
                            this.SetLabelStatus(lblPorts, LabelStatus.Error);
                            break;
                        case ServerParameter.BaudRate:
                            this.SetLabelStatus(lblBaudRate, LabelStatus.Error);
                            break;
                        case ServerParameter.DataBits:
                            this.SetLabelStatus(lblDataBits, LabelStatus.Error);
                            break;
                        case ServerParameter.Parity:
                            this.SetLabelStatus(lblParity, LabelStatus.Error);
                            break;
                        case ServerParameter.StopBits:
                            this.SetLabelStatus(lblStopBits, LabelStatus.Error);
                            break;
                        case ServerParameter.FlowControl:
                            this.SetLabelStatus(lblFlowControl, LabelStatus.Error);
                            break;
                        case ServerParameter.SMS_SendReattempts:
                            this.SetLabelStatus(lblSMSSendReattempts, LabelStatus.Error);
                            break;

                        //Seguridad del satélite
                        case ServerParameter.EnableSecurity:
                            this.SetLabelStatus(lblEnableSecurity, LabelStatus.Error);
                            break;
                        // The label follows the security control's value at this moment: an exact
                        // "local" marks lblLocal, and any other value or null marks lblRemote.
                        case ServerParameter.Remote:
                            if ((string)rgSecurity.EditValue == "local")
                                this.SetLabelStatus(lblLocal, LabelStatus.Error);
                            else
                                this.SetLabelStatus(lblRemote, LabelStatus.Error);
                            break;
                        case ServerParameter.AdminPassword:
                            this.SetLabelStatus(lblAdminPassword, LabelStatus.Error);
                            break;
                        case ServerParameter.RemoteAdminPassword:
                            this.SetLabelStatus(lblRemoteServerAdminPassword, LabelStatus.Error);
                            break;
                        // This is the last mapped case; any later enum value falls through with no
                        // label change.
                        case ServerParameter.EnablePasswordSecurity:
                            this.SetLabelStatus(lblEnableSecurityPassword, LabelStatus.Error);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs after applying has finished, with the base handling first and then up to three
        /// notifications, each guarded by form state. The guards are independent, so one completion
        /// can raise all three.
        /// </summary>
        protected override void OnUIApplyCompleted()
        {
            base.OnUIApplyCompleted();
            // Fires only when _AdminPasswordChanged compares equal to true, so other listeners
            // learn of the new admin password for _Server.
            if (_AdminPasswordChanged == true)
                NotifyAdminPasswordChanged(_Server);
            // Passes the checkbox state and _ChangeBinding along with the server. This is guarded
            // by _IsSecurityOn, not by the checkbox, so a cleared checkbox is still reported when
            // _IsSecurityOn is true.
            if (_IsSecurityOn)
                NotifySecurityOptionModified(_Server, chkEnableSecurity.Checked, _ChangeBinding);
            // This check runs after the two notifications above. With security enabled, the close
            // request for _Server is sent last, once password and security changes have been
            // announced.
            if (chkEnableSecurity.Checked == true)
                NotifyCloseConfiguration(_Server);
            // Sets the pointer back to the default as the final step, after all notifications have
            // run.
            Cursor.Current = Cursors.Default;
        }

        #region Functions





        /// <summary>
        /// Compares a password with its repeated entry using string equality, which is ordinal and
        /// case-sensitive. Two nulls count as a match, while null and "" do not; for example, "Abc"
        /// and "abc" give false.
        /// </summary>
        private bool VerifyAdminPassword(string mainPassword, string copyPassword)
        {
            return (mainPassword == copyPassword);
        }


        #endregion
    }
}
