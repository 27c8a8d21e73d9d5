/*
 * A SyncValue that also carries an IsDuplicate flag, which starts false on a new value and is
 * carried over when copying another CurveSyncValue.
 */
using System.Collections.Generic;


namespace FENROBEX.Data.Synchronize
{
    public class CurveSyncValue : SyncValue
    {
        public bool IsDuplicate { get; set; }

        public CurveSyncValue(List<SyncAction> actions, double neededDuartionInSec)
            : base(actions, neededDuartionInSec)
        {
            IsDuplicate = false;
        }

        public CurveSyncValue(CurveSyncValue copyObj)
            : base(copyObj)
        {
            IsDuplicate = copyObj.IsDuplicate;
        }
    }
}
