// Stand-in for DevExpress XtraEditors, Utils and LookAndFeel (DevExpress is not served here): editors on the WinForms controls that do the same work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
    public enum EditorShowMode { Default, MouseDown, MouseUp, Click, MouseDownFocused }
    public enum FormatType { None, Numeric, DateTime, Custom }

    // Collection that tells its owner about every change.
    public class DXCollection<T> : Collection<T>
    {
        internal Action<T, bool> Changed;
        public void AddRange(T[] items) { foreach (var i in items) Add(i); }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); Changed?.Invoke(item, true); }
        protected override void SetItem(int index, T item) { Changed?.Invoke(this[index], false); base.SetItem(index, item); Changed?.Invoke(item, true); }
        protected override void RemoveItem(int index) { var i = this[index]; base.RemoveItem(index); Changed?.Invoke(i, false); }
        protected override void ClearItems() { var a = new List<T>(this); base.ClearItems(); foreach (var i in a) Changed?.Invoke(i, false); if (a.Count == 0) Changed?.Invoke(default(T), false); }
    }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseFont { get; set; }
        public bool UseImage { get; set; }
    }

    public class AppearanceObject
    {
        Color back, back2, fore; Font font; Image image;
        internal event Action Changed;
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public Color BackColor { get => back; set { back = value; Changed?.Invoke(); } }
        public Color BackColor2 { get => back2; set { back2 = value; Changed?.Invoke(); } }
        public Color ForeColor { get => fore; set { fore = value; Changed?.Invoke(); } }
        public Font Font { get => font; set { font = value; Changed?.Invoke(); } }
        public Image Image { get => image; set { image = value; Changed?.Invoke(); } }
        public void Assign(AppearanceObject a)
        {
            if (!a.back.IsEmpty) back = a.back;
            if (!a.back2.IsEmpty) back2 = a.back2;
            if (!a.fore.IsEmpty) fore = a.fore;
            if (a.font != null) font = a.font;
            Changed?.Invoke();
        }
        // Puts the set colours and font on a control; WinForms editors take no transparent backgrounds.
        internal void ApplyTo(Control c)
        {
            if (!back.IsEmpty && back.A == 255) c.BackColor = back;
            if (!fore.IsEmpty) c.ForeColor = fore;
            if (font != null) c.Font = font;
        }
    }

    public class SerializableAppearanceObject : AppearanceObject { }

    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = "";
        public string GetDisplayText(object v)
        {
            if (v == null || v is DBNull) return "";
            if (string.IsNullOrEmpty(FormatString)) return Convert.ToString(v);
            return string.Format(FormatString.Contains("{") ? FormatString : "{0:" + FormatString + "}", v);
        }
    }

    public class KeyShortcut
    {
        public KeyShortcut(Keys key) { Key = key; }
        public Keys Key { get; }
    }

    [Serializable]
    public class ImageCollectionStreamer
    {
        public Image[] Images;
    }

    public class Images : IEnumerable
    {
        internal readonly ImageList List = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
        public int Count => List.Images.Count;
        public Image this[int i] => List.Images[i];
        public void Add(Image img) => List.Images.Add(img);
        public void Add(Image img, string key) => List.Images.Add(key, img);
        public void SetKeyName(int index, string name) { if (index < Count) List.Images.SetKeyName(index, name); }
        public IEnumerator GetEnumerator() => List.Images.GetEnumerator();
    }

    public class ImageCollection : Component, ISupportInitialize
    {
        public ImageCollection() { }
        public ImageCollection(IContainer container) { container?.Add(this); }
        public Images Images { get; } = new Images();
        public Size ImageSize { get => Images.List.ImageSize; set => Images.List.ImageSize = value; }
        public ImageCollectionStreamer ImageStream
        {
            get { var a = new Image[Images.Count]; ((ICollection)Images.List.Images).CopyTo(a, 0); return new ImageCollectionStreamer { Images = a }; }
            set { if (value?.Images != null) foreach (var i in value.Images) Images.Add(i); }
        }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.LookAndFeel
{
    // Skins are not drawn here: the skin name is kept and WinForms draws as it does.
    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();
        public string SkinName { get; private set; } = "DevExpress Style";
        public void SetSkinStyle(string skinName) => SkinName = skinName;
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
    public enum ButtonPredefines { Glyph, Close, Right, Left, Up, Down, Ellipsis, Undo, Redo, OK, Plus, Minus, Delete, Search, Clear, Combo, DropDown, SpinUp, SpinDown, SpinRight, SpinLeft }

    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft, ImageLocation imageLocation,
            Image image, KeyShortcut shortcut, SerializableAppearanceObject appearance, string toolTip, object tag, object superTip, bool enableImageTransparency)
        {
            Kind = kind; Caption = caption; Width = width; Enabled = enabled; Visible = visible; IsLeft = isLeft;
            Image = image; Shortcut = shortcut; ToolTip = toolTip; Tag = tag;
        }
        public ButtonPredefines Kind { get; set; }
        public string Caption { get; set; }
        public int Width { get; set; } = -1;
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool IsLeft { get; set; }
        public Image Image { get; set; }
        public KeyShortcut Shortcut { get; set; }
        public string ToolTip { get; set; }
        public object Tag { get; set; }
    }

    public class EditorButtonCollection : DXCollection<EditorButton> { }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }
    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    // The items of a ComboBoxEdit: the WinForms combo box's own item list.
    public class ComboBoxItemCollection : IEnumerable
    {
        readonly IList list;
        public ComboBoxItemCollection(IList list) { this.list = list; }
        public int Count => list.Count;
        public object this[int i] { get => list[i]; set => list[i] = value; }
        public int Add(object item) => list.Add(item);
        public void AddRange(object[] items) { foreach (var i in items) list.Add(i); }
        public void Insert(int index, object item) => list.Insert(index, item);
        public void Remove(object item) => list.Remove(item);
        public void RemoveAt(int index) => list.RemoveAt(index);
        public bool Contains(object item) => list.Contains(item);
        public int IndexOf(object item) => list.IndexOf(item);
        public void Clear() => list.Clear();
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }
}

