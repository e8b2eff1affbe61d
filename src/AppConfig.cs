/*
 * Loads settings from an XML config file in the working directory and keeps references to its
 * listfile, logfile and reload elements, so the properties read and write that text directly in
 * the in-memory document. If loading throws, default values are written to the file first. Changes
 * reach disk only through SaveConf. The constructor then reads the file named by ListFile and
 * splits it into the URL array.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;

namespace WkNetBench
{
	public class AppConfig
	{
		private readonly string ConfigFile = "wknbconf.xml";
		//ConfigFileを指定
		private XmlDocument doc = null;
		private XmlElement root = null;
		private XmlElement listfile = null;
		private XmlElement logfile = null;
		private XmlElement reload = null;

		private string[] url = null;//ロード対象のURL

		public AppConfig()
		{
			doc = new XmlDocument();

			try
			{
				doc.Load(ConfigFile);
			}
			catch(Exception){//コンフィグファイルが無い
				// Any load failure, including a malformed file, leads here and the file is
				// overwritten with defaults; the second Load is not guarded, so its exception
				// leaves the constructor.
				InitConfig();//あるように作る
				doc.Load(ConfigFile);
			}

			root = doc.DocumentElement;
			// The indexer returns the first child element with that name, or null; the properties
			// below use these without checks.
			listfile = root["listfile"];
			logfile = root["logfile"];
			reload = root["reload"];

			ReadUrlList();
		}

		public string ListFile
		{
			set{listfile.InnerText = value;}
			get{return listfile.InnerText;}
		}

		public string LogFile
		{
			set{logfile.InnerText = value;}
			get{return logfile.InnerText;}
		}

		public int ReLoad
		{
			set{reload.InnerText = value.ToString();}
			// Throws if the element text is not an integer.
			get{return int.Parse(reload.InnerText);}
		}

		public string[] URL
		{
			get{return url;}
		}

		public void InitConfig()
		{
			//コンフィグファイルの初期化
			XmlTextWriter xmlWriter = new XmlTextWriter(ConfigFile, Encoding.UTF8);
			xmlWriter.Formatting = Formatting.Indented;//インデント付きで
			xmlWriter.WriteStartDocument();//xmlファイルの下地を作成

			xmlWriter.WriteStartElement("wknbconfig");	//ファイルを書く
			xmlWriter.WriteElementString("listfile", "urllist.txt");//ロードするURLファイル
			xmlWriter.WriteElementString("logfile", "wknbresult.csv");//計測終了後の出力ファイル
			xmlWriter.WriteElementString("reload", "1");			//URLを何回 onloadするかを指定
			xmlWriter.WriteEndElement();

			xmlWriter.WriteEndDocument();
			xmlWriter.Flush();
			xmlWriter.Close();
		}

		public void ReadUrlList()
		{
			try
			{
				// A relative path resolves against the current working directory.
				StreamReader sr = new StreamReader(this.ListFile);
				string list = sr.ReadToEnd();
				list = list.Replace("\r","");//\r\nを\nだけにしておく
				list = Regex.Replace(list, "\n+", "\n");//\nが連続していたら1つにする
				// Example: "a\r\n\r\nb\n" becomes "a\nb".
				list = Regex.Replace(list, "\n+$", "");//文字列の最後の\nを消す
				// Splits on any whitespace, so an address containing a space becomes two entries;
				// empty entries from blank lines and spaces are dropped.
				url = list.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				sr.Close();
			}
			catch(Exception e)
			{
				// On failure url keeps its previous value, which is null on the first call.
				Msg.ShowAlert(e.Message);
			}
		}

		public void SaveConf()
		{
			// Writes the in-memory document, including property changes, back to the config file.
			doc.Save(this.ConfigFile);
		}
	}
}
