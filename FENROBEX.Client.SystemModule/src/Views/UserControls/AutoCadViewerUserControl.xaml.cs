/*
 * Loads a CAD drawing stream into the Eyeshot model `model` and tidies it for display. When the
 * model's DataContext becomes a Stream, Model_DataContextChanged clears the model, shows the
 * loading overlay and starts an asynchronous read from ReadWriteFileAutodesk. When that work
 * finishes, model_WorkCompleted adds the read entities to the scene and removes lines attached to
 * block references that carry component-parameter attributes. It then recolours tables and white
 * layers, switches to an axonometric view and hides the overlay. Component-parameter attributes
 * are recognised by IsCompParameter from their key text.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.DevDept;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Entity = devDept.Eyeshot.Entities.Entity;
using Table = devDept.Eyeshot.Entities.Table;
using Attribute = devDept.Eyeshot.Entities.Attribute;
using Point = System.Windows.Point;
using Point3D = devDept.Geometry.Point3D;
using BlockReference = devDept.Eyeshot.Entities.BlockReference;
using LinearPath = devDept.Eyeshot.Entities.LinearPath;
using Plane = devDept.Geometry.Plane;
using Vector3D = devDept.Geometry.Vector3D;
using Line = devDept.Eyeshot.Entities.Line;
using System.Windows.Threading;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Utils;

namespace FENROBEX.Client.SystemModule.Views.UserControls
{
    /// <summary>
    /// Interaction logic for AutoCadViewerUserControl.xaml
    /// </summary>
    public partial class AutoCadViewerUserControl : UserControl
    {
        /// <summary>
        /// Dark gray given to every Table entity in ColorEntities; with colorMethodType.byEntity it
        /// replaces whatever colour the table would take from its layer.
        /// </summary>
        private static readonly Color NOT_MODIFIED_COLOR = Color.FromArgb(44, 44, 44);

        private double _scaling = 1.0f;
        private bool _mouseDown;
        private CadWorkspaceViewModel _vm;
        private CancellationTokenSource _cancallationSource;
        private Task _canvasAutoCadViewerTask;
        private object _canvasAutoCadViewerLock;

        /// <summary>
        /// IsCompParameter splits an attribute key on this separator; the first part must parse as
        /// a Guid and the second must contain PARAMETER_IDENTIFIER, e.g. a Guid followed by
        /// ";Temp_1" gives param "Temp_1".
        /// </summary>
        private const char PARAMETER_SEPARATOR = ';';
        private const string PARAMETER_IDENTIFIER = "_";

        public AutoCadViewerUserControl()
        {
            InitializeComponent();

            model.Unlock("YOUR-EYESHOT-LICENSE-KEY");

            // Loading is driven by the model's DataContext: only a Stream value starts a read, as
            // handled in Model_DataContextChanged.
            model.DataContextChanged += Model_DataContextChanged;
            this.MouseMove += Canvas_MouseMove;

            var vm = this.DataContext as CadWorkspaceViewModel;
            if (vm != null)
            {
                vm.DevModel = this.model;
            }

            model.ActiveViewport.Rotate.Enabled = false;
            model.ActiveViewport.Grid.Visible = false;
            // Fires when a unit started with model.StartWork finishes; the handler acts only on
            // ReadFileAsync units.
            model.WorkCompleted += model_WorkCompleted;
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void Canvas_LeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Canvas_LeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends the drag state and releases the mouse capture on canvasAutoCadViewer.
            _mouseDown = false;
            canvasAutoCadViewer.ReleaseMouseCapture();
        }

        private void model_WorkCompleted(object sender, WorkCompletedEventArgs e)
        {
            try
            {
                if (e.WorkUnit is ReadFileAsync)
                {
                    var rfa = (ReadFileAsync)e.WorkUnit;
                    // AddToScene must run first: RemoveConnectingLine searches model.Entities,
                    // which holds the file's lines only after this call, and ColorEntities needs
                    // the file's layers in model.Layers.
                    rfa.AddToScene(model, null);

                    RemoveConnectingLines(rfa);
                    ColorEntities();

                    // The view is set before ZoomFit so the fit is computed for the final
                    // axonometric direction.
                    model.SetView(devDept.Eyeshot.viewType.Axonometric);
                    model.ZoomFit();
                    UpdateWpfVisuals();

                    LoadingGrid.Visibility = LoadingWheel.Visibility = Visibility.Collapsed;
                    LoadingMessage.Text = string.Empty;
                }
            }
            catch
            {
            }
        }

        private void Model_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (e.NewValue is Stream originalFile)
                {
                    LoadingGrid.Visibility = LoadingWheel.Visibility = Visibility.Visible;
                    LoadingMessage.Text = string.Empty;

                    // Clearing first keeps entities from a previous drawing from mixing with the
                    // new one.
                    model.Clear();
                    ReadFileAsync rfa = ReadWriteFileAutodesk.Instance.GetReadAutodesk(originalFile);
                    // Runs asynchronously; the result reaches the scene only in
                    // model_WorkCompleted.
                    model.StartWork(rfa);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Coloca todas las entidades de negro si es que vienen en blanco
        /// </summary>
        public void ColorEntities()
        {
            foreach (var entity in model.Entities)
            {
                if (entity is Table table)
                {
                    table.Color = NOT_MODIFIED_COLOR;
                    table.ColorMethod = colorMethodType.byEntity;
                }
            }

            // Every layer is made visible, and a layer whose ARGB is exactly white (alpha 255
            // included) is turned black; other colours are left alone.
            foreach (Layer item in model.Layers)
            {
                item.Visible = true;

                if (AreColorsEquel(item.Color, Color.White))
                {
                    item.Color = Color.Black;
                }
            }
        }

        /// <summary>
        /// True only for a visible Attribute whose Prompt contains the ';' separator; any other
        /// entity type gives false.
        /// </summary>
        private bool IsParameterAttributeEntity(Entity entity)
        {
            if (entity is Attribute attribute)
            {
                if (attribute.Prompt.Contains(PARAMETER_SEPARATOR) && entity.Visible)
                {
                    return true;
                }
            }
            return false;
        }

        #region Utils

        private void UpdateWpfVisuals()
        {
            model.Invalidate();
        }

        #endregion

        #region RemoveConnectingLine

        /// <summary>
        /// For each BlockReference read from the file, every attribute whose key passes
        /// IsCompParameter removes one line touching the block's insertion point and is then
        /// dropped from the block, so a block with two such attributes can remove up to two lines.
        /// </summary>
        private void RemoveConnectingLines(ReadFileAsync rfa)
        {
            try
            {
                foreach (Entity entity in rfa.Entities)
                {
                    if (entity is BlockReference br)
                    {
                        var parameterAtttribs =
                            new Dictionary<string, Tuple<AttributeReference, Point3D>>();

                        // Keys are gathered and removed after the loop because removing from
                        // br.Attributes while enumerating it would throw.
                        var attribsToRemove = new List<string>();
                        foreach (KeyValuePair<string, AttributeReference> att in br.Attributes)
                        {
                            Guid componentGUID;
                            string param;
                            if (IsCompParameter(att.Key, out componentGUID, out param))
                            {
                                RemoveConnectingLine(br.InsertionPoint);
                                attribsToRemove.Add(att.Key);
                            }
                        }

                        foreach (var attribDelete in attribsToRemove)
                        {
                            br.Attributes.Remove(attribDelete);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes the first Line or LinearPath that has a vertex with exactly the given X and Y (Z
        /// ignored) and also reaches a different X. E.g. for point (10,5), a line (10,5)-(30,5) is
        /// removed, but a vertical line (10,5)-(10,20) is kept because no vertex has X other than
        /// 10.
        /// </summary>
        private void RemoveConnectingLine(Point3D lineStartPoint)
        {
            try
            {
                foreach (Entity item in model.Entities)
                {
                    Line poli = item as Line;
                    if (poli != null)
                    {
                        foreach (Point3D pPoli in poli.Vertices)
                        {
                            if (pPoli.X == lineStartPoint.X && pPoli.Y == lineStartPoint.Y)
                            {
                                foreach (Point3D pPoli2 in poli.Vertices)
                                {
                                    if (pPoli2.X != lineStartPoint.X)
                                    {
                                        item.Dispose();
                                        model.Entities.Remove(item);
                                        // Returning right after Remove ends the scan, so at most
                                        // one entity goes per call and model.Entities is not
                                        // enumerated after it changes.
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        LinearPath lpath = item as LinearPath;
                        if (lpath != null)
                        {
                            foreach (Point3D pPoli in lpath.Vertices)
                            {
                                if (pPoli.X == lineStartPoint.X && pPoli.Y == lineStartPoint.Y)
                                {
                                    // For a LinearPath any vertex may match the point, but only
                                    // its start and end points are tested for a differing X,
                                    // through this temporary Line.
                                    poli = new Line(lpath.StartPoint, lpath.EndPoint);
                                    foreach (Point3D pPoli2 in poli.Vertices)
                                    {
                                        if (pPoli2.X != lineStartPoint.X)
                                        {
                                            item.Dispose();
                                            model.Entities.Remove(item);
                                            return;
                                        }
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
        }

        /// <summary>
        /// Compares the four channels so a colour read from the file as 255,255,255,255 matches
        /// Color.White; Color's own equality also compares known-colour state and would not match.
        /// </summary>
        private bool AreColorsEquel(Color c1, Color c2)
        {
            return c1.A == c2.A && c1.R == c2.R && c1.G == c2.G && c1.B == c2.B;
        }

        #endregion

        #region Access DWG Parameters Utils

        /// <summary>
        /// Identifies if is a component parameter
        /// </summary>
        /// <param name="attrText"></param>
        /// <param name="compId"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool IsCompParameter(string attrText, out Guid compId, out string param)
        {
            // Defaults are set before the try so both out values are defined when false is
            // returned.
            compId = Guid.Empty;
            param = string.Empty;
            try
            {
                // A key without ';' has no second element, so arrSplit[1] throws, the exception is
                // logged and false is returned; compId can still hold a parsed Guid in that case.
                // Segments after the second are ignored.
                string[] arrSplit = attrText.Split(PARAMETER_SEPARATOR);
                //Verifica que sea un link a un dispositivo y que el parametro se encuentre configurado
                if (Guid.TryParse(arrSplit[0], out compId) && arrSplit[1].Contains(PARAMETER_IDENTIFIER))
                {
                    // param keeps the whole second segment, underscore included.
                    param = arrSplit[1];
                    return true;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            return false;
        }

        #endregion
    }
}
