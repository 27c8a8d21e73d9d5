/*
 * Keeps the permitted server actions and an optional query period, both of which Permission writes
 * to and reads from XML. AddAction appends without checking for repeats, so parsing can store an
 * action twice. SetActionPermission adds an action only when it is absent and removes one
 * occurrence when disabling.
 */
using FENROBEX.Data.Permissions.Enums;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Permissions
{
    public class ServerActionsContainer : IEnumerable<ServerActionsEnum>
    {
        private List<ServerActionsEnum> _permittedActions;

        public int Count { get { return _permittedActions.Count; } }

        /// <summary>
        /// Null means no period is set; it is written as an empty QueryPeriod attribute.
        /// </summary>
        public double? QueryPeriod { get; set; }

        public ServerActionsContainer()
        {
            _permittedActions = new List<ServerActionsEnum>();
        }

        public void AddAction(ServerActionsEnum permittedAction)
        {
            _permittedActions.Add(permittedAction);
        }

        public bool IsActionExists(ServerActionsEnum serverAction)
        {
            return _permittedActions.Contains(serverAction);
        }

        /// <summary>
        /// Enabling never creates a repeat; disabling removes the first matching entry only, and
        /// does nothing when the action is absent.
        /// </summary>
        public void SetActionPermission(ServerActionsEnum serverAction, bool isActionPermitted)
        {
            if (isActionPermitted)
            {
                if (!_permittedActions.Contains(serverAction))
                {
                    _permittedActions.Add(serverAction);
                }
            }
            else
            {
                if (_permittedActions.Contains(serverAction))
                {
                    _permittedActions.Remove(serverAction);
                }
            }
        }

        public IEnumerator GetEnumerator()
        {
            return _permittedActions.GetEnumerator();
        }

        IEnumerator<ServerActionsEnum> IEnumerable<ServerActionsEnum>.GetEnumerator()
        {
            return _permittedActions.GetEnumerator();
        }
    }
}
