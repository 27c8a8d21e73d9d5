/*
 * Names of notification entries. With no access modifier, the enum is internal to its assembly.
 */
using System;

namespace FENROBEX.Data.Tasks.ExportDataTask
{
    enum NotifiacationXML
    {
        Notifications,
        Email,
        SMS,
        Single,
        Schedule,
        EventBase,
        Message,
        Line
    }
}
