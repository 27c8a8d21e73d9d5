/*
 * Keeps one permission rule's level and its parts in a dictionary keyed by rule-part index. Keys
 * come from a counter that only moves forward, so removing a part leaves a gap and the remaining
 * indexes stay valid for later GetRulePart, UpdateRulePart and RemoveRulePart calls. Enumeration
 * yields only the parts, which may include nulls.
 */
using FENROBEX.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Permissions;
using System.Collections;
using System.Collections.Generic;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public class PermissionRuleItem : IEnumerable
    {
        public PermissionLevel Permission { get; set; }

        private Dictionary<int, ConfigurationParameterAndValue> _tagValues;

        /// <summary>
        /// The next key AddRulePart uses. Example: three initial parts get keys 0, 1 and 2, and the
        /// counter is 3. Removing key 1 leaves keys 0 and 2 with Count 2, and the next AddRulePart
        /// uses key 3.
        /// </summary>
        private int _nextValidRulePartIndex;

        /// <summary>
        /// A null tagValues leaves the dictionary empty and the counter at 0.
        /// </summary>
        public PermissionRuleItem(PermissionLevel permission, IEnumerable<ConfigurationParameterAndValue> tagValues = null)
        {
            Permission = permission;
            this._tagValues = new Dictionary<int, ConfigurationParameterAndValue>();
            int index = 0;
            if (tagValues != null)
            {
                foreach (ConfigurationParameterAndValue tagValue in tagValues)
                {
                    this._tagValues[index] = tagValue;
                    index++;
                }

                _nextValidRulePartIndex = index;
            }
        }

        public IEnumerable<int> GetRulePartIndexes()
        {
            return _tagValues.Keys;
        }

        public ConfigurationParameterAndValue GetRulePart(int rulePartIndex)
        {
            // An unknown index returns null, which cannot be told apart from a part added as null.
            ConfigurationParameterAndValue tagValue = null;
            _tagValues.TryGetValue(rulePartIndex, out tagValue);
            return tagValue;
        }

        /// <summary>
        /// Добавить новый партс и вернуть его индекс в правиле разрешения
        /// </summary>
        /// <param name="tagAndValue">Партс, который добавиться в правило разрешения. Если не передавать партс, его нужно будет обновить сразу же сразу после вызова через UpdateRulePart и передав там RulePatsIndex</param>
        /// <returns></returns>
        public int AddRulePart(ConfigurationParameterAndValue tagAndValue = null)
        {
            // The post-increment stores the part at the current counter value, then advances it;
            // subtracting one returns the key that was used.
            _tagValues[_nextValidRulePartIndex++] = tagAndValue;
            return _nextValidRulePartIndex - 1;
        }

        public void UpdateRulePart(int rulePartIndex, ConfigurationParameterAndValue newTagAndValue)
        {
            // Overwrites or creates the key without moving the counter.
            _tagValues[rulePartIndex] = newTagAndValue;
        }

        public void RemoveRulePart(int rulePartIndex)
        {
            // Removing an unknown index does nothing.
            _tagValues.Remove(rulePartIndex);
        }

        /// <summary>
        /// Число партсов правила разрешения
        /// </summary>
        public int Count { get { return _tagValues.Count; } }

        public IEnumerator GetEnumerator()
        {
            return _tagValues.Values.GetEnumerator();
        }
    }
}
