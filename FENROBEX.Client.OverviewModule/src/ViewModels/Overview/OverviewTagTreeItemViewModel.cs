namespace FENROBEX.Client.OverviewModule.ViewModels.Overview
{
   using Infrastructers.Data;
   using Infrastructers.Services;
   using Infrastructers.ViewModels.ComponentsTree;
   using FENROBEX.Data.Configurations;

   /// <summary>
   /// Tag node of the overview tree. It only keeps the tree view model it is given.
   /// </summary>
   public class OverviewTagTreeItemViewModel : TagTreeItemViewModel
   {
      private TreeViewModel _tree;

      /// <summary>
      /// Initializes a new instance of the <see cref="OverviewTagTreeItemViewModel"/> class.
      /// </summary>
      /// <param name="rootServerKey">The current root server key</param>
      /// <param name="tagAndValue">The tag value</param>
      /// <param name="dataService">The data service</param>
      /// <param name="treeItemFactory">The tree item factory service</param>
      /// <param name="vm">The treeview model</param>
      public OverviewTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, IDataService dataService, ITreeItemFactory treeItemFactory, TreeViewModel vm)
         : base(rootServerKey, tagAndValue, dataService, treeItemFactory, vm)
      {           
         // Kept as the tree this tag belongs to. The same instance is also passed to the base
         // class.
         _tree = vm;
      }
   }
}
