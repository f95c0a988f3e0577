using NLog.Common;
using NLog.Targets;

namespace NLog.Targets.Wrappers
{
	/// <summary>
	/// Writes log messages to one of the targets in a round-robin fashion.
	/// </summary>
	/// <seealso href="https://github.com/nlog/nlog/wiki/RoundRobinGroup-target">Documentation on NLog Wiki</seealso>
	[Target("RoundRobinGroup", IsCompound = true)]
	public class RoundRobinGroupTarget : CompoundTargetBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RoundRobinGroupTarget" /> class.
		/// </summary>
		public RoundRobinGroupTarget()
			: this(new Target[0])
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RoundRobinGroupTarget" /> class.
		/// </summary>
		/// <param name="name">Group name.</param>
		/// <param name="targets">Member targets.</param>
		public RoundRobinGroupTarget(string name, params Target[] targets)
			: this(targets)
		{
			Name = name;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RoundRobinGroupTarget" /> class.
		/// </summary>
		/// <param name="targets">The member targets.</param>
		public RoundRobinGroupTarget(params Target[] targets)
			: base(targets)
		{
		}

		/// <summary>
		/// This is the index for the next write, kept in 0 to Targets.Count-1 by the modulo below.
		/// </summary>
		private int currentTarget = 0;
		private object lockObject = new object();

		/// <summary>
		/// Forwards the log message to the next target in line.
		/// </summary>
		/// <param name="logEvent">The <see cref="LogEventInfo"/> to be sent.</param>
		protected override void Write(AsyncLogEventInfo logEvent)
		{
			// With no member targets the event is completed without an error and written nowhere.
			if (this.Targets.Count == 0)
			{
				logEvent.Continuation(null);
				return;
			}
			int selectedTarget;

			// Reading and advancing the index must happen together. Otherwise two threads could
			// pick the same target.
			lock (lockObject)
			{
				selectedTarget = currentTarget;
				// With 3 targets the writes go to 0, 1, 2, 0, 1 and so on.
				currentTarget = (currentTarget + 1) % this.Targets.Count;
			}
			this.Targets[selectedTarget].WriteAsyncLogEvent(logEvent);
		}
	}
}
