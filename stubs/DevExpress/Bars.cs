// Stand-in for DevExpress XtraBars, XtraTab and XtraLayout (not served here): popup menus, tab pages and layout items on WinForms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class BarItem : Component
    {
        public string Name { get; set; } = "";
        public string Caption { get; set; } = "";
        public string Hint { get; set; }
        public int Id { get; set; }
        public bool Enabled { get; set; } = true;
        public BarItemVisibility Visibility { get; set; }
        public Image Glyph { get; set; }
        public object Tag { get; set; }
        public BarManager Manager { get; set; }
        public event ItemClickEventHandler ItemClick;
        public void PerformClick() => PerformClick(null);
        internal void PerformClick(BarItemLink link)
        {
            var e = new ItemClickEventArgs(this, link);
            ItemClick?.Invoke(this, e);
            Manager?.RaiseItemClick(e);
        }
    }

    public class BarButtonItem : BarItem
    {
        public BarButtonItem() { }
        public BarButtonItem(BarManager manager, string caption) { Caption = caption; manager?.Items.Add(this); }
    }

    public class BarItemLink
    {
        internal BarItemLink(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; }
        public bool BeginGroup { get; set; }
    }

    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) : this(item, false) { }
        public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; }
        public bool BeginGroup { get; }
    }
    public class LinksInfo : DXCollection<LinkPersistInfo> { }
    public class BarItems : DXCollection<BarItem> { }
    public class BarDockControls : DXCollection<BarDockControl> { }

    public class BarManager : Component, ISupportInitialize
    {
        public BarManager() { Items.Changed = (i, added) => { if (added && i != null) i.Manager = this; }; }
        public BarManager(IContainer container) : this() { container?.Add(this); }
        public Control Form { get; set; }
        public BarItems Items { get; } = new BarItems();
        public BarDockControls DockControls { get; } = new BarDockControls();
        public int MaxItemId { get; set; }
        public event ItemClickEventHandler ItemClick;
        internal void RaiseItemClick(ItemClickEventArgs e) => ItemClick?.Invoke(this, e);
        public void BeginInit() { }
        public void EndInit() { }
    }

    // Bars are not drawn; the dock controls only take their place in the form's layout.
    public class BarDockControl : Control
    {
        public BarManager Manager { get; set; }
    }

    // A menu of bar items, shown as a WinForms context menu.
    public class PopupMenu : Component, ISupportInitialize
    {
        ContextMenuStrip shown;
        public PopupMenu() { LinksPersistInfo.Changed = (l, added) => { if (added && l != null) ItemLinks.Add(new BarItemLink(l.Item, l.BeginGroup)); }; }
        public PopupMenu(IContainer container) : this() { container?.Add(this); }
        public PopupMenu(BarManager manager) : this() { Manager = manager; }
        public string Name { get; set; } = "";
        public BarManager Manager { get; set; }
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public List<BarItemLink> ItemLinks { get; } = new List<BarItemLink>();
        public BarItemLink AddItem(BarItem item) { var l = new BarItemLink(item, false); ItemLinks.Add(l); return l; }
        public void AddItems(BarItem[] items) { foreach (var i in items) AddItem(i); }
        public void ShowPopup(Point screenPoint)
        {
            HidePopup();
            shown = new ContextMenuStrip();
            foreach (var l in ItemLinks)
            {
                var item = l.Item;
                if (item.Visibility == BarItemVisibility.Never || item.Visibility == BarItemVisibility.OnlyInCustomizing) continue;
                if (l.BeginGroup && shown.Items.Count > 0) shown.Items.Add(new ToolStripSeparator());
                var mi = new ToolStripMenuItem(item.Caption, item.Glyph) { Enabled = item.Enabled, ToolTipText = item.Hint };
                var link = l;
                mi.Click += (s, e) => item.PerformClick(link);
                shown.Items.Add(mi);
            }
            shown.Show(screenPoint);
        }
        public void ShowPopup(BarManager manager, Point screenPoint) => ShowPopup(screenPoint);
        public void HidePopup() { shown?.Close(); shown = null; }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    public class RibbonPageGroup : Component
    {
        public string Name { get; set; } = "";
        public string Text { get; set; } = "";
    }
}

namespace DevExpress.XtraBars.WinRTLiveTiles
{
    // Live tiles exist only on Windows 8 start screens; nothing to show here.
    public class WinRTLiveTileManager : Component
    {
        public WinRTLiveTileManager() { }
        public WinRTLiveTileManager(IContainer container) { container?.Add(this); }
    }
}

