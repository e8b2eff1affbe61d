/*
 * Runs the benchmark one URL at a time in an embedded browser. The constructor navigates to the
 * first entry; each DocumentComplete in the complete state records time and size for entry NUMB,
 * fills the ListView row with the same index, then advances and navigates to the next, closing the
 * form after the last. NavigateError only marks the entry failed; its row is still filled when
 * completion fires. The bench array and ListView rows must match by index.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using mshtml;

namespace WkNetBench
{
	public class BrowserWindow : System.Windows.Forms.Form
	{
		private AxSHDocVw.AxWebBrowser WebWindow;
		public Bench[] bench;//ベンチマーク配列アクセス用
		/// <summary>
		/// Index of the entry being measured, into both bench and UrlList.Items.
		/// </summary>
		private int NUMB = 0;
		private ListView UrlList;//リストビューのコントロールを渡す
		/// <summary>
		/// Ticks, in units of 100 ns, when navigation started.
		/// </summary>
		private long DL_TIME;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label AccessUrl;//URLの表示
		private System.Windows.Forms.Label ColorLabel;//グラフ色の表示
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.StatusBarPanel AccessStatus;

		private System.ComponentModel.Container components = null;

		public BrowserWindow(Bench[] b, ListView l)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			bench = b;
			UrlList = l;//リストビューのコントロールを取得

			// An empty bench array throws here.
			AccessToPage(bench[NUMB].URL);
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		private void InitializeComponent() 
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BrowserWindow));
			this.WebWindow = new AxSHDocVw.AxWebBrowser();
			this.panel1 = new System.Windows.Forms.Panel();
			this.AccessUrl = new System.Windows.Forms.Label();
			this.ColorLabel = new System.Windows.Forms.Label();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.AccessStatus = new System.Windows.Forms.StatusBarPanel();
			((System.ComponentModel.ISupportInitialize)(this.WebWindow)).BeginInit();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.AccessStatus)).BeginInit();
			this.SuspendLayout();
			// 
			// WebWindow
			// 
			this.WebWindow.Dock = System.Windows.Forms.DockStyle.Fill;
			this.WebWindow.Enabled = true;
			this.WebWindow.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("WebWindow.OcxState")));
			this.WebWindow.Size = new System.Drawing.Size(346, 263);
			this.WebWindow.TabIndex = 0;
			this.WebWindow.NavigateError += new AxSHDocVw.DWebBrowserEvents2_NavigateErrorEventHandler(this.WebWindow_NavigateError);
			this.WebWindow.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.WebWindow_DocumentComplete);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.AccessUrl, this.ColorLabel});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(346, 24);
			this.panel1.TabIndex = 1;
			// 
			// AccessUrl
			// 
			this.AccessUrl.Location = new System.Drawing.Point(16, -1);
			this.AccessUrl.Name = "AccessUrl";
			this.AccessUrl.Size = new System.Drawing.Size(328, 24);
			this.AccessUrl.TabIndex = 1;
			this.AccessUrl.Text = "label2";
			this.AccessUrl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ColorLabel
			// 
			this.ColorLabel.Location = new System.Drawing.Point(0, -2);
			this.ColorLabel.Name = "ColorLabel";
			this.ColorLabel.Size = new System.Drawing.Size(16, 24);
			this.ColorLabel.TabIndex = 0;
			this.ColorLabel.Text = "■";
			this.ColorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 241);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
				this.AccessStatus});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(346, 22);
			this.statusBar1.SizingGrip = false;
			this.statusBar1.TabIndex = 2;
			this.statusBar1.Text = "statusBar1";
			// 
			// AccessStatus
			// 
			this.AccessStatus.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.AccessStatus.Text = "現在の状態を表示";
			this.AccessStatus.Width = 346;
			// 
			// BrowserWindow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(346, 263);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.statusBar1, this.panel1, this.WebWindow});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "BrowserWindow";
			this.Text = "[WkNetBench] 計測中...";
			((System.ComponentModel.ISupportInitialize)(this.WebWindow)).EndInit();
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.AccessStatus)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		//メソッド ここから-----------------------------------

		private void AccessToPage(string addr)
		{
			this.AccessStatus.Text = addr + "を測定中...";
			this.ColorLabel.ForeColor = bench[NUMB].COLOR;
			this.AccessUrl.Text = bench[NUMB].URL;
			
			UrlList.Items[NUMB].SubItems[0].Text = "→";
			// 2|4|8 = 14: no history entry, and the cache is neither read nor written.
			BrowserNavConstants flags = BrowserNavConstants.navNoHistory | BrowserNavConstants.navNoReadFromCache | BrowserNavConstants.navNoWriteToCache;
			this.SetRowColor(UrlList.Items[NUMB], 1);
			object URL =  addr;
			object Flags =  flags;
			object TargetFrameName = null;
			object PostData = null;
			object Headers = null;
			this.DL_TIME = DateTime.Now.Ticks;
			this.WebWindow.Navigate2(ref URL, ref Flags, ref TargetFrameName, ref PostData, ref Headers);
		}

		/// <summary>
		/// 1 gives light green for the active row; 0 or any other value gives white.
		/// </summary>
		private void SetRowColor(ListViewItem lt, int flg)
		{
			System.Drawing.Color col;

			switch(flg)
			{
				case 0:
					col = Color.White;
					break;
				case 1:
					col = Color.FromArgb(220, 255, 220);//薄緑
					break;
				default:
					col = Color.White;
					break;
			}

			for(int i = 0; i < lt.SubItems.Count; i++)
			{
				lt.SubItems[i].BackColor = col;
			}
		}

		//------イベント
		private void WebWindow_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
		{
			// DocumentComplete can fire once per frame; measurement waits until the whole browser
			// reports complete.
			if(this.WebWindow.ReadyState == SHDocVw.tagREADYSTATE.READYSTATE_COMPLETE)//読み込み終わっているかどうか
			{
				ListViewItem lt = UrlList.Items[NUMB];
				Bench b = bench[NUMB];
				
				this.AccessStatus.Text = b.URL + "の測定終了";
				if(b.LOAD_OK)
				{
					lt.SubItems[0].Text = "〇";
				}
				else
				{
					lt.SubItems[0].Text = "×";
				}

				IHTMLDocument2 htmldoc = (IHTMLDocument2) this.WebWindow.Document;
				//------日時記録
				double interval = (DateTime.Now.Ticks - this.DL_TIME)/10000.0;//DateTimeオブジェクトでは精度が甘いので
				// Running mean: average 1000 over 2 samples plus 1600 gives (2000 + 1600) / 3 =
				// 1200.
				b.CON_AVE = (b.CON_AVE * b.TIME.Count + interval)/(b.TIME.Count + 1);//平均計算
				// Must run before CON_TIME is overwritten.
				b.PCON_TIME = b.CON_TIME;
				b.CON_TIME = interval;

				b.TIME.Add(b.CON_TIME);
				b.DATE = DateTime.Now;//onloadの時刻を記録
				// Characters of the body's innerHTML divided by 1024, not bytes received.
				b.SIZE = (htmldoc.body.innerHTML.Length)/1024.0;//サイズをデータに追加

				// Rows need at least nine subitems.
				lt.SubItems[4].Text = b.FormatTime();
				lt.SubItems[5].Text = b.SIZE.ToString("F");
				lt.SubItems[6].Text = b.CON_TIME.ToString();
				lt.SubItems[7].Text = b.PCON_TIME.ToString();
				lt.SubItems[8].Text = b.CON_AVE.ToString();//日時・サイズ・タイムを代入

				this.SetRowColor(UrlList.Items[NUMB], 0);
				NUMB++;
				if(NUMB < bench.Length)
				{
					// AccessToPage sets DL_TIME again just before navigating.
					this.DL_TIME = DateTime.Now.Ticks;//次のリロード開始時間をタイマーにセット
					AccessToPage(bench[NUMB].URL);//次のベンチ
					return;
				}
				else
				{
					this.Close();
					return;
				}
			}
		}
		private void WebWindow_NavigateError(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateErrorEvent e)
		{
			//失敗
			bench[NUMB].LOAD_OK = false;
		}

		/// <summary>
		/// Bit values passed in the Navigate2 flags argument.
		/// </summary>
		private enum BrowserNavConstants : int
		{
			navOpenInNewWindow = 1,
			navNoHistory = 2,
			navNoReadFromCache = 4,
			navNoWriteToCache = 8,
			navAllowAutosearch = 16,
			navBrowserBar = 32,
			navHyperlink = 64,
		}
	}//BrowserWindowクラス

}
