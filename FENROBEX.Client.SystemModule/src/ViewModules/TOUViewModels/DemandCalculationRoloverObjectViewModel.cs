/*
 * Edits a demand charge's rollover month count as text and validates it through the indexer. The
 * indexer is also where a valid number is written back to ChargeDemandData and where the parent's
 * IsValid flag is set.
 */
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class DemandCalculationRoloverObjectViewModel : DemandCalculationObjectViewModel
    {
        private ChargeDemandData _chargeDemandData;
        private string _roloverMonths;
        
        public DemandCalculationRoloverObjectViewModel(ChargeDemandData chargeDemandaData, ChargeDemandViewModel parent) : base()
        {
            this.Parent = parent;
            _chargeDemandData = chargeDemandaData;
            // Kept as text so invalid input can stay in the field while the data keeps its last
            // valid count.
            _roloverMonths = chargeDemandaData.RoloverMonths.ToString();
        }

        public ChargeDemandViewModel Parent { get; private set; }

        public string RoloverMonths
        {
            get { return _roloverMonths; }
            set
            {
                this._roloverMonths = value;
                this.Parent.TouVM.IsConfigurationChanged = true;
            }
        }

        // override property
        // validate
        public override string this[string name]
        {
            get
            {
                string result = null;
                if (name == "RoloverMonths")
                {
                    // "12" parses and is stored as 12, but "-3" or "abc" fail uint.TryParse, leave
                    // the data unchanged and return the error. The setter only stores text, so the
                    // data changes only when this property is validated.
                    uint roloverMonths = 0;
                    if (uint.TryParse(_roloverMonths, out roloverMonths))
                    {
                        _chargeDemandData.RoloverMonths = roloverMonths;
                        this.Parent.IsValid = true;
                    }
                    else
                    {
                        result = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_NegativeNumber_ErrorMessage", "Incorrect Input! Please enter a possitive number");
                        this.Parent.IsValid = false;
                    }
                }
                else
                {
                    // Any other property name marks the parent valid and the configuration
                    // changed.
                    this.Parent.IsValid = true;
                    this.Parent.TouVM.IsConfigurationChanged = true;
                }

                return result;
            }
        }
    }
}
