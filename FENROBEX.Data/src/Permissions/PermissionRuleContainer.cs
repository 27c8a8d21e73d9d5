/*
 * Holds permission rules in insertion order, which Permission.GetRullPermission relies on to pick
 * the first matching rule. Duplicate rules are allowed. RemoveTags prunes conditions across all
 * rules and deletes rules left with none.
 */
using FENROBEX.Data.Configurations;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Permissions
{
    public class PermissionRuleContainer : IEnumerable<PermissionRule>
    {
        private List<PermissionRule> _rules;

        public int Count { get { return _rules.Count; } }

        public PermissionRuleContainer()
        {
            _rules = new List<PermissionRule>();
        }

        public void AddRule(PermissionRule rule)
        {
            _rules.Add(rule);
        }

        /// <summary>
        /// Collects the condition sets of rules with exactly this level, in stored order; returns
        /// an empty list when none have it.
        /// </summary>
        public List<ConfigurationParameterAndValueContainer> GetRulsOfPermission(PermissionLevel permission)
        {
            List<ConfigurationParameterAndValueContainer> rules = new List<ConfigurationParameterAndValueContainer>();
            foreach (var rule in _rules)
            {
                if (rule.Permission == permission)
                {
                    rules.Add(rule.GetTagValues());
                }
            }
            return rules;
        }

        /// <summary>
        /// Removes each given parameter from every rule, then deletes rules left without parts.
        /// Example: rules {A, B} and {A}, removing A, leave one rule {B}. Rules that were already
        /// empty before the call are deleted too.
        /// </summary>
        public void RemoveTags(IEnumerable<ConfigurationParameterBase> tagsToRemove)
        {
            List<PermissionRule> rulesToRemove = new List<PermissionRule>();

            foreach (var rule in _rules)
            {
                foreach (var tagToRemove in tagsToRemove)
                {
                    rule.RemoveRulePart(tagToRemove);
                }

                if (rule.IsEmpty)
                {
                    // Collected first and removed after the loop, because removing from _rules
                    // while enumerating it would throw.
                    rulesToRemove.Add(rule);
                }
            }
            _rules.RemoveAll(r => rulesToRemove.Contains(r));
        }

        public bool IsEmpty { get { return _rules.Count == 0; } }

        public IEnumerator GetEnumerator()
        {
            return _rules.GetEnumerator();
        }

        IEnumerator<PermissionRule> IEnumerable<PermissionRule>.GetEnumerator()
        {
            return _rules.GetEnumerator();
        }
    }
}
