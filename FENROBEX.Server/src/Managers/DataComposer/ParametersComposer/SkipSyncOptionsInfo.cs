/*
 * Collects, for each time stamp, the indexes to skip during sync, and tracks whether every added
 * option reported a next option. Add merges index lists for repeated times and keeps duplicates.
 * IsExistsNextOption starts true and stays false for good once any call passes false.
 */
using System.Collections.Generic;

namespace FENROBEX.Server.Managers.DataComposer.ParametersComposer {
    public class SkipSyncOptionsInfo {
        public Dictionary<long, List<int>> TimeToSkipIndexList { get; set; }
        public bool IsExistsNextOption { get; set; }
        public long StartTime { get; private set; }

        public SkipSyncOptionsInfo() {
            TimeToSkipIndexList = new Dictionary<long, List<int>>();
            IsExistsNextOption = true;
        }

        public void Add(long time, List<int> skipIndexes, bool isExistsNext) {
            IsExistsNextOption &= isExistsNext;
            List<int> indexList;
            if (!TimeToSkipIndexList.TryGetValue(time, out indexList)) {
                indexList = new List<int>();
                TimeToSkipIndexList[time] = indexList;
            }
            indexList.AddRange(skipIndexes);
        }
    }
}