namespace DevExpress.XtraEditors.Repository
{
    interface IEditor { void ApplyProperties(); }

    // An editor's settings; the editor re-reads them whenever one changes (or at EndInit).
    public class RepositoryItem : Component, ISupportInitialize
    {
        int init; bool readOnly = false, autoHeight = true; BorderStyles border; string nullText = "";
        internal Control Owner;
        public RepositoryItem() { Appearance.Changed += Changed; }
        protected void Changed() { if (init == 0) (Owner as IEditor)?.ApplyProperties(); }
        protected void Set<T>(ref T field, T value) { field = value; Changed(); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool ReadOnly { get => readOnly; set => Set(ref readOnly, value); }
        public bool AutoHeight { get => autoHeight; set => Set(ref autoHeight, value); }
        public BorderStyles BorderStyle { get => border; set => Set(ref border, value); }
        public string NullText { get => nullText; set => Set(ref nullText, value); }
        public void BeginInit() => init++;
        public void EndInit() { if (init > 0) init--; Changed(); }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        string caption = "Check";
        public string Caption { get => caption; set => Set(ref caption, value); }
    }

    public class RepositoryItemPictureEdit : RepositoryItem { }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        bool pwd;
        public bool UseSystemPasswordChar { get => pwd; set => Set(ref pwd, value); }
        public DefaultBoolean AllowNullInput { get; set; } = DefaultBoolean.Default;
        public bool NullValuePromptShowForEmptyValue { get; set; }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public event ButtonPressedEventHandler ButtonClick;
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        public RepositoryItemComboBox() : this(new ArrayList()) { }
        internal RepositoryItemComboBox(IList items) { Items = new ComboBoxItemCollection(items); }
        public ComboBoxItemCollection Items { get; }
    }

    public class RepositoryItemSearchLookUpEdit : RepositoryItemButtonEdit
    {
        object dataSource; string display = "", value = "";
        public object DataSource { get => dataSource; set => Set(ref dataSource, value); }
        public string DisplayMember { get => display; set => Set(ref display, value); }
        public string ValueMember { get => this.value; set => Set(ref this.value, value); }
        public GridView View { get; set; } = new GridView();
        // Gives the popup view the data source's fields as columns.
        public void PopulateViewColumns()
        {
            View.Columns.Clear();
            View.SetDataSource(DataSource);
            View.PopulateColumns();
        }
    }
}

