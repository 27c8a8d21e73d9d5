// Stand-in for Android.Widget and Android.Webkit (Mono.Android): widgets that hold their text, state,
// adapters and listeners, and raise their events when the app or a test sets them; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Content.Res;
using Android.Views;

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }
    public enum Orientation { Horizontal = 0, Vertical = 1 }
    public enum ChoiceMode { None = 0, Single = 1, Multiple = 2 }
    public enum LayoutRules { AlignParentBottom = 12, AlignParentTop = 10, AlignParentLeft = 9, AlignParentRight = 11, CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15, Below = 3, Above = 2, RightOf = 1, LeftOf = 0 }

    [Register("android/widget/TextView")]
    public class TextView : View
    {
        string _text = "";
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The text; setting it raises BeforeTextChanged, TextChanged and AfterTextChanged as typing does.</summary>
        public virtual string Text
        {
            get => _text;
            set
            {
                string old = _text;
                string now = value ?? "";
                var oldSeq = new Java.Lang.String(old);
                var newSeq = new Java.Lang.String(now);
                foreach (var w in _watchers.ToArray()) w.BeforeTextChanged(oldSeq, 0, old.Length, now.Length);
                BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(oldSeq, 0, old.Length, now.Length));
                _text = now;
                foreach (var w in _watchers.ToArray()) w.OnTextChanged(newSeq, 0, old.Length, now.Length);
                TextChanged?.Invoke(this, new TextChangedEventArgs(newSeq, 0, old.Length, now.Length));
                var editable = new SpannableStringBuilder(now);
                foreach (var w in _watchers.ToArray()) w.AfterTextChanged(editable);
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
            }
        }
        public Java.Lang.ICharSequence TextFormatted { get => new Java.Lang.String(Text); set => Text = value?.ToString(); }
        public virtual string Hint { get; set; }
        public virtual string Error { get; set; }
        public IEditable EditableText => new SpannableStringBuilder(Text);
        public int CurrentTextColor { get; private set; } = Color.Black.ToArgb();
        public ColorStateList TextColors { get; private set; }
        public float TextSize { get; set; } = 14;
        public Typeface Typeface { get; set; }
        public virtual GravityFlags Gravity { get; set; }
        public virtual InputTypes InputType { get; set; }
        public int MaxLines { get; set; }
        public int LineCount => Text.Split('\n').Length;
        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public Android.Views.InputMethods.ImeAction ImeOptions { get; set; }
        public void SetText(string text, BufferType type) => Text = text;
        public void SetText(Java.Lang.ICharSequence text, BufferType type) => Text = text?.ToString();
        public void SetText(int resid) => Text = Context.GetString(resid);
        public void SetTextColor(Color color) => CurrentTextColor = color.ToArgb();
        public void SetTextColor(ColorStateList colors) { TextColors = colors; CurrentTextColor = colors.DefaultColor; }
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);
        public void SetTypeface(Typeface tf) => Typeface = tf;
        public void SetTextAppearance(int resId) { }
        public void SetTextAppearance(Context context, int resId) { }
        public void SetLines(int lines) { }
        public void SetSingleLine(bool singleLine) { }
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }
        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
        public void SetError(string error, Drawable icon) => Error = error;
        public void Append(string text) => Text += text;

        readonly List<ITextWatcher> _watchers = new List<ITextWatcher>();
        public void AddTextChangedListener(ITextWatcher watcher) => _watchers.Add(watcher);
        public void RemoveTextChangedListener(ITextWatcher watcher) => _watchers.Remove(watcher);
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public Android.Views.InputMethods.ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    [Register("android/widget/EditText")]
    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Focusable = true; }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public int SelectionStart { get; private set; }
        public int SelectionEnd { get; private set; }
        public void SetSelection(int index) { SelectionStart = SelectionEnd = Math.Min(index, Text.Length); }
        public void SetSelection(int start, int stop) { SelectionStart = start; SelectionEnd = stop; }
        public void SelectAll() => SetSelection(0, Text.Length);
    }

    [Register("android/widget/AutoCompleteTextView")]
    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public IListAdapter Adapter { get; set; }
        public void SetAdapter(IListAdapter adapter) => Adapter = adapter;
    }

    [Register("android/widget/Button")]
    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; }
        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("android/widget/CompoundButton")]
    public abstract class CompoundButton : Button
    {
        bool _checked;
        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public virtual bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                _listener?.OnCheckedChanged(this, value);
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(this, value));
            }
        }
        public virtual void Toggle() => Checked = !Checked;
        public override bool PerformClick() { Toggle(); return base.PerformClick(); }
        IOnCheckedChangeListener _listener;
        public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => _listener = listener;
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public interface IOnCheckedChangeListener : IJavaObject { void OnCheckedChanged(CompoundButton buttonView, bool isChecked); }
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(CompoundButton buttonView, bool isChecked) { ButtonView = buttonView; IsChecked = isChecked; }
            public CompoundButton ButtonView { get; }
            public bool IsChecked { get; }
        }
    }

    [Register("android/widget/CheckBox")]
    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    [Register("android/widget/Switch")]
    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string TextOn { get; set; }
        public string TextOff { get; set; }
    }

    [Register("android/widget/RadioButton")]
    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public override void Toggle() { if (!Checked) Checked = true; }
        public override bool Checked
        {
            get => base.Checked;
            set { base.Checked = value; if (value && Parent is RadioGroup g) g.OnChildChecked(this); }
        }
    }

    [Register("android/widget/ToggleButton")]
    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context) { }
        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    [Register("android/widget/ImageView")]
    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>The drawable resource shown (0 when a bitmap or drawable was set instead).</summary>
        public int ImageResource { get; private set; }
        public Drawable Drawable { get; private set; }
        public Bitmap ImageBitmap { get; private set; }
        public ScaleType ScaleType { get; private set; }
        public void SetImageResource(int resId) { ImageResource = resId; Drawable = new Drawable(resId); }
        public void SetImageBitmap(Bitmap bm) { ImageResource = 0; ImageBitmap = bm; }
        public void SetImageDrawable(Drawable drawable) { ImageResource = 0; Drawable = drawable; }
        public void SetColorFilter(Color color) { }
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
        public void SetScaleType(ScaleType scaleType) => ScaleType = scaleType;
        public bool AdjustViewBounds { get; set; }
        public ColorStateList ImageTintList { get; set; }
    }

    public enum ScaleType { Matrix = 0, FitXy = 1, FitStart = 2, FitCenter = 3, FitEnd = 4, Center = 5, CenterCrop = 6, CenterInside = 7 }

    [Register("android/widget/ImageButton")]
    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
    }

    [Register("android/widget/ProgressBar")]
    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public virtual int Progress { get; set; }
        public int Max { get; set; } = 100;
        public int Min { get; set; }
        public bool Indeterminate { get; set; }
        public Drawable IndeterminateDrawable { get; set; } = new Drawable(0);
        public Drawable ProgressDrawable { get; set; } = new Drawable(0);
        public ColorStateList ProgressTintList { get; set; }
        public ColorStateList IndeterminateTintList { get; set; }
        public void SetProgress(int progress, bool animate) => Progress = progress;
    }

    [Register("android/widget/SeekBar")]
    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context) { }
        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public override int Progress
        {
            get => base.Progress;
            set
            {
                base.Progress = value;
                _listener?.OnProgressChanged(this, value, false);
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, value, false));
            }
        }
        IOnSeekBarChangeListener _listener;
        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) => _listener = l;
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;
        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;
        public interface IOnSeekBarChangeListener : IJavaObject
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
            void OnStartTrackingTouch(SeekBar seekBar);
            void OnStopTrackingTouch(SeekBar seekBar);
        }
        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
            public SeekBar SeekBar { get; } public int Progress { get; } public bool FromUser { get; }
        }
        public class StopTrackingTouchEventArgs : EventArgs { public StopTrackingTouchEventArgs(SeekBar s) { SeekBar = s; } public SeekBar SeekBar { get; } }
        public class StartTrackingTouchEventArgs : EventArgs { public StartTrackingTouchEventArgs(SeekBar s) { SeekBar = s; } public SeekBar SeekBar { get; } }
    }

    [Register("android/widget/LinearLayout")]
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Orientation Orientation { get; set; }
        public float WeightSum { get; set; }
        public GravityFlags Gravity { get; set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }

    [Register("android/widget/RelativeLayout")]
    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public new class LayoutParams : MarginLayoutParams
        {
            readonly Dictionary<LayoutRules, int> _rules = new Dictionary<LayoutRules, int>();
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public void AddRule(LayoutRules verb) => _rules[verb] = -1;
            public void AddRule(LayoutRules verb, int subject) => _rules[verb] = subject;
            public void RemoveRule(LayoutRules verb) => _rules.Remove(verb);
        }
    }

    [Register("android/widget/FrameLayout")]
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    [Register("android/widget/ScrollView")]
    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected ScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public bool FullScroll(FocusSearchDirection direction) => true;
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        public bool FillViewport { get; set; }
    }
    public enum FocusSearchDirection { Up = 33, Down = 130, Left = 17, Right = 66 }

    [Register("android/widget/HorizontalScrollView")]
    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
    }

    [Register("android/widget/TableLayout")]
    public class TableLayout : LinearLayout
    {
        public TableLayout(Context context) : base(context) { Orientation = Orientation.Vertical; }
        public TableLayout(Context context, IAttributeSet attrs) : base(context, attrs) { Orientation = Orientation.Vertical; }
        public void SetColumnStretchable(int columnIndex, bool isStretchable) { }
        public void SetColumnShrinkable(int columnIndex, bool isShrinkable) { }
        public bool StretchAllColumns { get; set; }
        public bool ShrinkAllColumns { get; set; }
        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height, weight) { }
        }
    }

    [Register("android/widget/TableRow")]
    public class TableRow : LinearLayout
    {
        public TableRow(Context context) : base(context) { }
        public TableRow(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams() : base(MatchParent, WrapContent) { }
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height, weight) { }
            public LayoutParams(int column) : base(MatchParent, WrapContent) { Column = column; }
            public int Column { get; set; }
            public int Span { get; set; }
        }
    }

    [Register("android/widget/RadioGroup")]
    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int CheckedRadioButtonId { get; private set; } = -1;
        public void Check(int id) { if (FindViewById(id) is RadioButton rb) rb.Checked = true; else SetChecked(id); }
        public void ClearCheck() { for (int i = 0; i < ChildCount; i++) if (GetChildAt(i) is RadioButton rb) rb.Checked = false; SetChecked(-1); }
        internal void OnChildChecked(RadioButton button)
        {
            for (int i = 0; i < ChildCount; i++)
                if (GetChildAt(i) is RadioButton rb && rb != button) rb.Checked = false;
            SetChecked(button.Id);
        }
        void SetChecked(int id)
        {
            CheckedRadioButtonId = id;
            _listener?.OnCheckedChanged(this, id);
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(this, id));
        }
        IOnCheckedChangeListener _listener;
        public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => _listener = listener;
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public interface IOnCheckedChangeListener : IJavaObject { void OnCheckedChanged(RadioGroup group, int checkedId); }
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(RadioGroup group, int checkedId) { Group = group; CheckedId = checkedId; }
            public RadioGroup Group { get; } public int CheckedId { get; }
        }
    }

    [Register("android/widget/NumberPicker")]
    public class NumberPicker : LinearLayout
    {
        int _value;
        public NumberPicker(Context context) : base(context) { }
        public NumberPicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public bool WrapSelectorWheel { get; set; }
        public DescendantFocusability DescendantFocusability2 { get; set; }
        public string[] GetDisplayedValues() => _displayed;
        string[] _displayed;
        public void SetDisplayedValues(string[] displayedValues) => _displayed = displayedValues;
        /// <summary>Setting the value keeps it in range and tells the value-change listener, as a scroll does.</summary>
        public int Value
        {
            get => _value;
            set
            {
                int old = _value;
                _value = Math.Max(MinValue, Math.Min(MaxValue, value));
                if (old != _value)
                {
                    _listener?.OnValueChange(this, old, _value);
                    ValueChanged?.Invoke(this, new ValueChangeEventArgs(this, old, _value));
                }
            }
        }
        IFormatter _formatter;
        IOnValueChangeListener _listener;
        public void SetFormatter(IFormatter formatter) => _formatter = formatter;
        public void SetOnValueChangedListener(IOnValueChangeListener listener) => _listener = listener;
        public string FormattedValue => _formatter != null ? _formatter.Format(_value) : _value.ToString();
        public event EventHandler<ValueChangeEventArgs> ValueChanged;
        public interface IFormatter : IJavaObject { string Format(int value); }
        public interface IOnValueChangeListener : IJavaObject { void OnValueChange(NumberPicker picker, int oldVal, int newVal); }
        public class ValueChangeEventArgs : EventArgs
        {
            public ValueChangeEventArgs(NumberPicker picker, int oldVal, int newVal) { Picker = picker; OldVal = oldVal; NewVal = newVal; }
            public NumberPicker Picker { get; } public int OldVal { get; } public int NewVal { get; }
        }
    }

    [Register("android/widget/DatePicker")]
    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { var n = DateTime.Now; UpdateDate(n.Year, n.Month - 1, n.Day); }
        public DatePicker(Context context, IAttributeSet attrs) : this(context) { }
        public int Year { get; private set; }
        public int Month { get; private set; }
        public int DayOfMonth { get; private set; }
        public DateTime DateTime => new DateTime(Year, Month + 1, DayOfMonth);
        public long MinDate { get; set; }
        public long MaxDate { get; set; }
        public void UpdateDate(int year, int month, int dayOfMonth) { Year = year; Month = month; DayOfMonth = dayOfMonth; DateChanged?.Invoke(this, new DateChangedEventArgs(this, year, month, dayOfMonth)); }
        public void Init(int year, int monthOfYear, int dayOfMonth, IOnDateChangedListener onDateChangedListener) => UpdateDate(year, monthOfYear, dayOfMonth);
        public event EventHandler<DateChangedEventArgs> DateChanged;
        public interface IOnDateChangedListener : IJavaObject { void OnDateChanged(DatePicker view, int year, int monthOfYear, int dayOfMonth); }
        public class DateChangedEventArgs : EventArgs
        {
            public DateChangedEventArgs(DatePicker view, int year, int monthOfYear, int dayOfMonth) { View = view; Year = year; MonthOfYear = monthOfYear; DayOfMonth = dayOfMonth; }
            public DatePicker View { get; } public int Year { get; } public int MonthOfYear { get; } public int DayOfMonth { get; }
        }
    }

    public class Toast : Java.Lang.Object
    {
        /// <summary>The toasts shown so far, newest last.</summary>
        public static readonly List<string> Shown = new List<string>();
        string _text;
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { _text = text };
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast { _text = context.GetString(resId) };
        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => new Toast { _text = text?.ToString() };
        public void Show() { lock (Shown) Shown.Add(_text); }
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }
        public View View { get; set; }
    }

    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }
    public interface IListAdapter : IAdapter { }
    public interface ISpinnerAdapter : IAdapter { View GetDropDownView(int position, View convertView, ViewGroup parent); }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        protected BaseAdapter() { }
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public virtual bool HasStableIds => false;
        public event EventHandler DataSetChanged;
        public void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object ?? (this[position] == null ? null : new Java.Lang.String(this[position].ToString()));
    }

    /// <summary>Items shown as text in a TextView made from the given layout (android.R.layout.* give a plain TextView).</summary>
    public class ArrayAdapter : BaseAdapter
    {
        protected readonly List<object> Items;
        readonly Context _context;
        readonly int _resource;
        public ArrayAdapter(Context context, int resource, IList objects) { _context = context; _resource = resource; Items = objects.Cast<object>().ToList(); }
        public ArrayAdapter(Context context, int resource) : this(context, resource, new List<object>()) { }
        public override int Count => Items.Count;
        public override Java.Lang.Object GetItem(int position) => Items[position] as Java.Lang.Object ?? new Java.Lang.String(Items[position]?.ToString());
        public override long GetItemId(int position) => position;
        public int DropDownViewResource { get; private set; }
        public void SetDropDownViewResource(int resource) => DropDownViewResource = resource;
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            TextView view = convertView as TextView;
            if (view == null)
            {
                if (Android.Resource.Names.ContainsKey(_resource))
                    view = new TextView(_context) { Id = Android.Resource.Id.Text1 };
                else
                {
                    var v = new LayoutInflater(_context).Inflate(_resource, parent, false);
                    view = v as TextView ?? v.FindViewById<TextView>(Android.Resource.Id.Text1);
                }
            }
            view.Text = Items[position]?.ToString();
            return view;
        }
        public void Add(object item) { Items.Add(item); NotifyDataSetChanged(); }
        public void Clear() { Items.Clear(); NotifyDataSetChanged(); }
        public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId) =>
            new ArrayAdapter(context, textViewResId, context.Resources.GetStringArray(textArrayResId));
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, objects.ToList()) { }
        public ArrayAdapter(Context context, int resource, T[] objects) : base(context, resource, objects) { }
        public ArrayAdapter(Context context, int resource) : base(context, resource) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, objects.ToList()) { }
        public new T GetItem(int position) => (T)Items[position];
        public void Add(T item) => base.Add(item);
        public void AddAll(ICollection<T> items) { foreach (var i in items) Items.Add(i); NotifyDataSetChanged(); }
        public int GetPosition(T item) => Items.IndexOf(item);
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public interface IOnItemSelectedListener : IJavaObject
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);
            void OnNothingSelected(AdapterView parent);
        }
        public interface IOnItemClickListener : IJavaObject { void OnItemClick(AdapterView parent, View view, int position, long id); }
        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; } public View View { get; } public int Position { get; } public long Id { get; }
        }
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; } public View View { get; } public int Position { get; } public long Id { get; }
        }
        public class NothingSelectedEventArgs : EventArgs { }
        public abstract Java.Lang.Object GetItemAtPosition(int position);
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        T _adapter;
        int _selected = -1;
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public virtual T Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                _selected = -1;
                if (value != null && value.Count > 0 && SelectsFirst)
                    SetSelection(0);
            }
        }
        internal virtual bool SelectsFirst => false;
        public int SelectedItemPosition => _selected;
        public long SelectedItemId => _selected;
        public Java.Lang.Object SelectedItem => _selected >= 0 && _adapter != null && _selected < _adapter.Count ? _adapter.GetItem(_selected) : null;
        public int Count => _adapter?.Count ?? 0;
        public override Java.Lang.Object GetItemAtPosition(int position) => _adapter?.GetItem(position);

        /// <summary>Selects an item and tells the listener and ItemSelected handlers when the selection changes.</summary>
        public virtual void SetSelection(int position)
        {
            if (position == _selected) return;
            _selected = position;
            var view = _adapter?.GetView(position, null, this);
            _selectedListener?.OnItemSelected(this, view, position, position);
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, position));
        }
        public void SetSelection(int position, bool animate) => SetSelection(position);
        IOnItemSelectedListener _selectedListener;
        IOnItemClickListener _clickListener;
        public IOnItemSelectedListener OnItemSelectedListener { get => _selectedListener; set => _selectedListener = value; }
        public IOnItemClickListener OnItemClickListener { get => _clickListener; set => _clickListener = value; }
        public bool PerformItemClick(View view, int position, long id)
        {
            _clickListener?.OnItemClick(this, view, position, id);
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;
    }

    [Register("android/widget/Spinner")]
    public class Spinner : AdapterView<ISpinnerAdapter>
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        internal override bool SelectsFirst => true;
        public string Prompt { get; set; }
    }

    [Register("android/widget/ListView")]
    public class ListView : AdapterView<IListAdapter>
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ChoiceMode ChoiceMode { get; set; }
        public Drawable Divider { get; set; }
        public int DividerHeight { get; set; }
        public void SetItemChecked(int position, bool value) { }
        public void SmoothScrollToPosition(int position) { }
    }

    [Register("android/widget/PopupMenu")]
    public class PopupMenu : Java.Lang.Object
    {
        public PopupMenu(Context context, View anchor) { Menu = new Android.Views.Menu(context); MenuInflater = new MenuInflater(context); }
        public IMenu Menu { get; }
        public MenuInflater MenuInflater { get; }
        public void Inflate(int menuRes) => MenuInflater.Inflate(menuRes, Menu);
        public void Show() { }
        public void Dismiss() { }
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public class MenuItemClickEventArgs : EventArgs { public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; } public bool Handled { get; set; } public IMenuItem Item { get; } }
    }

    public class TextClock : TextView
    {
        public TextClock(Context context) : base(context) { }
        public TextClock(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    [Register("android/widget/Space")]
    public class Space : View
    {
        public Space(Context context) : base(context) { }
        public Space(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    [Register("android/widget/GridLayout")]
    public class GridLayout : ViewGroup
    {
        public GridLayout(Context context) : base(context) { }
        public GridLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int ColumnCount { get; set; }
        public int RowCount { get; set; }
    }
}

namespace Android.Webkit
{
    [Register("android/webkit/WebView")]
    public class WebView : Android.Widget.FrameLayout
    {
        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>The last URL asked for; no page is fetched or shown.</summary>
        public string Url { get; private set; }
        public void LoadUrl(string url) => Url = url;
        public WebSettings Settings { get; } = new WebSettings();
        public void SetWebViewClient(WebViewClient client) { }
    }
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
    }
    public class WebViewClient : Java.Lang.Object { }
}
