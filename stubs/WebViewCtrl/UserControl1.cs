// Stand-in for WebViewCtrl.dll, the product's control around the WebView2 browser, a renderer that
// isn't here. It shows the snap-in's description where the web page would be.
using System.Drawing;
using System.Windows.Forms;

namespace WebViewCtrl
{
	public class UserControl1 : UserControl
	{
		private readonly Label description_ = new Label { Name = "description", Dock = DockStyle.Top, Height = 40, Padding = new Padding(8), Font = new Font(FontFamily.GenericSansSerif, 12f) };

		public UserControl1()
		{
			Controls.Add(description_);
		}

		/// <summary>
		/// Text shown above the page.
		/// </summary>
		public void setSnapInDescr(string description)
		{
			description_.Text = description;
		}

		/// <summary>
		/// Text the real control shows when the browser runtime is missing; the stand-in has no
		/// browser to miss.
		/// </summary>
		public void setVWLoadError(string error)
		{
		}
	}
}
