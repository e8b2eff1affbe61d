// A stand-in for the mshtml interop types of Internet Explorer, which Windows would supply:
// only the body markup of a loaded page, which BrowserWindow reads.
namespace mshtml
{
	public interface IHTMLDocument2
	{
		IHTMLElement body { get; }
	}

	public interface IHTMLElement
	{
		string innerHTML { get; }
	}

	/// <summary>
	/// A loaded page; it is its own body element, holding the markup inside the body tag.
	/// </summary>
	internal class HTMLDocument : IHTMLDocument2, IHTMLElement
	{
		private string markup;

		public HTMLDocument(string markup)
		{
			this.markup = markup;
		}

		public IHTMLElement body
		{
			get { return this; }
		}

		public string innerHTML
		{
			get { return this.markup; }
		}
	}
}
