using System;
using NLog.Common;
using NLog.Targets;

namespace NLog.Targets.Wrappers
{
	/// <summary>
	/// Writes log messages to one of the targets, picked at random.
	/// </summary>
	/// <seealso href="https://github.com/nlog/nlog/wiki/RandomizeGroup-target">Documentation on NLog Wiki</seealso>
	[Target("RandomizeGroup", IsCompound = true)]
	public class RandomizeGroupTarget : CompoundTargetBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RandomizeGroupTarget" /> class.
		/// </summary>
		public RandomizeGroupTarget()
			: this(new Target[0])
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RandomizeGroupTarget" /> class.
		/// </summary>
		/// <param name="name">Group name.</param>
		/// <param name="targets">Member targets.</param>
		public RandomizeGroupTarget(string name, params Target[] targets)
			: this(targets)
		{
			Name = name;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RandomizeGroupTarget" /> class.
		/// </summary>
		/// <param name="targets">The member targets.</param>
		public RandomizeGroupTarget(params Target[] targets)
			: base(targets)
		{
		}

		private readonly Random random = new Random();

		/// <summary>
		/// Forwards the log message to one of the <see cref="CompoundTargetBase.Targets" /> by picking one random element.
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

			int currentTarget;
			// System.Random is not thread-safe, so concurrent writers share it only under this
			// lock.
			lock (random)
			{
				// Next(n) returns 0 to n-1, so with 4 targets the index is always in range.
				currentTarget = random.Next(this.Targets.Count);
			}
			// The write happens outside the lock so a slow target does not block other callers.
			this.Targets[currentTarget].WriteAsyncLogEvent(logEvent);
		}
	}
}
