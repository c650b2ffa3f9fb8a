using KPControl;
using KPControl.SysSetParameter;
using GarvoDex.BillingAssistant.UI.Settings;
using GarvoDex.KP;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using WHC.Framework.Commons;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
	/// <summary>
	/// Tuning form for the tax-invoice program: shows cursor offsets relative to that program's
	/// window, and stores click points and capture rectangles per vendor. X0/Y0 hold the window's
	/// top-left in screen pixels, and every stored coordinate is an offset from that corner.
	/// </summary>
	public class FrmPositionTool : global::WHC.Framework.BaseUI.BaseForm
	{
		public IntPtr Fptk_hwnd { get; set; }

		public FrmPositionTool()
		{
			this.InitializeComponent();
		}

		public void Start()
		{
			this.mh = MouseHook.GetMouseHook();
			this.mh.AddMouseHandler(new MouseHook.MyMouseEventHandler(this.MyHandler));
			this.mh.Start();
		}

		public void Stop()
		{
			this.mh.Stop();
		}

		/// <summary>
		/// Low-level mouse hook callback. 512 and 514 are the Win32 WM_MOUSEMOVE and WM_LBUTTONUP
		/// codes. Moves refresh the live offset boxes. A button release completes whichever capture
		/// mode a button armed.
		/// </summary>
		private void MyHandler(int wParam, MouseHook.MouseHookStruct mouseMsg)
		{
			int num = wParam;
			int num2;
			int num3;
			if (num != 512)
			{
				switch (num)
				{
				case 514:
					if (this.isPZcreen)
					{
						// Offsets are screen point minus window origin. For example, with the
						// window at (100, 50), a click at (750, 146) is stored as (650, 96).
						num2 = mouseMsg.pt.x - this.X0;
						num3 = mouseMsg.pt.y - this.Y0;
						this.BXt.Text = num2.ToString() ?? "";
						this.BYt.Text = num3.ToString() ?? "";
						this.button5.Text = "捕捉窗体位置";
						this.isPZcreen = false;
					}
					// Cleared before the lookup so that only one release is captured per press of
					// the grab button.
					if (this.isGetinfo)
					{
						this.isGetinfo = false;
						this.GetWindowsFormInfo(mouseMsg.pt.x, mouseMsg.pt.y);
					}
					break;
				}
			}
			else
			{
				num2 = mouseMsg.pt.x - this.X0;
				num3 = mouseMsg.pt.y - this.Y0;
				this.XT.Text = num2.ToString() ?? "";
				this.Yt.Text = num3.ToString() ?? "";
			}
		}

		private void FrmPositionTool_Load(object sender, EventArgs e)
		{
			this.Iniitem();
			// Setting DataSource in Iniitem raises SelectedIndexChanged, which already reads
			// stored coordinates for the first item.
			base.TopMost = true;
			this.ReloadKpsystem();
			// The hook starts last, so the origin is already set before any offsets are shown.
			this.Start();
		}

		/// <summary>
		/// Fills the button and text-area combos from PosParm.mdb for the current vendor. Any
		/// SystemType that contains neither 航天 nor 百旺 is treated as Ukey. The name column must
		/// match a property prefix on the parameter class, because the handlers below build "_X",
		/// "_Y", "_X1" and similar names from it by reflection.
		/// </summary>
		private void Iniitem()
		{
			this.Fplxcom.SelectedIndex = 0;
			OleDbHelper oleDbHelper = new OleDbHelper("|DataDirectory|\\PosParm.mdb");
			GlobalParameter globalParameter = new PageGlobal().GetGlobalParameter();
			if (globalParameter.SystemType.Contains("航天"))
			{
				string cmdText = "select name,parname from PosParinfo where saxsystem='航天' and class='pos'";
				DataTable dataTable = oleDbHelper.ExecuteDataSet(cmdText).Tables[0].Copy();
				string cmdText2 = "select name,parname from PosParinfo where saxsystem='航天' and class='rec'";
				DataTable dataTable2 = oleDbHelper.ExecuteDataSet(cmdText2).Tables[0].Copy();
				this.Buttonlxcom.DisplayMember = "parname";
				this.Buttonlxcom.ValueMember = "name";
				this.Buttonlxcom.DataSource = dataTable;
				this.wblxcom.DisplayMember = "parname";
				this.wblxcom.ValueMember = "name";
				this.wblxcom.DataSource = dataTable2;
				return;
			}
			if (globalParameter.SystemType.Contains("百旺"))
			{
				string cmdText3 = "select name,parname from PosParinfo where saxsystem='百旺' and class='pos'";
				DataTable dataTable3 = oleDbHelper.ExecuteDataSet(cmdText3).Tables[0].Copy();
				string cmdText4 = "select name,parname from PosParinfo where saxsystem='百旺' and class='rec'";
				DataTable dataTable4 = oleDbHelper.ExecuteDataSet(cmdText4).Tables[0].Copy();
				this.Buttonlxcom.DisplayMember = "parname";
				this.Buttonlxcom.ValueMember = "name";
				this.Buttonlxcom.DataSource = dataTable3;
				this.wblxcom.DisplayMember = "parname";
				this.wblxcom.ValueMember = "name";
				this.wblxcom.DataSource = dataTable4;
				return;
			}
			string cmdText5 = "select name,parname from PosParinfo where saxsystem='Ukey' and class='pos'";
			DataTable dataTable5 = oleDbHelper.ExecuteDataSet(cmdText5).Tables[0].Copy();
			string cmdText6 = "select name,parname from PosParinfo where saxsystem='Ukey' and class='rec'";
			DataTable dataTable6 = oleDbHelper.ExecuteDataSet(cmdText6).Tables[0].Copy();
			this.Buttonlxcom.DisplayMember = "parname";
			this.Buttonlxcom.ValueMember = "name";
			this.Buttonlxcom.DataSource = dataTable5;
			this.wblxcom.DisplayMember = "parname";
			this.wblxcom.ValueMember = "name";
			this.wblxcom.DataSource = dataTable6;
		}

		private void GetWindowsFormInfo(int x, int y)
		{
			Point point = new Point(x, y);
			IntPtr intPtr = WinApi.WindowFromPoint(point);
			this.NexPtr = intPtr;
			this.textBoxPtr.Text = this.NexPtr.ToString();
			if (intPtr != IntPtr.Zero)
			{
				RECT rect = default(RECT);
				WinApi.GetWindowRect(intPtr, ref rect);
				byte[] array = new byte[256];
				WinApi.GetWindowText(intPtr, array, array.Length);
				byte[] array2 = new byte[256];
				WinApi.GetClassName(intPtr, array2, array2.Length);
				// The buffers are decoded as ANSI with Encoding.Default. Bytes after the
				// terminator stay in the string as NUL characters.
				this.textBoxT.Text = Encoding.Default.GetString(array);
				this.textBoxC.Text = Encoding.Default.GetString(array2);
			}
		}

		private void ReloadKpsystem()
		{
			GlobalParameter globalParameter = new PageGlobal().GetGlobalParameter();
			this.Text = globalParameter.SystemType + "拷屏辅助工具";
			// Loads every system key once and also writes the result into
			// AisinoInvoiceCopy.sysPrmams. Each class-name or title key missing from it falls back
			// to the literal shown next to it.
			Dictionary<string, string> sysPrmams = AisinoInvoiceCopy.sysPrmams = AisinoInvoiceCopy.GetAllSyskey();
			if (FrmPositionTool.kptk_hwnd != IntPtr.Zero && MessageBox.Show("是否读取拷屏缓存信息？", "提示", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				if (globalParameter.SystemType.Contains("航天"))
				{
					this.textBoxC.Text = (sysPrmams.ContainsKey("AisinoClassname") ? sysPrmams["AisinoClassname"] : "SOUIHOST");
					this.textBoxT.Text = (sysPrmams.ContainsKey("AisinoTitle") ? sysPrmams["AisinoTitle"] : "布局");
				}
				else if (globalParameter.SystemType.Contains("百旺"))
				{
					this.textBoxC.Text = (sysPrmams.ContainsKey("BaiwangClassname") ? sysPrmams["BaiwangClassname"] : "Qt5QWindowIcon");
					this.textBoxT.Text = (sysPrmams.ContainsKey("BaiwangTitle") ? sysPrmams["BaiwangTitle"] : "新开票软件");
				}
				else
				{
					this.textBoxC.Text = (sysPrmams.ContainsKey("UkeyClassname") ? sysPrmams["UkeyClassname"] : "Qt5QWindowIcon");
					this.textBoxT.Text = (sysPrmams.ContainsKey("UkeyTitle") ? sysPrmams["UkeyTitle"] : "增值税发票开票软件（税务UKey版）");
				}
				this.Fptk_hwnd = FrmPositionTool.kptk_hwnd;
			}
			else
			{
				if (globalParameter.SystemType.Contains("航天"))
				{
					this.textBoxC.Text = (sysPrmams.ContainsKey("AisinoClassname") ? sysPrmams["AisinoClassname"] : "SOUIHOST");
					this.textBoxT.Text = (sysPrmams.ContainsKey("AisinoTitle") ? sysPrmams["AisinoTitle"] : "布局");
					this.Fptk_hwnd = WinApi.FindWindow(this.textBoxC.Text, this.textBoxT.Text);
				}
				else if (globalParameter.SystemType.Contains("百旺"))
				{
					IntPtr value = IntPtr.Zero;
					IntPtr intPtr = IntPtr.Zero;
					this.textBoxC.Text = (sysPrmams.ContainsKey("BaiwangClassname") ? sysPrmams["BaiwangClassname"] : "Qt5QWindowIcon");
					this.textBoxT.Text = (sysPrmams.ContainsKey("BaiwangTitle") ? sysPrmams["BaiwangTitle"] : "新开票软件");
					// Walks all top-level windows that match class and title, passing the previous
					// hit as the start point. It keeps the last visible one, so a hidden window
					// with the same names is skipped. The loop stops when FindWindowEx returns
					// zero, and at most 1000 matches are scanned. If the cap is reached before
					// zero comes back, Fptk_hwnd keeps its earlier value.
					for (int i = 0; i < 1000; i++)
					{
						IntPtr intPtr2 = WinApi.FindWindowEx(IntPtr.Zero, value, this.textBoxC.Text, this.textBoxT.Text);
						if (intPtr2 == IntPtr.Zero)
						{
							this.Fptk_hwnd = intPtr;
							break;
						}
						if (WinApi.IsWindowVisible(intPtr2))
						{
							intPtr = intPtr2;
						}
						value = intPtr2;
					}
				}
				else
				{
					IntPtr value2 = IntPtr.Zero;
					IntPtr intPtr3 = IntPtr.Zero;
					this.textBoxC.Text = (sysPrmams.ContainsKey("UkeyClassname") ? sysPrmams["UkeyClassname"] : "Qt5QWindowIcon");
					this.textBoxT.Text = (sysPrmams.ContainsKey("UkeyTitle") ? sysPrmams["UkeyTitle"] : "增值税发票开票软件（税务UKey版）");
					// Same visible-window walk as the 百旺 branch, using the Ukey class and title.
					for (int j = 0; j < 1000; j++)
					{
						IntPtr intPtr4 = WinApi.FindWindowEx(IntPtr.Zero, value2, this.textBoxC.Text, this.textBoxT.Text);
						if (intPtr4 == IntPtr.Zero)
						{
							this.Fptk_hwnd = intPtr3;
							break;
						}
						if (WinApi.IsWindowVisible(intPtr4))
						{
							intPtr3 = intPtr4;
						}
						value2 = intPtr4;
					}
				}
			}
			this.textBoxPtr.Text = this.Fptk_hwnd.ToString();
			this.NexPtr = this.Fptk_hwnd;
			if (this.Fptk_hwnd == IntPtr.Zero)
			{
				MessageBox.Show("请打开开票窗口");
			}
			else
			{
				// Brings the invoice window forward and waits 100 ms before reading its rectangle,
				// so the origin is taken after activation. When no window is found, X0 and Y0 keep
				// their previous values.
				WinApi.SwitchThisWindow(this.Fptk_hwnd, true);
				Thread.Sleep(100);
				RECT rect = default(RECT);
				WinApi.GetWindowRect(this.Fptk_hwnd, ref rect);
				this.X0 = rect.Left;
				this.Y0 = rect.Top;
			}
			LogUtil.writefilenamelog("Fptk_hwnd.txt", string.Format("Fptk_hwnd.:{0}", this.Fptk_hwnd.ToString()));
		}

		private void mh_MouseMoveEvent(object sender, MouseEventArgs e)
		{
			int num = e.Location.X - this.X0;
			int num2 = e.Location.Y - this.Y0;
			this.XT.Text = num.ToString() ?? "";
			this.Yt.Text = num2.ToString() ?? "";
		}

		private void FrmPositionTool_FormClosed(object sender, FormClosedEventArgs e)
		{
			this.Stop();
		}

		private void button1_Click(object sender, EventArgs e)
		{
		}

		private void button5_Click(object sender, EventArgs e)
		{
			if (!this.isPZcreen)
			{
				this.button5.Text = "请点击窗体的位置";
				this.isPZcreen = true;
			}
		}

		/// <summary>
		/// Test click on the stored point. Holding Ctrl only moves the cursor. 航天 is clicked with a
		/// posted window message at client offsets. Other vendors get a real mouse click at screen
		/// position origin plus offset.
		/// </summary>
		private void button3_Click(object sender, EventArgs e)
		{
			int num;
			if (!int.TryParse(this.BXt.Text, out num))
			{
				MessageBox.Show("请输入数字");
				return;
			}
			int num2;
			if (!int.TryParse(this.BYt.Text, out num2))
			{
				MessageBox.Show("请输入数字");
				return;
			}
			IntPtr fptk_hwnd = this.Fptk_hwnd;
			WinApi.SwitchThisWindow(fptk_hwnd, true);
			GlobalParameter globalParameter = new PageGlobal().GetGlobalParameter();
			if (Control.ModifierKeys == Keys.Control)
			{
				WinApi.SetCursorPos(this.X0 + num, this.Y0 + num2);
				// For the import button on non-航天 systems, a second point 75 px higher is used
				// after a 1 s pause. Ctrl moves the cursor there, and a plain click clicks there.
				if (!globalParameter.SystemType.Contains("航天") && this.Buttonlxcom.Text.ToString().Equals("导入按钮"))
				{
					int millisecondsTimeout = 1000;
					int num3 = 75;
					Thread.Sleep(millisecondsTimeout);
					WinApi.SetCursorPos(this.X0 + num, this.Y0 + num2 - num3);
					return;
				}
			}
			else if (globalParameter.SystemType.Contains("航天"))
			{
				WinOperateSimulate.MouseLeftClickOfSendMessage(fptk_hwnd, num, num2);
				return;
			}
			else
			{
				WinOperateSimulate.MouseLeftClickEvent(this.X0 + num, this.Y0 + num2, 0U);
				if (this.Buttonlxcom.Text.ToString().Equals("导入按钮"))
				{
					int millisecondsTimeout2 = 1000;
					int num4 = 75;
					Thread.Sleep(millisecondsTimeout2);
					WinOperateSimulate.MouseLeftClickEvent(this.X0 + num, this.Y0 + num2 - num4, 0U);
				}
			}
		}

		private void 重新载入开票系统ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.ReloadKpsystem();
		}

		/// <summary>
		/// Shows the stored X/Y of the selected button. The Ukey branch reads BaiWangParameter too.
		/// A missing property makes GetProperty return null, and the GetValue call then throws.
		/// </summary>
		private void Buttonlxcom_SelectedIndexChanged(object sender, EventArgs e)
		{
			GlobalParameter globalParameter = new PageGlobal().GetGlobalParameter();
			if (globalParameter.SystemType.Contains("航天"))
			{
				AisinoParameter paramete = globalSetting.GetParamete<AisinoParameter>();
				string text = this.Buttonlxcom.SelectedValue.ToString();
				if (!string.IsNullOrWhiteSpace(text))
				{
					this.BXt.Text = paramete.GetType().GetProperty(text + "_X").GetValue(paramete, null).ToString();
					this.BYt.Text = paramete.GetType().GetProperty(text + "_Y").GetValue(paramete, null).ToString();
					return;
				}
				MessageBox.Show("选项错误");
				return;
			}
			else if (globalParameter.SystemType.Contains("百旺"))
			{
				BaiWangParameter paramete2 = globalSetting.GetParamete<BaiWangParameter>();
				string text2 = this.Buttonlxcom.SelectedValue.ToString();
				if (!string.IsNullOrWhiteSpace(text2))
				{
					this.BXt.Text = paramete2.GetType().GetProperty(text2 + "_X").GetValue(paramete2, null).ToString();
					this.BYt.Text = paramete2.GetType().GetProperty(text2 + "_Y").GetValue(paramete2, null).ToString();
					return;
				}
				MessageBox.Show("选项错误");
				return;
			}
			else
			{
				BaiWangParameter paramete3 = globalSetting.GetParamete<BaiWangParameter>();
				string text3 = this.Buttonlxcom.SelectedValue.ToString();
				if (!string.IsNullOrWhiteSpace(text3))
				{
					this.BXt.Text = paramete3.GetType().GetProperty(text3 + "_X").GetValue(paramete3, null).ToString();
					this.BYt.Text = paramete3.GetType().GetProperty(text3 + "_Y").GetValue(paramete3, null).ToString();
					return;
				}
				MessageBox.Show("选项错误");
				return;
			}
		}

		/// <summary>
		/// Saves X/Y by reflection. The second argument to SaveSettings picks the stored set: null
		/// for 航天, "BW" for 百旺, "UK" for Ukey. Both vendors besides 航天 share the BaiWangParameter
		/// type.
		/// </summary>
		private void button1_Click_1(object sender, EventArgs e)
		{
			int num;
			if (!int.TryParse(this.BXt.Text, out num))
			{
				MessageBox.Show("请输入数字");
				return;
			}
			int num2;
			if (!int.TryParse(this.BYt.Text, out num2))
			{
				MessageBox.Show("请输入数字");
				return;
			}
			GlobalParameter globalParameter = new PageGlobal().GetGlobalParameter();
			if (globalParameter.SystemType.Contains("航天"))
			{
				AisinoParameter paramete = globalSetting.GetParamete<AisinoParameter>();
				string text = this.Buttonlxcom.SelectedValue.ToString();
				if (!string.IsNullOrWhiteSpace(text))
				{
					paramete.GetType().GetProperty(text + "_X").SetValue(paramete, num, null);
					paramete.GetType().GetProperty(text + "_Y").SetValue(paramete, num2, null);
					globalSetting.SaveSettings<AisinoParameter>(paramete, null);
					MessageBox.Show("保存成功");
					return;
				}
				MessageBox.Show("选项错误");
				return;
			}
			else if (globalParameter.SystemType.Contains("百旺"))
			{
				BaiWangParameter paramete2 = globalSetting.GetParamete<BaiWangParameter>();
				string text2 = this.Buttonlxcom.SelectedValue.ToString();
				if (!string.IsNullOrWhiteSpace(text2))
				{
					paramete2.GetType().GetProperty(text2 + "_X").SetValue(paramete2, num, null);
					paramete2.GetType().GetProperty(text2 + "_Y").SetValue(paramete2, num2, null);
					globalSetting.SaveSettings<BaiWangParameter>(paramete2, "BW");
					MessageBox.Show("保存成功");
					return;
				}
				MessageBox.Show("选项错误");
				return;
			}
			else
			{
				BaiWangParameter paramete3 = globalSetting.GetParamete<BaiWangParameter>();
				string text3 = this.Buttonlxcom.SelectedValue.ToString();
				if (!string.IsNullOrWhiteSpace(text3))
				{
					paramete3.GetType().GetProperty(text3 + "_X").SetValue(paramete3, num, null);
					paramete3.GetType().GetProperty(text3 + "_Y").SetValue(paramete3, num2, null);
					globalSetting.SaveSettings<BaiWangParameter>(paramete3, "UK");
					MessageBox.Show("保存成功");
					return;
				}
				MessageBox.Show("选项错误");
				return;
			}
		}

		private void button2_Click(object sender, EventArgs e)
		{
			int x;
			if (!int.TryParse(this.TX1.Text, out x))
			{
				MessageBox.Show("请输入数字");
				return;
			}
			int x2;
			if (!int.TryParse(this.TX2.Text, out x2))
			{
				MessageBox.Show("请输入数字");
				return;
			}
			int y;
			if (!int.TryParse(this.TY1.Text, out y))
			{
				MessageBox.Show("请输入数字");
				return;
			}
			int y2;
			if (!int.TryParse(this.TY2.Text, out y2))
			{
				MessageBox.Show("请输入数字");
				return;
			}
			this.GetImageText(this.Fptk_hwnd, x, y, x2, y2, this.Fplxcom.SelectedIndex);
		}

		/// <summary>
		/// Captures a rectangle of the window, sends it for text recognition and shows the text
		/// with the image. Width and height are absolute differences, so corners given in either
		/// order produce the same size. The image file is named after the invoice-type index, and
		/// the old file is deleted first so a failed capture cannot show a stale picture.
		/// </summary>
		public void GetImageText(IntPtr hwand, int x1, int y1, int x2, int y2, int category)
		{
			string result = string.Empty;
			string text = Path.Combine(this.imagePath, string.Format("test{0}.png", category));
			if (!Directory.Exists(this.imagePath))
			{
				Directory.CreateDirectory(this.imagePath);
			}
			if (File.Exists(text))
			{
				File.Delete(text);
			}
			LogUtil.Log(true, "GetImageText" + text);
			bool flag = false;
			try
			{
				ScreenCapture screenCapture = new ScreenCapture();
				// Activates the target window and waits 300 ms before the capture, so the window
				// is in front when the screen is grabbed.
				WinApi.SwitchThisWindow(hwand, true);
				Thread.Sleep(300);
				flag = screenCapture.CaptureScreen(hwand, x1, y1, Math.Abs(x1 - x2), Math.Abs(y1 - y2), text, category);
				if (flag)
				{
					string localAccessToken = AisinoInvoiceCopy.getlocalAccessToken();
					LogUtil.Log(true, "result1: token length " + localAccessToken.Length);
					// Any failure while getting the token, calling the recognition service or
					// parsing the reply is caught below and shown in a message box.
					string text2 = AisinoInvoiceCopy.localgeneralBasic(text, localAccessToken);
					LogUtil.Log(true, "result2:" + text2.ToString());
					if (!string.IsNullOrEmpty(text2))
					{
						JsonImage.Root root = JsonConvert.DeserializeObject<JsonImage.Root>(text2.ToString());
						StringBuilder stringBuilder = new StringBuilder();
						// Joins all recognised word fragments in order with no separator. When
						// there are no words, result stays empty.
						for (int i = 0; i < root.words_result.Count; i++)
						{
							result = stringBuilder.Append(root.words_result[i].words).ToString();
						}
						Form form = new Form();
						TextBox textBox = new TextBox();
						textBox.Width = 200;
						textBox.Text = result;
						textBox.Left = (form.Width - textBox.Width) / 2;
						PictureBox pictureBox = new PictureBox();
						pictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
						pictureBox.Load(text);
						pictureBox.Top = textBox.Height + 10;
						form.Controls.Add(textBox);
						form.Controls.Add(pictureBox);
						form.StartPosition = FormStartPosition.CenterScreen;
						form.TopMost = true;
						form.ShowDialog();
						pictureBox.Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				LogUtil.Log(true, "出现异常：" + ex.ToString());
			}
		}

		private void wblxcom_SelectedIndexChanged(object sender, EventArgs e)
		{
			GlobalParameter globalParameter = new PageGlobal().GetGlobalParameter();
			if (globalParameter.SystemType.Contains("航天"))
			{
				AisinoParameter paramete = globalSetting.GetParamete<AisinoParameter>();
				string text = this.wblxcom.SelectedValue.ToString();
				if (!string.IsNullOrWhiteSpace(text))
				{
					this.TX1.Text = paramete.GetType().GetProperty(text + "_X1").GetValue(paramete, null).ToString();
					this.TX2.Text = paramete.GetType().GetProperty(text + "_X2").GetValue(paramete, null).ToString();
					this.TY1.Text = paramete.GetType().GetProperty(text + "_Y1").GetValue(paramete, null).ToString();
					this.TY2.Text = paramete.GetType().GetProperty(text + "_Y2").GetValue(paramete, null).ToString();
					return;
				}
				MessageBox.Show("选项错误");
				return;
			}
			else if (globalParameter.SystemType.Contains("百旺"))
			{
				BaiWangParameter paramete2 = globalSetting.GetParamete<BaiWangParameter>();
				string text2 = this.wblxcom.SelectedValue.ToString();
				if (!string.IsNullOrWhiteSpace(text2))
				{
					this.TX1.Text = paramete2.GetType().GetProperty(text2 + "_X1").GetValue(paramete2, null).ToString();
					this.TX2.Text = paramete2.GetType().GetProperty(text2 + "_X2").GetValue(paramete2, null).ToString();
					this.TY1.Text = paramete2.GetType().GetProperty(text2 + "_Y1").GetValue(paramete2, null).ToString();
					this.TY2.Text = paramete2.GetType().GetProperty(text2 + "_Y2").GetValue(paramete2, null).ToString();
					return;
				}
				MessageBox.Show("选项错误");
				return;
			}
			else
			{
				BaiWangParameter paramete3 = globalSetting.GetParamete<BaiWangParameter>();
				string text3 = this.wblxcom.SelectedValue.ToString();
				if (!string.IsNullOrWhiteSpace(text3))
				{
					this.TX1.Text = paramete3.GetType().GetProperty(text3 + "_X1").GetValue(paramete3, null).ToString();
					this.TX2.Text = paramete3.GetType().GetProperty(text3 + "_X2").GetValue(paramete3, null).ToString();
					this.TY1.Text = paramete3.GetType().GetProperty(text3 + "_Y1").GetValue(paramete3, null).ToString();
					this.TY2.Text = paramete3.GetType().GetProperty(text3 + "_Y2").GetValue(paramete3, null).ToString();
					return;
				}
				MessageBox.Show("选项错误");
				return;
			}
		}

		/// <summary>
		/// Saves the four edges of the text area, using the same per-vendor keys as
		/// button1_Click_1.
		/// </summary>
		private void button4_Click(object sender, EventArgs e)
		{
			int num;
			if (!int.TryParse(this.TX1.Text, out num))
			{
				MessageBox.Show("请输入数字");
				return;
			}
			int num2;
			if (!int.TryParse(this.TX2.Text, out num2))
			{
				MessageBox.Show("请输入数字");
				return;
			}
			int num3;
			if (!int.TryParse(this.TY1.Text, out num3))
			{
				MessageBox.Show("请输入数字");
				return;
			}
			int num4;
			if (!int.TryParse(this.TY2.Text, out num4))
			{
				MessageBox.Show("请输入数字");
				return;
			}
			GlobalParameter globalParameter = new PageGlobal().GetGlobalParameter();
			if (globalParameter.SystemType.Contains("航天"))
			{
				AisinoParameter paramete = globalSetting.GetParamete<AisinoParameter>();
				string text = this.wblxcom.SelectedValue.ToString();
				if (!string.IsNullOrWhiteSpace(text))
				{
					paramete.GetType().GetProperty(text + "_X1").SetValue(paramete, num, null);
					paramete.GetType().GetProperty(text + "_Y1").SetValue(paramete, num3, null);
					paramete.GetType().GetProperty(text + "_X2").SetValue(paramete, num2, null);
					paramete.GetType().GetProperty(text + "_Y2").SetValue(paramete, num4, null);
					globalSetting.SaveSettings<AisinoParameter>(paramete, null);
					MessageBox.Show("保存成功");
					return;
				}
				MessageBox.Show("选项错误");
				return;
			}
			else if (globalParameter.SystemType.Contains("百旺"))
			{
				BaiWangParameter paramete2 = globalSetting.GetParamete<BaiWangParameter>();
				string text2 = this.wblxcom.SelectedValue.ToString();
				if (!string.IsNullOrWhiteSpace(text2))
				{
					paramete2.GetType().GetProperty(text2 + "_X1").SetValue(paramete2, num, null);
					paramete2.GetType().GetProperty(text2 + "_Y1").SetValue(paramete2, num3, null);
					paramete2.GetType().GetProperty(text2 + "_X2").SetValue(paramete2, num2, null);
					paramete2.GetType().GetProperty(text2 + "_Y2").SetValue(paramete2, num4, null);
					globalSetting.SaveSettings<BaiWangParameter>(paramete2, "BW");
					MessageBox.Show("保存成功");
					return;
				}
				MessageBox.Show("选项错误");
				return;
			}
			else
			{
				BaiWangParameter paramete3 = globalSetting.GetParamete<BaiWangParameter>();
				string text3 = this.wblxcom.SelectedValue.ToString();
				if (!string.IsNullOrWhiteSpace(text3))
				{
					paramete3.GetType().GetProperty(text3 + "_X1").SetValue(paramete3, num, null);
					paramete3.GetType().GetProperty(text3 + "_Y1").SetValue(paramete3, num3, null);
					paramete3.GetType().GetProperty(text3 + "_X2").SetValue(paramete3, num2, null);
					paramete3.GetType().GetProperty(text3 + "_Y2").SetValue(paramete3, num4, null);
					globalSetting.SaveSettings<BaiWangParameter>(paramete3, "UK");
					MessageBox.Show("保存成功");
					return;
				}
				MessageBox.Show("选项错误");
				return;
			}
		}

		private void imgCfg_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Opens an adjustable rectangle on top of the stored area and converts the edited bounds
		/// back into window-relative offsets. The width is TX2 minus TX1, so reversed edges give a
		/// negative size.
		/// </summary>
		private void button6_Click(object sender, EventArgs e)
		{
			int x;
			if (!int.TryParse(this.TX1.Text, out x))
			{
				MessageBox.Show("请输入数字");
				return;
			}
			int x2;
			if (!int.TryParse(this.TX2.Text, out x2))
			{
				MessageBox.Show("请输入数字");
				return;
			}
			int y;
			if (!int.TryParse(this.TY1.Text, out y))
			{
				MessageBox.Show("请输入数字");
				return;
			}
			int y2;
			if (!int.TryParse(this.TY2.Text, out y2))
			{
				MessageBox.Show("请输入数字");
				return;
			}
			RectangleForm rectangleForm = new RectangleForm();
			// For example, left 10 and right 110 with the origin at x 100 give a width of 100 at
			// screen x 110.
			rectangleForm.Width = x2 - x;
			rectangleForm.Height = y2 - y;
			rectangleForm.Location = new Point(this.X0 + x, this.Y0 + y);
			WinApi.SwitchThisWindow(this.Fptk_hwnd, true);
			base.Activate();
			if (rectangleForm.ShowDialog() == DialogResult.OK)
			{
				this.TX1.Text = (rectangleForm.Left - this.X0).ToString();
				this.TX2.Text = (rectangleForm.Right - this.X0).ToString();
				this.TY1.Text = (rectangleForm.Top - this.Y0).ToString();
				this.TY2.Text = (rectangleForm.Bottom - this.Y0).ToString();
			}
			rectangleForm.Close();
		}

		private void button7_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Checks whether the invoice program is open, using the selected invoice-type index. The
		/// Ukey check goes through BaiWangInvoiceCopy with its own Ukey method.
		/// </summary>
		private void 检测打开窗口ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			GlobalParameter globalParameter = new PageGlobal().GetGlobalParameter();
			int selectedIndex = this.Fplxcom.SelectedIndex;
			if (globalParameter.SystemType.Contains("航天"))
			{
				AisinoParameter paramete = globalSetting.GetParamete<AisinoParameter>();
				if (new AisinoInvoiceCopy(paramete).CheckAisinoKpForm1(selectedIndex))
				{
					MessageBox.Show("已打开开票软件");
					return;
				}
				MessageBox.Show("未打开开票软件");
				return;
			}
			else if (globalParameter.SystemType.Contains("百旺"))
			{
				BaiWangParameter paramete2 = globalSetting.GetParamete<BaiWangParameter>();
				BaiWangInvoiceCopy baiWangInvoiceCopy = new BaiWangInvoiceCopy(paramete2);
				bool flag = false;
				flag = baiWangInvoiceCopy.CheckBaiWangKpState(selectedIndex, false);
				if (flag)
				{
					MessageBox.Show("已打开开票软件");
					return;
				}
				MessageBox.Show("未打开开票软件");
				return;
			}
			else
			{
				BaiWangParameter paramete3 = globalSetting.GetParamete<BaiWangParameter>();
				BaiWangInvoiceCopy baiWangInvoiceCopy2 = new BaiWangInvoiceCopy(paramete3);
				bool flag2 = false;
				flag2 = baiWangInvoiceCopy2.CheckBaiWangKpStateUkey(selectedIndex, false);
				if (flag2)
				{
					MessageBox.Show("已打开开票软件");
					return;
				}
				MessageBox.Show("未打开开票软件");
				return;
			}
		}

		private void 将窗体固定最前端ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			base.TopMost = !base.TopMost;
		}

		/// <summary>
		/// Resets the search start and unlocks the boxes so class and title can be typed by hand.
		/// </summary>
		private void button9_Click(object sender, EventArgs e)
		{
			this.NexPtr = IntPtr.Zero;
			this.textBoxPtr.Text = this.NexPtr.ToString();
			this.textBoxT.ReadOnly = (this.textBoxC.ReadOnly = false);
		}

		/// <summary>
		/// Steps to the next top-level window that matches the class and title in the boxes,
		/// starting after NexPtr. A zero NexPtr starts from the top. The boxes are locked so the
		/// search keys stay fixed while stepping.
		/// </summary>
		private void button8_Click(object sender, EventArgs e)
		{
			this.textBoxT.ReadOnly = (this.textBoxC.ReadOnly = true);
			IntPtr intPtr = WinApi.FindWindowEx(IntPtr.Zero, this.NexPtr, this.textBoxC.Text, this.textBoxT.Text);
			this.NexPtr = intPtr;
			this.textBoxPtr.Text = this.NexPtr.ToString();
			MessageBox.Show(WinApi.IsWindowVisible(intPtr) ? "可见" : "不可见");
			WinApi.SwitchThisWindow(intPtr, true);
		}

		/// <summary>
		/// Arms grab mode: the next left-button release fills handle, title and class from the
		/// window under the cursor.
		/// </summary>
		private void button7_Click_1(object sender, EventArgs e)
		{
			this.isGetinfo = true;
			this.textBoxC.Text = "";
			this.textBoxT.Text = "";
			this.NexPtr = IntPtr.Zero;
			this.textBoxPtr.Text = this.NexPtr.ToString();
			this.textBoxT.ReadOnly = (this.textBoxC.ReadOnly = true);
		}

		private void button10_Click(object sender, EventArgs e)
		{
			WinApi.SwitchThisWindow(this.NexPtr, true);
		}

		/// <summary>
		/// Only the designer container is disposed here. The hook is stopped in FormClosed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label2 = new global::System.Windows.Forms.Label();
			this.Yt = new global::System.Windows.Forms.TextBox();
			this.label1 = new global::System.Windows.Forms.Label();
			this.XT = new global::System.Windows.Forms.TextBox();
			this.layoutControlItem13 = new global::DevExpress.XtraLayout.LayoutControlItem();
			this.Fplxcom = new global::System.Windows.Forms.ComboBox();
			this.label3 = new global::System.Windows.Forms.Label();
			this.tabControl1 = new global::System.Windows.Forms.TabControl();
			this.Buttonttp = new global::System.Windows.Forms.TabPage();
			this.button5 = new global::System.Windows.Forms.Button();
			this.label4 = new global::System.Windows.Forms.Label();
			this.Buttonlxcom = new global::System.Windows.Forms.ComboBox();
			this.button1 = new global::System.Windows.Forms.Button();
			this.label7 = new global::System.Windows.Forms.Label();
			this.BYt = new global::System.Windows.Forms.TextBox();
			this.label8 = new global::System.Windows.Forms.Label();
			this.BXt = new global::System.Windows.Forms.TextBox();
			this.button3 = new global::System.Windows.Forms.Button();
			this.imgCfg = new global::System.Windows.Forms.TabPage();
			this.button6 = new global::System.Windows.Forms.Button();
			this.label11 = new global::System.Windows.Forms.Label();
			this.wblxcom = new global::System.Windows.Forms.ComboBox();
			this.button4 = new global::System.Windows.Forms.Button();
			this.button2 = new global::System.Windows.Forms.Button();
			this.label5 = new global::System.Windows.Forms.Label();
			this.TY2 = new global::System.Windows.Forms.TextBox();
			this.label6 = new global::System.Windows.Forms.Label();
			this.TY1 = new global::System.Windows.Forms.TextBox();
			this.label9 = new global::System.Windows.Forms.Label();
			this.TX2 = new global::System.Windows.Forms.TextBox();
			this.label10 = new global::System.Windows.Forms.Label();
			this.TX1 = new global::System.Windows.Forms.TextBox();
			this.KpFormtb = new global::System.Windows.Forms.TabPage();
			this.label14 = new global::System.Windows.Forms.Label();
			this.textBoxPtr = new global::System.Windows.Forms.TextBox();
			this.button9 = new global::System.Windows.Forms.Button();
			this.button8 = new global::System.Windows.Forms.Button();
			this.button7 = new global::System.Windows.Forms.Button();
			this.label12 = new global::System.Windows.Forms.Label();
			this.textBoxC = new global::System.Windows.Forms.TextBox();
			this.label13 = new global::System.Windows.Forms.Label();
			this.textBoxT = new global::System.Windows.Forms.TextBox();
			this.Rmenu = new global::System.Windows.Forms.ContextMenuStrip(this.components);
			this.重新载入开票系统ToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.检测打开窗口ToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.将窗体固定最前端ToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.button10 = new global::System.Windows.Forms.Button();
			((global::System.ComponentModel.ISupportInitialize)this.layoutControlItem13).BeginInit();
			this.tabControl1.SuspendLayout();
			this.Buttonttp.SuspendLayout();
			this.imgCfg.SuspendLayout();
			this.KpFormtb.SuspendLayout();
			this.Rmenu.SuspendLayout();
			base.SuspendLayout();
			this.label2.AutoSize = true;
			this.label2.Location = new global::System.Drawing.Point(224, 13);
			this.label2.Name = "label2";
			this.label2.Size = new global::System.Drawing.Size(19, 14);
			this.label2.TabIndex = 8;
			this.label2.Text = "Y:";
			this.Yt.Location = new global::System.Drawing.Point(243, 10);
			this.Yt.Name = "Yt";
			this.Yt.ReadOnly = true;
			this.Yt.Size = new global::System.Drawing.Size(64, 22);
			this.Yt.TabIndex = 7;
			this.label1.AutoSize = true;
			this.label1.Location = new global::System.Drawing.Point(140, 13);
			this.label1.Name = "label1";
			this.label1.Size = new global::System.Drawing.Size(18, 14);
			this.label1.TabIndex = 6;
			this.label1.Text = "X:";
			this.XT.Location = new global::System.Drawing.Point(159, 10);
			this.XT.Name = "XT";
			this.XT.ReadOnly = true;
			this.XT.Size = new global::System.Drawing.Size(61, 22);
			this.XT.TabIndex = 5;
			this.layoutControlItem13.CustomizationFormText = "开票状态";
			this.layoutControlItem13.Location = new global::System.Drawing.Point(151, 96);
			this.layoutControlItem13.Name = "layoutControlItem13";
			this.layoutControlItem13.Size = new global::System.Drawing.Size(156, 30);
			this.layoutControlItem13.Text = "开票状态";
			this.layoutControlItem13.TextSize = new global::System.Drawing.Size(48, 14);
			this.layoutControlItem13.TextToControlDistance = 5;
			this.Fplxcom.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Fplxcom.FormattingEnabled = true;
			this.Fplxcom.Items.AddRange(new object[]
			{
				"普通发票",
				"专用发票",
				"电子发票"
			});
			this.Fplxcom.Location = new global::System.Drawing.Point(57, 10);
			this.Fplxcom.Name = "Fplxcom";
			this.Fplxcom.Size = new global::System.Drawing.Size(71, 22);
			this.Fplxcom.TabIndex = 60;
			this.label3.AutoSize = true;
			this.label3.Location = new global::System.Drawing.Point(2, 13);
			this.label3.Name = "label3";
			this.label3.Size = new global::System.Drawing.Size(55, 14);
			this.label3.TabIndex = 61;
			this.label3.Text = "发票类型";
			this.tabControl1.Controls.Add(this.Buttonttp);
			this.tabControl1.Controls.Add(this.imgCfg);
			this.tabControl1.Controls.Add(this.KpFormtb);
			this.tabControl1.Location = new global::System.Drawing.Point(9, 39);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new global::System.Drawing.Size(349, 168);
			this.tabControl1.SizeMode = global::System.Windows.Forms.TabSizeMode.FillToRight;
			this.tabControl1.TabIndex = 62;
			this.Buttonttp.Controls.Add(this.button5);
			this.Buttonttp.Controls.Add(this.label4);
			this.Buttonttp.Controls.Add(this.Buttonlxcom);
			this.Buttonttp.Controls.Add(this.button1);
			this.Buttonttp.Controls.Add(this.label7);
			this.Buttonttp.Controls.Add(this.BYt);
			this.Buttonttp.Controls.Add(this.label8);
			this.Buttonttp.Controls.Add(this.BXt);
			this.Buttonttp.Controls.Add(this.button3);
			this.Buttonttp.Location = new global::System.Drawing.Point(4, 23);
			this.Buttonttp.Name = "Buttonttp";
			this.Buttonttp.Padding = new global::System.Windows.Forms.Padding(3);
			this.Buttonttp.Size = new global::System.Drawing.Size(341, 141);
			this.Buttonttp.TabIndex = 0;
			this.Buttonttp.Text = "按钮坐标设置";
			this.Buttonttp.UseVisualStyleBackColor = true;
			this.button5.Location = new global::System.Drawing.Point(230, 1);
			this.button5.Name = "button5";
			this.button5.Size = new global::System.Drawing.Size(112, 26);
			this.button5.TabIndex = 72;
			this.button5.Text = "捕捉窗体位置";
			this.button5.UseVisualStyleBackColor = true;
			this.button5.Click += new global::System.EventHandler(this.button5_Click);
			this.label4.AutoSize = true;
			this.label4.Location = new global::System.Drawing.Point(36, 46);
			this.label4.Name = "label4";
			this.label4.Size = new global::System.Drawing.Size(55, 14);
			this.label4.TabIndex = 71;
			this.label4.Text = "按钮类型";
			this.Buttonlxcom.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Buttonlxcom.FormattingEnabled = true;
			this.Buttonlxcom.Items.AddRange(new object[]
			{
				"导入按钮",
				"清空按钮"
			});
			this.Buttonlxcom.Location = new global::System.Drawing.Point(91, 44);
			this.Buttonlxcom.Name = "Buttonlxcom";
			this.Buttonlxcom.Size = new global::System.Drawing.Size(71, 22);
			this.Buttonlxcom.TabIndex = 70;
			this.Buttonlxcom.SelectedIndexChanged += new global::System.EventHandler(this.Buttonlxcom_SelectedIndexChanged);
			this.button1.Location = new global::System.Drawing.Point(124, 104);
			this.button1.Name = "button1";
			this.button1.Size = new global::System.Drawing.Size(69, 28);
			this.button1.TabIndex = 69;
			this.button1.Text = "保存坐标";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new global::System.EventHandler(this.button1_Click_1);
			this.label7.AutoSize = true;
			this.label7.Location = new global::System.Drawing.Point(111, 81);
			this.label7.Name = "label7";
			this.label7.Size = new global::System.Drawing.Size(19, 14);
			this.label7.TabIndex = 68;
			this.label7.Text = "Y:";
			this.BYt.Location = new global::System.Drawing.Point(133, 76);
			this.BYt.Name = "BYt";
			this.BYt.Size = new global::System.Drawing.Size(60, 22);
			this.BYt.TabIndex = 67;
			this.BYt.Text = "96";
			this.label8.AutoSize = true;
			this.label8.Location = new global::System.Drawing.Point(29, 82);
			this.label8.Name = "label8";
			this.label8.Size = new global::System.Drawing.Size(18, 14);
			this.label8.TabIndex = 66;
			this.label8.Text = "X:";
			this.BXt.Location = new global::System.Drawing.Point(51, 77);
			this.BXt.Name = "BXt";
			this.BXt.Size = new global::System.Drawing.Size(55, 22);
			this.BXt.TabIndex = 65;
			this.BXt.Text = "650";
			this.button3.Location = new global::System.Drawing.Point(208, 76);
			this.button3.Name = "button3";
			this.button3.Size = new global::System.Drawing.Size(63, 23);
			this.button3.TabIndex = 64;
			this.button3.Text = "点击测试";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new global::System.EventHandler(this.button3_Click);
			this.imgCfg.Controls.Add(this.button6);
			this.imgCfg.Controls.Add(this.label11);
			this.imgCfg.Controls.Add(this.wblxcom);
			this.imgCfg.Controls.Add(this.button4);
			this.imgCfg.Controls.Add(this.button2);
			this.imgCfg.Controls.Add(this.label5);
			this.imgCfg.Controls.Add(this.TY2);
			this.imgCfg.Controls.Add(this.label6);
			this.imgCfg.Controls.Add(this.TY1);
			this.imgCfg.Controls.Add(this.label9);
			this.imgCfg.Controls.Add(this.TX2);
			this.imgCfg.Controls.Add(this.label10);
			this.imgCfg.Controls.Add(this.TX1);
			this.imgCfg.Location = new global::System.Drawing.Point(4, 23);
			this.imgCfg.Name = "imgCfg";
			this.imgCfg.Size = new global::System.Drawing.Size(341, 141);
			this.imgCfg.TabIndex = 1;
			this.imgCfg.Text = "取值坐标设置";
			this.imgCfg.UseVisualStyleBackColor = true;
			this.imgCfg.Click += new global::System.EventHandler(this.imgCfg_Click);
			this.button6.Location = new global::System.Drawing.Point(274, 3);
			this.button6.Name = "button6";
			this.button6.Size = new global::System.Drawing.Size(64, 25);
			this.button6.TabIndex = 74;
			this.button6.Text = "窗体取值";
			this.button6.UseVisualStyleBackColor = true;
			this.button6.Click += new global::System.EventHandler(this.button6_Click);
			this.label11.AutoSize = true;
			this.label11.Location = new global::System.Drawing.Point(3, 14);
			this.label11.Name = "label11";
			this.label11.Size = new global::System.Drawing.Size(55, 14);
			this.label11.TabIndex = 73;
			this.label11.Text = "文本类型";
			this.wblxcom.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.wblxcom.FormattingEnabled = true;
			this.wblxcom.Items.AddRange(new object[]
			{
				"发票代码",
				"发票号码"
			});
			this.wblxcom.Location = new global::System.Drawing.Point(60, 11);
			this.wblxcom.Name = "wblxcom";
			this.wblxcom.Size = new global::System.Drawing.Size(71, 22);
			this.wblxcom.TabIndex = 72;
			this.wblxcom.SelectedIndexChanged += new global::System.EventHandler(this.wblxcom_SelectedIndexChanged);
			this.button4.Location = new global::System.Drawing.Point(130, 111);
			this.button4.Name = "button4";
			this.button4.Size = new global::System.Drawing.Size(64, 26);
			this.button4.TabIndex = 70;
			this.button4.Text = "保存坐标";
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new global::System.EventHandler(this.button4_Click);
			this.button2.Location = new global::System.Drawing.Point(147, 11);
			this.button2.Name = "button2";
			this.button2.Size = new global::System.Drawing.Size(47, 22);
			this.button2.TabIndex = 60;
			this.button2.Text = "截图";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new global::System.EventHandler(this.button2_Click);
			this.label5.AutoSize = true;
			this.label5.Location = new global::System.Drawing.Point(33, 86);
			this.label5.Name = "label5";
			this.label5.Size = new global::System.Drawing.Size(23, 14);
			this.label5.TabIndex = 59;
			this.label5.Text = "下:";
			this.TY2.Location = new global::System.Drawing.Point(66, 83);
			this.TY2.Name = "TY2";
			this.TY2.Size = new global::System.Drawing.Size(86, 22);
			this.TY2.TabIndex = 58;
			this.label6.AutoSize = true;
			this.label6.Location = new global::System.Drawing.Point(33, 54);
			this.label6.Name = "label6";
			this.label6.Size = new global::System.Drawing.Size(23, 14);
			this.label6.TabIndex = 57;
			this.label6.Text = "上:";
			this.TY1.Location = new global::System.Drawing.Point(66, 51);
			this.TY1.Name = "TY1";
			this.TY1.Size = new global::System.Drawing.Size(86, 22);
			this.TY1.TabIndex = 56;
			this.label9.AutoSize = true;
			this.label9.Location = new global::System.Drawing.Point(191, 86);
			this.label9.Name = "label9";
			this.label9.Size = new global::System.Drawing.Size(23, 14);
			this.label9.TabIndex = 55;
			this.label9.Text = "右:";
			this.TX2.Location = new global::System.Drawing.Point(220, 83);
			this.TX2.Name = "TX2";
			this.TX2.Size = new global::System.Drawing.Size(86, 22);
			this.TX2.TabIndex = 54;
			this.label10.AutoSize = true;
			this.label10.Location = new global::System.Drawing.Point(191, 54);
			this.label10.Name = "label10";
			this.label10.Size = new global::System.Drawing.Size(23, 14);
			this.label10.TabIndex = 53;
			this.label10.Text = "左:";
			this.TX1.Location = new global::System.Drawing.Point(220, 51);
			this.TX1.Name = "TX1";
			this.TX1.Size = new global::System.Drawing.Size(86, 22);
			this.TX1.TabIndex = 52;
			this.KpFormtb.Controls.Add(this.button10);
			this.KpFormtb.Controls.Add(this.label14);
			this.KpFormtb.Controls.Add(this.textBoxPtr);
			this.KpFormtb.Controls.Add(this.button9);
			this.KpFormtb.Controls.Add(this.button8);
			this.KpFormtb.Controls.Add(this.button7);
			this.KpFormtb.Controls.Add(this.label12);
			this.KpFormtb.Controls.Add(this.textBoxC);
			this.KpFormtb.Controls.Add(this.label13);
			this.KpFormtb.Controls.Add(this.textBoxT);
			this.KpFormtb.Location = new global::System.Drawing.Point(4, 23);
			this.KpFormtb.Name = "KpFormtb";
			this.KpFormtb.Size = new global::System.Drawing.Size(341, 141);
			this.KpFormtb.TabIndex = 2;
			this.KpFormtb.Text = "窗体检测";
			this.KpFormtb.UseVisualStyleBackColor = true;
			this.label14.AutoSize = true;
			this.label14.Location = new global::System.Drawing.Point(15, 61);
			this.label14.Name = "label14";
			this.label14.Size = new global::System.Drawing.Size(59, 14);
			this.label14.TabIndex = 79;
			this.label14.Text = "窗体句柄:";
			this.textBoxPtr.Location = new global::System.Drawing.Point(79, 56);
			this.textBoxPtr.Name = "textBoxPtr";
			this.textBoxPtr.ReadOnly = true;
			this.textBoxPtr.Size = new global::System.Drawing.Size(204, 22);
			this.textBoxPtr.TabIndex = 78;
			this.button9.Location = new global::System.Drawing.Point(251, 91);
			this.button9.Name = "button9";
			this.button9.Size = new global::System.Drawing.Size(64, 25);
			this.button9.TabIndex = 77;
			this.button9.Text = "编辑信息";
			this.button9.UseVisualStyleBackColor = true;
			this.button9.Click += new global::System.EventHandler(this.button9_Click);
			this.button8.Location = new global::System.Drawing.Point(146, 91);
			this.button8.Name = "button8";
			this.button8.Size = new global::System.Drawing.Size(84, 25);
			this.button8.TabIndex = 76;
			this.button8.Text = "查找下一个";
			this.button8.UseVisualStyleBackColor = true;
			this.button8.Click += new global::System.EventHandler(this.button8_Click);
			this.button7.Location = new global::System.Drawing.Point(34, 91);
			this.button7.Name = "button7";
			this.button7.Size = new global::System.Drawing.Size(87, 25);
			this.button7.TabIndex = 75;
			this.button7.Text = "抓取窗体信息";
			this.button7.UseVisualStyleBackColor = true;
			this.button7.Click += new global::System.EventHandler(this.button7_Click_1);
			this.label12.AutoSize = true;
			this.label12.Location = new global::System.Drawing.Point(15, 41);
			this.label12.Name = "label12";
			this.label12.Size = new global::System.Drawing.Size(59, 14);
			this.label12.TabIndex = 72;
			this.label12.Text = "窗体类别:";
			this.textBoxC.Location = new global::System.Drawing.Point(79, 36);
			this.textBoxC.Name = "textBoxC";
			this.textBoxC.ReadOnly = true;
			this.textBoxC.Size = new global::System.Drawing.Size(204, 22);
			this.textBoxC.TabIndex = 71;
			this.label13.AutoSize = true;
			this.label13.Location = new global::System.Drawing.Point(15, 16);
			this.label13.Name = "label13";
			this.label13.Size = new global::System.Drawing.Size(59, 14);
			this.label13.TabIndex = 70;
			this.label13.Text = "窗体标题:";
			this.textBoxT.Location = new global::System.Drawing.Point(77, 10);
			this.textBoxT.Name = "textBoxT";
			this.textBoxT.ReadOnly = true;
			this.textBoxT.Size = new global::System.Drawing.Size(207, 22);
			this.textBoxT.TabIndex = 69;
			this.Rmenu.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[]
			{
				this.重新载入开票系统ToolStripMenuItem,
				this.检测打开窗口ToolStripMenuItem,
				this.将窗体固定最前端ToolStripMenuItem
			});
			this.Rmenu.Name = "Rmenu";
			this.Rmenu.Size = new global::System.Drawing.Size(173, 70);
			this.重新载入开票系统ToolStripMenuItem.Name = "重新载入开票系统ToolStripMenuItem";
			this.重新载入开票系统ToolStripMenuItem.Size = new global::System.Drawing.Size(172, 22);
			this.重新载入开票系统ToolStripMenuItem.Text = "重新载入开票系统";
			this.重新载入开票系统ToolStripMenuItem.Click += new global::System.EventHandler(this.重新载入开票系统ToolStripMenuItem_Click);
			this.检测打开窗口ToolStripMenuItem.Name = "检测打开窗口ToolStripMenuItem";
			this.检测打开窗口ToolStripMenuItem.Size = new global::System.Drawing.Size(172, 22);
			this.检测打开窗口ToolStripMenuItem.Text = "检测打开窗口";
			this.检测打开窗口ToolStripMenuItem.Click += new global::System.EventHandler(this.检测打开窗口ToolStripMenuItem_Click);
			this.将窗体固定最前端ToolStripMenuItem.Name = "将窗体固定最前端ToolStripMenuItem";
			this.将窗体固定最前端ToolStripMenuItem.Size = new global::System.Drawing.Size(172, 22);
			this.将窗体固定最前端ToolStripMenuItem.Text = "切换窗体显示模式";
			this.将窗体固定最前端ToolStripMenuItem.Click += new global::System.EventHandler(this.将窗体固定最前端ToolStripMenuItem_Click);
			this.button10.Font = new global::System.Drawing.Font("Tahoma", 7.5f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 0);
			this.button10.Location = new global::System.Drawing.Point(291, 55);
			this.button10.Name = "button10";
			this.button10.Size = new global::System.Drawing.Size(39, 22);
			this.button10.TabIndex = 80;
			this.button10.Text = "抖动";
			this.button10.UseVisualStyleBackColor = true;
			this.button10.Click += new global::System.EventHandler(this.button10_Click);
			base.Appearance.BackColor = global::System.Drawing.Color.FromArgb(207, 221, 238);
			base.Appearance.Options.UseBackColor = true;
			base.AutoScaleDimensions = new global::System.Drawing.SizeF(7f, 14f);
			base.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new global::System.Drawing.Size(366, 210);
			this.ContextMenuStrip = this.Rmenu;
			base.Controls.Add(this.tabControl1);
			base.Controls.Add(this.label3);
			base.Controls.Add(this.Fplxcom);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.Yt);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.XT);
			base.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.Name = "FrmPositionTool";
			this.Text = "拷屏辅助工具";
			this.FormClosed += new global::System.Windows.Forms.FormClosedEventHandler(this.FrmPositionTool_FormClosed);
			base.Load += new global::System.EventHandler(this.FrmPositionTool_Load);
			((global::System.ComponentModel.ISupportInitialize)this.layoutControlItem13).EndInit();
			this.tabControl1.ResumeLayout(false);
			this.Buttonttp.ResumeLayout(false);
			this.Buttonttp.PerformLayout();
			this.imgCfg.ResumeLayout(false);
			this.imgCfg.PerformLayout();
			this.KpFormtb.ResumeLayout(false);
			this.KpFormtb.PerformLayout();
			this.Rmenu.ResumeLayout(false);
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private MouseHook mh;

		private global::System.Windows.Forms.Label label2;

		private global::System.Windows.Forms.TextBox Yt;

		private global::System.Windows.Forms.Label label1;

		private global::System.Windows.Forms.TextBox XT;

		private global::DevExpress.XtraLayout.LayoutControlItem layoutControlItem13;

		private global::System.Windows.Forms.ComboBox Fplxcom;

		private global::System.Windows.Forms.Label label3;

		private global::System.Windows.Forms.TabControl tabControl1;

		private global::System.Windows.Forms.TabPage Buttonttp;

		private global::System.Windows.Forms.TabPage imgCfg;

		private global::System.Windows.Forms.Label label7;

		private global::System.Windows.Forms.TextBox BYt;

		private global::System.Windows.Forms.Label label8;

		private global::System.Windows.Forms.TextBox BXt;

		private global::System.Windows.Forms.Button button3;

		private global::System.Windows.Forms.Button button1;

		private global::System.Windows.Forms.Label label4;

		private global::System.Windows.Forms.ComboBox Buttonlxcom;

		private global::System.Windows.Forms.Button button5;

		private global::System.Windows.Forms.ContextMenuStrip Rmenu;

		private global::System.Windows.Forms.ToolStripMenuItem 重新载入开票系统ToolStripMenuItem;

		private global::System.Windows.Forms.Label label5;

		private global::System.Windows.Forms.TextBox TY2;

		private global::System.Windows.Forms.Label label6;

		private global::System.Windows.Forms.TextBox TY1;

		private global::System.Windows.Forms.Label label9;

		private global::System.Windows.Forms.TextBox TX2;

		private global::System.Windows.Forms.Label label10;

		private global::System.Windows.Forms.TextBox TX1;

		private global::System.Windows.Forms.Button button2;

		private global::System.Windows.Forms.Label label11;

		private global::System.Windows.Forms.ComboBox wblxcom;

		private global::System.Windows.Forms.Button button4;

		private readonly string imagePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ImageTest");

		private int X0 = 0;

		private int Y0 = 0;

		private IntPtr NexPtr = IntPtr.Zero;

		private bool isPZcreen = false;

		private bool isGetinfo = false;

		/// <summary>
		/// Static, so a handle found elsewhere in the process outlives this form. ReloadKpsystem
		/// offers to reuse it instead of searching again whenever it is non-zero.
		/// </summary>
		public static IntPtr kptk_hwnd = IntPtr.Zero;

		private global::System.Windows.Forms.Button button6;

		private global::System.Windows.Forms.ToolStripMenuItem 检测打开窗口ToolStripMenuItem;

		private global::System.Windows.Forms.ToolStripMenuItem 将窗体固定最前端ToolStripMenuItem;

		private global::System.Windows.Forms.TabPage KpFormtb;

		private global::System.Windows.Forms.Label label12;

		private global::System.Windows.Forms.TextBox textBoxC;

		private global::System.Windows.Forms.Label label13;

		private global::System.Windows.Forms.TextBox textBoxT;

		private global::System.Windows.Forms.Button button9;

		private global::System.Windows.Forms.Button button8;

		private global::System.Windows.Forms.Button button7;

		private global::System.Windows.Forms.Label label14;

		private global::System.Windows.Forms.TextBox textBoxPtr;

		private global::System.Windows.Forms.Button button10;

		private IContainer components = null;
	}
}
