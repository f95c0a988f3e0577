using System;
using System.Threading;

namespace DalroTo.MMC.CoreUI.Tools
{
	/// <summary>
	/// A value that is computed elsewhere: Value waits until it is ready.
	/// </summary>
	public class Future<T> : IFuture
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
		public Future(WorkerDelegate<TOut, TIn> func, TIn param)
		{
			ThreadPool.QueueUserWorkItem(state =>
			{
				TOut result = default(TOut);
				try
				{
					result = func(param);
				}
				catch (Exception ex)
				{
					Log.Err(ex, "The worker of a future failed.", "Future");
				}
				SetValue(result);
			});
		}
	}
}
