// Stand-in for MMC: as in MMC, every snap-in instance runs on its own STA thread with a message
// loop; the console window has one too.
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole.Internal
{
	public sealed class SnapInThread : ISynchronizeInvoke
	{
		sealed class HiddenForm : Form
		{
			protected override void SetVisibleCore(bool value) { base.SetVisibleCore(false); }
		}

		sealed class ThreadContext : SynchronizationContext
		{
			readonly SnapInThread thread;

			public ThreadContext(SnapInThread thread) { this.thread = thread; }

			public override void Post(SendOrPostCallback callback, object state) { thread.marshal.BeginInvoke(callback, state); }
			public override void Send(SendOrPostCallback callback, object state) { thread.marshal.Invoke(callback, state); }
			public override SynchronizationContext CreateCopy() { return this; }
		}

		readonly Thread thread;
		Control marshal;

		/// <summary>Exceptions thrown by posted calls and event handlers on this thread.</summary>
		public static event Action<Exception> Error;

		public SnapInThread(string name)
		{
			var ready = new ManualResetEvent(false);
			thread = new Thread(() =>
			{
				Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
				// Work that snap-ins hand to background workers comes back to this thread. (Mono's
				// own context sends everything to one thread, so controls must not install it.)
				WindowsFormsSynchronizationContext.AutoInstall = false;
				SynchronizationContext.SetSynchronizationContext(new ThreadContext(this));
				Application.ThreadException += (s, e) => Report(e.Exception);
				// The thread's main form is never shown; it makes ExitThread end this thread's loop
				// (Mono posts the quit message to the main form, else to the first UI thread).
				marshal = new HiddenForm();
				var handle = marshal.Handle;
				ready.Set();
				// Mono's X11 driver shares one hover timer among the threads' loops; a race on it
				// can throw out of a loop (not out of a snap-in's code: that is reported above),
				// which then goes on.
				var context = new ApplicationContext((Form)marshal);
				while (true)
				{
					try { Application.Run(context); break; }
					catch (Exception e) { Console.Error.WriteLine(e); }
				}
			});
			thread.Name = name;
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			ready.WaitOne();
		}

		internal static void Report(Exception e)
		{
			Error?.Invoke(e);
		}

		public bool InvokeRequired { get { return Thread.CurrentThread != thread; } }

		public IAsyncResult BeginInvoke(Delegate method, object[] args) { return marshal.BeginInvoke(method, args); }

		public object EndInvoke(IAsyncResult result) { return marshal.EndInvoke(result); }

		public object Invoke(Delegate method, object[] args)
		{
			return InvokeRequired ? marshal.Invoke(method, args) : method.DynamicInvoke(args);
		}

		/// <summary>Runs the call on this thread and waits for it; its exception comes back here.</summary>
		public void Run(System.Action action)
		{
			Run<object>(() => { action(); return null; });
		}

		public T Run<T>(Func<T> function)
		{
			if (!InvokeRequired)
				return function();
			T result = default(T);
			Exception error = null;
			marshal.Invoke((MethodInvoker)delegate
			{
				try { result = function(); }
				catch (Exception e) { error = e; }
			});
			if (error != null)
				throw new System.Reflection.TargetInvocationException(error.Message, error);
			return result;
		}

		/// <summary>Queues the call on this thread without waiting.</summary>
		public void Post(System.Action action)
		{
			marshal.BeginInvoke((MethodInvoker)delegate
			{
				try { action(); }
				catch (Exception e) { Report(e); }
			});
		}

		/// <summary>Ends the thread's loop and, from another thread, waits for the end (the console's
		/// application domain can be unloaded only after it).</summary>
		public void Stop()
		{
			if (!thread.IsAlive)
				return;
			marshal.BeginInvoke((MethodInvoker)Application.ExitThread);
			if (InvokeRequired && !thread.Join(10000))
				Report(new TimeoutException("The thread " + thread.Name + " did not end."));
		}
	}
}
