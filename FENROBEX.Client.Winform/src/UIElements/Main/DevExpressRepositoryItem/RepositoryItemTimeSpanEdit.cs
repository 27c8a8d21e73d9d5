/*
 * A DevExpress repository item for a time editor that edits an hours:minutes value and carries a
 * sign flag shown by a left-side plus/minus button. The static constructor registers the item
 * under its editor name before any instance exists. The parameterless constructor shapes the
 * buttons, hooks the press handler and applies the mask and style. Other constructors build on it.
 * Each button press flips both the button kind and the flag, then raises eSignChanged. A static
 * helper class gives the sign button its settings.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Drawing;

namespace FENROBEX.Client.Winform.UIElements.Main.DevExpressRepositoryItem
{
    /// <summary>
    /// 从TimeEdit扩展出来的可以显示负时间的控件
    /// </summary>
    public class RepositoryItemTimeSpanEdit : RepositoryItemTimeEdit
    {
        #region private field

        /// <summary>
        /// Serves as both EditorTypeName and the registration key, so the registry can match this
        /// item to its editor class info.
        /// </summary>
        public const string TIME_SPAN_EDIT_NAME = "TimeSpanEdit";
        private bool _IsNegativeValue = false;

        #endregion

        #region public property

        public override string EditorTypeName
        {
            get { return TIME_SPAN_EDIT_NAME; }
        }
        public bool IsNegativeValue
        {
            get { return _IsNegativeValue; }
        }

        #endregion

        #region public static constructor

        /// <summary>
        /// Runs once per application domain, before the type is first used, so registration happens
        /// before any item is created.
        /// </summary>
        static RepositoryItemTimeSpanEdit()
        {
            RegisterTimeSpanEdit();
        }

        #endregion 

        #region constructor

        public RepositoryItemTimeSpanEdit(IContainer container) : this()
        {
            container.Add(this);
            InitializeComponent();
        }

        public RepositoryItemTimeSpanEdit()
        {
            // With more than one button, all are replaced by a single standardized button.
            // Otherwise the first button, if any, is reshaped in place. Either way the sign button
            // ends up at index 0.
            if (this.Buttons.Count > 1)
            {
                this.Buttons.Clear();
                DevExpressRepositoryItemUtils.CreateRepositoryItemButton(this.Buttons);
            }
            else
            {
                DevExpressRepositoryItemUtils.UpdateRepositoryItemButton(this.Buttons, 0);
            }           
            ButtonPressed += new ButtonPressedEventHandler(OnButtonPressed);
            SetControlStyle();
        }

        /// <summary>
        /// this() runs first, so Buttons[0] is already the sign button here. Minus marks a negative
        /// value and Plus a positive one, the same mapping the press handler uses.
        /// </summary>
        public RepositoryItemTimeSpanEdit(bool isNegativeValue) : this()
        {
            _IsNegativeValue = isNegativeValue;
            if (_IsNegativeValue) 
            {
                this.Buttons[0].Kind = ButtonPredefines.Minus;    
            }
            else
            {
                this.Buttons[0].Kind = ButtonPredefines.Plus;    
            }            
        }
        #endregion

        #region private event/函数
        /// <summary>
        /// The button kind holds the visible state. Minus flips to Plus and clears the flag. Any
        /// other kind becomes Minus and sets the flag. Example: from Plus with the flag false, one
        /// press gives Minus and true, and subscribers receive true.
        /// </summary>
        private void OnButtonPressed(object sender, ButtonPressedEventArgs e)
        {
            if (e != null && e.Button != null)
            {
                if (e.Button.Kind == ButtonPredefines.Minus)
                {
                    e.Button.Kind = ButtonPredefines.Plus;
                    _IsNegativeValue = false;
                }
                else
                {
                    e.Button.Kind = ButtonPredefines.Minus; 
                    _IsNegativeValue = true;
                }
                NotifySignChanged(_IsNegativeValue);
            }
        }
        #endregion

        #region public register/assign/函数
        public static void RegisterTimeSpanEdit()
        {                        
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(
                TIME_SPAN_EDIT_NAME, typeof(TimeSpanEdit),
                typeof(RepositoryItemTimeSpanEdit), typeof(TimeSpanEditView),
                new ButtonEditPainter(), true));            
        }

        /// <summary>
        /// The base copies the common settings first. A source of this same type then also passes
        /// on its sign flag and its eSignChanged subscribers, so the copy raises the same handlers.
        /// Any other source returns early and keeps this item's flag. The finally block makes
        /// EndUpdate run even if the base Assign throws.
        /// </summary>
        public override void Assign(RepositoryItem item)
        {
            BeginUpdate();
            try
            {
                base.Assign(item);
                RepositoryItemTimeSpanEdit source = item as RepositoryItemTimeSpanEdit;
                if (source == null) return;                
                _IsNegativeValue = source._IsNegativeValue;
                eSignChanged = source.eSignChanged;
                ButtonsStyle = BorderStyles.UltraFlat;                               
            }
            finally
            {
                EndUpdate();
            }
        }

        private void SetControlStyle()
        {
            this.LookAndFeel.SetUltraFlatStyle();            
            this.TextEditStyle = TextEditStyles.HideTextEditor;
            // The mask accepts hours 0–23, with an optional leading zero, and minutes 00–59. For
            // example, "7:05" and "23:59" pass, but "24:00" does not. Because
            // UseMaskAsDisplayFormat is false, the display follows the HH:mm format instead.
            this.Mask.MaskType = MaskType.RegEx;
            this.Mask.EditMask = "(0?\\d|1\\d|2[0-3])\\:[0-5]\\d";
            this.DisplayFormat.FormatString = "HH:mm";
            this.Mask.UseMaskAsDisplayFormat = false;
           
        }
        #endregion

        #region public event/function
        public delegate void NotifySignChanged__delegate(bool isNegative);

        public event NotifySignChanged__delegate eSignChanged;

        /// <summary>
        /// Invokes the event only when it has at least one subscriber.
        /// </summary>
        void NotifySignChanged(bool isNegative)
        {
            if (this.eSignChanged != null)
                this.eSignChanged(isNegative);
        }
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion        
    }


    /// <summary>
    /// DevExpress自定义编辑器中常用代码静态库
    /// </summary>
    public class DevExpressRepositoryItemUtils
    {
        /// <summary>
        /// 规范化刷新控件对应的按钮
        /// </summary>
        /// <param name="buttons">RepositoryItem中的按钮集合类</param>
        /// <param name="index">需更行的按钮索引</param>
        public static void UpdateRepositoryItemButton(EditorButtonCollection buttons, int index)
        {
            // An out-of-range index, including any index into an empty collection, leaves the
            // buttons unchanged.
            if (buttons.Count <= index || index < 0)
            {
                return;
            }
            EditorButton button = buttons[index];
            button.Kind = ButtonPredefines.Plus;
            button.IsLeft = true;
            button.Visible = true;
        }

        /// <summary>
        /// 规范化构造控件对应的按钮
        /// </summary>
        /// <param name="buttons">RepositoryItem中的按钮集合类</param>
        public static void CreateRepositoryItemButton(EditorButtonCollection buttons)
        {
            // Uses the same settings as UpdateRepositoryItemButton, so both constructor paths give
            // an identical sign button.
            EditorButton button = new EditorButton();
            button.Kind = ButtonPredefines.Plus;
            button.IsLeft = true;
            button.Visible = true;
            buttons.Add(button);
        }
    }   
}
