/*
 * Carries a progress percentage and a message in public fields, which the constructor sets without
 * any range check.
 */
using System;

namespace FENROBEX.Common
{
    public class ProgressEventArgs : EventArgs
    {
        public int Percentage;

        public string Message;

        public ProgressEventArgs(int percentage, string message)
        {
            Percentage = percentage;
            Message = message;
        }
    }


}
