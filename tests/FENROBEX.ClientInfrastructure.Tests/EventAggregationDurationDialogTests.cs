using FENROBEX.Client.Infrastructers.ViewModels.Dialogs;
using Xunit;

namespace FENROBEX.ClientInfrastructure.Tests
{
    public class EventAggregationDurationDialogTests
    {
        [Fact]
        public void EditingTheDurationToTextThatIsNoNumberTellsOkToAskAgain()
        {
            // The dialog opens with the chart's duration; the user then types over it.
            var dialog = new EventAggregationDurationDialogViewModel(2);
            bool asked = false;
            dialog.CloseCommand.CanExecuteChanged += (s, e) => asked = true;

            dialog.EventAggregationDuration = "two";

            Assert.True(asked);
            Assert.False(dialog.CloseCommand.CanExecute());
        }
    }
}
