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
	/// Waits for futures and reports each one when it is ready, until StopWaiting is called. The
	/// waiting is not generic, since Mono fails to create delegates to generic methods in an
	/// application domain made after another was unloaded.
	/// </summary>
	public abstract class TaskWaiter
	{
		private readonly OnTaskFinishedDelegate taskFinished_;
		private readonly OnLastCallbackCallDelegate lastCall_;
		private readonly object monitor_ = new object();
		private int pending_;
		private volatile bool stopped_;

		protected TaskWaiter(OnTaskFinishedDelegate taskFinishedDelegate, OnLastCallbackCallDelegate lastCall)
		{
			taskFinished_ = taskFinishedDelegate;
			lastCall_ = lastCall;
		}

		protected void Wait(IFuture task, object param)
		{
			lock (monitor_)
				pending_++;
			new Thread(WaitFor) { IsBackground = true, Name = "TaskWaiter" }.Start(new[] { task, param });
		}

		private void WaitFor(object state)
		{
			var task = (IFuture)((object[])state)[0];
			while (!task.IsReady && !stopped_)
				Thread.Sleep(10);
			bool last;
			lock (monitor_)
			{
				if (stopped_)
					return;
				last = --pending_ == 0;
			}
			taskFinished_(task, ((object[])state)[1]);
			if (last && lastCall_ != null && !stopped_)
				lastCall_();
		}

		public void StopWaiting()
		{
			stopped_ = true;
		}
	}

	public class TaskWaiter<T> : TaskWaiter where T : IFuture
	{
		public TaskWaiter(OnTaskFinishedDelegate taskFinishedDelegate, OnLastCallbackCallDelegate lastCall = null)
			: base(taskFinishedDelegate, lastCall)
		{
		}

		public void Add(T task)
		{
			Wait(task, null);
		}

		public void Add(T task, object param)
		{
			Wait(task, param);
		}
	}
}
