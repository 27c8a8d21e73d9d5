/*
 * Wraps a relay command with a toolbar button kind and a tooltip: the execute and can-execute
 * delegates go to the RelayCommand base, Type is fixed at construction, and ToolTip prefers the
 * tooltip given to the constructor, otherwise building a translation key from Type.
 */
using System;
using FENROBEX.CommonUI.Commands;
using FENROBEX.Translator;

namespace FENROBEX.Client.Infrastructers.Commands
{
    public class ToolbarCommand : RelayCommand
    {
        #region ===== CONST =====

        private const string TRANSLATE_PREFIX = "Inf_ToolbarCommand_";

        #endregion; // CONST

        #region ===== DATA =====
        
        private string _tooltip;

        #endregion; // DATA

        #region ===== CTOR =====

        public ToolbarCommand(Action excecute, Func<bool> canExecute, ToolbarButtonType type = ToolbarButtonType.None, string tooltip = null) :base(excecute, canExecute)
        {
            Type = type;
            _tooltip = tooltip;
        }
        #endregion; // CTOR

        #region ===== PROPERTIES =====

        public ToolbarButtonType Type { get; private set; }
        
        public string ToolTip
        {
            get
            {
                // A null or empty tooltip falls back to translation; for Type Save the key is
                // "Inf_ToolbarCommand_Save" and "Save" is passed as the default text.
                if (string.IsNullOrEmpty(_tooltip))
                {
                    return TranslationManager.Instance.TranslateOrSetDefault(TRANSLATE_PREFIX + Type, Type.ToString());
                }
                else
                {
                    return _tooltip;
                }
            }
        }
        #endregion; // PROPERTIES
    }
}
