/*
 * Holds one recalculation request's group number, its chosen configuration list and that list's
 * text form, and decides once, at construction, whether recalculation mode applies. The flag is
 * fixed by comparing the requested group with the group the file records already use.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Server.Managers.HistoryCalc
{
    public class ConfigSelectedForRecalc<T>
    {
        public bool IsReclacMode { get; private set; }

        public bool IsFetchMode { get; private set; }

        public bool IsRefetchMode { get; private set; }

        public byte RecalcGroupNum { set; get; }

        public List<T> SelectedConfigList { set; get; }

        public string SelectedConfigStr { set; get; }

        public HashSet<UInt32> VoltCurrentChSet { set; get; }

        public ConfigSelectedForRecalc(int recalcGroupNum, List<T> selectedConfigList, string selectedConfigStr, int fileRecordsGroupNum)
        {
            RecalcGroupNum = (byte)recalcGroupNum;
            SelectedConfigList = selectedConfigList;
            SelectedConfigStr = selectedConfigStr;
            SetRecalcModeFlag(fileRecordsGroupNum);
        }
        private void SetRecalcModeFlag(int fileRecordsGroupNum)
        {
            // Example: group 3 against file records group 3 gives IsReclacMode false, and 3
            // against 5 gives true. The int is cast to byte first, so in the default unchecked
            // context 259 becomes 3 before it is compared, while fileRecordsGroupNum is compared
            // uncast.
            if (RecalcGroupNum == fileRecordsGroupNum || RecalcGroupNum == 250)
            {
                IsReclacMode = false;
                return;
            }
            IsReclacMode = true;
        }

    }
}
