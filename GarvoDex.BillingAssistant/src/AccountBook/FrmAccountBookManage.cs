/*
 * Loads account-book records into a tree and a detail panel, and writes the book whose Flag is
 * true into the saved connection settings. Outside design mode, the constructor builds a
 * database-backed SettingsProvider. FormOnLoad then maps each SQL column key to its memo editor,
 * reads T_Version from the version database into VersionDict and the version combo box, and calls
 * BindData last. BindData picks the new or old Access database by comparing AssemblyVersion with
 * Version. It turns every AccountBook row into a child node under one root, copies the flagged
 * row's connection fields and SQL texts into the editors, and selects that node. If
 * Portal.gc.GetTables() returns false, BindData calls Portal.gc.creatAccess() instead of loading
 * anything.
 */
using GarvoDex.BillingAssistant.Properties;
using GarvoDex.BillingAssistant.UI.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraTab;
using SettingsProviderNet;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using WHC.Pager.WinControl;

namespace GarvoDex.BillingAssistant.UI.AccountBook
{
    public partial class FrmAccountBookManage : BaseDock
    {
        private OleDbConnection conn;
        private OleDbDataAdapter da;
        /// <summary>
        /// Field DataSet that BindData replaces with each AccountBook query result; FormOnLoad
        /// declares a local ds of its own, so the version query never touches this field.
        /// </summary>
        private DataSet ds = new DataSet();
        /// <summary>
        /// Settings layer over the storage built in the constructor; BindData reads and rewrites
        /// the DataLinkParameter through it. It is only assigned outside design mode, so it stays
        /// null while the designer hosts the form.
        /// </summary>
        private SettingsProvider settings;
        private SettingsProviderNet.ISettingsStorage store;
        /// <summary>
        /// Reassigned during each load: FormOnLoad points it at the version database, then BindData
        /// points it at the account-book database, so after loading it refers to the latter.
        /// </summary>
        private OleDbHelper helper;
        /// <summary>
        /// Keys are T_Version IDs and values are their names; only the names are shown in
        /// comboBoxEdit2.
        /// </summary>
        private Dictionary<string, string> VersionDict = new Dictionary<string, string>();//版本字典
        private OleDbHelper helper1;
        /// <summary>
        /// Each entry pairs an AccountBook column name with the memo editor that shows it. The
        /// pairs match the direct assignments in BindData, so a new SQL column needs both an entry
        /// here and an assignment there.
        /// </summary>
        private List<Billrelation> pList;//定义List用于存储面板信息

