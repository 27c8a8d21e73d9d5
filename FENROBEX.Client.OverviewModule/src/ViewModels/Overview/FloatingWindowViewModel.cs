/*
 * Backs a floating overview window that shows the first element of the overview container's
 * top-left region as its map and tells its host to close through RequestClose. Closing comes
 * either from Cancel or from the application-exit event. The exit event's handler is marshalled
 * onto the dispatcher captured at construction. CleanUp removes that event subscription.
 */
namespace FENROBEX.Client.OverviewModule.ViewModels.Overview
{
   using Infrastructers.Events;
   using Infrastructers.Utils;
   using Microsoft.Practices.Prism.Events;
   using FENROBEX.CommonUI.Utils;
   using FENROBEX.CommonUI.ViewModels;
   using System;
   using System.Linq;
   using System.Windows.Threading;

   public class FloatingWindowViewModel : ICloseViewModel
   {
      private readonly IEventAggregator _eventAggregator;
      private readonly Dispatcher _dispatcher;

      public FloatingWindowViewModel(OverviewModuleMapContainer container, IEventAggregator eventAggregator)
      {
         _eventAggregator = eventAggregator;
         OverviewContainer = container;
         // Captured here so that OnClose can raise RequestClose on the creating thread even when
         // the exit event is published from another thread.
         _dispatcher = Dispatcher.CurrentDispatcher;
         eventAggregator.GetEvent<ApplicationExitEvent>().Subscribe(OnClose);
      }

      public OverviewModuleMapContainer OverviewContainer { get; set; }

      public string Title { get { return IfrastructuresUtils.GetApplicationName(); } }

      
      public event EventHandler RequestClose;

      private void OnClose(Object o)
      {
         _dispatcher.Invoke(() =>
         {
            try
            {
               if (RequestClose != null)
                  RequestClose(null, null);
            }
            catch (Exception ex)
            {
               UILoggerUtils.LogException(ex);
            }
         });
      }


      public object Map
      {
         // Throws when the top-left region has no elements, because First is used.
         get { return OverviewContainer.TopLeft.Elements.First(); }
         set { }
      }

      public bool CanClose
      {
         get { return true; }
          
      }

      public void Cancel()
      {
         if (RequestClose != null)
            RequestClose(null, null);
      }

     

      public void CleanUp()
      {
         _eventAggregator.GetEvent<ApplicationExitEvent>().Unsubscribe(OnClose);
      }
   }

}
