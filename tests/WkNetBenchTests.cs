/*
 * Runs xUnit checks of AppConfig and MainWindow, each inside a fresh temporary folder made the
 * working folder, so the config, URL list and log files land there. The config test checks the
 * defaults and how the URL list file is split. The window tests drive the form through its
 * buttons: first saving new settings and reading them back, then measuring two local pages and one
 * missing file over two reloads and checking the rows and the CSV log.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

// Every test works in a working folder of its own, and the working folder is the process's.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WkNetBench.Tests
{
	public class AppConfigTests
	{
		/// <summary>
		/// Makes an empty temporary folder the working folder and returns its path.
		/// </summary>
		internal static string EnterNewFolder()
		{
			// A random name keeps each test's files apart from those of other tests and earlier
			// runs.
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			Environment.CurrentDirectory = dir;
			return dir;
		}

		[Fact]
		public void DefaultConfigIsWrittenAndUrlListRead()
		{
			EnterNewFolder();
			// Blank lines between and after the URLs must be dropped, leaving two entries.
			File.WriteAllText("urllist.txt", "http://a.example/\r\n\r\n\r\nhttp://b.example/x\r\n\r\n");

			AppConfig config = new AppConfig();

			// Without a config file, the constructor writes one holding the defaults checked
			// below.
			Assert.True(File.Exists("wknbconf.xml"));
			Assert.Equal("urllist.txt", config.ListFile);
			Assert.Equal("wknbresult.csv", config.LogFile);
			Assert.Equal(1, config.ReLoad);
			Assert.Equal(new string[] {"http://a.example/", "http://b.example/x"}, config.URL);

			// A leading blank line and trailing spaces give no empty entries, nor does an empty file.
			File.WriteAllText("urllist.txt", "\r\nhttp://a.example/ \r\nhttp://b.example/x  \r\n");
			config.ReadUrlList();
			Assert.Equal(new string[] {"http://a.example/", "http://b.example/x"}, config.URL);
			File.WriteAllText("urllist.txt", "");
			config.ReadUrlList();
			Assert.Empty(config.URL);
		}
	}

	public class MainWindowTests
	{
		[Fact]
		public void SavedSettingsAreWrittenAndNewListRead()
		{
			AppConfigTests.EnterNewFolder();
			File.WriteAllText("urllist.txt", "http://a.example/\n");
			File.WriteAllText("other.txt", "http://b.example/\nhttp://c.example/\n");
			MainWindow window = new MainWindow();
			// PerformClick raises Click only while the button can be selected, which needs the
			// form shown.
			window.Show();

			window.ListFileBox.Text = "other.txt";
			window.LogFileBox.Text = "out.csv";
			window.ReLoadBox.Value = 3;
			window.SaveButton.PerformClick();

			// A second AppConfig rereads the file, so the checks prove the values were written and
			// not only held in memory.
			AppConfig saved = new AppConfig();
			Assert.Equal("other.txt", saved.ListFile);
			Assert.Equal("out.csv", saved.LogFile);
			Assert.Equal(3, saved.ReLoad);
			// Rows are rebuilt from other.txt, which holds two URLs; sub-item 3 is the URL column.
			Assert.Equal(2, window.UrlList.Items.Count);
			Assert.Equal("http://c.example/", window.UrlList.Items[1].SubItems[3].Text);
			window.Close();
		}

		[Fact]
		public void RunOverPagesFillsListAndWritesLog()
		{
			string dir = AppConfigTests.EnterNewFolder();
			// The test expects this 2048-character body as 2048 / 1024 = 2.00 KB in row 0's size
			// column.
			File.WriteAllText("a.html", "<html><body>" + new string('x', 2048) + "</body></html>");
			File.WriteAllText("b.html", "plain text");
			string[] urls = {
				new Uri(Path.Combine(dir, "a.html")).AbsoluteUri,
				new Uri(Path.Combine(dir, "b.html")).AbsoluteUri,
				new Uri(Path.Combine(dir, "missing.html")).AbsoluteUri};
			// The third URL names a file that is never created, so its load fails and its row must
			// show ×.
			File.WriteAllLines("urllist.txt", urls);
			MainWindow window = new MainWindow();
			window.Show();
			window.ReLoadBox.Value = 2;
			// Saving is needed because Start reads the reload count from the config, not from the
			// box.
			window.SaveButton.PerformClick();

			window.StartButton.PerformClick();

			ListView.ListViewItemCollection rows = window.UrlList.Items;
			Assert.Equal(new string[] {"〇", "〇", "×"}, new string[] {rows[0].Text, rows[1].Text, rows[2].Text});
			Assert.Equal("2.00", rows[0].SubItems[5].Text);
			string[] log = File.ReadAllLines("wknbresult.csv");
			// One header line plus one line per URL.
			Assert.Equal(4, log.Length);
			for(int i = 0; i < 3; i++)
			{
				// URL, result, date, size, time, previous, average, then the two measured times.
				string[] field = log[i + 1].Split(',');
				Assert.Equal(9, field.Length);
				Assert.Equal(urls[i], field[0]);
				Assert.Equal(rows[i].Text, field[1]);
				// With two reloads, the previous time must equal the first measured time (field 7)
				// and the time must equal the last (field 8). The average must be their mean to
				// six decimals.
				Assert.Equal(field[7], field[5]);
				Assert.Equal(field[8], field[4]);
				Assert.Equal((double.Parse(field[7]) + double.Parse(field[8])) / 2, double.Parse(field[6]), 6);
			}
			window.Close();
		}
	}
}
