/*
 * Edits one login user's permission flags. The lim column of GarvoDex_loginuser is held as a char
 * array of '0'/'1' flags, and each CheckEdit named "pw" plus a number owns the flag at that index.
 * Selecting a leaf in the tree shows the tab page whose text matches the leaf's text. Checking a
 * tree node sets every box on the matching pages beneath it, and box changes flow back up the
 * tree. The isrightStart flag stops those tree updates from cascading back into the boxes. The
 * Apply button writes the array back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using GarvoDex.BillingAssistant.UI.KpBill.DataSync;

namespace GarvoDex.BillingAssistant.UI.UserManger
{
	public partial class RightsMgForm : WHC.Framework.BaseUI.BaseDock
    {
        private int Id;
        private char[] Rightchar;

        Dictionary<string, List<int>> dict = new Dictionary<string, List<int>>();
        public RightsMgForm()
		{
			InitializeComponent();
		}

        public RightsMgForm(int m_id, string uname)
        {
            InitializeComponent();
            Id = m_id;
            this.Text = uname;
            // Handlers are attached before the saved flags are loaded, so every box that loads as
            // checked also checks its tree node and that node's ancestors.
            inicheckEvent();
            IniRightchar();
        }

       

        private void inicheckEvent()
        {
            foreach (DevExpress.XtraTab.XtraTabPage tabpage in xtraTabControl1.TabPages)
            {
                foreach (Control ctrl in tabpage.Controls)
                {
                    if (ctrl is DevExpress.XtraEditors.CheckEdit)
                    {
                        (ctrl as DevExpress.XtraEditors.CheckEdit).CheckStateChanged+=new EventHandler(pw_CheckStateChanged);
                    }
                }
            }
        }

        private void IniRightchar()
        {
            string sql =string.Format("SELECT isnull(lim,'') lim FROM dbo.GarvoDex_loginuser  WHERE id={0} ",Id);
            object temp = DbHelper.getobjectscalar(sql);
            if (temp == null || temp.Equals(DBNull.Value))
            {
                // A missing or NULL lim gives 8000 '0' flags, so every box starts unchecked.
                Rightchar = "".PadRight(8000, '0').ToCharArray();
            }
            else
            {
                string str = (string)temp;
                if (str.Length < 8000)
                {
                    // Short strings are padded with '0' to 8000 characters; for example, "101"
                    // gets 7997 zeros appended. Longer strings are kept at their full length.
                    Rightchar = str.PadRight(8000,'0').ToCharArray();
                }
                else
	                Rightchar = str.ToCharArray();
            }
            foreach (DevExpress.XtraTab.XtraTabPage tabpage in xtraTabControl1.TabPages)
            {
                foreach (Control ctrl in tabpage.Controls)
                {
                    if (ctrl is DevExpress.XtraEditors.CheckEdit)
                    {
                        // The index comes from the control name: "pw120" becomes "120", which is
                        // 120; "pw05" becomes "05", which is 5.
                        int index =int.Parse( (ctrl as DevExpress.XtraEditors.CheckEdit).Name.Remove(0,2));
                        (ctrl as DevExpress.XtraEditors.CheckEdit).Checked = (Rightchar[index] == '0' ? false : true);
                    }
                }
            }
               

        }

        private void RightsMgForm_Load(object sender, EventArgs e)
        {
            treeView1.ExpandAll();
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Only leaf nodes switch pages, so selecting a group node leaves the visible page as
            // it was. The matching page is shown and selected, and every other page is hidden.
            if (e.Node.Nodes.Count == 0)
            {
                string str = e.Node.Text;
                foreach (DevExpress.XtraTab.XtraTabPage tabpage in xtraTabControl1.TabPages)
                {
                    if (tabpage.Text.Equals(str))
                    {
                        tabpage.PageVisible =true ;
                        tabpage.Select();
                    }
                    else
                        tabpage.PageVisible = false;
                }
                
            }
         
        }


        /// <summary>
        /// Recurses down to the leaves. For each leaf, every CheckEdit on each tab page whose Text
        /// equals the leaf's text is set to stus.
        /// </summary>
        private void changeright(TreeNode nd,bool stus)
        {
            if (nd.Nodes.Count < 1)
            {
                string str = nd.Text;
                foreach (DevExpress.XtraTab.XtraTabPage tabpage in xtraTabControl1.TabPages)
                {
                    if (tabpage.Text.Equals(str))
                    {
                        foreach (Control ctrl in tabpage.Controls)
                        {
                            if(ctrl is DevExpress.XtraEditors.CheckEdit )
                                (ctrl as DevExpress.XtraEditors.CheckEdit).Checked = stus;
                        }
                    }
                } 
            }
            else
            {
                foreach (TreeNode node in nd.Nodes)
                {
                    changeright(node,stus);
                }
            }
        }

        bool isrightStart = false;
        private void treeView1_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // While a box change is updating the tree, this is skipped. Otherwise checking a node
            // from a single box would set every box on that page.
            if(!isrightStart)
                changeright(e.Node, e.Node.Checked);
        }

        private void xtraTabPage16_Paint(object sender, PaintEventArgs e)
        {

        }

        private void simpleButton1_Click(object sender, EventArgs e)
        {
            // Rightchar is still null here when the parameterless constructor was used, because
            // IniRightchar never ran.
            if (Rightchar == null)
            {
                Rightchar = "".PadRight(8000, '0').ToCharArray();

            }
            foreach (DevExpress.XtraTab.XtraTabPage tabpage in xtraTabControl1.TabPages)
            {
                foreach (Control ctrl in tabpage.Controls)
                {
                    if (ctrl is DevExpress.XtraEditors.CheckEdit )
                    {
                        bool b = (ctrl as DevExpress.XtraEditors.CheckEdit).Checked;
                        int index =int.Parse( ctrl.Name.Remove(0,2));
                        // Only indices that have a box are overwritten; every other position keeps
                        // the value loaded from the database.
                        Rightchar[index] = (b) ? '1' : '0';
                    }
                }
            }

            string sql = string.Format("update GarvoDex_loginuser set lim='{1}'  where id={0} ", Id, new string(Rightchar));
            // The form closes only when at least one row was updated; otherwise a failure message
            // is shown.
            if (DbHelper.exesql(sql) > 0)           
                this.Close();
            else
                MessageBox.Show("设置权限失败");
      
        }


        /// <summary>
        /// Depth-first search that compares only leaf texts, so a group node's own text never
        /// matches. It returns the first matching leaf, or null if there is none.
        /// </summary>
        private TreeNode FindNode(TreeNode node, string name)
        {
            if (node.Nodes.Count > 0)
            {
                TreeNode tn = null;
                foreach (TreeNode item in node.Nodes)
                {
                    tn = FindNode(item, name);
                    if (tn != null)
                        return tn;
                }
                return tn;
              
            }
            else
            {
               if (name.Equals(node.Text))
                   return node;
               else
                   return null;
            }

        }

        /// <summary>
        /// Checking a node checks all of its ancestors. Unchecking climbs only while the parent has
        /// no checked child: unchecking 客户信息管理 while 商品信息管理 is still checked leaves 信息维护 checked.
        /// </summary>
        private void ChenkNode(TreeNode node, bool sta)
        {
            node.Checked = sta;
            if (node.Parent != null)
            {

                if (sta)
                    ChenkNode(node.Parent, sta);
                else
                {
                    bool b = false;
                   foreach (TreeNode nd in node.Parent.Nodes)
                    {
                    b = b || nd.Checked;
                    }
                    if(!b)
                        ChenkNode(node.Parent, b);
                }
            }
               
            
        }


        /// <summary>
        /// A box that becomes checked checks its page's tree node. A cleared box clears the node
        /// only when no box on the same page is still checked.
        /// </summary>
        private void pw_CheckStateChanged(object sender, EventArgs e)
        {
            if (sender is DevExpress.XtraEditors.CheckEdit)
            {
                DevExpress.XtraEditors.CheckEdit ctr = (sender as DevExpress.XtraEditors.CheckEdit);
                bool b = ctr.Checked;
                if (ctr.Parent is DevExpress.XtraTab.XtraTabPage)
                {
                    if(b)
                    {
                        isrightStart = true;
                        TreeNode node = FindNode(treeView1.Nodes[0], ctr.Parent.Text);
                        if (node != null)
                            ChenkNode(node, b);
                        isrightStart = false;
                    }
                    else
                    {
                        foreach (Control ct in ctr.Parent.Controls)
                        {
                            if (ct is DevExpress.XtraEditors.CheckEdit)
                            {
                                // b is false at this point, so after the loop it is true exactly
                                // when some box on the page remains checked.
                                b = b || (ct as DevExpress.XtraEditors.CheckEdit).Checked;

                            }
                        }
                        if (!b)
                        {
                            isrightStart = true;
                            TreeNode node = FindNode(treeView1.Nodes[0], ctr.Parent.Text);
                            if (node != null)
                                ChenkNode(node, b);
                            isrightStart = false;
                        }
                                    
                    }
                }
            }
        }
	}
}