namespace DevExpress.XtraTab
{
    public class TabPageChangedEventArgs : EventArgs
    {
        public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page) { PrevPage = prevPage; Page = page; }
        public XtraTabPage PrevPage { get; }
        public XtraTabPage Page { get; }
    }
    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

    public class XtraTabPage : TabPage
    {
        bool visible = true;
        internal XtraTabControl Owner;
        public bool PageVisible { get => visible; set { visible = value; Owner?.SyncPages(); } }
    }
    public class XtraTabPageCollection : DXCollection<XtraTabPage> { }

    // TabPages holds every page; the WinForms tab strip shows those whose PageVisible is true.
    public class XtraTabControl : TabControl, ISupportInitialize
    {
        int init; XtraTabPage prev, wanted;
        public XtraTabControl() { TabPages.Changed = (p, added) => { if (p != null) p.Owner = added ? this : null; SyncPages(); }; }
        public new XtraTabPageCollection TabPages { get; } = new XtraTabPageCollection();
        public XtraTabPage SelectedTabPage
        {
            get => SelectedTab as XtraTabPage;
            set { wanted = value; if (value != null && base.TabPages.Contains(value)) SelectedTab = value; }
        }
        public int SelectedTabPageIndex { get => TabPages.IndexOf(SelectedTabPage); set => SelectedTabPage = value >= 0 && value < TabPages.Count ? TabPages[value] : null; }
        public object Images { get => ImageList; set => ImageList = value is ImageCollection ic ? ic.Images.List : value as ImageList; }
        public event TabPageChangedEventHandler SelectedPageChanged;
        protected override void OnSelectedIndexChanged(EventArgs e) { base.OnSelectedIndexChanged(e); if (init == 0) Raise(); }
        void Raise()
        {
            var cur = SelectedTabPage;
            if (cur == prev) return;
            var p = prev; prev = cur;
            SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs(p, cur));
        }
        internal void SyncPages()
        {
            var want = TabPages.Where(p => p.PageVisible).ToList();
            if (want.SequenceEqual(base.TabPages.Cast<TabPage>())) return;
            var sel = want.Contains(SelectedTab) ? SelectedTab : want.Contains(wanted) ? wanted : want.FirstOrDefault();
            init++;
            try { base.TabPages.Clear(); foreach (var p in want) base.TabPages.Add(p); if (sel != null) SelectedTab = sel; }
            finally { init--; }
            if (init == 0) Raise();
        }
        public void BeginInit() => init++;
        public void EndInit() { init--; if (wanted != null && base.TabPages.Contains(wanted)) SelectedTab = wanted; prev = SelectedTabPage; }
    }
}

namespace DevExpress.XtraLayout
{
    // Layout items place their control (with a caption label) at their Location/Size inside the LayoutControl.
    public class BaseLayoutItem : Component
    {
        public string Name { get; set; } = "";
        public string Text { get; set; } = "";
        public string CustomizationFormText { get; set; } = "";
        public Point Location { get; set; }
        public Size Size { get; set; }
        public Size TextSize { get; set; }
        public int TextToControlDistance { get; set; } = 5;
        public bool TextVisible { get; set; } = true;
        public LayoutGroup Parent { get; internal set; }
        internal virtual void Arrange(LayoutControl owner, Point origin) { }
    }

    public class EmptySpaceItem : BaseLayoutItem, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LayoutControlItem : BaseLayoutItem, ISupportInitialize
    {
        Label label;
        public Control Control { get; set; }
        internal override void Arrange(LayoutControl owner, Point origin)
        {
            if (Control == null) return;
            var r = new Rectangle(origin.X + Location.X + 2, origin.Y + Location.Y + 2, Size.Width - 4, Size.Height - 4);
            int tw = 0;
            if (TextVisible && !string.IsNullOrEmpty(Text))
            {
                if (label == null) label = new Label { AutoSize = false, TextAlign = ContentAlignment.MiddleLeft };
                if (label.Parent != owner) owner.Controls.Add(label);
                tw = TextSize.Width > 0 ? TextSize.Width : TextRenderer.MeasureText(Text, owner.Font).Width;
                label.Text = Text;
                label.Bounds = new Rectangle(r.X, r.Y, tw, r.Height);
                tw += TextToControlDistance;
            }
            if (Control.Parent != owner) owner.Controls.Add(Control);
            Control.Bounds = new Rectangle(r.X + tw, r.Y, Math.Max(r.Width - tw, 0), r.Height);
        }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LayoutGroupItemCollection : DXCollection<BaseLayoutItem> { }

    public class LayoutGroup : BaseLayoutItem
    {
        public LayoutGroup() { Items.Changed = (i, added) => { if (i != null) i.Parent = added ? this : null; }; }
        public LayoutGroupItemCollection Items { get; } = new LayoutGroupItemCollection();
        public bool GroupBordersVisible { get; set; } = true;
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
        internal override void Arrange(LayoutControl owner, Point origin)
        {
            var o = new Point(origin.X + Location.X, origin.Y + Location.Y);
            foreach (var i in Items) i.Arrange(owner, o);
        }
    }

    public class LayoutControlGroup : LayoutGroup, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LayoutControl : Panel, ISupportInitialize
    {
        bool arranging;
        public LayoutControlGroup Root { get; set; }
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            if (arranging || Root == null) return;
            arranging = true;
            try { Root.Arrange(this, Point.Empty); } finally { arranging = false; }
        }
        public void BeginInit() { }
        public void EndInit() => PerformLayout();
    }
}
