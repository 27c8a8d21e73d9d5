/*
 * Binds one phase to its display color, reporting edits through ColorChanged and a Color property
 * change, and remembering through IsChanged that the color was replaced.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Translator;
using System;
using System.Windows.Media;
using FENROBEX.CommonUI.ParameterColorManager;

namespace FENROBEX.Client.SetupModule.ViewModels.ClientSettings.Workspace
{
    public class PhaseColorViewModel : NotificationObject
    {
        private Color _color;

        public PhaseColorViewModel(BasePhaseTypeEnum phase, Color color)
        {
            Phase = phase;
            Color = color;
        }

        public string PhaseName => EnumHelper.Description(Phase);

        public BasePhaseTypeEnum Phase { set; get; }

        public Color Color
        {
            get { return _color; }

            set
            {
                // Assigning an equal color does nothing. The constructor also goes through this
                // setter, so IsChanged is already true after construction unless the given color
                // equals the default Color value.
                if (_color != value)
                {
                    IsChanged = true;
                    _color = value;

                    ColorChanged?.Invoke(this, EventArgs.Empty);

                    RaisePropertyChanged("Color");
                }
            }
        }

        /// <summary>
        /// Never reset once set.
        /// </summary>
        public bool IsChanged { get; private set; }

        public event EventHandler ColorChanged;
    }
}
