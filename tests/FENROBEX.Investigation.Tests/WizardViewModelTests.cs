using FENROBEX.Client.Investigation.ViewModels.Wizard;
using Xunit;

namespace FENROBEX.Investigation.Tests
{
    /// <summary>
    /// The new-investigation wizard's template page (FENROBEX.Client.InvestigationModule), as the view reads it.
    /// </summary>
    public class WizardViewModelTests
    {
        // The template page opens: its list is read before anything is typed into the filter box.
        [Fact]
        public void TheTemplateListIsReadBeforeAFilterIsTyped()
        {
            var page = new SelectTemplateViewModel(null, null, null, null, null);

            Assert.Equal(page.AvailableTemplates, page.FilteredAvailableTemplates);
        }
    }
}
