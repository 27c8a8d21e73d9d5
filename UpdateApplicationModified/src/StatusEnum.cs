/*
 * States reported by the main view model. Finished and both failure states make the main button
 * close the application.
 */
using FENROBEX.Data;
using FENROBEX.Data.Common;
using System;
using System.Windows.Forms;
using UpdateApplicationModified.Data;
using static System.Environment;

namespace UpdateApplicationModified
{
    public enum StatusEnum
    {
        Init,
        OpeningAppAsAdmin,
        SapphireIsNotFound,
        FailToUpdateClient,
        FailToUpdateServer,
        InitFinished,
        Running,
        Finished
    }
}
