/*
 * Shows an electrical diagram read from a drawing stream in an Eyeshot model, and keeps
 * measurement-parameter labels on it live. When the grid's data context becomes a Stream, an
 * asynchronous read starts. Its completion handler adds the entities, groups parameter attributes
 * into blocks, and rebuilds the component-to-parameter dictionary that is handed to the workspace
 * view model. Four maps are shared by almost every method: `_entityToBlockMap`,
 * `_attribureDataMap`, `_compParamsDict` and `_tableDataMap`, with `_attributeLock` taken around
 * most attribute changes. Mouse handlers highlight entities or table cells, drag parameter blocks,
 * and build a context menu whose commands add or remove parameters, toggle connecting lines, or
 * edit font, name, color and threshold through dialogs. Real-time data events from the view model
 * are marshalled to the UI thread and recolor and retext each matching attribute.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.Maps;
using FENROBEX.Data.Measurements;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Mvvm;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Utils;
using System.Collections.ObjectModel;
using System.Drawing;
using FENROBEX.Client.OverviewModule.Defaults;
using FENROBEX.Translator;
using FENROBEX.Client.OverviewModule.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Client.Infrastructers.Enums.Overview;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using FENROBEX.Client.OverviewModule.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.Dialogs;
using FENROBEX.Client.OverviewModule.Views.Dialogs;
using FENROBEX.Client.OverviewModule.Data;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements.Utils;
using devDept.Graphics;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.Wizards;

namespace FENROBEX.Client.OverviewModule.Views.Overview.Map
{
    public partial class ElectricalDiagramView
    {
        /// <summary>
        /// Set when the context menu opens and cleared by its Closed handler; while it is true,
        /// Canvas_MouseMove returns at once so hover highlighting and dragging do not run behind
        /// the open menu.
        /// </summary>
        private bool _isMenuDialogOn;
        /// <summary>
        /// Fixed color that ColorEntities gives to every Table entity, together with the by-entity
        /// color method, so tables ignore their layer color.
        /// </summary>
        readonly Color NOT_MODIFIED_COLOR = Color.FromArgb(44, 44, 44);
        /// <summary>
        /// Taken around every addition or removal of attributes in the block, the model and the
        /// maps, and around writing real-time values into attributes, so these multi-step updates
        /// are not interleaved with each other.
        /// </summary>
        private readonly object _attributeLock = new object();
        /// <summary>
        /// Component id to the parameters currently placed on the diagram. It is rebuilt from the
        /// blocks by GetAllParamsOnInit, edited by AddRemoveParameters and RemoveEntity, and passed
        /// to the view model by reference through GetAllParams.
        /// </summary>
        private Dictionary<Guid, List<MeasurementParameterBase>> _compParamsDict = new Dictionary<Guid, List<MeasurementParameterBase>>();
        /// <summary>
        /// Per table, a lazily filled cache of cell geometry keyed by (row, column), created by
        /// TryGetCellInfo; a cell's Block links that cell to the parameter block placed in it,
        /// because a table is one entity and cannot be mapped per cell in `_entityToBlockMap`.
        /// </summary>
        private Dictionary<devDept.Eyeshot.Entities.Table, Dictionary<Tuple<int, int>, TableCellData>> _tableDataMap = new Dictionary<devDept.Eyeshot.Entities.Table, Dictionary<Tuple<int, int>, TableCellData>>();
        private ContextMenu _contextMenu;

        /// <summary>
        /// Index into model.Entities of the entity last painted with HIGHLIGHT_COLOR, or -1 when
        /// none; HighLightEntity resets that entity to layer color before highlighting another.
        /// </summary>
        private int _highlightedEntityIndex = -1;

        /// <summary>
        /// Maps each entity belonging to a parameter block to that block: its attributes, its
        /// connecting line, and the diagram entity the block was created for. TryGetBlockByEntity
        /// uses this for every entity that is not a table.
        /// </summary>
        Dictionary<devDept.Eyeshot.Entities.Entity, devDept.Eyeshot.Block> _entityToBlockMap = new Dictionary<devDept.Eyeshot.Entities.Entity, devDept.Eyeshot.Block>();
        /// <summary>
        /// An attribute counts as a parameter attribute only when it has an entry here;
        /// TryGetParamAttributeData is the single lookup, so an attribute removed from this map
        /// stops being recolored, moved or edited.
        /// </summary>
        private Dictionary<devDept.Eyeshot.Entities.Attribute, ParameterAttribureData> _attribureDataMap = new Dictionary<devDept.Eyeshot.Entities.Attribute, ParameterAttribureData>();
        /// <summary>
        /// Resolved once in the constructor; AddRemoveParameters uses it to let the user choose the
        /// parameters of a block.
        /// </summary>
        private IOverviewController _overviewController;
        /// <summary>
        /// These three items are built once in the constructor and re-added each time the context
        /// menu is refilled; the font, name, color and threshold items are built fresh per
        /// right-click because they capture that click's attributes.
        /// </summary>
        private BaseMenuItemViewModel _addRemoveParamsMenuItem;
        private BaseMenuItemViewModel _setConnectionLineMenuItem;
        private BaseMenuItemViewModel _hideConnectionLineMenuItem;
        /// <summary>
        /// Plane point reached by the last drag step; set on left-button press and advanced after
        /// each move, so every MouseMove translates by the increment since the previous event, not
        /// since the press.
        /// </summary>
        devDept.Geometry.Point3D moveFrom;
        /// <summary>
        /// Index of the entity under the cursor at the last left press or right release, or -1.
        /// Context-menu commands run after the click and read it to know their target;
        /// ReleaseSelectEntity resets it.
        /// </summary>
        private int _slectedEntityIndex = -1;

        // XY plane
        devDept.Geometry.Plane xyPlane = new devDept.Geometry.Plane();
        /// <summary>
        /// Screen point of that selection. A table is a single entity, so this point is what
        /// decides which cell, and therefore which block, a table click refers to.
        /// </summary>
        private System.Drawing.Point? _mouseSelectedPosition;
        /// <summary>
        /// Gap in drawing units between stacked attributes, also used as the X and Y offset of a
        /// block's default parameter location; with height 2 and shift 1, the next attribute sits 3
        /// units higher.
        /// </summary>
        private double _verticalShift = 1.0;
        private Color HIGHLIGHT_COLOR = Color.Magenta;
        static devDept.Eyeshot.CollisionDetection2D cd;
        /// <summary>
        /// Set true only at the end of a successful load and reset whenever a new view model
        /// becomes the data context.
        /// </summary>
        private bool _isLoaded = false;
        /// <summary>
        /// Allows exactly one extra load request when the first read yields no entities; cleared
        /// after the first completion whatever its outcome.
        /// </summary>
        private bool _tryLoadOnce = true;
        /// <summary>
        /// Temporary rectangle added to the model to outline the hovered table cell; it is removed
        /// again on the next hover or right-button release, so at most one outline is present.
        /// </summary>
        private devDept.Eyeshot.Entities.LinearPath highlightedCell=null;
        /// <summary>
        /// True between StartWork and the read's completion; Model_DataContextChanged ignores new
        /// streams while it is set so two reads never overlap.
        /// </summary>
        private bool _isLoading = false;

        /// <summary>
        /// Wires mouse, load and data-context events, turns off rotation, grid, view cube and axis
        /// icon so the diagram behaves as a flat 2-D drawing, and builds the context menu bound to
        /// ContextMenuOptions.
        /// </summary>
        public ElectricalDiagramView()
        {
            InitializeComponent();
            this.model.Unlock("YOUR-EYESHOT-LICENSE-KEY");

            // The inner grid's data context carries the diagram stream, while the view's own data
            // context carries the workspace view model; the two are handled by separate methods.
            this.Maingrid.DataContextChanged += Model_DataContextChanged;
            this.model.WorkCompleted += model_WorkCompleted;

            this.MouseMove += Canvas_MouseMove;
            this.MouseLeftButtonDown += Canvas_LeftButtonDown;
            this.MouseLeftButtonUp += Canvas_LeftButtonUp;
            this.MouseRightButtonDown += ElectricalDiagramView_MouseRightButtonDown;
            this.MouseRightButtonUp += ElectricalDiagramView_MouseRightButtonUp;
            this.AllowDrop = false;
            this.model.ActiveViewport.Rotate.Enabled = false;
            this.model.ActiveViewport.Grid.Visible = false;
            this.model.ActiveViewport.ViewCubeIcon.Visible = false;
            this.model.ActiveViewport.CoordinateSystemIcon.Visible = false;
            // Loaded and Unloaded attach and detach the view-model events, so a view removed from
            // the visual tree stops receiving real-time updates.
            Loaded += ElectricalDiagramView_Loaded;
            Unloaded += ElectricalDiagramView_Unloaded;
            _overviewController = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IOverviewController>();
            ContextMenuOptions = new ObservableCollection<BaseMenuItemViewModel>();
            _contextMenu = new ContextMenu();
            _contextMenu.Closed += _contextMenu_Closed;
            this.DataContextChanged += ElectricalDiagramView_DataContextChanged1;
            // The item style is applied only when the resource exists and really is a Style;
            // otherwise the menu keeps its default item look.
            var rr = mainGrid.FindResource(@"OvervieLineDiagramMenuItemStyle");
            if (rr != null && rr is Style)
            {
                _contextMenu.ItemContainerStyle = rr as Style;
            }
      

            _addRemoveParamsMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(MenuDialogCommandType.OverviewElectricalDiagramAddRemoveParameter), new DelegateCommand(AddRemoveParameters));
            // Both connecting-line commands act on the block of the entity selected when the menu
            // was opened; with no selection, no model, or an entity outside any block they do
            // nothing.
            _setConnectionLineMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(MenuDialogCommandType.OverviewElectricalDiagramSetConnectingLine), new DelegateCommand(() =>
            {
                if (_slectedEntityIndex > -1 && model != null && TryGetBlockByEntity(model.Entities[_slectedEntityIndex], out devDept.Eyeshot.Block block))
                {
                    SetConnectingLineVisibility(block, true);
                }
            }));
            _hideConnectionLineMenuItem = new BaseMenuItemViewModel(EnumHelper.Description(MenuDialogCommandType.OverviewElectricalDiagramHideConnectingLine), new DelegateCommand(() =>
            {
                if (_slectedEntityIndex > -1 && model != null && TryGetBlockByEntity(model.Entities[_slectedEntityIndex], out devDept.Eyeshot.Block block))
                {
                    SetConnectingLineVisibility(block, false);
                }
            }));
            // The menu's data context is the view itself, so its ItemsSource follows the
            // ContextMenuOptions collection that the right-click handler clears and refills.
            var binding = new Binding("ContextMenuOptions");
            _contextMenu.DataContext = this;
            _contextMenu.SetBinding(ItemsControl.ItemsSourceProperty, binding);
        }

        /// <summary>
        /// Completion of the asynchronous read started in Model_DataContextChanged; only
        /// ReadFileAsync work units are handled, and any exception is logged instead of propagating
        /// into the model's work loop.
        /// </summary>
        private void model_WorkCompleted(object sender, devDept.Eyeshot.WorkCompletedEventArgs e)
        {
            try
            {
                var vm = this.DataContext as OverviewElectricalDiagramWorkspaceViewModel;
                if (e.WorkUnit is devDept.Eyeshot.Translators.ReadFileAsync rfa)
                {
                    try
                    {
                        // Errors while adding the read entities are swallowed so that an empty
                        // result falls into the retry branch below instead of aborting the load.
                        rfa.AddToScene(model);
                    }
                    catch { }

                    // On the first completion with no entities, the view model is asked once to
                    // load again and `_isLoading` is cleared so the next stream is accepted; a
                    // second empty result goes to the else branch and is treated as loaded.
                    if (model.Entities.Count() == 0 && _tryLoadOnce)
                    {
                        _isLoading = false;
                        _tryLoadOnce = false;
                         vm.StartLoad();
                    }
                    else
                    {
                        _tryLoadOnce = false;
                        // The order matters: LoadBlocks rebuilds the maps from the read entities,
                        // pruning needs those maps, and GetAllParamsOnInit rebuilds
                        // `_compParamsDict` from the blocks, so it must run after both before the
                        // dictionary is pushed to the view model.
                        ColorEntities();
                        LoadBlocks(rfa);
                        this.RemoveParametersOfDeletedComponents(vm);
                        model.SetView(devDept.Eyeshot.viewType.Back, true);
                        model.ZoomFit();
                        UpdateWpfGraphics();
                        GetAllParamsOnInit(this.model);
                        var compParamDict = GetAllParams();
                        vm?.UpdateRTParams(compParamDict);
                        _isLoaded = true;
                        // A freshly loaded diagram counts as unchanged, even though loading itself
                        // recolors layers and restructures blocks.
                        vm.IsChanged = false;
                        _isLoading = false;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Starts loading a new diagram when the grid's data context becomes a Stream; every other
        /// value is ignored.
        /// </summary>
        private void Model_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (_isLoading)
                {
                    return;
                }
                var vm = this.DataContext as OverviewElectricalDiagramWorkspaceViewModel;
                // If the view model already holds a model it is reused as this view's model, so
                // the read below fills the model instance the view model references.
                if (vm.DevModel != null)
                {
                    model = vm.DevModel;
                }
                var stream = e.NewValue as Stream;
                if (stream != null)
                {
                    // The model is cleared before reading so entities and blocks of the previous
                    // diagram do not mix with the new one.
                    model.Clear();
                    var rfa = FENROBEX.DevDept.ReadWriteFileAutodesk.Instance.GetReadAutodesk(stream);
                    _isLoading = true;
                    model.StartWork(rfa);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Removes parameter attributes whose component the view model no longer has, then removes
        /// blocks left without parameters. Work is collected first and removed afterwards because
        /// RemoveEntity changes model.Entities and block.Entities, which cannot be altered while
        /// they are being enumerated.
        /// </summary>
        private void RemoveParametersOfDeletedComponents(OverviewElectricalDiagramWorkspaceViewModel vm)
        {
            var attrDelete = new List<devDept.Eyeshot.Entities.Attribute>();
            foreach (var ent in model.Entities)
            {
                if (IsParameterAttributeEntity(ent))
                {
                    var attr = ent as devDept.Eyeshot.Entities.Attribute;
                    if(TryGetParamAttributeData(attr,out ParameterAttribureData data))
                    {
                        if (!vm.IsComponentExists(data.ComponentID)){
                            attrDelete.Add(attr);
                        }
                    }
                   
                }
            }
            var blockToDelete = new List<devDept.Eyeshot.Block>();
            foreach (var attr in attrDelete)
            {
                // Each attribute is removed from its block; a block that has no parameter
                // attribute left is queued so its remaining entities, such as the connecting line,
                // can be removed in the next pass.
                if (TryGetParamAttributeData(attr, out ParameterAttribureData data) && this.TryGetBlockByEntity(attr, out devDept.Eyeshot.Block block))
                {
                    this.RemoveEntity(block, attr);
                    if (this.GetAllParametersInBlock(block).Count == 0)
                    {
                        blockToDelete.Add(block);
                    }
                }
            }
            // remove empty blocks from lines
            var blockLine = new List<Tuple<devDept.Eyeshot.Block,devDept.Eyeshot.Entities.Entity>>();
            foreach (var block in blockToDelete)  {
                if (GetAllParametersInBlock(block).Count == 0)
                {
                    // Pairs are copied out first because RemoveEntity removes from block.Entities,
                    // the collection being walked here.
                    foreach (var ent in  block.Entities)
                    {
                        blockLine.Add(new Tuple<devDept.Eyeshot.Block, devDept.Eyeshot.Entities.Entity>(block,ent));
                    }
                }
            }

            foreach (var item in blockLine)
            {
                RemoveEntity(item.Item1, item.Item2);
            }

        }

        /// <summary>
        /// Rebuilds `_entityToBlockMap` and `_attribureDataMap` from the read entities. Parameters
        /// come in two forms: attributes of block references whose keys parse as a component id
        /// plus a parameter, and standalone attributes whose Value contains PARAMETRER_PREFIX
        /// followed by a block name.
        /// </summary>
        private void LoadBlocks(devDept.Eyeshot.Translators.ReadFileAsync rfa)
        {
            try
            {
                if (_entityToBlockMap == null)
                {
                    _entityToBlockMap = new Dictionary<devDept.Eyeshot.Entities.Entity, devDept.Eyeshot.Block>();
                }
                if (_attribureDataMap == null)
                {
                    _attribureDataMap = new Dictionary<devDept.Eyeshot.Entities.Attribute, ParameterAttribureData>();
                }
                this._entityToBlockMap.Clear();
                this._attribureDataMap.Clear();
                // One dictionary per block reference, mapping each parameter attribute key to its
                // reference and the position it will get as a standalone attribute.
                List<Dictionary<string, Tuple<devDept.Eyeshot.AttributeReference, devDept.Geometry.Point3D>>> paramRefAttributes = new List<Dictionary<string, Tuple<devDept.Eyeshot.AttributeReference, devDept.Geometry.Point3D>>>();
                var blockIds = new Dictionary<string, devDept.Eyeshot.Entities.BlockReference>();
                var singelAttributes = new List<devDept.Eyeshot.Entities.Attribute>();
                foreach (var ent in rfa.Entities)
                {
                    if (ent is devDept.Eyeshot.Entities.BlockReference blr)
                    {
                        var allParamAttributes = new Dictionary<string, Tuple<devDept.Eyeshot.AttributeReference, devDept.Geometry.Point3D>>();
                        var isFirstAttribure = true;
                        // The stack starts at the far end of a line touching the reference's
                        // insertion point, or at the insertion point itself when no such line
                        // exists.
                        var point = GetConnectingLineEndPoint(blr.InsertionPoint, out devDept.Eyeshot.Entities.Line connectingLine);
                        if (blr.BlockName.Contains(ElectricalDiagramDefaults.BLOCK_PREFIX))
                        {
                            blockIds[blr.BlockName] = blr;
                        }

                        foreach (KeyValuePair<string, devDept.Eyeshot.AttributeReference> attr in blr.Attributes)
                        {
 
                            if (IsCompParameter(attr.Key, out Guid compID, out string param))
                            {
                                // Every further parameter attribute is placed above the previous
                                // one by its own height plus `_verticalShift`; with a start at
                                // Y=10, heights of 2 and a shift of 1, the attributes land at
                                // Y=10, 13 and 16.
                                if (!isFirstAttribure)
                                {
                                    point = new devDept.Geometry.Point3D(point.X, point.Y + attr.Value.Height + this._verticalShift);
                                }
                                allParamAttributes.Add(attr.Key, new Tuple<devDept.Eyeshot.AttributeReference, devDept.Geometry.Point3D>(attr.Value, point));
                                isFirstAttribure = false;
                            }
                        }
                        if (allParamAttributes.Count > 0)
                        {
                            paramRefAttributes.Add(allParamAttributes);
                            // The parameter attributes are taken off the block reference so they
                            // are not drawn as part of it; MapEntitiesToBlocks may recreate them
                            // as standalone, movable attributes.
                            foreach (var item in allParamAttributes)
                            {
                                blr.Attributes.Remove(item.Key);
                            }
                        }
                    }
                    else if (ent is devDept.Eyeshot.Entities.Attribute attr)
                    {
                        if (!string.IsNullOrEmpty(attr.Value) && attr.Value.Contains(ElectricalDiagramDefaults.PARAMETRER_PREFIX))
                        {
                            singelAttributes.Add(attr);
                        }
                    }
                }
                // Grouping by Value puts all attributes that name the same block into one group,
                // because Value holds the prefix followed by that block's name.
                var attrGroups = singelAttributes.GroupBy(p => p.Value);
                var blocksDict = new Dictionary<string, devDept.Eyeshot.Block>();
                foreach (var block in model.Blocks)
                {
                    if (block.Name.Contains(ElectricalDiagramDefaults.BLOCK_PREFIX))
                    {
                        blocksDict[block.Name] = block;
                    }
                }
                foreach (var group in attrGroups)
                {
                    // The block name is whatever follows the prefix in the attribute's Value.
                    var blockName = group.Key.Substring(ElectricalDiagramDefaults.PARAMETRER_PREFIX.Length);
                    foreach (var attr in group)
                    {
                        this._attribureDataMap[attr] = new ParameterAttribureData(attr);
                    }
                    // A model block with that name is reused as it is, and its entities are
                    // attached later by MapEntitiesToBlocks; otherwise a new block is built from
                    // the group, with its base point at the far end of the line touching its
                    // lowest attribute.
                    if (!blocksDict.TryGetValue(blockName, out devDept.Eyeshot.Block block))
                    {
                        block = new devDept.Eyeshot.Block(blockName);
                        foreach (var blrAttr in group)
                        {
                            block.Entities.Add(blrAttr);
                            this._entityToBlockMap[blrAttr] = block;
                        }
                        var paramsLocation = GetParamLocation(block);
                        var point = GetConnectingLineEndPoint(paramsLocation, out devDept.Eyeshot.Entities.Line connectingLine);
                        block.BasePoint = point;
                        if (connectingLine != null)
                        {
                            block.Entities.Add(connectingLine);

                        }

                    }
                }
                // Blocks are attached before the final pass, so attributes mapped by
                // MapEntitiesToBlocks also get parameter data when their Value carries the prefix.
                MapEntitiesToBlocks(paramRefAttributes);
                foreach (var item in this._entityToBlockMap.Keys)
                {
                    if(item is devDept.Eyeshot.Entities.Attribute attr && attr.Value.Contains(ElectricalDiagramDefaults.PARAMETRER_PREFIX))
                    {
                        this._attribureDataMap[(devDept.Eyeshot.Entities.Attribute)item] = new ParameterAttribureData((devDept.Eyeshot.Entities.Attribute)item);
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
        /// <summary>
        /// Links every model block whose base point lies inside a table cell to that cell and marks
        /// the block's parameter attributes as not movable, so parameters placed in table cells
        /// stay inside their cells.
        /// </summary>
        private void MapTablesToCellData()
        {
            var tables = model.Entities.Where(x => x is devDept.Eyeshot.Entities.Table).Select(x=> x as devDept.Eyeshot.Entities.Table);
            foreach (var block in model.Blocks)
            {
              
                foreach (var entTable in tables)
                {
                    if (TryGetCellInfo(entTable, block.BasePoint, out TableCellData cellData))
                    {
                        cellData.Block = block;
                        foreach (var attribute in this.GetBlockAttributes(block))
                        {
                            if(this.TryGetParamAttributeData(attribute,out ParameterAttribureData data))
                            {
                                data.IsMovable = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Attaches the entities of model blocks with BLOCK_PREFIX to the model and to
        /// `_entityToBlockMap`; any entity whose vertex average equals a block's base point is
        /// mapped to that block too, so clicking the drawn item finds its parameters.
        /// </summary>
        private void MapEntitiesToBlocks(List<Dictionary<string, Tuple<devDept.Eyeshot.AttributeReference, devDept.Geometry.Point3D>>> paramRefAttributes)
        {

            var dictMiddlePoint = MapMiddlePoint();
            foreach (var block in model.Blocks)
            {
                if(block.Name.Contains(ElectricalDiagramDefaults.BLOCK_PREFIX))
                {
                    var firstBlockAttr = block.Entities.FirstOrDefault(x => x is devDept.Eyeshot.Entities.Line line && line.StartPoint.X == block.BasePoint.X && line.StartPoint.Y == block.BasePoint.Y);
                    foreach (devDept.Eyeshot.Entities.Entity ent in  block.Entities)
                    {
                        this._entityToBlockMap[ent] = block;
                        this.model.Entities.Add(ent);
                        ent.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                        if (dictMiddlePoint.TryGetValue(block.BasePoint, out devDept.Eyeshot.Entities.Entity val))
                        {
                            this._entityToBlockMap[val] = block;
                        }
                    }

                }
            }
            // Only when no prefixed model block produced a mapping are the attributes taken from
            // block references turned into new blocks; otherwise those attributes are dropped.
            if (_entityToBlockMap.Count == 0)
            {

                foreach (var item in paramRefAttributes)
                {
                    var block = new devDept.Eyeshot.Block(string.Format("{0}{1}", ElectricalDiagramDefaults.BLOCK_ENTITY_PREFIX, Guid.NewGuid()));
                    foreach (var bm in item)
                    {
                        var refAttr = bm.Value.Item1;
                        // Each new standalone attribute copies height and color from the
                        // reference. Prompt keeps the original key, and Value is set to the prefix
                        // plus the new block name, the form LoadBlocks groups by on the next load.
                        var newAttr = new devDept.Eyeshot.Entities.Attribute(bm.Value.Item2, refAttr.Value, string.Empty, refAttr.Height);
                        newAttr.Prompt = bm.Key;
                        ((devDept.Eyeshot.Entities.Text)newAttr).Height = refAttr.Height;
                        ((devDept.Eyeshot.Entities.Entity)newAttr).Color = refAttr.Color;
                        ((devDept.Eyeshot.Entities.Entity)newAttr).ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;

                        newAttr.Value = ElectricalDiagramDefaults.PARAMETRER_PREFIX + block.Name;

                        lock (_attributeLock)
                        {
                            this.model.Entities.Add(newAttr);
                            block.Entities.Add(newAttr);
                            _entityToBlockMap[newAttr] = block;
                        }
                    }
                    var paramsLocation = GetParamLocation(block);
                    var point = GetConnectingLineEndPoint(paramsLocation, out devDept.Eyeshot.Entities.Line connectingLine);
                    // The block's base point becomes the far end of the line touching its lowest
                    // attribute, and that line is moved into the block so it follows the block
                    // from then on.
                    block.BasePoint = point;
                    if (connectingLine != null)
                    {
                        block.Entities.Add(connectingLine);
                        this.model.Entities.Add(connectingLine);
                        var connectingLineStartPoint = connectingLine.StartPoint;
                        // remove lines that doesn't belong to the block
                        foreach (var ent in this.model.Entities)
                        {
                            // Removes the first LinearPath having a vertex at the connecting
                            // line's start, then stops the scan, because model.Entities was
                            // changed and cannot be enumerated further.
                            var isRemove = false;
                            if (ent is devDept.Eyeshot.Entities.LinearPath linearPath)
                            {
                                foreach (var v in linearPath.Vertices)
                                {
                                    if (v.X == connectingLineStartPoint.X && v.Y == connectingLineStartPoint.Y)
                                    {
                                        this.model.Entities.Remove(ent);
                                        isRemove = true;
                                        break;
                                    }
                                }

                            }
                            if (isRemove)
                            {
                                break;
                            }
                        }
                    }


                    this.model.Blocks.Add(block);
                }
            }

        }

        /// <summary>
        /// Maps each entity's vertex average to the entity; when two entities share an average, the
        /// one later in model.Entities wins. Entities whose average is Point3D.MinValue are
        /// skipped.
        /// </summary>
        private Dictionary<devDept.Geometry.Point3D, devDept.Eyeshot.Entities.Entity> MapMiddlePoint()
        {
            var dictMiddlePoint = new Dictionary<devDept.Geometry.Point3D, devDept.Eyeshot.Entities.Entity>();
            foreach (var ent in this.model.Entities)
            {
                var point = GetAveragePoint(ent);
                if (point != devDept.Geometry.Point3D.MinValue)
                {
                    dictMiddlePoint[point] = ent;
                }
            }

            return dictMiddlePoint;
        }

        /// <summary>
        /// Gives every table the fixed color, makes every layer visible, and turns white layers
        /// black.
        /// </summary>
        public void ColorEntities()
        {
            foreach (var ent in this.model.Entities)
            {
                if (ent is devDept.Eyeshot.Entities.Table table)
                {
                    table.Color = NOT_MODIFIED_COLOR;
                    table.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                }
            }
            foreach (var layer in this.model.Layers)
            {
                layer.Visible = true;
                // Compares ARGB components instead of using Color equality, because
                // System.Drawing.Color equality also compares the known-color name, so an unnamed
                // white color would not equal Color.White.
                if (this.AreColorsEquel(layer.Color, System.Drawing.Color.White))
                {
                    layer.Color = System.Drawing.Color.Black;

                }
            }
        }
        /// <summary>
        /// Moves the three view-model event subscriptions from the old view model to the new one,
        /// unsubscribing before subscribing so a handler is never attached twice even if Loaded
        /// also ran. The current model is handed to the view model and both load flags are reset.
        /// </summary>
        private void ElectricalDiagramView_DataContextChanged1(object sender, DependencyPropertyChangedEventArgs e)
        {

            if (e.NewValue is OverviewElectricalDiagramWorkspaceViewModel vm)
            {
                if (e.OldValue is OverviewElectricalDiagramWorkspaceViewModel oldVm)
                {
                    oldVm.RealTimeDataArrivedEvent -= Vm_RealTimeDataArrivedEvent;
                    oldVm.RemoveComponentFromDiagramEvent -= Vm_RemoveComponentFromDiagramEvent;
                    oldVm.AllParametersRemovedEvent -= Vm_AllParametersRemovedEvent;
                }
                vm.RealTimeDataArrivedEvent -= Vm_RealTimeDataArrivedEvent;
                vm.RemoveComponentFromDiagramEvent -= Vm_RemoveComponentFromDiagramEvent;
                vm.AllParametersRemovedEvent -= Vm_AllParametersRemovedEvent;
                vm.RealTimeDataArrivedEvent += Vm_RealTimeDataArrivedEvent;
                vm.RemoveComponentFromDiagramEvent += Vm_RemoveComponentFromDiagramEvent;
                vm.AllParametersRemovedEvent += Vm_AllParametersRemovedEvent;
                vm.DevModel = model;
                this._isLoaded = false;
                this._isLoading = false;
            }
        }

        /// <summary>
        /// Re-enables hover highlighting and dragging in Canvas_MouseMove once the menu is gone.
        /// </summary>
        private void _contextMenu_Closed(object sender, RoutedEventArgs e)
        {
            this._isMenuDialogOn = false;
        }

        /// <summary>
        /// Detaches the view-model events and clears the highlight and selection indices, since
        /// entity indices may not match the model when the view is shown again.
        /// </summary>
        private void ElectricalDiagramView_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var vm = this.DataContext as OverviewElectricalDiagramWorkspaceViewModel;
                if (vm != null)
                {
                    vm.RealTimeDataArrivedEvent -= Vm_RealTimeDataArrivedEvent;
                    vm.RemoveComponentFromDiagramEvent -= Vm_RemoveComponentFromDiagramEvent;

                    vm.AllParametersRemovedEvent -= Vm_AllParametersRemovedEvent;
                }
                _highlightedEntityIndex = -1;
                _mouseSelectedPosition = null;
                _slectedEntityIndex = -1;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Reattaches the same three handlers, removing them first so repeated Loaded events do not
        /// double the subscriptions.
        /// </summary>
        private void ElectricalDiagramView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var vm = this.DataContext as OverviewElectricalDiagramWorkspaceViewModel;
                if (vm != null)
                {
                    vm.RealTimeDataArrivedEvent -= Vm_RealTimeDataArrivedEvent;
                    vm.RemoveComponentFromDiagramEvent -= Vm_RemoveComponentFromDiagramEvent;
                    vm.AllParametersRemovedEvent -= Vm_AllParametersRemovedEvent;
                    vm.RealTimeDataArrivedEvent += Vm_RealTimeDataArrivedEvent;
                    vm.RemoveComponentFromDiagramEvent += Vm_RemoveComponentFromDiagramEvent;
                    vm.AllParametersRemovedEvent += Vm_AllParametersRemovedEvent;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Item source of the context menu; the right-button handler clears and refills it on each
        /// click.
        /// </summary>
        public ObservableCollection<BaseMenuItemViewModel> ContextMenuOptions { get; set; }

        /// <summary>
        /// Updates the view
        /// </summary>
        private void UpdateWpfGraphics(bool toRegen = true)
        {
            // Regen rebuilds entity graphics and is needed after geometry, text or height changes;
            // callers pass false when only colors or visibility changed, and Invalidate then
            // repaints.
            try
            {
                if (toRegen)
                {
                    model.Entities.Regen();
                }
                model.Invalidate();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }


        /// <summary>
        /// The context menu is opened on right-button release, not press.
        /// </summary>
        private void ElectricalDiagramView_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Index overload: -1, meaning nothing under the cursor, is never a parameter entity.
        /// </summary>
        private bool IsParameterAttributeEntity(int entityIndex)
        {
            if (entityIndex == -1)
            {
                return false;
            }
            var ent = model.Entities[entityIndex];
            return this.IsParameterAttributeEntity(ent);

        }

        /// <summary>
        /// True for a visible attribute that has parameter data, or for any entity in
        /// `_entityToBlockMap`, such as a connecting line or the diagram entity a block was created
        /// for, whether or not it is visible.
        /// </summary>
        private bool IsParameterAttributeEntity(devDept.Eyeshot.Entities.Entity entity)
        {
            if (entity is devDept.Eyeshot.Entities.Attribute attr && this.TryGetParamAttributeData(attr, out ParameterAttribureData data) && entity.Visible)
            {
                return true;
            }
            else
            {
                if (this._entityToBlockMap.TryGetValue(entity, out devDept.Eyeshot.Block block))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Opens the context menu for the entity under the cursor, but only while the parent
        /// workspace is editable; the items depend on whether that entity belongs to a block with
        /// parameters.
        /// </summary>
        private void ElectricalDiagramView_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var vm = this.DataContext as OverviewElectricalDiagramWorkspaceViewModel;
                if (vm != null)
                {
                    if (!vm.Parent.IsEditable)
                    {
                        return;
                    }
                }

                this.dockPanel.ReleaseMouseCapture();

                var pointToGet = RenderContextUtility.ConvertPoint(this.model.GetMousePosition(e));
                // The cell outline is removed before the hit test.
                if (highlightedCell != null)
                {
                    model.Entities.Remove(highlightedCell);
                }
                int entiIndex = this.model.GetEntityUnderMouseCursor(pointToGet);
                // The hit test result is also bounds-checked against the entity count before it is
                // used as an index.
                if (entiIndex != -1 && entiIndex < model.Entities.Count())
                {
                    this._slectedEntityIndex = entiIndex;
                    this._mouseSelectedPosition = pointToGet;
                    this.ClearConextMenu();
                    this.ContextMenuOptions.Clear();
                    // Add/remove parameters is always offered; the other items are added only when
                    // the entity belongs to a block with parameter attributes.
                    this.ContextMenuOptions.Add(_addRemoveParamsMenuItem);
                    {
                        var ent = this.model.Entities[entiIndex];
                        if (this.IsEntityHasParameters(ent))
                        {
                            // The connecting-line item is offered only for blocks that are not
                            // table blocks, and its wording follows the line's current visibility.
                            if (TryGetBlockByEntity(ent, out devDept.Eyeshot.Block block) && !block.Name.Contains(ElectricalDiagramDefaults.BLOCK_TABLE_PREFIX))
                            {
                                if (IsConnectingLineVisible(block))
                                {
                                    this.ContextMenuOptions.Add(_hideConnectionLineMenuItem);
                                }
                                else
                                {
                                    this.ContextMenuOptions.Add(_setConnectionLineMenuItem);
                                }
                            }

                            // The edit commands below capture this attribute list and the view
                            // model when the menu is built, so they act on the block right-clicked
                            // even if the selection changes before they run.
                            var attributeList = new List<devDept.Eyeshot.Entities.Attribute>();
                            foreach (var attr in this.GetAttributesOfBlock(block))
                            {
                                if (TryGetParamAttributeData(attr, out ParameterAttribureData data))
                                {
                                    attributeList.Add(attr);
                                }
                            }
                            if (attributeList.Count > 0)
                            {
                                var fontSizetitle = TranslationManager.Instance.TranslateOrSetDefault("Overview_ChangeParameterSize_Title", "Select font size");
                                var changeFontSizeMenuItem = new BaseMenuItemViewModel(fontSizetitle, new DelegateCommand(() =>
                                {
                                    this.ChangeFontSize(vm, fontSizetitle, attributeList);
                                    ReleaseSelectEntity();
                                }));
                                this.ContextMenuOptions.Add(changeFontSizeMenuItem);
                                var nameTitle = TranslationManager.Instance.TranslateOrSetDefault("Overview_ChangeParameterText_Title", "Select name");
                                var changeNameMenuItem = new BaseMenuItemViewModel(nameTitle, new DelegateCommand(() =>
                                {
                                    this.ChangeParameterDisplayName(vm, attributeList, nameTitle);
                                    ReleaseSelectEntity();
                                }));
                                this.ContextMenuOptions.Add(changeNameMenuItem);
                                var colorTitle = TranslationManager.Instance.TranslateOrSetDefault("Overview_ChangeParameterColor_Title", "Select color");
                                var changeColorMenu = new BaseMenuItemViewModel(colorTitle, new DelegateCommand(() =>
                                {
                                    this.ChangeParametersColor(vm, attributeList, colorTitle);
                                    ReleaseSelectEntity();
                                }));
                                this.ContextMenuOptions.Add(changeColorMenu);
                                var thresholdTitle = TranslationManager.Instance.TranslateOrSetDefault("Overview_ChangeParameterEventThreshold_Title", "Select event threshold");
                                var changeThrasholdMenu = new BaseMenuItemViewModel(thresholdTitle, new DelegateCommand(()=>
                                {
                                    this.ChangeParametersThreshold(vm, attributeList, thresholdTitle);
                                    ReleaseSelectEntity();
                                }));
                                this.ContextMenuOptions.Add(changeThrasholdMenu);
                            }
                        }
                    }
                    // Placing the menu on the sender opens it at the view; `_isMenuDialogOn` then
                    // blocks hover handling until the menu closes.
                    this._contextMenu.PlacementTarget = sender as UIElement;
                    this._contextMenu.IsOpen = true;
                    this._isMenuDialogOn = true;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

        }

        /// <summary>
        /// Opens one threshold entry per parameter attribute; on confirm, each changed entry writes
        /// its min and max into the attribute's data and rewrites the attribute's Prompt from that
        /// data, so the stored text carries the new thresholds.
        /// </summary>
        private void ChangeParametersThreshold(OverviewElectricalDiagramWorkspaceViewModel vm, List<devDept.Eyeshot.Entities.Attribute> attributeList, string title)
        {
            try
            {
                var configurations = new List<DiagramParameterConfigurationData>();
                foreach (var attribute in attributeList)
                {
                    if (TryGetParamAttributeData(attribute, out ParameterAttribureData data))
                    {
                        var configuration = new DiagramParameterConfigurationData(OverviewParameterConfigurationType.Threshold, data);
                        configurations.Add(configuration);
                    }
                }
                var vmt = new ParameterEditViewModel(title, configurations);
                var dlg = new ParamererEditWindow();
                dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                dlg.DataContext = vmt;
                dlg.ShowDialog();
                if (!vmt.IsCancel)
                {
                    lock (_attributeLock)
                    {
                        foreach (var item in vmt.ChangedConfigurations)
                        {
                            if (item is ThresholdParameterConfiguration confc)
                            {
                                var attibute = confc.Data.AttachedAttribute;
                                confc.Data.MinThreshold = confc.GetMinThreshold();
                                confc.Data.MaxThreshold = confc.GetMaxThreshold();
                                attibute.Prompt = confc.Data.ToString();
                            }

                        }
                    }
                    if (vm != null)
                    {
                        // The diagram is marked changed after any confirmed dialog, even when no
                        // entry was changed.
                        vm.SignElectricalDiagramAsChanged(true);
                    }
                }
                // No regen is requested; the window is only repainted.
                this.UpdateWpfGraphics(false);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
        /// <summary>
        /// Edits the three state colors of a parameter block, seeded from the first attribute's
        /// data. Apply-all widens the target to every parameter attribute in every model block, and
        /// set-as-default stores the colors as the defaults.
        /// </summary>
        private void ChangeParametersColor(OverviewElectricalDiagramWorkspaceViewModel vm,List<devDept.Eyeshot.Entities.Attribute> attributeList, string title)
        {
            try
            {
                // The first attribute is assumed to exist; the menu item that calls this is only
                // created when the list is non-empty.
                if (TryGetParamAttributeData(attributeList[0], out ParameterAttribureData data))
                {
                    var configurations = new List<DiagramParameterConfigurationData>();
                    var configuration = new DiagramParameterConfigurationData(OverviewParameterConfigurationType.Color, data);
                    configurations.Add(configuration);
                    configuration = new DiagramParameterConfigurationData(OverviewParameterConfigurationType.ApplyAllParametersInDiagram, null);
                    configurations.Add(configuration);
                    configuration = new DiagramParameterConfigurationData(OverviewParameterConfigurationType.SetAsDefault, null);
                    configurations.Add(configuration);
                    var vmt = new ParameterEditViewModel(title, configurations);
                    var dlg = new ParamererEditWindow();
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    dlg.DataContext = vmt;
                    dlg.ShowDialog();
                    if (!vmt.IsCancel && vmt.ChangedConfigurations.Count > 0)
                    {
                        // Slot 0 holds the connected color, slot 1 the error color and slot 2 the
                        // event color; each changed color entry replaces only its own slot, so
                        // unchanged colors keep the seed's value.
                        var colors = new Color[] { data.ConnectedColor, data.ErrorColor, data.EventColor };
                        List<devDept.Eyeshot.Entities.Attribute> selectedAttributes = new List<devDept.Eyeshot.Entities.Attribute>(attributeList);

                        foreach (var item in vmt.ChangedConfigurations)
                        {
                            if (item != null)
                            {
                                switch (item.Type)
                                {
                                    case OverviewParameterConfigurationType.Color:

                                        if (item is ColorParameterConfiguration c)
                                        {
                                            switch (c.ColorType)
                                            {

                                                case DiagramParameterColorType.Connected:
                                                    colors[0] = c.GetDrawingColor();
                                                    break;
                                                case DiagramParameterColorType.ERROR:
                                                    colors[1] = c.GetDrawingColor();
                                                    break;
                                                case DiagramParameterColorType.Event:
                                                    colors[2] = c.GetDrawingColor();
                                                    break;
                                            }
                                        }
                                        break;

                                    case OverviewParameterConfigurationType.ApplyAllParametersInDiagram:
                                        if (item is CheckBoxParameterConfiguration applyBox && applyBox.IsChecked)
                                        {
                                            selectedAttributes.Clear();
                                            foreach (var block in model.Blocks)
                                            {
                                                foreach (var attr in this.GetBlockAttributes(block))
                                                {
                                                    if (TryGetParamAttributeData(attr, out ParameterAttribureData data1))
                                                    {
                                                        selectedAttributes.Add(attr);
                                                    }
                                                }
                                            }

                                        }
                                        break;
                                    case OverviewParameterConfigurationType.SetAsDefault:
                                        // The defaults receive the colors array as it stands when
                                        // this entry is reached, so a color entry processed after
                                        // it is not included in the stored defaults.
                                        ElectricalDiagramDefaults.CONNECTED_COLOR = colors[0];
                                        ElectricalDiagramDefaults.ERROR_COLOR = colors[1];
                                        ElectricalDiagramDefaults.EVENT_COLOR = colors[2];
                                        ElectricalDiagramDefaults.SaveDefaults();

                                        break;
                                }
                            }
                        }
                        // Every target attribute gets all three colors, including attributes whose
                        // own colors differed from the seed.
                        if (selectedAttributes.Count > 0)
                        {
                            foreach (var attribyte in  selectedAttributes)
                            {
                                if(TryGetParamAttributeData(attribyte,out ParameterAttribureData dataParam))
                                {
                                    dataParam.SetColor(colors[0], colors[1], colors[2]);
                                }
                            }
                        }
                        if (vm != null)
                        {
                            vm.SignElectricalDiagramAsChanged(true);
                        }
                        this.UpdateWpfGraphics(false);
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Renames parameter attributes. The Tag is rebuilt as the new name followed by the text
        /// after the last separator: if the separator is at index 4 of a 10-character Tag,
        /// characters 5 to 9 are appended. The separator itself is not kept, and a separator at
        /// index 0 counts as absent.
        /// </summary>
        private void ChangeParameterDisplayName(OverviewElectricalDiagramWorkspaceViewModel vm, List<devDept.Eyeshot.Entities.Attribute> attributeList, string title)
        {
            try
            {
                var configurations = new List<DiagramParameterConfigurationData>();
                foreach (var attribute in attributeList)
                {
                    if (TryGetParamAttributeData(attribute, out ParameterAttribureData data))
                    {
                        var configuration = new DiagramParameterConfigurationData(OverviewParameterConfigurationType.Name, data);
                        configurations.Add(configuration);
                    }
                }
                var vmt = new ParameterEditViewModel(title, configurations);
                var dlg = new ParamererEditWindow();
                dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                dlg.DataContext = vmt;
                dlg.ShowDialog();
                if (!vmt.IsCancel)
                {
                    lock (_attributeLock)
                    {
                        foreach (var item in vmt.ChangedConfigurations)
                        {
                            if (item is TextParameterConfiguration textConfg)
                            {
                                var attibute = textConfg.Data.AttachedAttribute;
                                // keep the text after the display name separator
                                var separetorIndex = attibute.Tag.LastIndexOf(ElectricalDiagramDefaults.PARAMETER_DISPLAY_NAME_SEPARATOR);
                                var parametersInAttributeTag = string.Empty;
                                if (separetorIndex > 0)
                                {
                                    parametersInAttributeTag = attibute.Tag.Substring(separetorIndex + 1);
                                }
                                attibute.Tag = textConfg.Value + parametersInAttributeTag;
                                textConfg.Data.DisplayName = textConfg.Value;
                            }
                        }
                        if (vm != null)
                        {
                            vm.SignElectricalDiagramAsChanged(true);
                        }
                    }
                    // Regen is needed here because attribute text changed.
                    this.UpdateWpfGraphics(true);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }



        }

        /// <summary>
        /// Changes the font size of a parameter block, seeded from the first attribute. The scope
        /// option depends on whether that attribute's Value names a table block, in which case it
        /// offers the whole table, or otherwise the whole diagram.
        /// </summary>
        private void ChangeFontSize(OverviewElectricalDiagramWorkspaceViewModel vm, string title, List<devDept.Eyeshot.Entities.Attribute> attributeList)
        {
            try
            {
                var attr = attributeList[0];
                if (TryGetParamAttributeData(attributeList[0], out ParameterAttribureData data))
                {
                    var configurations = new List<DiagramParameterConfigurationData>();
                    var configuration = new DiagramParameterConfigurationData(OverviewParameterConfigurationType.Font, data);
                    configurations.Add(configuration);
                    if (attr.Value.Contains(ElectricalDiagramDefaults.BLOCK_TABLE_PREFIX))
                    {
                        configuration = new DiagramParameterConfigurationData(OverviewParameterConfigurationType.ApplyAllParametersInTable, null);
                        configurations.Add(configuration);
                    }
                    else
                    {
                        configuration = new DiagramParameterConfigurationData(OverviewParameterConfigurationType.ApplyAllParametersInDiagram, null);
                        configurations.Add(configuration);
                    }
                    configuration = new DiagramParameterConfigurationData(OverviewParameterConfigurationType.SetAsDefault, null);
                    configurations.Add(configuration);
                    var vmt = new ParameterEditViewModel(title, configurations);
                    var dlg = new ParamererEditWindow();
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    dlg.DataContext = vmt;
                    dlg.ShowDialog();
                    if (!vmt.IsCancel)
                    {
                        // A size of -1 means no size was entered; together with the later
                        // "fontSize > 0" check, nothing is resized or stored as default without a
                        // positive size.
                        var fontSize = -1d;
                        // By default only the right-clicked block's attributes are resized; an
                        // apply-all entry replaces this with one group per block.
                        var allAttrs = new List<IEnumerable<devDept.Eyeshot.Entities.Attribute>>() { attributeList };
                        bool isApplyForAllAttrs = false;
                        foreach (var item in vmt.ChangedConfigurations)
                        {
                            if (item != null)
                            {
                                switch (item.Type)
                                {
                                    case OverviewParameterConfigurationType.Font:
                                        if (item is NumericParameterConfiguraion numericItem)
                                        {
                                            fontSize = numericItem.GetNumericValue();
                                        }
                                        break;
                                    case OverviewParameterConfigurationType.ApplyAllParametersInTable:
                                        // The target becomes every block linked to a cell of the
                                        // table under the first attribute's insertion point; if no
                                        // size was entered yet, the first attribute's current size
                                        // is used, so the attributes are still restacked.
                                        if (item is CheckBoxParameterConfiguration applyTableBox && applyTableBox.IsChecked)
                                        {
                                            allAttrs.Clear();
                                            var att = attributeList.First();
                                            if (this.TryGetTable(att.InsertionPoint, out devDept.Eyeshot.Entities.Table table))
                                            {

                                                if (this.TryGetTableBlocks(table, out IEnumerable<devDept.Eyeshot.Block> blocks))
                                                {
                                                    foreach (var block in blocks)
                                                    {
                                                        var attrsInTable = this.GetAttributesOfBlock(block);
                                                        if (attrsInTable != null && attrsInTable.Count() > 0)
                                                        {
                                                            allAttrs.Add(attrsInTable);
                                                        }
                                                    }
                                                }
                                            }
                                            if (fontSize == -1d)
                                            {
                                                fontSize = data.FontSize;
                                            }
                                            isApplyForAllAttrs = true;

                                        }
                                        break;

                                    case OverviewParameterConfigurationType.ApplyAllParametersInDiagram:
                                        if (item is CheckBoxParameterConfiguration applyBox && applyBox.IsChecked)
                                        {
                                            allAttrs.Clear();
                                            // Diagram scope covers only prefixed blocks that are
                                            // not table blocks, so table cells keep their own
                                            // size.
                                            foreach (var block in model.Blocks.Where(x => x.Name.Contains(ElectricalDiagramDefaults.BLOCK_PREFIX)))
                                            {
                                                if (!block.Name.Contains(ElectricalDiagramDefaults.BLOCK_TABLE_PREFIX))
                                                {
                                                    var attrsInTable = this.GetAttributesOfBlock(block);
                                                    if (attrsInTable != null && attrsInTable.Count() > 0)
                                                    {
                                                        allAttrs.Add(attrsInTable);
                                                    }
                                                }
                                            }
                                            isApplyForAllAttrs = true;

                                        }
                                        break;
                                    case OverviewParameterConfigurationType.SetAsDefault:
                                        // Nothing is stored when no size was entered in this
                                        // dialog pass.
                                        if (fontSize > 0)
                                        {
                                            ElectricalDiagramDefaults.FONT_SIZE = fontSize;
                                            ElectricalDiagramDefaults.SaveDefaults();
                                        }

                                        break;
                                }
                                // Once an apply-all entry has been handled the loop stops, so any
                                // later entries, such as the font size or set-as-default, are not
                                // read.
                                if (isApplyForAllAttrs) break;
                            }
                        }
                        // Each group is sorted by Y; the lowest attribute keeps its position and
                        // each next one is placed size plus shift above the previous. With size 3,
                        // shift 1 and the lowest at Y=10, the others land at 14 and 18.
                        if (allAttrs.Count > 0 && fontSize > 0)
                        {
                            foreach (var attrs in allAttrs)
                            {
                                var orderedattrs = attrs.OrderBy(s => s.InsertionPoint.Y).ToList<devDept.Eyeshot.Entities.Attribute>();
                                orderedattrs[0].Height = fontSize;
                                for (int i = 1; i < orderedattrs.Count; i++)
                                {
                                    orderedattrs[i].Height = fontSize;
                                    orderedattrs[i].InsertionPoint = new devDept.Geometry.Point3D(orderedattrs[i].InsertionPoint.X, orderedattrs[i - 1].InsertionPoint.Y + fontSize + _verticalShift, orderedattrs[i].InsertionPoint.Z);
                                }

                                foreach (var attribut in orderedattrs)
                                {
                                    if (TryGetParamAttributeData(attribut, out ParameterAttribureData data1))
                                    {
                                        data1.FontSize = fontSize;
                                        data1.SaveData();
                                    }
                                }
                            }
                            if (vm != null)
                            {
                                vm.SignElectricalDiagramAsChanged(true);
                            }

                        }
                        // Regen is needed here because heights and positions changed.
                        this.UpdateWpfGraphics();
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Returns a new list of every Attribute entity in the block, parameter or not; being a
        /// copy, it can be iterated while the block is modified.
        /// </summary>
        private IEnumerable<devDept.Eyeshot.Entities.Attribute> GetAttributesOfBlock(devDept.Eyeshot.Block block)
        {
            var attrs = new List<devDept.Eyeshot.Entities.Attribute>();
            foreach (var ent in block.Entities)
            {
                if (ent is devDept.Eyeshot.Entities.Attribute attribute)
                {
                    attrs.Add(attribute);
                }
            }
            return attrs;
        }


        /// <summary>
        /// Only the item collection is cleared; the menu itself is kept and reused.
        /// </summary>
        private void ClearConextMenu()
        {
            ContextMenuOptions.Clear();
        }

        /// <summary>
        /// Creates a straight line from the block's base point to newPoint at Z 0, adds it to the
        /// model and to the block, then sets its visibility. SetConnectingLineVisibility also marks
        /// the diagram changed and releases the selection.
        /// </summary>
        private void DrawConnectingLine(devDept.Eyeshot.Block block, bool isLineVisible, devDept.Geometry.Point3D newPoint)
        {
            var startPoint = new devDept.Geometry.Point3D(block.BasePoint.X, block.BasePoint.Y);
            var endPoint = new devDept.Geometry.Point3D(newPoint.X, newPoint.Y);
            var lineEntity = new devDept.Eyeshot.Entities.Line(startPoint, endPoint);

            this.model.Entities.Add(lineEntity);

            block.Entities.Add(lineEntity);
            this.SetConnectingLineVisibility(block, isLineVisible);
        }


        /// <summary>
        /// Lets the user choose the parameters of the selected entity's block, creating the block
        /// when the entity has none. The choice is merged into `_compParamsDict`, attributes that
        /// are no longer selected are removed, and missing ones are added.
        /// </summary>
        private void AddRemoveParameters()
        {
            try
            {
                var isMatchingbetweenTableToDiagram = false;
                var vm = this.DataContext as OverviewElectricalDiagramWorkspaceViewModel;
                var changedParameteres = new Dictionary<Guid, IEnumerable<MeasurementParameterBase>>();

                if (_slectedEntityIndex == -1)
                {
                    return;
                }
                var selectedEnt = this.model.Entities[_slectedEntityIndex];
                if (TryGetBlockByEntity(selectedEnt, out devDept.Eyeshot.Block block))
                {
                    // The block's current parameters go to the controller as the starting
                    // selection; a null result ends the command without any change.
                    changedParameteres = GetAllParametersInBlock(block);
                }
                var diagParams = _overviewController.AddRemoveElectricalDiagramRTParameters(vm.ServerKey, changedParameteres);
                if (diagParams == null)
                {
                    return;
                }
                // Without a block, a table click creates a table-prefixed block at the clicked
                // cell's bottom-left corner and links it to that cell; any other entity gets an
                // entity-prefixed block at its vertex average, mapped from that entity.
                if (block == null)
                {
                    block = new devDept.Eyeshot.Block(string.Empty);
                    if (selectedEnt is devDept.Eyeshot.Entities.Table ent && this._mouseSelectedPosition != null)
                    {
                        model.ScreenToPlane(this._mouseSelectedPosition.Value, xyPlane, out devDept.Geometry.Point3D point);
                        if (TryGetCellInfo(ent, point, out TableCellData data))
                        {
                            if (data.Block == null)
                            {
                                data.Block = block;
                            }
                            block.BasePoint = data.BottomLeftCornerPoint;
                            block.Name = string.Format("{0}{1}", ElectricalDiagramDefaults.BLOCK_TABLE_PREFIX, Guid.NewGuid());
                        }
                    }
                    else
                    {
                        block.Name = string.Format("{0}{1}", ElectricalDiagramDefaults.BLOCK_ENTITY_PREFIX, Guid.NewGuid());
                        block.BasePoint = this.GetAveragePoint(selectedEnt);
                        this._entityToBlockMap[selectedEnt] = block;
                    }
                    this.model.Blocks.Add(block);
                }
                if (block.Name.Contains(ElectricalDiagramDefaults.BLOCK_TABLE_PREFIX))
                {
                    isMatchingbetweenTableToDiagram = true;
                }

                foreach (var itemToRemove in changedParameteres)
                {
                    // Every parameter the block had is first removed from `_compParamsDict`,
                    // matched by its string form, so the merge below rebuilds the block's share
                    // from the returned selection alone.
                    if (this._compParamsDict.ContainsKey(itemToRemove.Key))
                    {
                        foreach (var param in itemToRemove.Value)
                        {
                            this._compParamsDict[itemToRemove.Key].RemoveAll(x => x.ToString() == param.ToString());
                        }
                    }
                }

                if (_compParamsDict == null)
                {
                    _compParamsDict = new Dictionary<Guid, List<MeasurementParameterBase>>();
                    foreach (var item in diagParams)
                    {
                        _compParamsDict.Add(item.Key, item.Value.ToList());
                    }
                }
                else
                {
                    // Returned parameters are merged in without duplicates. A component returned
                    // with an empty list is removed from the dictionary and from the result, so no
                    // attributes are added for it.
                    var diagParamsToRemove = new List<Guid>();
                    foreach (var pair in diagParams)
                    {
                        var compid = pair.Key;
                        var param = pair.Value.ToList();
                        if (this._compParamsDict.ContainsKey(compid))
                        {
                            if (param == null || param.Count() == 0)
                            {
                                this._compParamsDict.Remove(compid);
                                diagParamsToRemove.Add(compid);
                                continue;
                            }
                            foreach (var p in param)
                            {
                                if (!this._compParamsDict[compid].Contains(p))
                                {
                                    this._compParamsDict[compid].Add(p);
                                }
                            }
                        }
                        else
                        {
                            this._compParamsDict.Add(compid, param);
                        }
                      
                    }
                    foreach (var item in diagParamsToRemove)
                    {
                        diagParams.Remove(item);
                    }
                }
                // The location is taken before the old attributes are removed, so the new stack
                // starts where the previous lowest attribute was.
                var connctingLineLocation = GetParamLocation(block);

                // RemoveDeletedParameters drops attributes whose parameter is no longer in
                // `_compParamsDict`, and the block if it ends up empty; AddNewParameters then
                // creates the attributes still missing and restacks them.
                RemoveDeletedParameters(block);
                AddNewParameters(block, connctingLineLocation, diagParams, isMatchingbetweenTableToDiagram);
                this.UpdateWpfGraphics();
                var newCompParamDict = GetAllParams();
                vm?.UpdateRTParams(newCompParamDict, false);
                this._slectedEntityIndex = -1;
                this._mouseSelectedPosition = null;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
        /// <summary>
        /// Adds an attribute for each returned parameter that the block does not already show,
        /// restacks all of the block's parameter attributes from paramsLocation upward, and draws a
        /// connecting line when none exists and the block is not in a table cell.
        /// </summary>
        private void AddNewParameters(devDept.Eyeshot.Block block, devDept.Geometry.Point3D paramsLocation, Dictionary<Guid, IEnumerable<MeasurementParameterBase>> newParams, bool isTableCell)
        {

            var vm = this.DataContext as OverviewElectricalDiagramWorkspaceViewModel;
            if (block == null || vm == null || newParams.Count == 0)
            {
                return;
            }

            try
            {
                devDept.Eyeshot.Entities.Line connectingLine = null;
                // A line is looked up only when the block already has entities; a brand-new block
                // has none, so the connecting line stays null and one is drawn at the end.
                if (block.Entities.Count > 0)
                {
                    var point = GetConnectingLineEndPoint(paramsLocation, out devDept.Eyeshot.Entities.Line line);
                    connectingLine = line;
                }
                var attributeHeight = this.GetAttributeHeight(block);
                foreach (var item in newParams)
                {
                    var paramCompID = item.Key;
                    
                    foreach (var param in item.Value)
                    {
                        var isExists = false;
                        // A parameter already shown for the same component is skipped, so
                        // repeating a selection never duplicates an attribute.
                        foreach (var blockEntity in GetBlockAttributes(block))
                        {
                            if (TryGetParamAttributeData(blockEntity,out ParameterAttribureData existingData) && paramCompID == existingData.ComponentID && existingData.Parameter == param)
                            {
                                isExists = true;
                                break;
                            }
                        }
                        if (!isExists)
                        {
                            var attr = AddNewParameter(block, paramsLocation, attributeHeight, paramCompID, param, isTableCell);
                        }
                    }
                }
                // order and set location for all parameters in block
                var space = 0;
                // Attribute k, counting in block order, goes to paramsLocation.Y plus k times the
                // height plus k times the shift; with Y=5, height 2 and shift 1 that gives 5, 8,
                // 11.
                foreach (var blockEntity in GetBlockAttributes(block))
                {
                    if (IsEntityHasParameters(blockEntity))
                    {
                        blockEntity.InsertionPoint = new devDept.Geometry.Point3D(paramsLocation.X, paramsLocation.Y, paramsLocation.Z);
                        blockEntity.InsertionPoint.Y = blockEntity.InsertionPoint.Y + (space * attributeHeight) + (space > 0 ? space * _verticalShift : 0d);
                        space++;
                    }

                }
               
                // Table cells never get a connecting line; their parameters are placed inside the
                // cell.
                if (connectingLine == null && !isTableCell)
                {
                    DrawConnectingLine(block, true, paramsLocation);

                }

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);

            }
        }
        /// <summary>
        /// Builds one parameter attribute and registers it in the block, the model and both maps
        /// under the lock. Value carries the prefix plus the block name so LoadBlocks can regroup
        /// it after saving and reloading, and Prompt carries the data's text form.
        /// </summary>
        private devDept.Eyeshot.Entities.Attribute AddNewParameter(devDept.Eyeshot.Block block, devDept.Geometry.Point3D paramsLocation, double attributeHeight, Guid paramCompID, MeasurementParameterBase param,bool isTableCell)
        {
            devDept.Eyeshot.Entities.Attribute attr = null;
            
             var paramTextToInsert = CreateParameterText(param, paramCompID);
             var data = this.CreateAtrributeData(paramCompID, param, paramTextToInsert, block);
                attr = new devDept.Eyeshot.Entities.Attribute(paramsLocation, paramTextToInsert, string.Empty, attributeHeight); 
                attr.Color = GetConnectedColor(block);
                attr.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                attr.Value = ElectricalDiagramDefaults.PARAMETRER_PREFIX + block.Name;
                data.AttachedAttribute = attr;
                // Inside a table cell the display name is empty and the attribute cannot be
                // dragged.
                if (isTableCell)
                {
                    data.DisplayName = string.Empty;
                    data.IsMovable = false;
                }
                attr.Prompt = data.ToString();

                lock (_attributeLock)
                {
                    block.Entities.Add(attr);
                    this.model.Entities.Add(attr);
                    this._entityToBlockMap[attr] = block;
                    this._attribureDataMap[attr] = data;
                }
            
            return attr;
        }

        /// <summary>
        /// Colors and font size are copied from the first parameter attribute already in the block,
        /// so an added parameter looks like its siblings; a block without one keeps the data's own
        /// values.
        /// </summary>
        private ParameterAttribureData CreateAtrributeData(Guid paramCompID, MeasurementParameterBase param,string text,devDept.Eyeshot.Block block)
        {
            var data = new ParameterAttribureData()
            {
                ComponentID = paramCompID,
                Parameter = param,
                DisplayName = text

            };
            foreach (var entity in  this.GetBlockAttributes(block))
            {
                if (this.IsParameterAttributeEntity(entity) && this.TryGetParamAttributeData(entity, out ParameterAttribureData existingData))
                {
                    data.ConnectedColor = existingData.ConnectedColor;
                    data.ErrorColor = existingData.ErrorColor;
                    data.EventColor = existingData.EventColor;
                    data.FontSize = existingData.FontSize;
                    break;
                }
            }
            return data;
        }

        /// <summary>
        /// Connected color of the block's first parameter attribute, or the default when the block
        /// has none.
        /// </summary>
        private System.Drawing.Color GetConnectedColor(devDept.Eyeshot.Block block)
        {
            var res = ElectricalDiagramDefaults.CONNECTED_COLOR;
            foreach (var entity in this.GetBlockAttributes(block))
            {
                if (this.IsParameterAttributeEntity(entity) && this.TryGetParamAttributeData(entity, out ParameterAttribureData existingData))
                {
                    res = existingData.ConnectedColor;
                    break;
                }
            }
            return res;

        }
        /// <summary>
        /// Height of the last parameter attribute in block order, or the default font size for a
        /// null block or one without parameters.
        /// </summary>
        private double GetAttributeHeight(devDept.Eyeshot.Block block)
        {
            var height = ElectricalDiagramDefaults.FONT_SIZE;
            if (block == null)
            {
                return height;
            }
            foreach (var blockEntity in GetBlockAttributes(block))
            {
                if (this.TryGetParamAttributeData(blockEntity, out ParameterAttribureData existingData))
                {
                    height = blockEntity.Height;
                }
            }
            return height;
        }

        /// <summary>
        /// Removes attributes whose component is missing from `_compParamsDict` or whose parameter
        /// is not in that component's list. A block left with no parameters loses its connecting
        /// line and is removed from the model's blocks.
        /// </summary>
        private void RemoveDeletedParameters(devDept.Eyeshot.Block block)
        {
            if (block == null || block.Entities == null || block.Entities.Count == 0)
            {
                return;
            }
            var attrsToRemiove = new List<devDept.Eyeshot.Entities.Entity>();
            foreach (var item in this.GetBlockAttributes(block))
            {
                if(this.TryGetParamAttributeData(item,out ParameterAttribureData data))
                {
                    if (this._compParamsDict.TryGetValue(data.ComponentID, out List<MeasurementParameterBase> param))
                    {
                        if (!param.Contains(data.Parameter))
                        {
                            attrsToRemiove.Add(item);
                        }
                    }
                    else
                    {
                        attrsToRemiove.Add(item);
                    }
                }
                

            }
            foreach (var attr in attrsToRemiove)
            {
                RemoveEntity(block, attr);
            }
            if (GetAllParametersInBlock(block).Count == 0)
            {
                RemoveConnectingLine(block);
                this.model.Blocks.Remove(block);
            }
        }

        /// <summary>
        /// Removes one entity from the block, the model and the entity map under the lock. The
        /// parameter check runs first because it needs the block mapping that is removed below; for
        /// a parameter attribute, its parameter also leaves `_compParamsDict`, its component leaves
        /// when the list becomes empty, and its data entry is dropped.
        /// </summary>
        private void RemoveEntity(devDept.Eyeshot.Block block, devDept.Eyeshot.Entities.Entity item)
        {
            lock (_attributeLock)
            {
                var isParameterAttribute = item is devDept.Eyeshot.Entities.Attribute && this.IsEntityHasParameters(item);
                item.Dispose();
                block.Entities.Remove(item);
                this.model.Entities.Remove(item);
                this._entityToBlockMap.Remove(item);
                if (isParameterAttribute)
                {
                    var attribute = item as devDept.Eyeshot.Entities.Attribute;
                    if (this.TryGetParamAttributeData(attribute, out ParameterAttribureData addData) && this._compParamsDict.ContainsKey(addData.ComponentID))
                    {
                        this._compParamsDict[addData.ComponentID].Remove(addData.Parameter);
                        if (this._compParamsDict[addData.ComponentID].Count == 0)
                        {
                            this._compParamsDict.Remove(addData.ComponentID);
                        }
                    }
                    this._attribureDataMap.Remove(attribute);
                }
            }
        }

        /// <summary>
        /// Builds the key form, component id then separator then parameter text, that
        /// IsCompParameter splits; a null parameter yields an empty string.
        /// </summary>
        private string CreateParamterToInsert(Guid key, MeasurementParameterBase param)
        {
            var paramParts = string.Empty;
            if (param == null)
            {
                return paramParts;
            }
            paramParts = string.Format("{0}{1}{2}", key.ToString(), ElectricalDiagramDefaults.ATTRIBURE_DATA_SEPARATOR, param.ToString());
            return paramParts;
        }
        /// <summary>
        /// Returns the live dictionary itself, so the view model sees later changes without another
        /// call.
        /// </summary>
        private Dictionary<Guid, List<MeasurementParameterBase>> GetAllParams()
        {
            return _compParamsDict;
        }

        /// <summary>
        /// Rebuilds `_compParamsDict` from every block reachable from a model entity. The Contains
        /// check skips parameters already listed, so visiting one block through several of its
        /// entities adds nothing twice.
        /// </summary>
        private void GetAllParamsOnInit(devDept.Eyeshot.Model model)
        {
            try
            {
                 _compParamsDict = new Dictionary<Guid, List<MeasurementParameterBase>>();
                var blocks = new HashSet<devDept.Eyeshot.Entities.Entity>();
                foreach (var ent in model.Entities)
                {
                    if (!blocks.Contains(ent) && TryGetBlockByEntity(ent, out devDept.Eyeshot.Block block))
                    {
                        foreach (var item in this.GetAllParametersInBlock(block))
                        {
                            if (!_compParamsDict.TryGetValue(item.Key, out List<MeasurementParameterBase> paramlist))
                            {
                                paramlist = new List<MeasurementParameterBase>();
                                _compParamsDict.Add(item.Key, paramlist);
                            }
                            foreach (var param in item.Value)
                            {
                                if (!paramlist.Contains(param))
                                {
                                    paramlist.Add(param);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Handles the MouseDown event of the canvas.
        /// </summary>
        private void Canvas_LeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Starts a selection: the press is ignored when the button is not down, an action mode
            // is active, or the cursor is on the toolbar. A press on anything that is not a
            // parameter entity clears the selection at once, so only parameter blocks can be
            // dragged, and only then is moveFrom set.
            try
            {
                System.Drawing.Point pointToGet = RenderContextUtility.ConvertPoint(this.model.GetMousePosition(e));
                if (e.LeftButton != MouseButtonState.Pressed ||
             model.ActionMode != devDept.Eyeshot.actionType.None ||
             model.ActiveViewport.ToolBar.Contains(pointToGet))
                {
                    return;
                }

                this._slectedEntityIndex = this.model.GetEntityUnderMouseCursor(pointToGet);
                this._mouseSelectedPosition = pointToGet;

                if (!this.IsParameterAttributeEntity(_slectedEntityIndex))
                {
                    this.ReleaseSelectEntity();
                }

                if (_slectedEntityIndex < 0)
                {
                    return;
                }
                model.ScreenToPlane(pointToGet, xyPlane, out moveFrom);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

        }

        /// <summary>
        /// Handles the MouseMove event of the canvas. Highlights the entity or table cell under the cursor, or drags the selected parameters.
        /// </summary>
        private void Canvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // With no button pressed, this hovers: it outlines the table cell or highlights the
            // entity under the cursor. With the left button pressed on a movable parameter
            // attribute, it drags that attribute's whole block.
            try
            {
                if (_contextMenu != null)
                {
                    if (_contextMenu.IsOpen)
                    {
                        return;
                    }
                }
                if (_isMenuDialogOn)
                {
                    return;
                }

                System.Drawing.Point pointToGet = RenderContextUtility.ConvertPoint(this.model.GetMousePosition(e));

                // The previous cell outline is always removed first, so at most one outline is in
                // the model.
                if (e.LeftButton != MouseButtonState.Pressed)
                {
                    int entiIndex = this.model.GetEntityUnderMouseCursor(pointToGet);
                    if (this.highlightedCell != null)
                    {
                        model.Entities.Remove(highlightedCell);
                        highlightedCell = null;

                    }
                    if (entiIndex != -1 && entiIndex < model.Entities.Count())
                    {
                        var entity= this.model.Entities[entiIndex];
                        var tableEnt = entity as devDept.Eyeshot.Entities.Table;
                        if (tableEnt != null)
                        {
                            model.ScreenToPlane(pointToGet, xyPlane, out devDept.Geometry.Point3D point);
                            if(TryGetCellInfo(tableEnt,point,out TableCellData data))
                            {
                                highlightedCell = new devDept.Eyeshot.Entities.LinearPath(data.BottomLeftCornerPoint.X, data.BottomLeftCornerPoint.Y, data.Width, data.Height);
                                highlightedCell.LineWeight = 2f;
                                highlightedCell.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                                highlightedCell.Color = HIGHLIGHT_COLOR;
                                highlightedCell.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                                this.model.Entities.Add(highlightedCell);
                                this.UpdateWpfGraphics(false);
                            }
                        }
                        else
                        {
                            this.HighLightEntity(entiIndex);
                        }

                    }
                    else
                    {
                        this.HighLightEntity(entiIndex);
                    }

                    
                }

                if (e.LeftButton != MouseButtonState.Pressed ||
                    model.ActionMode != devDept.Eyeshot.actionType.None ||
                    model.ActiveViewport.ToolBar.Contains(pointToGet))
                {
                    return;
                }

                if (_slectedEntityIndex != -1 && e.LeftButton == MouseButtonState.Pressed)
                {

                    var attr = model.Entities[this._slectedEntityIndex] as devDept.Eyeshot.Entities.Attribute;
                    if (attr != null && this._attribureDataMap.TryGetValue(attr, out ParameterAttribureData data) && data.IsMovable)
                    {
                        model.ScreenToPlane(RenderContextUtility.ConvertPoint(this.model.GetMousePosition(e)), xyPlane, out devDept.Geometry.Point3D moveTo);
                        // Delta between the current and the previous plane point; from (10,5) to
                        // (12,4) it is (2,-1). Storing moveTo afterwards makes each move
                        // incremental.
                        var delta = devDept.Geometry.Vector3D.Subtract(moveTo, this.moveFrom);
                        if (this.TryGetBlockByEntity(attr, out devDept.Eyeshot.Block block))
                        {
                            // All parameter attributes of the block move together, and the
                            // connecting line's end follows while its start stays at the block's
                            // base point.
                            foreach (var item in this.GetBlockAttributes(block))
                            {
                                if (this.IsParameterAttributeEntity(item))
                                {
                                    item.Translate(delta);
                                }
                            }
                            this.RedrawConnectingLine(block, delta);
                            var vm = this.DataContext as OverviewElectricalDiagramWorkspaceViewModel;
                            if (vm != null)
                            {
                                vm.SignElectricalDiagramAsChanged(true);
                            }
                        }
                        UpdateWpfGraphics();
                        this.moveFrom = moveTo;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);

            }
        }

        /// <summary>
        /// Finds the cell containing point p, returning the cached cell data or creating and
        /// caching new data from the table's geometry; false only when p lies outside every row or
        /// column.
        /// </summary>
        private bool TryGetCellInfo(devDept.Eyeshot.Entities.Table entTable, devDept.Geometry.Point3D p,out TableCellData cell)
        {
            var res = false;
            cell = null;
            if (TryGetRowAndColumn(entTable, p, out int row, out int column))
            {
                if (this._tableDataMap.TryGetValue(entTable, out Dictionary<Tuple<int, int>, TableCellData> dict) && dict.TryGetValue(new Tuple<int, int>(row, column), out TableCellData data))
                {
                    cell = data;
                    res = true;
                }
                if (!res)
                {
                    var bottomleft = entTable.GetBottomLeftCorner(row, column);
                    var center = entTable.GetCenter(row, column);
                    var width = entTable.GetRectWidth(row, column);
                    var height = entTable.GetRectHeight(row, column);
                    cell = new TableCellData(entTable, row, column, bottomleft, center, width,height);
                    if (!this._tableDataMap.ContainsKey(entTable))
                    {
                        this._tableDataMap[entTable] = new Dictionary<Tuple<int, int>, TableCellData>();
                    }
                    this._tableDataMap[entTable][new Tuple<int, int>(row, column)] = cell;
                    res = true;
                }
            }
            return res;
        }
        /// <summary>
        /// Offsets from the table's first vertex are taken as absolute values, then column widths
        /// are summed until the offset falls in [start, start + width). With widths 10, 20 and 15,
        /// an X offset of 25 lies in [10,30), giving column 1; rows work the same way on Y. An
        /// offset exactly on the far edge lies outside.
        /// </summary>
        private bool TryGetRowAndColumn(devDept.Eyeshot.Entities.Table entTable, devDept.Geometry.Point3D p,out int row, out int column)
        {
            row = -1;
            column = -1;
            var res = false;
            var firstPoint = entTable.Vertices.First();
            var cal = p - firstPoint;
            cal = new devDept.Geometry.Point3D(Math.Abs(cal.X), Math.Abs(cal.Y));
            var lstsum = 0d;
            for (int i = 0; i < entTable.ColumnsWidths.Count(); i++)
            {
                var tempSum = lstsum + entTable.ColumnsWidths[i];
                if (lstsum <= cal.X && tempSum > cal.X)
                {
                    column = i;
                    break;
                }
                lstsum = tempSum;
            }
            lstsum = 0d;
            for (int i = 0; i < entTable.RowsHeights.Count(); i++)
            {
                var tempSum = lstsum + entTable.RowsHeights[i];
                if (lstsum <= cal.Y && tempSum > cal.Y)
                {
                    row = i;
                    break;
                }
                lstsum = tempSum;
            }
            if (row > -1 && column > -1)
            {
                res = true;
            }
            return res;
        }
        /// <summary>
        /// Handles the MouseUp event of the canvas.
        /// </summary>
        private void Canvas_LeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Releasing the button ends any drag by clearing the selection.
            this.ReleaseSelectEntity();
        }


        /// <summary>
        /// Checks the line found from the block's lowest attribute position, the same line
        /// SetConnectingLineVisibility toggles.
        /// </summary>
        private bool IsConnectingLineVisible(devDept.Eyeshot.Block block)
        {
            if (block == null)
            {
                return false;
            }
            devDept.Eyeshot.Entities.Line line = null;
            var paramLoc = this.GetParamLocation(block);
            var point = this.GetConnectingLineEndPoint(paramLoc, out line);
            return line != null && line.Visible;
        }
        /// <summary>
        /// Shows or hides the line touching the block's lowest attribute and marks the diagram
        /// changed only when such a line is found; the selection is released in either case.
        /// </summary>
        private void SetConnectingLineVisibility(devDept.Eyeshot.Block block, bool isVisible)
        {
            try
            {
                if (block == null)
                {
                    return;
                }
                devDept.Eyeshot.Entities.Line line = null;
                var paramLoc = this.GetParamLocation(block);
                var point = this.GetConnectingLineEndPoint(paramLoc, out line);
                if (line != null)
                {
                    line.Visible = isVisible;
                    UpdateWpfGraphics(false);
                    var vm = this.DataContext as OverviewElectricalDiagramWorkspaceViewModel;
                    if (vm != null)
                    {
                        vm.SignElectricalDiagramAsChanged(true);
                    }
                }

                this.ReleaseSelectEntity();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Moves only the end point of lines starting at the block's base point, so the line stays
        /// anchored at the base while its end follows the dragged attributes. It returns false for
        /// a null block or a zero delta.
        /// </summary>
        private bool RedrawConnectingLine(devDept.Eyeshot.Block block, devDept.Geometry.Vector3D delta)
        {
            if (block == null || delta.IsZero)
            {
                return false;
            }

            var isRedrawed = false;
            try
            {
                foreach (var item in this.GetBlockAttributeLines(block))
                {
                    if (item is devDept.Eyeshot.Entities.Line line)
                    {
                        line.EndPoint = line.EndPoint + delta;
                        isRedrawed = true;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

            return isRedrawed;
        }

        /// <summary>
        /// Scans model entities for a Line or LinearPath with a vertex whose X and Y exactly equal
        /// the start, and returns the first vertex of it with a different X: for a line from (5,5)
        /// to (20,8) and start (5,5) it returns (20,8). For a LinearPath the out line is a new Line
        /// from the path's start to its end that is not in the model. With no match, the out line
        /// is null and the start is returned at Z 0.
        /// </summary>
        private devDept.Geometry.Point3D GetConnectingLineEndPoint(devDept.Geometry.Point3D lineStartPoint, out devDept.Eyeshot.Entities.Line connectingLine)
        {
            connectingLine = null;
            try
            {
                foreach (var ent in this.model.Entities)
                {
                    connectingLine = ent as devDept.Eyeshot.Entities.Line;
                    if (connectingLine != null)
                    {
                        foreach (var ln in connectingLine.Vertices)
                        {
                            if (ln.X == lineStartPoint.X && ln.Y == lineStartPoint.Y)
                            {
                                foreach (var cl in connectingLine.Vertices)
                                {
                                    if (cl.X != lineStartPoint.X)
                                    {
                                        return new devDept.Geometry.Point3D(cl.X, cl.Y, 0);
                                    }
                                }

                            }
                        }

                    }
                    else if (ent is devDept.Eyeshot.Entities.LinearPath linearPath)
                    {
                        foreach (var ln in linearPath.Vertices)
                        {
                            if (ln.X == lineStartPoint.X && ln.Y == lineStartPoint.Y)
                            {
                                connectingLine = new devDept.Eyeshot.Entities.Line(linearPath.StartPoint, linearPath.EndPoint);
                                foreach (var cl in connectingLine.Vertices)
                                {
                                    if (cl.X != lineStartPoint.X)
                                    {
                                        return new devDept.Geometry.Point3D(cl.X, cl.Y, 0);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            connectingLine = null;
            return new devDept.Geometry.Point3D(lineStartPoint.X, lineStartPoint.Y);

        }

        /// <summary>
        /// Removes the first line in the block that starts at the base point and has a vertex
        /// there, and returns its visibility; it returns true when no such line is found.
        /// </summary>
        private bool RemoveConnectingLine(devDept.Eyeshot.Block block)
        {
            devDept.Eyeshot.Entities.Line line = null;
            var isFound = false;
            var visble = true;
            try
            {
                if (block != null)
                {

                    foreach (var item in this.GetBlockAttributeLines(block))
                    {
                        line = item as devDept.Eyeshot.Entities.Line;
                        if (line != null)
                        {
                            foreach (var ln in line.Vertices)
                            {
                                if (ln.X == block.BasePoint.X && ln.Y == block.BasePoint.Y)
                                {
                                    RemoveEntity(block, line);
                                    visble = line.Visible;
                                    isFound = true;
                                    break;
                                }

                            }
                        }
                        if (isFound)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

            return visble;

        }

        /// <summary>
        /// Exact coordinate equality selects the lines that start at the block's base point, which
        /// are the lines RedrawConnectingLine moves.
        /// </summary>
        private IEnumerable<devDept.Eyeshot.Entities.Entity> GetBlockAttributeLines(devDept.Eyeshot.Block block)
        {
            return block.Entities.Where(x => x is devDept.Eyeshot.Entities.Line
           && ((devDept.Eyeshot.Entities.Line)x).StartPoint.X == block.BasePoint.X
           && ((devDept.Eyeshot.Entities.Line)x).StartPoint.Y == block.BasePoint.Y);
        }
        /// <summary>
        /// Paints the entity at index with the highlight color and resets the previously
        /// highlighted one to its layer color. Parameter entities are never highlighted, and -1
        /// does nothing.
        /// </summary>
        private void HighLightEntity(int index)
        {
            if (index == -1)
            {
                return;
            }

            if (_highlightedEntityIndex != -1 && !this.IsParameterAttributeEntity(index))
            {
                this.model.Entities[_highlightedEntityIndex].ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byLayer;

                // highlight the new one
                _highlightedEntityIndex = index;
                if (index != -1 && index < this.model.Entities.Count())
                {
                    this.model.Entities[_highlightedEntityIndex].Color = this.HIGHLIGHT_COLOR;
                    this.model.Entities[_highlightedEntityIndex].ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                }
            }
            else if (index != -1  && index < this.model.Entities.Count() && !this.IsParameterAttributeEntity(index))
            {
                this._highlightedEntityIndex = index;
                var ent = this.model.Entities[_highlightedEntityIndex];
                ent.Color = this.HIGHLIGHT_COLOR;
                ent.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
            }
            UpdateWpfGraphics(false);
        }

        /// <summary>
        /// Collects attributes whose Prompt starts with the component-guid marker and whose Tag
        /// equals the component id, then removes them and restacks each affected block.
        /// </summary>
        private void Vm_AllParametersRemovedEvent(object sender, Guid compId)
        {
            try
            {
                var blockToRemove = new List<devDept.Eyeshot.Entities.Attribute>();
                foreach (var ent in model.Entities)
                {
                    if (ent is devDept.Eyeshot.Entities.Attribute attr && attr.Prompt.StartsWith(DwgEntityAttributeEnum.ComponentGuid.Value) && attr.Tag == compId.ToString() )
                    {
                        blockToRemove.Add(attr);
                    }
                }
                this.RemoveAttributes(blockToRemove);
                this.UpdateWpfGraphics();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Only the first matching attribute's block is cleared; the loop stops there because
        /// removing entities changes model.Entities.
        /// </summary>
        private void Vm_RemoveComponentFromDiagramEvent(object sender, RemoveComponentFromMapArgs e)
        {
            try
            {
                foreach (var ent in model.Entities)
                {
                    if (ent is devDept.Eyeshot.Entities.Attribute attr && attr.Prompt.StartsWith(DwgEntityAttributeEnum.ComponentGuid.Value) && attr.Tag == e.ComponentID.ToString() && TryGetBlockByEntity(attr, out devDept.Eyeshot.Block block))
                    {
                        this.RemoveAllAttributes(block);
                        this.RemoveConnectingLine(block);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Collects the block's parameter attributes first, then removes them through
        /// RemoveAttributes, which also restacks the block.
        /// </summary>
        private void RemoveAllAttributes(devDept.Eyeshot.Block block)
        {
            try
            {
                var res = new List<devDept.Eyeshot.Entities.Attribute>();
                foreach (var ent in this.GetBlockAttributes(block))
                {
                    if (TryGetParamAttributeData(ent,out ParameterAttribureData data))
                    {
                        res.Add(ent);
                    }
                }
                this.RemoveAttributes(res);
                this.UpdateWpfGraphics();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
        /// <summary>
        /// Removes only the first parameter attribute whose Prompt starts with attrName.
        /// </summary>
        private void RemoveAttribute(devDept.Eyeshot.Block block, string attrName)
        {
            try
            {
                foreach (var ent in this.GetBlockAttributes(block))
                {
                    if (TryGetParamAttributeData(ent, out ParameterAttribureData data) && ent.Prompt.StartsWith(attrName))
                    {
                        this.RemoveEntity(block, ent);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

   

        private void Vm_RealTimeDataArrivedEvent(object sender, Infrastructers.Events.RealtimeEvents.RealtimeEventArgs e)
        {
            // Dispatcher.Invoke runs the update on the view's UI thread and waits for it to
            // finish, so attributes and the model are changed on the thread that owns them.
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                try
                {
                    this.AssignRealTimeData(sender, e);
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }

            }));

        }

        /// <summary>
        /// Builds a map of block to component to parameter strings from the model, turns those
        /// strings back into parameter objects, and applies each incoming value whose parameter is
        /// in that set to the matching attributes of that block. A string that fails to parse is
        /// logged and skipped without stopping the others.
        /// </summary>
        private void AssignRealTimeData(object sender, Infrastructers.Events.RealtimeEvents.RealtimeEventArgs e)
        {
            try
            {
                var compIdToLayot = GetAllCompParametersOnDiagram();
                if (compIdToLayot == null)
                {
                    return;
                }
                var vm = sender as OverviewElectricalDiagramWorkspaceViewModel;
                if (vm == null)
                {
                    return;
                }
                foreach (var blockToComps in compIdToLayot)
                {
                    var block = blockToComps.Key;
                    foreach (var item in blockToComps.Value)
                    {
                        var compId = item.Key;
                        if (e.RealTimeParametersByComponent.TryGetValue(item.Key, out MeasurementParameterAndValueContainer container))
                        {
                            var newCont = new HashSet<MeasurementParameterBase>();
                            foreach (var atext in item.Value)
                            {
                                try
                                {
                                    var newp = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(atext, FENROBEXType.REAL4, null, true);
                                    newCont.Add(newp);
                                }
                                catch (Exception ex)
                                {
                                    UILoggerUtils.LogException(ex);
                                }
                            }
                            // Matching uses the HashSet's equality for parameters, so an incoming
                            // parameter must equal one rebuilt from an attribute's stored text to
                            // be applied.
                            if (container.Count > 0)
                            {
                                foreach (MeasurementParameterAndValue pair in container)
                                {
                                    if (newCont.Contains(pair.MeasurementParameter))
                                    {
                                        this.SetRealTimeValue(vm, pair.MeasurementParameter, pair.MeasurementValue, pair.Status, block, compId);

                                    }
                                }
                            }
                        }
                    }

                }
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.UpdateWpfGraphics();
                }));
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);

            }
        }

        /// <summary>
        /// Under the lock, writes the value into every parameter attribute of the block with the
        /// same component and parameter.
        /// </summary>
        private void SetRealTimeValue(OverviewElectricalDiagramWorkspaceViewModel vm, MeasurementParameterBase measurementParameter, BaseValue measurementValue, PQZStatus status, devDept.Eyeshot.Block block, Guid compId)
        {
            try
            {
                lock (_attributeLock)
                {
                    foreach (var ent in this.GetBlockAttributes(block))
                    {
                        if (this.TryGetParamAttributeData(ent, out ParameterAttribureData data) && data.ComponentID == compId && data.Parameter == measurementParameter)
                        {
                            this.SetParameterValueAndColor(vm, measurementParameter, ent, measurementValue, compId, status);
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Sets an attribute's text and color from one real-time value. A missing value, one whose
        /// text starts with "NO VALUE", or a status other than OK gives the error color and Error
        /// status; otherwise the value is checked against the thresholds for the event or connected
        /// color and appended to the display name.
        /// </summary>
        private void SetParameterValueAndColor(OverviewElectricalDiagramWorkspaceViewModel vm,MeasurementParameterBase measurementParameter, devDept.Eyeshot.Entities.Attribute attr, BaseValue measurementValue, Guid compId, PQZStatus status)
        {
            ChannelTypeEnum chType = default(ChannelTypeEnum);
            try
            {
                lock (_attributeLock)
                {
                    attr.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                    this.TryGetParamAttributeData(attr, out ParameterAttribureData data);
                    // The Tag is reset to the display name each time, so values do not accumulate
                    // across updates.
                    attr.Tag = data == null ? this.CreateParameterText(measurementParameter, compId) : data.DisplayName;
                    if (measurementValue == null || (measurementValue != null && measurementValue.ToString().ToUpper().StartsWith("NO VALUE")) || status != PQZStatus.OK)
                    {

                        attr.Color = data == null ? ElectricalDiagramDefaults.ERROR_COLOR : data.ErrorColor;
                        if (data != null)
                        {
                            data.Status = DiagramParameterStatus.Error;
                        }

                        if (string.IsNullOrWhiteSpace(data.DisplayName))
                        {
                            attr.Tag = measurementParameter is FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter stand? EnumHelper.Description(stand.Group) : this.CreateParameterText(measurementParameter, compId);
                        }
                    }

                    else
                    {
                        var units = measurementParameter.GetUnits();
                        // When the parameter has no units of its own and is a channel parameter,
                        // units come from its group, calculation base and the channel type found
                        // in the view model's electrical map; no unit yields an empty string.
                        if (units == string.Empty && measurementParameter != null)
                        {
                            if (measurementParameter is FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter chParam &&
                                vm.ElectricalMap.TryGetValue(compId, out FENROBEX.Data.Configurations.ElectricalMapping.SystemElectricalMap cMap)
                                && cMap.TryGetChannelType(chParam.ChannelNumber, out chType))
                            {
                                var group = chParam.Group;
                                var calc = chParam.CalcultionBase;
                                var theUnit= UnitsUtility.GetUnitsFromGroupAndPhase(group, calc, null, chType);
                                if(theUnit == UnitsEnum.STD_NONE)
                                {
                                    units = string.Empty;
                                }else
                                {
                                    units = EnumHelper.Description(theUnit);
                                }

                            }
                        }
                        float measuredValue = float.MinValue;
                        if (measurementValue is FENROBEXValue<float> f)
                        {
                            measuredValue = f.Value;
                        }
                        // float.MinValue as minimum and float.MaxValue as maximum mean "not set".
                        // With min 10 and max 20, a value of 25 is an event; with only max 20 set,
                        // 25 is an event; with only min 10 set, 5 is an event; with neither set,
                        // the value is always connected.
                        if (measuredValue != float.MinValue && data != null &&
                            (data.MinThreshold != float.MinValue && data.MaxThreshold != float.MaxValue && (measuredValue < data.MinThreshold || measuredValue > data.MaxThreshold) ||
                                (data.MinThreshold == float.MinValue) && (data.MaxThreshold != float.MaxValue) && measuredValue > data.MaxThreshold ||
                                (data.MaxThreshold == float.MaxValue && data.MinThreshold != float.MinValue && measuredValue < data.MinThreshold)))
                        {
                            attr.Color = data.EventColor;
                            data.Status = DiagramParameterStatus.Event;
                        }
                        else
                        {
                            attr.Color = data == null ? ElectricalDiagramDefaults.CONNECTED_COLOR : data.ConnectedColor;
                            if (data != null)
                            {
                                data.Status = DiagramParameterStatus.Connected;
                            }
                        }

                        var formattedValue =this.FormatValue(measurementValue, measurementParameter, units);
                        if (!string.IsNullOrWhiteSpace(formattedValue))
                        {
                            // With a display name the text becomes "name: value"; without one it
                            // is the value alone.
                            if (data != null && !string.IsNullOrWhiteSpace(data.DisplayName))
                            {
                                attr.Tag += ": ";
                            }
                            attr.Tag += formattedValue;
                        }
                        else
                        {
                            if (string.IsNullOrWhiteSpace(data.DisplayName))
                            {
                                attr.Tag =this.CreateParameterText(measurementParameter, compId);
                            }
                        }


                    }

                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

      

        /// <summary>
        /// For each listed attribute, removes from its block the first attribute whose Tag starts
        /// with that attribute's Tag, then restacks the block's remaining parameters.
        /// </summary>
        private void RemoveAttributes(List<devDept.Eyeshot.Entities.Attribute> attrToRemove)
        {
            bool isRemvedAttr = false;
            try
            {
                foreach (var attr in attrToRemove)
                {
                    if (TryGetBlockByEntity(attr, out devDept.Eyeshot.Block block))
                    {
                        foreach (devDept.Eyeshot.Entities.Entity ent in block.Entities)
                        {
                            if (ent is devDept.Eyeshot.Entities.Attribute atr && atr.Tag.StartsWith(attr.Tag))
                            {
                                RemoveEntity(block, atr);
                                isRemvedAttr = true;
                                break;
                            }
                        }
                        if (isRemvedAttr)
                        {
                            this.ComposeExistingParameters(block);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }



        /// <summary>
        /// Compose the existing parameters to the correct order.
        /// </summary>
        private void ComposeExistingParameters(devDept.Eyeshot.Block block)
        {
            // Shifts the visible parameter attributes so the first one in the list sits one shift
            // above the reference point, keeping the others' relative spacing. With the reference
            // at Y=10, shift 1 and attributes at 20 and 24, every attribute moves down by 9, to 11
            // and 15. A block with no such attribute is disposed and removed.
            try
            {

                var basePoint = GetUpperVisibleAttributePoint(block, true);

                var pairParams = GetParametersSortedDict(block);

                if (pairParams.Count == 0)
                {
                    block.Dispose();
                    this.model.Blocks.Remove(block);
                    return;
                }

                var space = pairParams[0].Item1 - basePoint.Y - this._verticalShift;
                foreach (var item in pairParams)
                {
                    item.Item2.InsertionPoint = new devDept.Geometry.Point3D(item.Item2.InsertionPoint.X, item.Item2.InsertionPoint.Y - space, 0);
                }

                UpdateWpfGraphics();

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);

            }
        }

        /// <summary>
        /// Collects visible attributes with a non-empty Tag whose Prompt contains
        /// PARAMETER_IDENTIFIER, each paired with its Y; entries keep the order of block.Entities.
        /// </summary>
        private List<Tuple<double,devDept.Eyeshot.Entities.Attribute>> GetParametersSortedDict(devDept.Eyeshot.Block block)
        {
           var res = new List<Tuple<double, devDept.Eyeshot.Entities.Attribute>>();
            try
            {
                foreach (var item in this.GetBlockAttributes(block))
                {
                    if (item.Visible && !item.Invisible && !string.IsNullOrEmpty(item.Tag) && item.Prompt.Contains(ElectricalDiagramDefaults.PARAMETER_IDENTIFIER))
                    {
                        res.Add(new Tuple<double, devDept.Eyeshot.Entities.Attribute>( item.InsertionPoint.Y, item));
                    }
                }
                var sorted = res.OrderBy(x => x.Item1);        
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            return res;
        }

        /// <summary>
        /// Clears the selection that drags and context-menu commands act on.
        /// </summary>
        private void ReleaseSelectEntity()
        {
            this._slectedEntityIndex = -1;
            this._mouseSelectedPosition = null;
        }

        /// <summary>
        /// Power-factor parameters only show REAL4 values below zero, as their absolute value:
        /// -0.95 shows as 0.95 while 0.95 shows nothing. Other parameters format REAL4 and REAL8
        /// with percentage decimals when units are "%" and number decimals otherwise; NaN yields an
        /// empty string.
        /// </summary>
        private string FormatValue(BaseValue bv, MeasurementParameterBase param, string units)
        {
            string val = string.Empty;
            if (param.IsPFParameter())
            {
                switch (bv.Type)
                {
                    case FENROBEXType.REAL8:
                        break;

                    case FENROBEXType.REAL4:
                        FENROBEXValue<float> fVal = (FENROBEXValue<float>)bv;
                        if (fVal.Value < 0)
                        {
                            val = NumericFormatUtils.Format(-fVal.Value, units, FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                        }
                        break;
                    default:
                        break;
                }

            }
            else
            {
                switch (bv.Type)
                {
                    case FENROBEXType.REAL4:
                        FENROBEXValue<float> fVal = (FENROBEXValue<float>)bv;
                        if (fVal == null || float.IsNaN(fVal.Value))
                        {
                            val = string.Empty;
                        }
                        else
                        {
                            var fv = fVal.Value;
                            if (units == "%")
                            {
                                val = NumericFormatUtils.Format(fv, units, FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                            }
                            else
                            {
                                val = NumericFormatUtils.Format(fv, units, FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                            }

                        }
                        break;
                    case FENROBEXType.REAL8:
                        FENROBEXValue<double> dVal = (FENROBEXValue<double>)bv;
                        var dv = (double)dVal.Value;
                        if (double.IsNaN(dVal.Value))
                        {
                            val = string.Empty;
                        }
                        else if (units == "%")
                        {
                            val = NumericFormatUtils.Format(dv, units, FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                        }
                        else
                        {
                            val = NumericFormatUtils.Format(dv, units, FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                        }

                        break;
                    case FENROBEXType.UINT1:
                        FENROBEXValue<byte> nVal = (FENROBEXValue<byte>)bv;
                        var nv = (double)nVal.Value;
                        val = nVal.ToString();
                        break;
                    default:
                        val = bv.ToString();
                        break;
                }
            }
            return val;
        }

        /// <summary>
        /// Finds the lowest parameter location on the block.
        /// </summary>
        /// <param name="block">The block.</param>
        /// <returns></returns>
        private devDept.Geometry.Point3D GetParamLocation(devDept.Eyeshot.Block block)
        {
            // Returns the insertion point of the block's lowest attribute, parameter or not. A
            // block without attributes gets its base point offset by the shift in X and Y, so base
            // (10,10) with shift 1 gives (11,11).
            var paramterLocation = devDept.Geometry.Point3D.MaxValue;
            var defaultLocation = new devDept.Geometry.Point3D(block.BasePoint.X + _verticalShift, block.BasePoint.Y + _verticalShift);
            if (block == null)
            {
                return defaultLocation;
            }
            try
            {
                foreach (var ent in this.GetBlockAttributes(block))
                {
                    if (ent.InsertionPoint.Y < paramterLocation.Y)
                    {
                        paramterLocation = ent.InsertionPoint;
                    }
                }
                if (paramterLocation == devDept.Geometry.Point3D.MaxValue)
                {
                    paramterLocation = defaultLocation;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            return paramterLocation;
        }

        /// <summary>
        /// Mean of the entity's vertices; a block reference without vertices uses its insertion
        /// point instead.
        /// </summary>
        private devDept.Geometry.Point3D GetAveragePoint(devDept.Eyeshot.Entities.Entity ent)
        {
            var vertices = ent.Vertices;
            if (vertices == null || vertices.Count() == 0)
            {
                if (ent is devDept.Eyeshot.Entities.BlockReference br)
                {
                    return br.InsertionPoint;
                }
            }
            var x = vertices.Sum(d => d.X) / vertices.Count();
            var y = vertices.Sum(d => d.Y) / vertices.Count();
            var z = vertices.Sum(d => d.Z) / vertices.Count();
            return new devDept.Geometry.Point3D(x, y, z);
        }

        private string CreateParameterText(MeasurementParameterBase param, Guid compId)
        {
            return OverviewUtils.GetParameterNameOnlyPhase(param);
        }

        /// <summary>
        /// Groups the block's parameter attributes by component id; a parameter shown twice appears
        /// twice in its list. A null block yields an empty dictionary.
        /// </summary>
        private Dictionary<Guid, IEnumerable<MeasurementParameterBase>> GetAllParametersInBlock(devDept.Eyeshot.Block block)
        {
            var resDict = new Dictionary<Guid, IEnumerable<MeasurementParameterBase>>();
            if (block == null)
            {
                return resDict;
            }
            try
            {
                foreach (var ent in this.GetBlockAttributes(block))
                {
                    if (this.TryGetParamAttributeData(ent, out ParameterAttribureData data))
                    {
                        var guid = data.ComponentID;
                        var param = data.Parameter;
                        if (resDict.ContainsKey(guid))
                        {
                            ((List<MeasurementParameterBase>)resDict[guid]).Add(param);
                        }
                        else
                        {
                            var paramlist = new List<MeasurementParameterBase> { param };
                            resDict.Add(guid, paramlist);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            return resDict;

        }

        /// <summary>
        /// Gets the attributes of the block.
        /// </summary>
        /// <param name="block">The block.</param>
        /// <returns></returns>
        private IEnumerable<devDept.Eyeshot.Entities.Attribute> GetBlockAttributes(devDept.Eyeshot.Block block)
        {
            // A new list is returned so callers can remove entities from the block while iterating
            // it.
            var attrToRemove = new List<devDept.Eyeshot.Entities.Attribute>();
            foreach (var ent in block.Entities)
            {
                if (ent is devDept.Eyeshot.Entities.Attribute attr)
                {
                    attrToRemove.Add(attr);
                }
            }
            return attrToRemove;
        }

        /// <summary>
        /// Gets the up most visible parameter.
        /// </summary>
        /// <param name="block">The block.</param>
        /// <returns></returns>
        private devDept.Geometry.Point3D GetUpperVisibleAttributePoint(devDept.Eyeshot.Block block, bool isNonParameter = false)
        {
            // Starts from the first attribute's point raised by one shift, cloned so the attribute
            // itself is not moved, then takes the point of the last visible, non-empty attribute
            // of the requested kind. A block with no attributes yields its base point at Z 0.
            devDept.Geometry.Point3D response;
            var attrs = GetBlockAttributes(block).ToList();
            if (attrs.Count() > 0)
            {
                response = attrs[0].InsertionPoint.Clone() as devDept.Geometry.Point3D;
                response.Y += _verticalShift;
            }
            else
            {
                return new devDept.Geometry.Point3D(block.BasePoint.X, block.BasePoint.Y, 0);
            }

            try
            {
                foreach (var ent in attrs)
                {
                    if (ent.Visible && !ent.Invisible && !string.IsNullOrEmpty(ent.Tag))
                    {

                        if (isNonParameter)
                        {
                            if (!ent.Prompt.Contains(ElectricalDiagramDefaults.PARAMETER_IDENTIFIER))
                            {
                                response = ent.InsertionPoint;
                            }
                        }
                        else
                        {
                            if (this.TryGetParamAttributeData(ent, out ParameterAttribureData data))
                            {
                                response = ent.InsertionPoint;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            return response;
        }

        /// <summary>
        /// Builds block to component to parameter strings from every model attribute that has
        /// parameter data and a block; it returns null only when there is no model.
        /// </summary>
        private Dictionary<devDept.Eyeshot.Block, Dictionary<Guid, List<string>>> GetAllCompParametersOnDiagram()
        {
            if (this.model == null)
            {
                return null;
            }
            var dict = new Dictionary<devDept.Eyeshot.Block, Dictionary<Guid, List<string>>>();
            try
            {
                foreach (var entity in this.model.Entities)
                {
                    if (entity is devDept.Eyeshot.Entities.Attribute attribute)
                    {
                        var guid = Guid.Empty;
                        var text = string.Empty;
                        if (this.TryGetParamAttributeData(attribute, out ParameterAttribureData data) && this.TryGetBlockByEntity(attribute, out devDept.Eyeshot.Block block))
                        {
                            guid = data.ComponentID;
                            text = data.Parameter?.ToString();
                            if (!dict.ContainsKey(block))
                            {
                                var compParamPair = new Dictionary<Guid, List<string>>();
                                compParamPair.Add(guid, new List<string>() { text });
                                dict.Add(block, compParamPair);
                            }
                            else if (!dict[block].ContainsKey(guid))
                            {
                                dict[block].Add(guid, new List<string>() { text });
                            }
                            else
                            {
                                dict[block][guid].Add(text);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            return dict;
        }

        /// <summary>
        /// True when the entity's block holds any parameter attribute and the entity itself is
        /// visible; the Visible check inside the predicate reads the passed entity, not the
        /// attribute.
        /// </summary>
        private bool IsEntityHasParameters(devDept.Eyeshot.Entities.Entity entity)
        {
            try
            {
                if (this.TryGetBlockByEntity(entity, out devDept.Eyeshot.Block block) && block != null)
                {
                    if (block.Entities.Any(x => x is devDept.Eyeshot.Entities.Attribute attr && this.TryGetParamAttributeData(attr, out ParameterAttribureData data) && entity.Visible))
                    {
                        return true;
                    }
                }

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Tables resolve through the last selected screen point: the cell under it supplies the
        /// block, which can be null while the result is still true. Every other entity is looked up
        /// in `_entityToBlockMap`.
        /// </summary>
        private bool TryGetBlockByEntity(devDept.Eyeshot.Entities.Entity entity, out devDept.Eyeshot.Block block)
        {
            var res = false;
            block = null;

            if (entity is devDept.Eyeshot.Entities.Table entTable)
            {
                if (this._tableDataMap.TryGetValue(entTable, out Dictionary<Tuple<int, int>, TableCellData> tableMap) && this._mouseSelectedPosition != null)
                {
                    model.ScreenToPlane(this._mouseSelectedPosition.Value, xyPlane, out devDept.Geometry.Point3D point);
                    if (this._mouseSelectedPosition != null && TryGetCellInfo(entTable,point,out TableCellData data))
                    {
                        block = data.Block;
                        res = true;
                    }
                }
            }
            else
            {
                res = this._entityToBlockMap.TryGetValue(entity, out block);
            }

            return res;
        }

        /// <summary>
        /// The single test for "is a parameter attribute": a null attribute, or one without an
        /// entry in the data map, returns false.
        /// </summary>
        private bool TryGetParamAttributeData(devDept.Eyeshot.Entities.Attribute attr,out ParameterAttribureData data)
        {
            data = null;
            if (attr == null)
            {
                return false;
            }

            return this._attribureDataMap.TryGetValue(attr, out data);
        }

        /// <summary>
        /// A key counts as a component parameter when its first part parses as a Guid and its
        /// second part contains PARAMETER_IDENTIFIER; a key without a second part throws, which is
        /// logged and treated as false.
        /// </summary>
        private bool IsCompParameter(string attrText, out Guid compId,  out string param)
        {
            compId = Guid.Empty;
            param = string.Empty;
            try
            {
                var tempStr = attrText.Split(ElectricalDiagramDefaults.ATTRIBURE_DATA_SEPARATOR);
                if(Guid.TryParse(tempStr[0],out compId) && tempStr[1].Contains(ElectricalDiagramDefaults.PARAMETER_IDENTIFIER))
                {
                    param = tempStr[1];
                    return true;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Returns the first table in model order whose row and column grid contains the point.
        /// </summary>
        private bool TryGetTable(devDept.Geometry.Point3D point, out devDept.Eyeshot.Entities.Table table)
        {
            table = null;
            foreach (var entTable in this.model.Entities.Where(x => x is devDept.Eyeshot.Entities.Table).Select(x => x as devDept.Eyeshot.Entities.Table))
            {
                if (TryGetRowAndColumn(entTable, point, out int row, out int column))
                {
                    table = entTable;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the blocks linked to the table's cached cells, evaluated lazily; the result is
        /// true whenever the table has a cache, even one with no blocks.
        /// </summary>
        private bool TryGetTableBlocks(devDept.Eyeshot.Entities.Table table, out IEnumerable<devDept.Eyeshot.Block> blocks)
        {
            var isFound = false;
            blocks = new List<devDept.Eyeshot.Block>();
            if(this._tableDataMap.TryGetValue(table, out Dictionary<Tuple<int, int>, TableCellData> tableMap))
            {
               blocks = tableMap.Select(x => x.Value.Block).Where(x => x != null);
                isFound = true;
            }
            return isFound;
        }

        /// <summary>
        /// True only when alpha, red, green and blue all match, whether or not the colors carry a
        /// name.
        /// </summary>
        private bool AreColorsEquel(System.Drawing.Color c1, System.Drawing.Color c2)
        {
            return c1.A == c2.A && c1.R == c2.R && c1.G == c2.G && c1.B == c2.B;
        }
    }
}
