using System;
using System.Threading;

namespace DalroTo.MMC.CoreUI.Tools
{
	/// <summary>
	/// Runs the work of a future on its own thread. The thread is started here, not in a generic
	/// class, since Mono fails to create delegates to generic methods in an application domain made
	/// after another was unloaded (as TaskWaiter).
	/// </summary>
	public abstract class Future
	{
		protected abstract void Work();

		protected void Start()
		{
			new Thread(Run) { IsBackground = true, Name = "Future" }.Start();
		}

		private void Run()
		{
			Work();
		}
	}

	/// <summary>
	/// A value that is computed elsewhere: Value waits until it is ready.
	/// </summary>
	public abstract class Future<T> : Future, IFuture
	{
		private readonly ManualResetEvent ready_ = new ManualResetEvent(false);
		private T value_;

		public bool IsReady
		{
			get { return ready_.WaitOne(0); }
		}

		public T Value
		{
			get
			{
				ready_.WaitOne();
				return value_;
			}
		}

		protected void SetValue(T value)
		{
			value_ = value;
			ready_.Set();
		}
	}

	/// <summary>
	/// Runs func(param) on a worker thread. A failing function is logged and leaves the default
	/// value, so the future still becomes ready.
	/// </summary>
	public class Future<TOut, TIn> : Future<TOut>
	{
		private readonly WorkerDelegate<TOut, TIn> func_;
		private readonly TIn param_;

		public Future(WorkerDelegate<TOut, TIn> func, TIn param)
		{
			func_ = func;
			param_ = param;
			Start();
		}

		protected override void Work()
		{
			TOut result = default(TOut);
			try
			{
				result = func_(param_);
			}
			catch (Exception ex)
			{
				Log.Err(ex, "The worker of a future failed.", "Future");
			}
			SetValue(result);
		}
	}
}
