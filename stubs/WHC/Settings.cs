// Stand-in for WHC.Framework.BaseUI.Settings (not served here): a settings container with a page list on the left and the selected page on the right.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace WHC.Framework.BaseUI.Settings
{
    public class PropertyPage : UserControl
    {
        public virtual void OnInit() { }
        public virtual void OnSetActive() { }
        public virtual void OnApply() { }
    }

    public class MozItem : Label
    {
        internal Action Selected;
        public MozItem() { Dock = DockStyle.Top; Height = 32; TextAlign = ContentAlignment.MiddleLeft; ImageAlign = ContentAlignment.MiddleLeft; Click += (s, e) => SelectItem(); }
        public void SelectItem() => Selected?.Invoke();
    }

    public class PageProp
    {
        public string Text { get; set; }
        public PropertyPage Page { get; set; }
        public MozItem MozItem { get; set; }
    }

    public class FirefoxDialog : UserControl
    {
        readonly List<PageProp> added = new List<PageProp>();
        readonly Panel list = new Panel { Dock = DockStyle.Left, Width = 160, BackColor = SystemColors.Window }, body = new Panel { Dock = DockStyle.Fill };
        public ImageList ImageList { get; set; }
        public Dictionary<string, PageProp> Pages { get; } = new Dictionary<string, PageProp>();

        public FirefoxDialog()
        {
            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            bar.Controls.Add(Button("取消", false, true));
            bar.Controls.Add(Button("应用", true, false));
            bar.Controls.Add(Button("确定", true, true));
            Controls.Add(body);
            Controls.Add(list);
            Controls.Add(bar);
        }

        Button Button(string text, bool apply, bool close)
        {
            var b = new Button { Text = text };
            b.Click += (s, e) =>
            {
                if (apply) foreach (var p in added) p.Page.OnApply();
                if (close) FindForm()?.Close();
            };
            return b;
        }

        public void AddPage(string text, PropertyPage page) => added.Add(new PageProp { Text = text, Page = page });

        public void Init()
        {
            for (int i = added.Count - 1; i >= 0; i--)
            {
                var p = added[i];
                p.MozItem = new MozItem { Name = "mozItem" + i + "1", Text = p.Text, ImageList = ImageList, ImageIndex = ImageList != null && i < ImageList.Images.Count ? i : -1 };
                p.MozItem.Selected = () => Show(p);
                list.Controls.Add(p.MozItem);
                p.Page.Dock = DockStyle.Fill;
                p.Page.OnInit();
            }
            Pages.Clear();
            foreach (var p in added) Pages[p.MozItem.Name] = p;
        }

        void Show(PageProp p)
        {
            foreach (var q in added) q.MozItem.BackColor = q == p ? SystemColors.Highlight : SystemColors.Window;
            body.Controls.Clear();
            body.Controls.Add(p.Page);
            p.Page.OnSetActive();
        }
    }
}
