/*
 * Checks shared UI pieces: string lookup whose resource set belongs to the thread that initialized
 * it, the IP address box's two-way mapping between text and address, and the bitmaps the
 * collapsible panel reads from its resources.
 */
using System.Net;
using System.Threading;
using System.Windows.Forms;
using DalroTo.Common.Localization;
using DalroTo.Common.UIComponents;
using Xunit;

namespace DalroTo.Tests
{
	public class CommonTests
	{
		[Fact]
		public void LocalizedResourcesKeepsOneResourceSetPerThread()
		{
			Assert.True(LocalizedResources.Initialize("DalroTo.Tests.Strings"));
			Assert.Equal("Hello" + System.Environment.NewLine + "World", LocalizedResources.GetString("Greeting"));

			string other = null;
			// A thread that never called Initialize gets an empty string, not the text loaded on
			// the test thread.
			var thread = new Thread(() => other = LocalizedResources.GetString("Greeting"));
			thread.Start();
			thread.Join();
			Assert.Equal(string.Empty, other);

			LocalizedResources.Cleanup();
			Assert.Equal(string.Empty, LocalizedResources.GetString("Greeting"));
		}

		[Fact]
		public void IPAddressControlParsesAndClearsAnAddress()
		{
			using (var form = new Form())
			{
				var box = new IPAddressControl();
				form.Controls.Add(box);
				// The form is shown so the box has a live handle while its text and address
				// change.
				form.Show();
				box.Text = "10.1.2.3";
				Assert.Equal(IPAddress.Parse("10.1.2.3"), box.Address);
				box.Text = "no address";
				Assert.Equal(IPAddress.None, box.Address);
				box.Address = IPAddress.Parse("fe80::1");
				Assert.Equal("fe80::1", box.Text);
				box.Clear();
				Assert.True(box.IsBlank);
			}
		}

		[Fact]
		public void CollapsiblePanelHeaderImagesLoad()
		{
			var resources = new System.Resources.ResourceManager("DalroTo.Common.UIComponents.Resources", typeof(CollapsiblePanel).Assembly);
			foreach (var name in new[] { "CollapsedHorizontal", "ExpandedHorizontal", "Help" })
			{
				Assert.IsType<System.Drawing.Bitmap>(resources.GetObject(name));
			}
		}
	}
}
