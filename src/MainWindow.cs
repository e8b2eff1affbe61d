/*
 * Holds the benchmark window. On start it reads an AppConfig, shows its list file, log file and
 * reload count, and builds one Bench and one list row per URL. Saving copies the boxes back into
 * the config, writes it, rereads the URL list and rebuilds benches and rows. Starting rebuilds
 * them too, then opens a modal BrowserWindow over the shared bench array and list view once per
 * saved reload, and finally writes every bench to the CSV log.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace WkNetBench
{
	/// <summary>
	/// The main window: shows the settings and the URL list, and runs the measurement.
	/// </summary>
	public class MainWindow : System.Windows.Forms.Form
	{
		//URLごとのグラフ色、足りなければ繰り返す
		private static readonly Color[] Palette = {Color.Red, Color.Blue, Color.Green, Color.Orange, Color.Purple, Color.Brown};
		private AppConfig config;
		/// <summary>
		/// One entry per URL, index i matching row i of UrlList; MakeBench replaces the whole
		/// array.
		/// </summary>
		private Bench[] bench;
		internal System.Windows.Forms.ListView UrlList;
		private System.Windows.Forms.ColumnHeader StatusColumn;
		private System.Windows.Forms.ColumnHeader NoColumn;
		private System.Windows.Forms.ColumnHeader ColorColumn;
		private System.Windows.Forms.ColumnHeader UrlColumn;
		private System.Windows.Forms.ColumnHeader DateColumn;
		private System.Windows.Forms.ColumnHeader SizeColumn;
		private System.Windows.Forms.ColumnHeader TimeColumn;
		private System.Windows.Forms.ColumnHeader PrevColumn;
		private System.Windows.Forms.ColumnHeader AveColumn;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		internal System.Windows.Forms.TextBox ListFileBox;
		internal System.Windows.Forms.TextBox LogFileBox;
		internal System.Windows.Forms.NumericUpDown ReLoadBox;
		internal System.Windows.Forms.Button SaveButton;
		internal System.Windows.Forms.Button StartButton;

		public MainWindow()
		{
			InitializeComponent();
			config = new AppConfig();
			this.ListFileBox.Text = config.ListFile;
			this.LogFileBox.Text = config.LogFile;
			this.ReLoadBox.Value = config.ReLoad;
			this.MakeBench();
		}

		[STAThread]
		static void Main()
		{
			Application.Run(new MainWindow());
		}

		#region Windows フォーム デザイナで生成されたコード
		private void InitializeComponent()
		{
			this.UrlList = new System.Windows.Forms.ListView();
			this.StatusColumn = new System.Windows.Forms.ColumnHeader();
			this.NoColumn = new System.Windows.Forms.ColumnHeader();
			this.ColorColumn = new System.Windows.Forms.ColumnHeader();
			this.UrlColumn = new System.Windows.Forms.ColumnHeader();
			this.DateColumn = new System.Windows.Forms.ColumnHeader();
			this.SizeColumn = new System.Windows.Forms.ColumnHeader();
			this.TimeColumn = new System.Windows.Forms.ColumnHeader();
			this.PrevColumn = new System.Windows.Forms.ColumnHeader();
			this.AveColumn = new System.Windows.Forms.ColumnHeader();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.ListFileBox = new System.Windows.Forms.TextBox();
			this.LogFileBox = new System.Windows.Forms.TextBox();
			this.ReLoadBox = new System.Windows.Forms.NumericUpDown();
			this.SaveButton = new System.Windows.Forms.Button();
			this.StartButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.ReLoadBox)).BeginInit();
			this.SuspendLayout();
			// 
			// UrlList
			// 
			this.UrlList.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.UrlList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.StatusColumn, this.NoColumn, this.ColorColumn, this.UrlColumn, this.DateColumn,
				this.SizeColumn, this.TimeColumn, this.PrevColumn, this.AveColumn});
			this.UrlList.FullRowSelect = true;
			this.UrlList.Location = new System.Drawing.Point(8, 72);
			this.UrlList.Name = "UrlList";
			this.UrlList.Size = new System.Drawing.Size(624, 320);
			this.UrlList.TabIndex = 7;
			this.UrlList.View = System.Windows.Forms.View.Details;
			this.StatusColumn.Text = "状態";
			this.StatusColumn.Width = 40;
			this.NoColumn.Text = "No.";
			this.NoColumn.Width = 36;
			this.ColorColumn.Text = "色";
			this.ColorColumn.Width = 28;
			this.UrlColumn.Text = "URL";
			this.UrlColumn.Width = 180;
			this.DateColumn.Text = "日時";
			this.DateColumn.Width = 130;
			this.SizeColumn.Text = "サイズ(KB)";
			this.SizeColumn.Width = 72;
			this.TimeColumn.Text = "タイム(ms)";
			this.TimeColumn.Width = 72;
			this.PrevColumn.Text = "前回(ms)";
			this.PrevColumn.Width = 72;
			this.AveColumn.Text = "平均(ms)";
			this.AveColumn.Width = 72;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 16);
			this.label1.Text = "URLリスト";
			// 
			// ListFileBox
			// 
			this.ListFileBox.Location = new System.Drawing.Point(80, 8);
			this.ListFileBox.Name = "ListFileBox";
			this.ListFileBox.Size = new System.Drawing.Size(200, 19);
			this.ListFileBox.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(296, 12);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.Text = "ログファイル";
			// 
			// LogFileBox
			// 
			this.LogFileBox.Location = new System.Drawing.Point(376, 8);
			this.LogFileBox.Name = "LogFileBox";
			this.LogFileBox.Size = new System.Drawing.Size(200, 19);
			this.LogFileBox.TabIndex = 2;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 44);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 16);
			this.label3.Text = "リロード回数";
			// 
			// ReLoadBox
			// 
			this.ReLoadBox.Location = new System.Drawing.Point(80, 40);
			this.ReLoadBox.Minimum = 1;
			this.ReLoadBox.Name = "ReLoadBox";
			this.ReLoadBox.Size = new System.Drawing.Size(60, 19);
			this.ReLoadBox.TabIndex = 3;
			// 
			// SaveButton
			// 
			this.SaveButton.Location = new System.Drawing.Point(160, 38);
			this.SaveButton.Name = "SaveButton";
			this.SaveButton.Size = new System.Drawing.Size(96, 24);
			this.SaveButton.TabIndex = 4;
			this.SaveButton.Text = "設定を保存";
			this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
			// 
			// StartButton
			// 
			this.StartButton.Location = new System.Drawing.Point(536, 38);
			this.StartButton.Name = "StartButton";
			this.StartButton.Size = new System.Drawing.Size(96, 24);
			this.StartButton.TabIndex = 5;
			this.StartButton.Text = "計測開始";
			this.StartButton.Click += new System.EventHandler(this.StartButton_Click);
			// 
			// MainWindow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(640, 400);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.label1, this.ListFileBox, this.label2, this.LogFileBox, this.label3,
				this.ReLoadBox, this.SaveButton, this.StartButton, this.UrlList});
			this.Name = "MainWindow";
			this.Text = "WkNetBench";
			((System.ComponentModel.ISupportInitialize)(this.ReLoadBox)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		//メソッド ここから-----------------------------------

		/// <summary>
		/// Makes a fresh Bench and an empty row for each URL of the list, in the same order.
		/// </summary>
		private void MakeBench()
		{
			string[] url = config.URL;
			if(url == null)//URLリストを読めなかった
			{
				url = new string[0];
			}
			// An unreadable list leaves an empty array here, so the loops below and Start's length
			// check see zero entries rather than null.
			bench = new Bench[url.Length];
			UrlList.Items.Clear();
			for(int i = 0; i < url.Length; i++)
			{
				bench[i] = new Bench(url[i]);
				// With six colours, the seventh URL (i = 6) gets Red again and the eighth (i = 7)
				// gets Blue.
				bench[i].COLOR = Palette[i % Palette.Length];
				// Cells follow the column order: status, number, colour mark, URL, date, size,
				// time, previous and average. All but number, mark and URL start empty.
				ListViewItem lt = new ListViewItem(new string[] {"", (i + 1).ToString(), "■", url[i], "", "", "", "", ""});
				lt.UseItemStyleForSubItems = false;//■だけを色付けする
				lt.SubItems[2].ForeColor = bench[i].COLOR;
				UrlList.Items.Add(lt);
			}
		}

		private void WriteLog()
		{
			// Opening the writer on a path this way replaces any earlier log rather than appending
			// to it.
			StreamWriter sw = new StreamWriter(config.LogFile);
			sw.WriteLine("URL,結果,日時,サイズ(KB),タイム(ms),前回(ms),平均(ms),計測タイム(ms)");
			foreach(Bench b in bench)
			{
				// Seven fixed fields come first, then one more field per entry of TIME, so rows
				// can be wider than the header.
				sw.Write(string.Join(",", b.URL, b.LOAD_OK ? "〇" : "×", b.FormatTime(), b.SIZE.ToString("F"), b.CON_TIME, b.PCON_TIME, b.CON_AVE));
				foreach(double t in b.TIME)
				{
					sw.Write("," + t);
				}
				sw.WriteLine();
			}
			sw.Close();
		}

		//------イベント
		private void StartButton_Click(object sender, System.EventArgs e)
		{
			// Rebuilding first discards the results of an earlier run, so each run starts from
			// fresh benches.
			this.MakeBench();
			if(bench.Length == 0)//BrowserWindowは1件以上のURLが必要
			{
				return;
			}
			// The count comes from config, not from ReLoadBox, so a value changed in the box has
			// no effect until it is saved.
			for(int i = 0; i < config.ReLoad; i++)
			{
				BrowserWindow bw = new BrowserWindow(bench, UrlList);
				// ShowDialog blocks until the window closes, so the passes run one after another
				// over the same benches.
				bw.ShowDialog(this);
				bw.Dispose();
			}
			this.WriteLog();
		}

		private void SaveButton_Click(object sender, System.EventArgs e)
		{
			config.ListFile = this.ListFileBox.Text;
			config.LogFile = this.LogFileBox.Text;
			config.ReLoad = (int)this.ReLoadBox.Value;
			config.SaveConf();
			// Rereading after saving picks up a changed list file before the rows are rebuilt.
			config.ReadUrlList();
			this.MakeBench();
		}
	}
}
