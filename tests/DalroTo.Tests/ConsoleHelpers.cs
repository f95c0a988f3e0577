using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Internal;

namespace DalroTo.Tests
{
	/// <summary>
	/// Runs a test in its own application domain, as MMC gives each console: the snap-ins' static
	/// state and their remoting objects start fresh. The test must not capture variables.
	/// </summary>
	public static class Isolated
	{
		public static void Run(CrossAppDomainDelegate test)
		{
			var domain = AppDomain.CreateDomain("console", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				domain.DoCallBack(new Runner { Test = test }.Run);
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}

		[Serializable]
		sealed class Runner
		{
			public CrossAppDomainDelegate Test;

			/// <summary>A failure comes back as text: assertion exceptions do not cross domains.</summary>
			public void Run()
			{
				try { Test(); }
				catch (Exception e) { throw new InvalidOperationException(e.ToString()); }
			}
		}
	}

	/// <summary>Drives the dialogs that snap-ins show on their threads, as a user would.</summary>
	public static class Dialogs
	{
		/// <summary>Waits until a dialog that matches is shown.</summary>
		public static Form Wait(Func<Form, bool> match, int seconds = 20)
		{
			var end = DateTime.UtcNow.AddSeconds(seconds);
			while (DateTime.UtcNow < end)
			{
				try
				{
					var form = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => f.IsHandleCreated && f.Visible && match(f));
					if (form != null)
					{
						// Lets the first exposures of the new window pass: Mono's X11 driver handles
						// them on whichever thread reads the X events, racing with edits.
						Thread.Sleep(300);
						return form;
					}
				}
				catch (InvalidOperationException)
				{
					// Another thread opened or closed a form meanwhile.
				}
				Thread.Sleep(50);
			}
			throw new TimeoutException("No dialog appeared.");
		}

		public static T Wait<T>(int seconds = 20) where T : Form
		{
			return (T)Wait(f => f is T, seconds);
		}

		/// <summary>Runs an action on the dialog's thread.</summary>
		public static void On(Form form, Action<Form> action)
		{
			form.Invoke((MethodInvoker)(() => action(form)));
		}

		/// <summary>The text of a message box (Mono's message box keeps it in a field).</summary>
		public static string MessageText(Form box)
		{
			return (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
		}

		public static Form WaitMessageBox() { return Wait(f => f.GetType().Name == "MessageBoxForm"); }

		public static void Close(Form form, DialogResult result)
		{
			On(form, f => { f.DialogResult = result; f.Close(); });
		}

		[System.Runtime.InteropServices.DllImport("libX11.so.6")]
		static extern IntPtr XOpenDisplay(IntPtr name);

		[System.Runtime.InteropServices.DllImport("libX11.so.6")]
		static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, long mask, long[] xevent);

		[System.Runtime.InteropServices.DllImport("libX11.so.6")]
		static extern int XCloseDisplay(IntPtr display);

		/// <summary>
		/// Clicks a button through the X server, as the mouse does: press and release in its middle
		/// reach the button's window like a user's, and its thread has to take them.
		/// </summary>
		public static void ClickThroughX(Button button)
		{
			var hwnd = typeof(Control).Assembly.GetType("System.Windows.Forms.Hwnd");
			var target = hwnd.GetMethod("ObjectFromHandle", BindingFlags.Public | BindingFlags.Static).Invoke(null, new object[] { button.Handle });
			var window = (IntPtr)hwnd.GetProperty("ClientWindow").GetValue(target);
			var display = XOpenDisplay(IntPtr.Zero);
			foreach (var type in new[] { 4, 5 }) // ButtonPress, ButtonRelease
			{
				var xevent = new long[24];
				xevent[0] = type;
				xevent[4] = window.ToInt64();
				xevent[8] = (long)(button.Width / 2) | (long)(button.Height / 2) << 32;
				xevent[10] = (type == 5 ? 0x100L : 0L) | 1L << 32; // state (Button1Mask on release), button 1
				xevent[11] = 1; // same screen
				XSendEvent(display, window, false, 0, xevent);
			}
			XCloseDisplay(display);
		}
	}

	public static class ConsoleExtensions
	{
		public static ScopeNode Node(this ConsoleEngine engine, ScopeNode parent, string displayName)
		{
			return engine.Children(parent).FirstOrDefault(n => n.DisplayName == displayName);
		}

		/// <summary>Runs code on the thread of the snap-in that owns the node.</summary>
		public static T Run<T>(this ConsoleEngine engine, ScopeNode node, Func<T> function)
		{
			return engine.ThreadOf(node.SnapIn).Run(function);
		}

		public static void Run(this ConsoleEngine engine, ScopeNode node, System.Action action)
		{
			engine.ThreadOf(node.SnapIn).Run(action);
		}

		/// <summary>Clicks a link label, as the user does.</summary>
		public static void Click(LinkLabel link)
		{
			typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
		}

		/// <summary>Waits until a condition holds, as the console's asynchronous updates arrive.</summary>
		public static void WaitUntil(Func<bool> condition, int seconds = 20)
		{
			var end = DateTime.UtcNow.AddSeconds(seconds);
			while (!condition())
			{
				if (DateTime.UtcNow > end)
					throw new TimeoutException("The condition did not come true.");
				Thread.Sleep(50);
			}
		}
	}
}

namespace DalroTo.Tests
{
	using System.Collections.Generic;

	public static class Controls
	{
		/// <summary>The controls under a root that match, depth first.</summary>
		public static IEnumerable<T> All<T>(Control root) where T : Control
		{
			foreach (Control child in root.Controls)
			{
				if (child is T)
					yield return (T)child;
				foreach (var inner in All<T>(child))
					yield return inner;
			}
		}

		public static T Named<T>(Control root, string name) where T : Control
		{
			return (T)root.Controls.Find(name, true).Single();
		}

		public static void Press(Control root, string text)
		{
			All<Button>(root).Single(b => b.Text == text).PerformClick();
		}

		/// <summary>Clicks the link (a task of a collapsible panel, say) with this text.</summary>
		public static void ClickLink(Control root, string text)
		{
			ConsoleExtensions.Click(All<LinkLabel>(root).First(l => l.Text == text));
		}

		/// <summary>Chooses an item of a control's context menu.</summary>
		public static void ContextMenu(Control control, string text)
		{
			control.ContextMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == text).PerformClick();
		}
	}
}
