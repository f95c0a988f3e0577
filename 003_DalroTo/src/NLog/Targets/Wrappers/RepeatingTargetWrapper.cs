using System.ComponentModel;
using NLog.Common;
using NLog.Targets;

namespace NLog.Targets.Wrappers
{
	/// <summary>
	/// Repeats the specified number of times every log event.
	/// </summary>
	[Target("RepeatingWrapper", IsWrapper = true)]
	public class RepeatingTargetWrapper : WrapperTargetBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RepeatingTargetWrapper" /> class. Creates 3 repetitions
		/// </summary>
		public RepeatingTargetWrapper()
			: this(null, 3)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RepeatingTargetWrapper" /> class.
		/// </summary>
		/// <param name="name">Name of the target.</param>
		/// <param name="wrappedTarget">The wrapped target.</param>
		/// <param name="repeatCount">The number of repetitions.</param>
		public RepeatingTargetWrapper(string name, Target wrappedTarget, int repeatCount)
			: this(wrappedTarget, repeatCount)
		{
			// Name is set after the chained constructor has already stored the target and count.
			Name = name;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RepeatingTargetWrapper" /> class.
		/// </summary>
		/// <param name="wrappedTarget">The wrapped target.</param>
		/// <param name="repeatCount">The number of repetitions.</param>
		public RepeatingTargetWrapper(Target wrappedTarget, int repeatCount)
		{
			WrappedTarget = wrappedTarget;
			// The parameterless constructor passes a null target and 3, so WrappedTarget must be
			// set before the first write.
			RepeatCount = repeatCount;
		}

		/// <summary>
		/// Gets or sets the repeat count.
		/// </summary>
		/// <docgen category='Repeat Options' order='10' />
		[DefaultValue(3)]
		public int RepeatCount { get; set; }

		/// <summary>
		/// Repeats the log for specified count.
		/// </summary>
		/// <param name="logEvent">Log event.</param>
		protected override void Write(AsyncLogEventInfo logEvent)
		{
			// Each repetition starts only after the previous one's continuation, and all of them
			// reuse the same LogEventInfo. The caller's continuation runs once, after the last
			// write.
			AsyncHelpers.Repeat(RepeatCount, logEvent.Continuation, cont => { WrappedTarget.WriteAsyncLogEvent(logEvent.LogEvent.WithContinuation(cont)); });
		}
	}
}