        /// <summary>
        /// Designer-created controls follow. Several memo editor pairs are crossed relative to
        /// their column names (SQLA2_1 goes to memoEdit3 and SQLA2_2 to memoEdit2), so match
        /// editors by the mapping in pList, not by their numbers.
        /// </summary>
        private SimpleButton btnSave;
        private TreeView treeView1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem menu_Delete;
        private ToolStripMenuItem menu_DeletAll;
        private ToolStripMenuItem menu_Add;
        private ToolStripMenuItem menu_Update;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem menu_ExpandAll;
        private ToolStripMenuItem menu_Collapse;
        private ImageList imageList1;
        private SimpleButton btnAdd;
        private Label label1;
        private SimpleButton btnDelete;
        private GroupControl groupControl2;
        private GroupControl groupControl1;
        private GroupControl groupControl4;
        private Label label2;
        private TextEdit txtName;
        private Label label5;
        private GroupControl groupControl3;
        private SplitContainerControl splitContainerControl1;
        private ComboBoxEdit comboBoxEdit2;
        private XtraTabControl xtraTabControl1;
        private XtraTabPage xtraTabPage1;
        private XtraTabPage xtraTabPage2;
        private XtraTabPage xtraTabPage3;
        private XtraTabPage xtraTabPage4;
        private XtraTabControl xtraTabControl2;
        private XtraTabPage xtraTabPage5;
        private XtraTabPage xtraTabPage6;
        private XtraTabPage xtraTabPage7;
        private XtraTabPage xtraTabPage8;
        private XtraTabPage xtraTabPage10;
        private XtraTabPage xtraTabPage11;
        private XtraTabPage xtraTabPage9;
        private XtraTabPage xtraTabPage12;
        private LayoutControl layoutControl1;
        private MemoEdit memoEdit1;
        private MemoEdit memoEdit0;
        private MemoEdit memoEdit20;
        private LayoutControlGroup layoutControlGroup1;
        private LayoutControl layoutControl2;
        private MemoEdit memoEdit2;
        private MemoEdit memoEdit3;
        private LayoutControlGroup layoutControlGroup2;
        private LayoutControlItem layoutControlItem3;
        private LayoutControlItem layoutControlItem4;
        private LayoutControl layoutControl3;
        private MemoEdit memoEdit4;
        private MemoEdit memoEdit5;
        private LayoutControlGroup layoutControlGroup3;
        private LayoutControlItem layoutControlItem5;
        private EmptySpaceItem emptySpaceItem3;
        private LayoutControlItem layoutControlItem6;
        private LayoutControl layoutControl4;
        private MemoEdit memoEdit6;
        private MemoEdit memoEdit7;
        private LayoutControlGroup layoutControlGroup4;
        private LayoutControlItem layoutControlItem7;
        private EmptySpaceItem emptySpaceItem4;
        private LayoutControlItem layoutControlItem8;
        private LayoutControl layoutControl5;
        private MemoEdit memoEdit8;
        private MemoEdit memoEdit9;
        private LayoutControlGroup layoutControlGroup5;
        private LayoutControlItem layoutControlItem9;
        private EmptySpaceItem emptySpaceItem5;
        private LayoutControlItem layoutControlItem10;
        private LayoutControl layoutControl6;
        private MemoEdit memoEdit10;
        private MemoEdit memoEdit11;
        private LayoutControlGroup layoutControlGroup6;
        private LayoutControlItem layoutControlItem11;
        private EmptySpaceItem emptySpaceItem6;
        private LayoutControlItem layoutControlItem12;
        private LayoutControl layoutControl7;
        private MemoEdit memoEdit12;
        private MemoEdit memoEdit13;
        private LayoutControlGroup layoutControlGroup7;
        private LayoutControlItem layoutControlItem13;
        private EmptySpaceItem emptySpaceItem7;
        private LayoutControlItem layoutControlItem14;
        private LayoutControl layoutControl8;
        private MemoEdit memoEdit14;
        private MemoEdit memoEdit15;
        private LayoutControlGroup layoutControlGroup8;
        private LayoutControlItem layoutControlItem15;
        private EmptySpaceItem emptySpaceItem8;
        private LayoutControlItem layoutControlItem16;
        private LayoutControl layoutControl9;
        private MemoEdit memoEdit16;
        private MemoEdit memoEdit17;
        private LayoutControlGroup layoutControlGroup9;
        private LayoutControlItem layoutControlItem17;
        private EmptySpaceItem emptySpaceItem9;
        private LayoutControlItem layoutControlItem18;
        private LayoutControl layoutControl10;
        private MemoEdit memoEdit18;
        private MemoEdit memoEdit19;
        private LayoutControlGroup layoutControlGroup10;
        private LayoutControlItem layoutControlItem19;
        private EmptySpaceItem emptySpaceItem10;
        private LayoutControlItem layoutControlItem20;
        private LayoutControl layoutControl11;
        private MemoEdit memoEdit21;
        private LayoutControlGroup layoutControlGroup11;
        private LayoutControlItem layoutControlItem21;
        private EmptySpaceItem emptySpaceItem11;
        private ImageList imageList2;
        private SimpleButton simpleButton1;
        private ComboBoxEdit comboBoxEdit1;
        private SimpleButton simpleButton2;
        private Label label6;
        private Label label4;
        private Label label3;
        /// <summary>
        /// These three are TextEdit fields despite their names; BindData puts the flagged book's
        /// DataServer, DataUser and DataPassword values in them.
        /// </summary>
        private TextEdit comboBoxEdit3;
        private TextEdit comboBoxEdit4;
        private TextEdit comboBoxEdit5;
        private SimpleButton simpleButton3;
        private XtraTabPage xtraTabPage13;
        private LayoutControl layoutControl12;
        private LayoutControlGroup layoutControlGroup12;
        private MemoEdit memoEdit22;
        private MemoEdit memoEdit23;
        private DevExpress.Data.Linq.EntityInstantFeedbackSource entityInstantFeedbackSource1;
        private CheckEdit checkEdit1;
        private CheckEdit checkEdit2;
        private CheckEdit checkEdit3;
        private CheckEdit checkEdit4;
        private CheckEdit checkEdit5;
        private CheckEdit checkEdit6;
        private CheckEdit checkEdit7;
        private CheckEdit checkEdit8;
        private CheckEdit checkEdit9;
        private TextEdit textEdit1;
        private TextEdit textEdit2;
        private TextEdit textEdit3;
        private TextEdit textEdit4;
        private TextEdit textEdit5;
        private TextEdit textEdit6;
        private TextEdit textEdit7;
        private TextEdit textEdit8;
        private TextEdit textEdit9;
        private XtraTabPage xtraTabPage14;
        private LayoutControl layoutControl13;
        private LayoutControlGroup layoutControlGroup13;
        private LayoutControlItem layoutControlItem24;
        private XtraTabPage xtraTabPage15;
        private LayoutControl layoutControl14;
        private MemoEdit memoEdit25;
        private MemoEdit memoEdit24;
        private LayoutControlGroup layoutControlGroup14;
        private LayoutControlItem layoutControlItem25;
        private LayoutControlItem layoutControlItem26;
        private XtraTabPage xtraTabPage16;
        private LayoutControl layoutControl15;
        private MemoEdit memoEdit26;
        private LayoutControlGroup layoutControlGroup15;
        private LayoutControlItem layoutControlItem27;
        private LayoutControlItem layoutControlItem1;
        private EmptySpaceItem emptySpaceItem1;
        private LayoutControlItem layoutControlItem2;
        private TextEdit textEdit10;
        private CheckEdit checkEdit10;
        private LayoutControlItem layoutControlItem22;
        private EmptySpaceItem emptySpaceItem12;
        private LayoutControlItem layoutControlItem23;
        private XtraTabPage xtraTabPage17;
        private LayoutControl layoutControl16;
        private MemoEdit memoEdit28;
        private MemoEdit memoEdit27;
        private LayoutControlGroup layoutControlGroup16;
        private LayoutControlItem layoutControlItem28;
        private EmptySpaceItem emptySpaceItem2;
        private LayoutControlItem layoutControlItem29;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem 操作ToolStripMenuItem;
        private ToolStripMenuItem 更新版本库ToolStripMenuItem;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 构造
        /// </summary>
        public FrmAccountBookManage()
        {
            // Must run first so every designer control exists before the settings objects are
            // built or any later method touches the controls.
            InitializeComponent();

            #region 初始化
            // The settings storage is only built when the form actually runs, not when the
            // designer instantiates it; each form instance gets its own store and provider.
            if (!DesignMode)
            {
                #region 加载配置
                string key = null;

                // DatabaseStorage is constructed with a null key; the SettingsProvider wraps that
                // storage and is what BindData reads from and saves through.
                store = new DatabaseStorage(key);
                settings = new SettingsProvider(store, null);

                #endregion
            }
            #endregion

        }

