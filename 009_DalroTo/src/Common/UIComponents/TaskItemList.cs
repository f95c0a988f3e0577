using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DalroTo.Common.UIComponents
{
	/// <summary>
	/// This control automatically lists child controls one on top of the other.
	/// It arranges left aligned, top to bottom, with the first child being treated
	/// as a main item.
	/// </summary>
	internal class TaskItemList : UserControl
	{
		/// <summary>
		/// The child control that is considered to be top level in our list.
		/// </summary>
		protected TaskItem mainTask;

		/// <summary>
		/// The height that the controls take up if they are all shown
		/// </summary>
		protected uint preferredHeight;

		/// <summary>
		/// The minimum height that individual tasks are allowed
		/// </summary>
		protected uint minimumTaskHeight;

		/// <summary>
		/// Zero means no custom width. Any other value is strictly greater than the minimum width
		/// it had when it was set.
		/// </summary>
		protected int customMinWidth;

		/// <summary>
		/// The reference font stores the font that the control was initiated
		/// with.  This font is Menu Font.
		/// </summary>
		protected Font referenceFont;

		/// <summary>
		/// The initial width of of TaskItemList when initialized
		/// </summary>
		protected const uint InitialWidth = 10;

		/// <summary>
		/// The initial height of of TaskItemList when initialized
		/// </summary>
		protected const uint InitialHeight = 10;

		/// <summary>
		/// This function just returns the preferred height.
		/// </summary>
		public uint PreferredHeight {
			get {
				return preferredHeight;
			}
		}

		/// <summary>
		/// This function returns or sets the minimum height of a task.
		/// </summary>
		public uint MinimumTaskHeight {
			get {
				return minimumTaskHeight;
			}
			set {
				minimumTaskHeight = value;
				UpdateDimensions();
			}
		}

		/// <summary>
		/// This function determines whether the SubTask list is enabled.
		/// </summary>
		public bool SubTasksEnabled {
			// True if at least one child other than the main task is enabled. With no subtasks it
			// is false.
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				bool enabled = false;
				foreach(TaskItem child in Controls) {
					if(child != mainTask) {
						enabled |= child.Enabled;
					}
				}
				return enabled;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set {
				// Enabling restores each subtask's own state from its Tag, which must be a
				// CollapsiblePanel.Task, or the cast throws. Disabling turns every subtask off.
				bool regularState = true;
				foreach(TaskItem child in Controls) {
					if(child != mainTask) {
						if(value == regularState) {
							CollapsiblePanel.Task task = (CollapsiblePanel.Task)(child.Tag);
							child.Enabled = task.Enabled;
						} else {
							child.Enabled = value;
						}
					}
				}
			}
		}

		public int CustomMinimumWidth {
			get {
				return customMinWidth;
			}
			set {
				Size size = MinimumSize;
				// Values that do not exceed the current minimum width clear the custom width
				// instead of being kept.
				if (value > size.Width) {
					customMinWidth = value;
				} else {
					customMinWidth = 0;
				}
				UpdateDimensions();
			}
		}

		/// <summary>
		/// The base constructor - it just calls the internal InitializeComponent
		/// function.
		/// </summary>
		public TaskItemList() {
			bool successfulConstruction = false;
			try {
				InitializeComponent();
				successfulConstruction = true;
			}
			finally {
				if(!successfulConstruction) {
					Dispose(true);
				}
			}
		}

		/// <summary>
		/// This function adds the given TaskItem as a child to our control.  We
		/// first go through the children of our control and figure out what the
		/// maximum height is so we know exactly where to put our tasks.
		/// </summary>
		/// <param name="task">The task to be added</param>
		public void AddTaskItem(TaskItem task) {
			// Stacks the new task below the lowest child and renumbers the existing tab order, so
			// the new task always takes the last tab index.
			int maxHeight = 0;
			uint tabIndex = 0;
			foreach(TaskItem child in Controls) {
				maxHeight = Math.Max(maxHeight, child.Top+child.Height);
				child.TabIndex = (int)(tabIndex++);
			}

			SuspendLayout();

			Controls.Add(task);
			task.Location = new Point(0, maxHeight);
			task.TabIndex = (int)tabIndex;
			task.TabStop = true;
			task.Visible = true;

			Size taskMinSize = task.MinimumSize;
			task.Height = (int)Math.Max((uint)taskMinSize.Height, minimumTaskHeight);

			ResumeLayout(false);

			// The first task added becomes the main task and sets the list's minimum height.
			if(mainTask == null)
				mainTask = task;
			UpdateDimensions();
		}

		/// <summary>
		/// This function removes a child TaskItem from the control.  It first
		/// determines if the child needs to be removed first, then remaps the
		/// tab indexes and the child positions.
		/// </summary>
		/// <param name="task">The TaskItem to remove</param>
		public void RemoveTaskItem(TaskItem task) {
			// Each child after the removed one takes the Top of the child before it, so the gap
			// closes. Children before it only get new tab indexes. Removing a task that is not
			// present changes only the tab order.
			bool found = false;
			uint position = 0;
			uint tabIndex = 0;

			SuspendLayout();

			foreach(TaskItem child in Controls) {
				if(task == child) {
					found = true;
					position = (uint)child.Top;
				}
				else {
					child.TabIndex = (int)tabIndex++;
					if(!found)
						continue;
				}
				if(task != child) {
					int temp = child.Top;
					child.Top = (int)position;
					position = (uint)temp;
				}
			}

			if (found) {
				Controls.Remove(task);

				// Layout is resumed only inside this branch, so it stays suspended when the task
				// is not found.
				ResumeLayout(false);

				if(mainTask == task) {
					// The next main task is whichever child now comes first in the collection, or
					// null when the list is empty.
					mainTask = ((Controls.Count != 0) ? (TaskItem)Controls[0] : null);
				}
				UpdateDimensions();
			}
		}

		/// <summary>
		/// This function removes all the TaskItems from the control.
		/// </summary>
		public void RemoveAllTaskItems() {
			SuspendLayout();

			Controls.Clear();

			ResumeLayout(false);

			mainTask = null;
			UpdateDimensions();
		}

		/// <summary>
		/// This function does all the work of initializing the component.  It
		/// sets the general defaults for the control, such as DoubleBuffered,
		/// Cursor, MinimumSize, etc.  WinForms Designer Generated code, do not modify.
		/// </summary>
		protected void InitializeComponent() {
			this.Name = "TaskItemList";
			this.Cursor = Cursors.Hand;
			this.MinimumSize = new System.Drawing.Size((int)InitialWidth, (int)InitialHeight);
			this.BackColor = Color.Transparent;
			this.DoubleBuffered = true;
			this.referenceFont = SystemFonts.MenuFont;
			this.minimumTaskHeight = 0;
			this.preferredHeight = 0;
			this.customMinWidth = 0;
		}

		/// <summary>
		/// This function updates the dimensions of our control whenever a child
		/// is added or removed.  We determine the maximum width of all our children
		/// and the preferred height of our control based on children sizes.  We
		/// enforce the minimum height of a task, if applicable, and stack the
		/// children from the top.
		/// </summary>
		protected void UpdateDimensions() {
			// Every child is forced to the larger of its own minimum height and minimumTaskHeight,
			// then restacked from the top with no gaps. The width is that of the widest child, at
			// least 10, and widened further by a custom width.
			preferredHeight = 0;
			int maxWidth = (int)InitialWidth;
			int maxMainHeight = (int)InitialHeight;

			if(mainTask != null) {
				Size taskMinSize = mainTask.MinimumSize;
				if(taskMinSize.Height > minimumTaskHeight) {
					maxMainHeight = mainTask.MinimumSize.Height;
				}
				else {
					maxMainHeight = (int)minimumTaskHeight;
				}
			}
			foreach(TaskItem child in Controls) {
				maxWidth = Math.Max(maxWidth, child.Width);
				Size taskMinSize = child.MinimumSize;
				if(taskMinSize.Height > minimumTaskHeight) {
					child.Height = child.MinimumSize.Height;
				}
				else {
					child.Height = (int)minimumTaskHeight;
				}
				preferredHeight += (uint)child.Height;
			}

			uint position = 0;
			foreach(TaskItem child in Controls) {
				child.Top = (int)position;
				position += (uint)child.Height;
			}

			if (customMinWidth > maxWidth) {
				maxWidth = customMinWidth;
			}

			// The minimum size always keeps room for the main task. When the list is empty, the
			// height falls back to the main minimum instead of zero.
			MinimumSize = new Size(maxWidth, maxMainHeight);
			Size = new Size(maxWidth,
					((preferredHeight > 0) ? (int)preferredHeight : maxMainHeight));
		}

		/// <summary>
		/// This function handles the system font change by updating every
		/// task and then the dimensions.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e) {
			// Font changes are detected lazily at paint time. The base paint is not called here.
			if(! referenceFont.Equals(SystemFonts.MenuFont)) {
				referenceFont = SystemFonts.MenuFont;
				foreach(TaskItem task in Controls) {
					task.UpdateUI();
				}
				UpdateDimensions();
			}
		}
	}
}
