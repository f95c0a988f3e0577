using System.Threading;

namespace DalroTo.MMC.CoreUI.Tools
{
	/// <summary>
	/// Called on a worker thread for each task that became ready, with the parameter given to Add.
	/// </summary>
	public delegate void OnTaskFinishedDelegate(object task, object param);

	/// <summary>
	/// Called after the last pending task was reported.
	/// </summary>
	public delegate void OnLastCallbackCallDelegate();

	/// <summary>
	/// Waits for futures and reports each one when it is ready, until StopWaiting is called.
	/// </summary>
	public class TaskWaiter<T> where T : IFuture
	{
		private readonly OnTaskFinishedDelegate taskFinished_;
		private readonly OnLastCallbackCallDelegate lastCall_;
		private readonly object monitor_ = new object();
		private int pending_;
		private volatile bool stopped_;

		public TaskWaiter(OnTaskFinishedDelegate taskFinishedDelegate, OnLastCallbackCallDelegate lastCall = null)
		{
			taskFinished_ = taskFinishedDelegate;
			lastCall_ = lastCall;
		}

		public void Add(T task)
		{
			Add(task, null);
		}

		public void Add(T task, object param)
		{
			lock (monitor_)
				pending_++;
			ThreadPool.QueueUserWorkItem(state =>
			{
				while (!task.IsReady && !stopped_)
					Thread.Sleep(10);
				bool last;
				lock (monitor_)
				{
					if (stopped_)
						return;
					last = --pending_ == 0;
				}
				taskFinished_(task, param);
				if (last && lastCall_ != null && !stopped_)
					lastCall_();
			});
		}

		public void StopWaiting()
		{
			stopped_ = true;
		}
	}
}
