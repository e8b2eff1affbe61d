// A stand-in for the Internet Explorer WebBrowser ActiveX control (AxSHDocVw) and its SHDocVw
// interop types, which Windows would supply. It draws nothing: Navigate2 fetches the page itself
// in the background, and the message loop then raises NavigateError on a failed load and
// DocumentComplete.
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SHDocVw
{
	public enum tagREADYSTATE
	{
		READYSTATE_LOADING = 1,
		READYSTATE_COMPLETE = 4,
	}
}

namespace AxSHDocVw
{
	public delegate void DWebBrowserEvents2_NavigateErrorEventHandler(object sender, DWebBrowserEvents2_NavigateErrorEvent e);
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);

	public class DWebBrowserEvents2_NavigateErrorEvent
	{
	}

	public class DWebBrowserEvents2_DocumentCompleteEvent
	{
	}

	public class AxWebBrowser : Control, ISupportInitialize
	{
		private Timer CompleteTimer = new Timer();
		private Task<string> Load;

		public event DWebBrowserEvents2_NavigateErrorEventHandler NavigateError;
		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

		public AxWebBrowser()
		{
			this.CompleteTimer.Interval = 1;
			this.CompleteTimer.Tick += new EventHandler(this.CompleteTimer_Tick);
		}

		public AxHost.State OcxState { get; set; }

		public SHDocVw.tagREADYSTATE ReadyState { get; private set; }

		public object Document { get; private set; }

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		/// <summary>
		/// Starts loading an http, https or file address, never from a cache.
		/// </summary>
		public void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			string address = (string)URL;
			this.ReadyState = SHDocVw.tagREADYSTATE.READYSTATE_LOADING;
			this.Load = Task.Run(() => Fetch(address));
			this.CompleteTimer.Start();
		}

		/// <summary>
		/// Throws on a refused connection, an HTTP error status or a missing file.
		/// </summary>
		private static string Fetch(string address)
		{
			WebRequest request = WebRequest.Create(address);
			request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
			using(WebResponse response = request.GetResponse())
			using(StreamReader reader = new StreamReader(response.GetResponseStream()))
			{
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// Waits for the load on the message loop; a failed one completes with an empty body.
		/// </summary>
		private void CompleteTimer_Tick(object sender, EventArgs e)
		{
			if(!this.Load.IsCompleted)
			{
				return;
			}
			this.CompleteTimer.Stop();
			string text = "";
			if(this.Load.IsFaulted)
			{
				if(this.NavigateError != null)
				{
					this.NavigateError(this, new DWebBrowserEvents2_NavigateErrorEvent());
				}
			}
			else
			{
				text = this.Load.Result;
			}
			Match body = Regex.Match(text, "<body[^>]*>(.*)</body>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			this.Document = new mshtml.HTMLDocument(body.Success ? body.Groups[1].Value : text);
			this.ReadyState = SHDocVw.tagREADYSTATE.READYSTATE_COMPLETE;
			if(this.DocumentComplete != null)
			{
				this.DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent());
			}
		}
	}
}
