/*
 * Event data carrying one fragment number, which is set in the constructor and read-only
 * afterwards.
 */
using System;

namespace FENROBEX.Mobile.Data
{
    public class AnimEventArgs : EventArgs
    {
        public int FragmnetNum { get; private set; }
        public AnimEventArgs(int fragmentNum)
        {
            FragmnetNum = fragmentNum;
        }
    }
}