namespace DevExpress.XtraEditors
{
    public enum FormBorderEffect { Default, None, Shadow, Glow }
    public enum ImageLocation { Default, TopCenter, TopLeft, TopRight, MiddleCenter, MiddleLeft, MiddleRight, BottomCenter, BottomLeft, BottomRight }
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }

    public class XtraForm : Form
    {
        public XtraForm() { Appearance.Changed += () => Appearance.ApplyTo(this); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool AllowMdiBar { get; set; }
        public FormBorderEffect FormBorderEffect { get; set; }
        public Image BackgroundImageStore { get => BackgroundImage; set => BackgroundImage = value; }
        public ImageLayout BackgroundImageLayoutStore { get => BackgroundImageLayout; set => BackgroundImageLayout = value; }
    }

    public class XtraUserControl : UserControl { }

    public class PanelControl : Panel, ISupportInitialize
    {
        public new BorderStyles BorderStyle { set => base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LabelControl : Label
    {
        LabelAutoSizeMode mode;
        public LabelControl() { AutoSize = true; Appearance.Changed += () => { Appearance.ApplyTo(this); Image = Appearance.Image; }; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public LabelAutoSizeMode AutoSizeMode { get => mode; set { mode = value; AutoSize = value != LabelAutoSizeMode.None; } }
    }

    public class SimpleButton : Button
    {
        public SimpleButton() { Appearance.Changed += () => Appearance.ApplyTo(this); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    // A button whose arrow part (or whole face with ActAsDropDown) opens its DropDownControl.
    public class DropDownButton : SimpleButton
    {
        int downX;
        public object DropDownControl { get; set; }
        public bool ActAsDropDown { get; set; }
        public void ShowDropDown() => (DropDownControl as XtraBars.PopupMenu)?.ShowPopup(PointToScreen(new Point(0, Height)));
        protected override void OnMouseDown(MouseEventArgs e) { downX = e.X; base.OnMouseDown(e); }
        protected override void OnClick(EventArgs e)
        {
            if (DropDownControl != null && (ActAsDropDown || downX >= Width - 18)) ShowDropDown(); else base.OnClick(e);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int x = Width - 12, y = Height / 2 - 2;
            e.Graphics.FillPolygon(SystemBrushes.ControlText, new[] { new Point(x, y), new Point(x + 7, y), new Point(x + 3, y + 4) });
        }
    }

    public class TextEdit : TextBox, IEditor
    {
        public TextEdit() { Properties = new RepositoryItemTextEdit { Owner = this }; }
        public RepositoryItemTextEdit Properties { get; }
        public object EditValue { get => Text; set => Text = Convert.ToString(value); }
        public event EventHandler EditValueChanged;
        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); EditValueChanged?.Invoke(this, e); }
        void IEditor.ApplyProperties()
        {
            var p = Properties;
            ReadOnly = p.ReadOnly;
            UseSystemPasswordChar = p.UseSystemPasswordChar;
            BorderStyle = p.BorderStyle == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D;
            if (!p.AutoHeight) AutoSize = false;
            p.Appearance.ApplyTo(this);
        }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit() { Multiline = true; ScrollBars = ScrollBars.Vertical; AcceptsReturn = true; }
    }

    public class CheckEdit : CheckBox, IEditor
    {
        public CheckEdit() { Properties = new RepositoryItemCheckEdit { Owner = this }; base.Text = Properties.Caption; SetStyle(ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, true); }
        public RepositoryItemCheckEdit Properties { get; }
        public override string Text { get => Properties.Caption; set => Properties.Caption = value; }
        public object EditValue { get => Checked; set => Checked = Convert.ToBoolean(value); }
        public event EventHandler EditValueChanged;
        protected override void OnCheckedChanged(EventArgs e) { base.OnCheckedChanged(e); EditValueChanged?.Invoke(this, e); }
        void IEditor.ApplyProperties()
        {
            base.Text = Properties.Caption;
            AutoCheck = !Properties.ReadOnly;
            Properties.Appearance.ApplyTo(this);
        }
    }

    public class PictureEdit : PictureBox, IEditor
    {
        object value;
        public PictureEdit() { Properties = new RepositoryItemPictureEdit { Owner = this }; SizeMode = PictureBoxSizeMode.CenterImage; }
        public RepositoryItemPictureEdit Properties { get; }
        public object EditValue
        {
            get => value;
            set
            {
                this.value = value;
                Image = value as Image ?? (value is byte[] b ? Image.FromStream(new MemoryStream(b)) : null);
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler EditValueChanged;
        void IEditor.ApplyProperties()
        {
            BorderStyle = Properties.BorderStyle == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
            Properties.Appearance.ApplyTo(this);
        }
    }

    // Editable combo box; EditValue is the selected item, or the typed text.
    public class ComboBoxEdit : ComboBox, IEditor
    {
        public ComboBoxEdit() { Properties = new RepositoryItemComboBox(Items) { Owner = this }; }
        public RepositoryItemComboBox Properties { get; }
        public object EditValue { get => SelectedIndex >= 0 ? base.SelectedItem : Text; set => SelectedItem = value; }
        public new object SelectedItem
        {
            get => EditValue;
            set { int i = value == null ? -1 : Items.IndexOf(value); SelectedIndex = i; if (i < 0) Text = Convert.ToString(value); }
        }
        public event EventHandler EditValueChanged;
        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); EditValueChanged?.Invoke(this, e); }
        void IEditor.ApplyProperties()
        {
            FlatStyle = Properties.BorderStyle == BorderStyles.NoBorder ? FlatStyle.Flat : FlatStyle.Standard;
            Properties.Appearance.ApplyTo(this);
        }
    }

    // Look-up editor: shows DisplayMember of the data source's rows, EditValue is the chosen row's ValueMember.
    public class SearchLookUpEdit : ComboBox, IEditor
    {
        readonly List<object> values = new List<object>();
        object lastValue;
        public SearchLookUpEdit()
        {
            Properties = new RepositoryItemSearchLookUpEdit { Owner = this };
            AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            AutoCompleteSource = AutoCompleteSource.ListItems;
        }
        public RepositoryItemSearchLookUpEdit Properties { get; }
        public object EditValue
        {
            get => SelectedIndex >= 0 && SelectedIndex < values.Count ? values[SelectedIndex] : null;
            set { SelectedIndex = value == null ? -1 : values.FindIndex(v => Equals(v, value)); if (SelectedIndex < 0) Text = ""; }
        }
        public event EventHandler EditValueChanged;
        protected override void OnSelectedIndexChanged(EventArgs e) { base.OnSelectedIndexChanged(e); RaiseIfChanged(); }
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (Text.Length == 0 && SelectedIndex >= 0) SelectedIndex = -1;
            else if (SelectedIndex < 0 && Text.Length > 0) { int i = FindStringExact(Text); if (i >= 0) SelectedIndex = i; }
            RaiseIfChanged();
        }
        void RaiseIfChanged()
        {
            var v = EditValue;
            if (Equals(v, lastValue)) return;
            lastValue = v;
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }
        void IEditor.ApplyProperties()
        {
            var p = Properties;
            var old = EditValue;
            BeginUpdate();
            Items.Clear(); values.Clear();
            var list = p.DataSource == null ? null : ListBindingHelper.GetList(p.DataSource) as IList;
            if (list != null)
            {
                var props = ListBindingHelper.GetListItemProperties(list);
                PropertyDescriptor dp = props.Find(p.DisplayMember, true), vp = props.Find(p.ValueMember, true);
                foreach (var row in list)
                {
                    Items.Add(Convert.ToString(dp != null ? dp.GetValue(row) : row));
                    values.Add(vp != null ? vp.GetValue(row) : row);
                }
            }
            EndUpdate();
            EditValue = old;
            p.Appearance.ApplyTo(this);
        }
    }

    // Two panels with a splitter; Horizontal means side by side, SplitterPosition is the first panel's size.
    public class SplitContainerControl : SplitContainer
    {
        int pos = -1; bool applying;
        public SplitContainerControl()
        {
            FixedPanel = FixedPanel.Panel1;
            SplitterMoved += (s, e) => { if (!applying && pos >= 0) pos = SplitterDistance; };
        }
        public bool Horizontal { get => Orientation == Orientation.Vertical; set { Orientation = value ? Orientation.Vertical : Orientation.Horizontal; ApplyPosition(); } }
        public int SplitterPosition { get => pos < 0 ? SplitterDistance : pos; set { pos = value; ApplyPosition(); } }
        void ApplyPosition()
        {
            if (pos < 0) return;
            int max = (Orientation == Orientation.Vertical ? Width : Height) - Panel2MinSize - SplitterWidth;
            applying = true;
            if (max >= Panel1MinSize) SplitterDistance = Math.Max(Panel1MinSize, Math.Min(pos, max));
            applying = false;
        }
        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); ApplyPosition(); }
    }
}