        /// <summary>
        /// Load sequence: build pList, reset the panel layout, clear the combos, fill the version
        /// list from T_Version, then bind the account books. The version combo is filled before
        /// BindData because BindData sets its selection to the flagged book's Version_Name.
        /// </summary>
        public override void FormOnLoad()
        {
            #region 初始化数据tree结构
            //定义一个List对象存储模块信息,并同时创建List对象元素关联bookName
            pList = new List<Billrelation>
                {//参数一为元素，参数二为元素关联的控件，以便加载数据
                    new Billrelation{SQLKey = "SQLA1_1", SQLMemoEdit = memoEdit0},
                    new Billrelation{SQLKey = "SQLA1_2", SQLMemoEdit = memoEdit1},                  
                    new Billrelation{SQLKey="SQLA2_1",SQLMemoEdit = memoEdit3},                  
                    new Billrelation{SQLKey="SQLA2_2",SQLMemoEdit = memoEdit2},                 
                    new Billrelation{SQLKey="SQLA3_1",SQLMemoEdit = memoEdit5},                  
                    new Billrelation{SQLKey="SQLA3_2",SQLMemoEdit = memoEdit4},                  
                    new Billrelation{SQLKey="SQLA4_1",SQLMemoEdit = memoEdit7},                  
                    new Billrelation{SQLKey="SQLA4_2",SQLMemoEdit = memoEdit6},                  
                    new Billrelation{SQLKey="SQLA5_1",SQLMemoEdit = memoEdit9},                 
                    new Billrelation{SQLKey="SQLA5_2",SQLMemoEdit = memoEdit8},               
                    new Billrelation{SQLKey="SQLA6_1",SQLMemoEdit = memoEdit11},                  
                    new Billrelation{SQLKey="SQLA6_2",SQLMemoEdit = memoEdit10},                  
                    new Billrelation{SQLKey="SQLA7_1",SQLMemoEdit = memoEdit13},                  
                    new Billrelation{SQLKey="SQLA7_2",SQLMemoEdit = memoEdit12},                 
                    new Billrelation{SQLKey="SQLA8_1",SQLMemoEdit = memoEdit15},                  
                    new Billrelation{SQLKey="SQLA8_2",SQLMemoEdit = memoEdit14},                  
                    new Billrelation{SQLKey="SQLA9_1",SQLMemoEdit = memoEdit22},                                    
                    new Billrelation{SQLKey="SQLA9_2",SQLMemoEdit = memoEdit23},
                    new Billrelation{SQLKey="SQLA10_1",SQLMemoEdit = memoEdit27},
                    new Billrelation{SQLKey="SQLA10_2",SQLMemoEdit = memoEdit28},                                  
                    new Billrelation{SQLKey="SQLB1_1",SQLMemoEdit = memoEdit17},                  
                    new Billrelation{SQLKey="SQLB1_2",SQLMemoEdit = memoEdit16},                 
                    new Billrelation{SQLKey="SQLC1_1",SQLMemoEdit = memoEdit19},                  
                    new Billrelation{SQLKey="SQLC1_2",SQLMemoEdit = memoEdit18},                  
                    new Billrelation{SQLKey="SQLD1_1",SQLMemoEdit = memoEdit21},
                    new Billrelation{SQLKey="SQLF1_1",SQLMemoEdit = memoEdit20},
                    new Billrelation{SQLKey="SQLG1_1",SQLMemoEdit = memoEdit24},
                    new Billrelation{SQLKey="SQLG1_2",SQLMemoEdit = memoEdit25},
                    new Billrelation{SQLKey="SQLH1_1",SQLMemoEdit = memoEdit26},
                };

            #region 清空面板

            // Gives the top group a fixed size and hides groupControl3, putting the panel in its
            // starting layout before any data is bound.
            this.groupControl1.Size = new Size(715, 255);
            this.groupControl3.Visible = false;
            #endregion

            #region 清空账套版本combox
            // Both combo lists are emptied so comboBoxEdit2 holds only the names added below and
            // comboBoxEdit1 starts with no items before BindData sets its text.
            this.comboBoxEdit2.Properties.Items.Clear();
            this.comboBoxEdit1.Properties.Items.Clear();
            #endregion


            #region 绑定账套版本combox
            // This local DataSet hides the ds field inside this method, so the field keeps
            // whatever BindData last stored in it.
            DataSet ds = new DataSet();

            // The ORDER BY fixes the order in which rows are read and therefore the order of Add
            // calls to the dictionary and combo box.
            string sql = "select * from T_Version order by Class,Type,ID";


            // The helper is pointed at the version database first; BindData replaces it with the
            // account-book connection.
            helper = new OleDbHelper(Resources.SysVersion);
            ds = helper.ExecuteDataSet(sql);

            // Example: rows (ID 1, Name X) and (ID 2, Name Y) give VersionDict {1: X, 2: Y}.
            // Dictionary.Add throws ArgumentException if the same ID appears twice in the rows.
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                VersionDict.Add(ds.Tables[0].Rows[i]["ID"].ToString(), ds.Tables[0].Rows[i]["Name"].ToString());

            }

