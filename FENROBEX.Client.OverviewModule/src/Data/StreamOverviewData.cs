/*
 * Tracks a single dirty flag for the electrical diagram behind IMapOverviewData. HasChanges
 * reports the flag, ClearChanges resets it, and callers set it through
 * ElectricalDiagramHasChanges.
 */
namespace FENROBEX.Client.OverviewModule.Data
{
    internal class StreamOverviewData : IMapOverviewData
    {
        bool _isElectricalDiagramChanged;


        public void ClearChanges()
        {
            ElectricalDiagramHasChanges = false;
        }

        public bool HasChanges()
        {
            return ElectricalDiagramHasChanges;
        }

        public bool ElectricalDiagramHasChanges
        {
            get
            {
                return _isElectricalDiagramChanged;
            }
            set
            {
                _isElectricalDiagramChanged = value;
            }
        }
    }
}