            foreach (var item in VersionDict)
            {
                // Only names are listed, so comboBoxEdit2 is selected by name text, which is how
                // BindData matches a book's Version_Name against it.
                this.comboBoxEdit2.Properties.Items.Add(item.Value);
            }
            #endregion

            #endregion

            #region 绑定账套数据

            // Runs last, once pList and the version combo are ready.
            BindData();

            #endregion
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        private void BindData()
        {
            //清空树中节点
            treeView1.Nodes.Clear();

            //判断数据库是否可用
            if (Portal.gc.GetTables())
            {
                // Replaces the field DataSet; the root node built next receives one child per
                // AccountBook row.
                ds = new DataSet();
                //获取根节点
                TreeNode root = new TreeNode("所有账套", 0, 0);

                //初始化数据表,取所有数据
                string sql = "select * from AccountBook";

                //根据程序集的版本与数据库发布的最新版本对比，选择数据库
                if (AssemblyVersion >= Version)//使用新版本的数据库
                {
                    //配置数据库连接，注意版本区别
                    helper = new OleDbHelper(Resources.PathAccess_V2);


                }
                else//使用老版本的数据库
                {
                    //配置数据库连接，注意版本区别
                    helper = new OleDbHelper(Resources.PathAccess);

                }


                // The first table of the result holds all AccountBook rows; every access below
                // reads Tables[0].
                ds = helper.ExecuteDataSet(sql);


                // Index of the flagged row. It stays 0 when no row is flagged, so the first book
                // is selected. With several flagged rows the last one wins: Flags false, true,
                // true leave it at 2.
                int indexPosition = 0;

                // Each row becomes a child keyed by ID, showing BookName with image 1, inserted at
                // the row's own index so node index equals row index, which the selection after
                // the loop relies on.
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    //循环增加节点
                    root.Nodes.Insert(i, ds.Tables[0].Rows[i]["ID"].ToString(), ds.Tables[0].Rows[i]["BookName"].ToString(), 1);

                    //如果数据库中Flag字段为True,即为当前使用的账套，则记录其位置并保存、显示账套信息
                    if ((bool)ds.Tables[0].Rows[i]["Flag"])
                    {
                        indexPosition = i;

                        #region 保存账套相关信息

                        // The stored DataLinkParameter is overwritten with the flagged row's
                        // version and connection fields and marked Used; when GetSettings returns
                        // null, nothing is saved.
                        DataLinkParameter p = settings.GetSettings<DataLinkParameter>(false);

                        if (p != null)
                        {
                            p.Version = ds.Tables[0].Rows[i]["Version_Name"].ToString();
                            p.User = ds.Tables[0].Rows[i]["DataUser"].ToString();
                            p.Password = ds.Tables[0].Rows[i]["DataPassword"].ToString();
                            p.Server = ds.Tables[0].Rows[i]["DataServer"].ToString();
                            p.DataBase = ds.Tables[0].Rows[i]["Databases"].ToString();

                            p.Used = true;
                            settings.SaveSettings(p);
                        }

                        #endregion

                        #region 绑定panle控件数据

                        // The panel shows the flagged row only; with no flagged row this block
                        // never runs and the editors keep whatever text they already had.
                        txtName.Text = ds.Tables[0].Rows[i]["BookName"].ToString();

                        // Selects the combo entry by the version name text that FormOnLoad loaded
                        // into the list.
                        this.comboBoxEdit2.SelectedItem = ds.Tables[0].Rows[i]["Version_Name"].ToString();
                        comboBoxEdit3.Text = ds.Tables[0].Rows[i]["DataServer"].ToString();
                        comboBoxEdit4.Text = ds.Tables[0].Rows[i]["DataUser"].ToString();
                        comboBoxEdit5.Text = ds.Tables[0].Rows[i]["DataPassword"].ToString();
                        comboBoxEdit1.Text = ds.Tables[0].Rows[i]["Databases"].ToString();

                        // Each editor is filled from its own column, using the same
                        // column-to-editor pairs as pList.
                        memoEdit0.Text = ds.Tables[0].Rows[i]["SQLA1_1"].ToString();
                        memoEdit1.Text = ds.Tables[0].Rows[i]["SQLA1_2"].ToString();

                        memoEdit3.Text = ds.Tables[0].Rows[i]["SQLA2_1"].ToString();
                        memoEdit2.Text = ds.Tables[0].Rows[i]["SQLA2_2"].ToString();

                        memoEdit5.Text = ds.Tables[0].Rows[i]["SQLA3_1"].ToString();
                        memoEdit4.Text = ds.Tables[0].Rows[i]["SQLA3_2"].ToString();

                        memoEdit7.Text = ds.Tables[0].Rows[i]["SQLA4_1"].ToString();
                        memoEdit6.Text = ds.Tables[0].Rows[i]["SQLA4_2"].ToString();

                        memoEdit9.Text = ds.Tables[0].Rows[i]["SQLA5_1"].ToString();
                        memoEdit8.Text = ds.Tables[0].Rows[i]["SQLA5_2"].ToString();

                        memoEdit11.Text = ds.Tables[0].Rows[i]["SQLA6_1"].ToString();
                        memoEdit10.Text = ds.Tables[0].Rows[i]["SQLA6_2"].ToString();

                        memoEdit13.Text = ds.Tables[0].Rows[i]["SQLA7_1"].ToString();
                        memoEdit12.Text = ds.Tables[0].Rows[i]["SQLA7_2"].ToString();

                        memoEdit15.Text = ds.Tables[0].Rows[i]["SQLA8_1"].ToString();
                        memoEdit14.Text = ds.Tables[0].Rows[i]["SQLA8_2"].ToString();

                        memoEdit22.Text = ds.Tables[0].Rows[i]["SQLA9_1"].ToString();
                        memoEdit23.Text = ds.Tables[0].Rows[i]["SQLA9_2"].ToString();

                        memoEdit27.Text = ds.Tables[0].Rows[i]["SQLA10_1"].ToString();
                        memoEdit28.Text = ds.Tables[0].Rows[i]["SQLA10_2"].ToString();

                        memoEdit17.Text = ds.Tables[0].Rows[i]["SQLB1_1"].ToString();
                        memoEdit16.Text = ds.Tables[0].Rows[i]["SQLB1_2"].ToString();

                        memoEdit19.Text = ds.Tables[0].Rows[i]["SQLC1_1"].ToString();
                        memoEdit18.Text = ds.Tables[0].Rows[i]["SQLC1_2"].ToString();

                        memoEdit21.Text = ds.Tables[0].Rows[i]["SQLD1_1"].ToString();

                        //判断账套是否包含SQLF1_1字段,以便账套兼容操作
                        if (ds.Tables[0].Columns.Contains("SQLF1_1"))
                        {
                            memoEdit20.Text = ds.Tables[0].Rows[i]["SQLF1_1"].ToString();
                        }
                        else
                            memoEdit20.Text = "";

                        // SQLG1_1, SQLG1_2 and SQLH1_1 are handled the same way: a database
                        // without the column blanks the editor instead of throwing on the missing
                        // column.
                        if (ds.Tables[0].Columns.Contains("SQLG1_1"))
                        {
                            memoEdit24.Text = ds.Tables[0].Rows[i]["SQLG1_1"].ToString();
                        }
                        else
                            memoEdit24.Text = "";

                        if (ds.Tables[0].Columns.Contains("SQLG1_2"))
                        {
                            memoEdit25.Text = ds.Tables[0].Rows[i]["SQLG1_2"].ToString();
                        }
                        else
                            memoEdit25.Text = "";


                        if (ds.Tables[0].Columns.Contains("SQLH1_1"))
                        {
                            memoEdit26.Text = ds.Tables[0].Rows[i]["SQLH1_1"].ToString();
                        }
                        else
                            memoEdit26.Text = "";
                        #endregion

                        // ExtendField1 and ExtendField2 plus the version name taken from the
                        // settings object go to bindCheck, and bindChecks gets the same version
                        // name, so both depend on p as read above.
                        bindCheck(ds.Tables[0].Rows[i]["ExtendField1"].ToString(), ds.Tables[0].Rows[i]["ExtendField2"].ToString(), p.Version);

                        bindChecks(p.Version);

                    }
                }



                //增加到根节点
                treeView1.Nodes.Add(root);
                //TreeView展开全部
                treeView1.ExpandAll();

                // The guard avoids indexing into an empty root; with rows present, indexPosition
                // is always a valid child index because exactly one node was inserted per row.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    TreeNode target = treeView1.Nodes[0].Nodes[indexPosition];
                    //会触发模块重新加载
                    treeView1.SelectedNode = target;
                }



                //设置TreeView图片
                treeView1.ImageIndex = 0;
                // Image 0 is set as the tree's default for both normal and selected state; the
                // children were inserted with image 1 as their own index.
                treeView1.SelectedImageIndex = 0;

            }
            else
            {
                //如果数据库中没有表则建立Bill表和AccpunBook表
                Portal.gc.creatAccess();
            }
        }

    }
}
