using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DalroTo.Common.UIComponents
{
    /// <summary>
    /// A panel with a header that contains options for collapsing, glyph-image
    /// displays, and more.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CollapsiblePanel : Panel
    {
        #region Types

        [Flags]
        public enum PanelBorderStyle : uint
        {
            NoBorder = 0x00,
            HeadBorder = 0x01,
            FrameBorder = 0x02,
            TaskBorder = 0x04,
        }

        public delegate void PanelCollapsedEventHandler(CollapsiblePanel sender);
        public delegate void PanelExpandedEventHandler(CollapsiblePanel sender);
        public delegate void PanelTaskClickedEventHandler(CollapsiblePanel sender, Task task);
        public delegate void PanelItemsSizeChangedEventHandler(CollapsiblePanel sender);
        public delegate void PanelHelpClickedEventHandler(CollapsiblePanel sender);

        public class Task
        {
            public event TaskChangedEventHandler Changed;

            public Task(Image image, string text, object tag)
            {
                this.image = image;
                this.text = text;
                this.tag = tag;
                enabled = true;
            }

            public Task(Image image, string text)
            {
                this.image = image;
                this.text = text;
                enabled = true;
            }

            public Image TaskImage
            {
                get { return image; }
                set
                {
                    image = value;

                    // raise event
                    if (Changed != null)
                        Changed(this);
                }
            }

            public string TaskText
            {
                get { return text; }
                set
                {
                    text = value;

                    // raise event
                    if (Changed != null)
                        Changed(this);
                }
            }

            public bool Enabled
            {
                get { return enabled; }
                set
                {
                    enabled = value;

                    // raise event
                    if (Changed != null)
                        Changed(this);
                }
            }

            public object Tag
            {
                get { return tag; }
                set { tag = value; }
            }

            public delegate void TaskChangedEventHandler(Task sender);

            protected Image image;
            protected string text;
            protected object tag;
            protected bool enabled;
        }

        #endregion

        #region Events

        public event PanelCollapsedEventHandler Collapsed;
        public event PanelExpandedEventHandler Expanded;
        public event PanelTaskClickedEventHandler TaskClicked;
        public event PanelHelpClickedEventHandler HelpClicked;
        public event PanelItemsSizeChangedEventHandler ItemsSizeChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Setting any value forces AutoSize off, because automatic sizing would conflict with the
        /// heights that UpdatePanel and the animation manage.
        /// </summary>
        public override bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
            set
            {
                // changes of the auto sizing are not allowed
                base.AutoSize = false;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the header of a
        /// CollapsiblePanel is shown.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(true)]
        public bool ShowPanelHeader
        {
            get
            {
                // The header's Tag holds the intended visibility. It is used in place of Visible,
                // which reads false while the parent is hidden.
                return (bool)((CollapsiblePanelHeader)Controls[PanelName]).Tag;
            }
            set
            {
                // The Tag and Visible flags must be kept in step. The size getters and UpdatePanel
                // read Tag, not Visible.
                CollapsiblePanelHeader header = (CollapsiblePanelHeader)Controls[PanelName];

                header.Tag = value;
                header.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the header of a
        /// CollapsiblePanel animates its color when the mouse passes over it.
        /// </summary>
        /// <remarks>
        /// This property does not work, if the operating system has visual
        /// styles disabled!
        /// </remarks>
        public bool GradientEnabled
        {
            get
            {
                return ((CollapsiblePanelHeader)Controls[PanelName]).GradientEnabled;
            }
            set
            {
                ((CollapsiblePanelHeader)Controls[PanelName]).GradientEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the state glyph of a
        /// CollapsiblePanel's header is shown.
        /// </summary>
        /// <remarks>
        /// The state glyph is a small arrow, that shows whether the
        /// CollapsiblePanel is expanded (arrow up), or collapsed (arrow down).
        /// </remarks>
        [global::System.ComponentModel.DefaultValue(true)]
        public bool ShowStateGlyph
        {
            get
            {
                return ((CollapsiblePanelHeader)Controls[PanelName]).ShowStateGlyph;
            }
            set
            {
                ((CollapsiblePanelHeader)Controls[PanelName]).ShowStateGlyph = value;

                // update
                UpdatePanel();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the additional glyph of a
        /// CollapsiblePanel's header is shown.
        /// </summary>
        /// <remarks>
        /// The additional glyph is an image you can freely select from
        /// <see cref="AdditionalGlyphImage">AdditionalGlyphImage</see>.
        /// </remarks>
        [global::System.ComponentModel.DefaultValue(false)]
        public bool ShowAdditionalGlyph
        {
            get
            {
                return ((CollapsiblePanelHeader)Controls[PanelName]).ShowAdditionalGlyph;
            }
            set
            {
                ((CollapsiblePanelHeader)Controls[PanelName]).ShowAdditionalGlyph = value;

                // update
                UpdatePanel();
            }
        }

        /// <summary>
        /// Gets or sets the image that is shown, when
        /// <see cref="ShowAdditionalGlyph">ShowAdditionalGlyph</see> is true.
        /// </summary>
        public Image AdditionalGlyphImage
        {
            get
            {
                return ((CollapsiblePanelHeader)Controls[PanelName]).AdditionalGlyphImage;
            }
            set
            {
                ((CollapsiblePanelHeader)Controls[PanelName]).AdditionalGlyphImage = value;
            }
        }

        /// <summary>
        /// Gets or sets the first part of the header's caption that is shown
        /// bold.
        /// </summary>
        [global::System.ComponentModel.DefaultValue("BoldCaptionText")]
        public string BoldText
        {
            get
            {
                return ((CollapsiblePanelHeader)Controls[PanelName]).BoldText;
            }
            set
            {
                ((CollapsiblePanelHeader)Controls[PanelName]).BoldText = value;

                // update
                UpdatePanel();
            }
        }

        /// <summary>
        /// Gets or sets the text, that appears on the header, after
        /// <see cref="BoldText">BoldText</see> and before
        /// <see cref="HelpText">HelpText</see>.
        /// </summary>
        [global::System.ComponentModel.DefaultValue("NormalCaptionText")]
        public string NormalText
        {
            get
            {
                return ((CollapsiblePanelHeader)Controls[PanelName]).NormalText;
            }
            set
            {
                ((CollapsiblePanelHeader)Controls[PanelName]).NormalText = value;

                // update
                UpdatePanel();
            }
        }

        /// <summary>
        /// Enables or disables displaying of the help-glyph.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(true)]
        public bool ShowHelpGlyph
        {
            get
            {
                return ((CollapsiblePanelHeader)Controls[PanelName]).ShowHelpGlyph;
            }
            set
            {
                ((CollapsiblePanelHeader)Controls[PanelName]).ShowHelpGlyph = value;

                // update
                UpdatePanel();
            }
        }

        /// <summary>
        /// Gets or sets the image of the help-glyph, if
        /// <see cref="ShowHelpGlyph">ShowHelpGlyph</see> is true
        /// </summary>
        public Image HelpGlyphImage
        {
            get
            {
                return ((CollapsiblePanelHeader)Controls[PanelName]).HelpGlyphImage;
            }
            set
            {
                ((CollapsiblePanelHeader)Controls[PanelName]).HelpGlyphImage = value;
            }
        }

        /// <summary>
        /// Gets or sets the last part of the header's caption, that is shown as
        /// a link.
        /// </summary>
        [global::System.ComponentModel.DefaultValue("HelpText")]
        public string HelpText
        {
            get
            {
                return ((CollapsiblePanelHeader)Controls[PanelName]).HelpText;
            }
            set
            {
                ((CollapsiblePanelHeader)Controls[PanelName]).HelpText = value;

                // update
                UpdatePanel();
            }
        }

        /// <summary>
        /// Enables or disables collapsing of the CollapsiblePanel.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(true)]
        public bool CollapseEnabled
        {
            get
            {
                return ((CollapsiblePanelHeader)Controls[PanelName]).CollapseEnabled;
            }
            set
            {
                ((CollapsiblePanelHeader)Controls[PanelName]).CollapseEnabled = value;

                // update
                UpdatePanel();
            }
        }

        /// <summary>
        /// Enable or disable animations, when the CollapsiblePanel expands /
        /// collapses.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(true)]
        public bool ShowAnimation
        {
            get
            {
                return showAnimation;
            }
            set
            {
                showAnimation = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating how long the delay is between the
        /// animations.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(30)]
        public uint AnimationDelay
        {
            get
            {
                return (uint)animationTimer.Interval;
            }
            set
            {
                // Interval must be positive, so 0 or a value above int.MaxValue is rejected by the
                // timer here.
                animationTimer.Interval = (int)value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the style of the CollapsiblePanel's
        /// borders.
        /// </summary>
        [global::System.ComponentModel.DefaultValue(PanelBorderStyle.FrameBorder | PanelBorderStyle.TaskBorder)]
        public PanelBorderStyle PanelBorder
        {
            get
            {
                return borderStyle;
            }
            set
            {
                borderStyle = value;

                // update
                UpdatePanel();
            }
        }

        /// <summary>
        /// Returns a value indicating wheter the panel is currently collapsed.
        /// </summary>
        public bool IsCollapsed
        {
            get
            {
                return ((CollapsiblePanelHeader)Controls[PanelName]).IsCollapsed;
            }
        }

        /// <summary>
        /// Returns the actual height of the CollapsiblePanel's header.
        /// </summary>
        public int PanelHeaderHeight
        {
            // The height is measured from the panel top, so it includes the top border offset. It
            // is 0 when the header is hidden.
            get
            {
                Control header = Controls[PanelName];

                // check if the header control is invisible
                if (!(bool)header.Tag)
                    return 0;

                return header.Top + header.Height;
            }
        }

        /// <summary>
        /// Returns the actual width of the CollapsiblePanel's tasklist.
        /// </summary>
        public int TaskListWidth
        {
            get
            {
                Control taskList = Controls[TaskListName];

                // check if the tasklist control is invisible
                if (!(bool)taskList.Tag)
                    return 0;

                return Width - taskList.Left;
            }
        }

        /// <summary>
        /// Returns the actual height of the CollapsiblePanel's tasklist.
        /// </summary>
        public int TaskListHeight
        {
            get
            {
                Control header = Controls[PanelName];
                Control taskList = Controls[TaskListName];

                // check if the tasklist control is invisible
                if (!(bool)taskList.Tag)
                    return 0;

                // This is the part of the list that extends below the header. It is 0 or negative
                // when the list is not taller than the header.
                return taskList.Height - header.Height;
            }
        }

        /// <summary>
        /// Returns a value of the CollapsiblePanel's task list width.
        /// </summary>
        public int CustomTaskListWidth
        {
            get
            {
                TaskItemList taskList = (TaskItemList)Controls[TaskListName];

                if (taskList == null)
                    return 0;

                return taskList.CustomMinimumWidth;
            }
            set
            {
                CollapsiblePanelHeader header = (CollapsiblePanelHeader)Controls[PanelName];
                TaskItemList taskList = (TaskItemList)Controls[TaskListName];

                if (taskList == null || header == null)
                    return;

                // temporarily remove resize event handler
                header.Resize -= new EventHandler(OnInternalControlResized);
                taskList.Resize -= new EventHandler(OnInternalControlResized);

                taskList.CustomMinimumWidth = value;

                // update
                UpdatePanel();

                // re-add resize event handler
                header.Resize += new EventHandler(OnInternalControlResized);
                taskList.Resize += new EventHandler(OnInternalControlResized);
            }
        }
        #endregion

        /// <summary>
        /// Dispose is called if initialization throws, so that the pen and the partly built
        /// children are released.
        /// </summary>
        public CollapsiblePanel()
        {
            bool initSuccess = false;

            try
            {
                // initial properties
                showAnimation = true;
                borderStyle = PanelBorderStyle.FrameBorder | PanelBorderStyle.TaskBorder;

                Color borderColor = SystemColors.WindowFrame;

                borderPen = new Pen(borderColor);

                // height of panel when it's not collapsed
                expandedHeight = 0;

                // heights of direct subpanels
                subPanelHeights = new Dictionary<CollapsiblePanel, int>();

                InitializeComponent();
                initSuccess = true;
            }

            finally
            {
                if (!initSuccess)
                    Dispose(true);
            }
        }

        /// <summary>
        /// Adds a task to the CollapsiblePanel's task list.
        /// </summary>
        /// <remarks>
        /// CollapsiblePanels can contain hierarchical lists of tasks.
        /// Use <see cref="AddTask">AddTask</see>
        /// to append a task, use <see cref="RemoveTask">RemoveTask</see> to
        /// remove a task from the list.
        /// <br/>
        /// If you have removed all tasks, the CollapsiblePanel will not show
        /// the task list and collapse it.
        /// </remarks>
        public void AddTask(Task task)
        {
            if (task != null)
            {
                CollapsiblePanelHeader header = (CollapsiblePanelHeader)Controls[PanelName];
                TaskItemList taskList = (TaskItemList)Controls[TaskListName];

                // create the new task item for that task
                TaskItem item = new TaskItem();

                item.TaskImage = task.TaskImage;
                item.TaskText = task.TaskText;
                item.Enabled = task.Enabled;

                // store task in item tag
                item.Tag = task;

                // item event handler for click event
                item.TaskClicked += new TaskItem.TaskItemClickedEventHandler(TaskItem_Clicked);

                // task event handler for changed event
                task.Changed += new CollapsiblePanel.Task.TaskChangedEventHandler(Task_Changed);

                // The task's image, text and enabled state are copied into the item. Task_Changed
                // copies them again whenever the task changes.
                taskList.AddTaskItem(item);

                // make sure that the tasklist is visible
                taskList.Tag = true;
                taskList.Visible = true;

                // update
                UpdatePanel();
            }
        }

        /// <summary>
        /// Removes a task from the CollapsiblePanel's task list.
        /// </summary>
        /// <remarks>
        /// If you have removed all tasks, the CollapsiblePanel will not show
        /// the task list and collapse it.
        /// </remarks>
        public void RemoveTask(Task task)
        {
            if (task != null)
            {
                TaskItemList taskList = (TaskItemList)Controls[TaskListName];

                // find the task item that contains this task
                foreach (TaskItem item in taskList.Controls)
                {
                    // Items are matched by reference to the Task stored in Tag. A task that is not
                    // in the list leaves the list unchanged.
                    if (item.Tag == task)
                    {
                        // detach event handlers
                        task.Changed -= new CollapsiblePanel.Task.TaskChangedEventHandler(Task_Changed);
                        item.TaskClicked -= new TaskItem.TaskItemClickedEventHandler(TaskItem_Clicked);

                        // remove the task item
                        taskList.RemoveTaskItem(item);
                        break;
                    }
                }

                // if there are no more tasks, make sure the task list isn't
                // visible
                if (taskList.Controls.Count == 0)
                {
                    taskList.Tag = false;
                    taskList.Visible = false;
                }

                // update
                UpdatePanel();
            }
        }

        /// <summary>
        /// Removes all tasks from the CollapsiblePanel's task list.
        /// </summary>
        public void RemoveAllTasks()
        {
            TaskItemList taskList = (TaskItemList)Controls[TaskListName];

            // foreach task item that will be removed
            foreach (TaskItem item in taskList.Controls)
            {
                // detach event handlers, so that anonymous objects won't stay
                // in memory
                ((Task)item.Tag).Changed -= new Task.TaskChangedEventHandler(Task_Changed);
                item.TaskClicked -= new TaskItem.TaskItemClickedEventHandler(TaskItem_Clicked);
            }

            taskList.RemoveAllTaskItems();

            // make sure the task list isn't visible
            taskList.Tag = false;
            taskList.Visible = false;

            // update
            UpdatePanel();
        }

        /// <summary>
        /// Collapses the CollapsiblePanel.
        /// </summary>
        public void Collapse()
        {
            CollapsiblePanelHeader header = (CollapsiblePanelHeader)Controls[PanelName];

            header.Collapse();
        }

        /// <summary>
        /// Expands the CollapsiblePanel.
        /// </summary>
        public void Expand()
        {
            CollapsiblePanelHeader header = (CollapsiblePanelHeader)Controls[PanelName];

            header.Expand();
        }

        #region Protected Members

        protected enum TimerAction : uint
        {
            ActionCollapse = 0x01,
            ActionExpand = 0x02,
        }

        /// <summary>
        /// Expanding with animation leaves the controls disabled until the last timer tick. Without
        /// animation they are enabled at once and Expanded is raised synchronously.
        /// </summary>
        protected void InternalExpand()
        {
            if (showAnimation == true)
            {
                // start expanding process
                animationTimer.Tag = TimerAction.ActionExpand;
                animationTimer.Enabled = true;
            }
            else
            {
                // directly expand w/o animation
                Height = expandedHeight;
                // expandedMinSize is restored after Height has been set, so the height change is
                // not limited by the smaller collapsed minimum size.
                MinimumSize = expandedMinSize;

                EnableControls(true);

                // update
                UpdatePanel();

                // raise event
                if (Expanded != null)
                    Expanded(this);
            }
        }

        /// <summary>
        /// Controls are disabled before the timer starts, so the body cannot be used while it
        /// shrinks. The expanded MinimumSize is saved because the minimum size is lowered to the
        /// header height. Without that, Height could not go below the expanded minimum.
        /// </summary>
        protected void InternalCollapse()
        {
            CollapsiblePanelHeader header = (CollapsiblePanelHeader)Controls[PanelName];

            // disable all controls except for the header control
            EnableControls(false);

            // save current minimum size, so it can be restored when expanding
            // again
            expandedMinSize = MinimumSize;

            // the new minimum size is the header's height and current width
            Size newMinSize = expandedMinSize;

            newMinSize.Height = header.MinimumSize.Height;

            // Border height is added the same way as in UpdatePanel and AnimationTimer_Tick.
            // FrameBorder adds 2 × BorderSize and HeadBorder alone adds 1 × BorderSize. Changing
            // one of these without the others makes the collapsed height disagree with the minimum
            // size.
            if ((borderStyle & PanelBorderStyle.FrameBorder) != 0)
                newMinSize.Height += (int)(2 * BorderSize);
            else if ((borderStyle & PanelBorderStyle.HeadBorder) != 0)
                newMinSize.Height += (int)(BorderSize);

            MinimumSize = newMinSize;

            if (showAnimation == true)
            {
                // start collapsing process
                animationTimer.Tag = TimerAction.ActionCollapse;
                animationTimer.Enabled = true;
            }
            else
            {
                // directly collapse w/o animation
                Height = newMinSize.Height;

                // update
                UpdatePanel();

                // raise event
                if (Collapsed != null)
                    Collapsed(this);
            }
        }

        protected void InitializeComponent()
        {
            CollapsiblePanelHeader header = new CollapsiblePanelHeader();
            TaskItemList taskList = new TaskItemList();
            animationTimer = new System.Windows.Forms.Timer();

            SuspendLayout();

            // add all control to list of controls
            Controls.Add(header);
            Controls.Add(taskList);

            // animation timer
            animationTimer.Enabled = false;
            animationTimer.Interval = 30;
            animationTimer.Tick += new EventHandler(AnimationTimer_Tick);

            // header
            header.Name = PanelName;
            header.TabStop = true;
            header.TabIndex = 0;
            header.Visible = true;
            header.Tag = true;
            header.Collapsed += new CollapsiblePanelHeader.PanelCollapsedEventHandler(PanelHeader_Collapsed);
            header.Expanded += new CollapsiblePanelHeader.PanelExpandedEventHandler(PanelHeader_Expanded);
            header.HelpClicked += new CollapsiblePanelHeader.PanelHelpClickedEventHandler(PanelHeader_HelpClicked);
            header.Resize += new EventHandler(OnInternalControlResized);

            // tasklist
            taskList.Name = TaskListName;
            taskList.TabStop = true;
            taskList.TabIndex = 1;
            taskList.Visible = false;
            taskList.Tag = false;
            taskList.Resize += new EventHandler(OnInternalControlResized);

            // panel
            DoubleBuffered = true;
            BackColor = Color.Transparent;

            ResumeLayout(false);

            // update
            UpdatePanel();
        }

        /// <summary>
        /// Every child except the header and the task list is switched on or off. The task list
        /// itself stays enabled and only its items are switched, through SubTasksEnabled.
        /// </summary>
        protected void EnableControls( bool enable )
        {
            TaskItemList taskList = (TaskItemList)Controls[TaskListName];

            // en/disable task items
            if (taskList != null)
                taskList.SubTasksEnabled = enable;

            foreach (Control control in Controls)
            {
                // skip panel header and task list
                if (String.Compare(control.Name, PanelName) != 0 &&
                    String.Compare(control.Name, TaskListName) != 0)
                {
                    control.Enabled = enable;
                }
            }
        }

        /// <summary>
        /// Updates the panel according to its task items.
        /// </summary>
        protected void UpdatePanel()
        {
            CollapsiblePanelHeader header = (CollapsiblePanelHeader)Controls[PanelName];
            TaskItemList taskList = (TaskItemList)Controls[TaskListName];

            if (taskList != null && header != null)
            {
                // the task items must be at least as high as the header's
                // minimum height
                taskList.MinimumTaskHeight = (uint)header.MinimumSize.Height;

                // calculate minimum size
                Size minimumSize = new Size(0,0);

                // if the task list isn't visible, we need just the header size,
                // otherwise some other considerations are necessary
                if (!(bool)taskList.Tag)
                    minimumSize = header.MinimumSize;
                else
                {
                    // the width of the header and the task list
                    minimumSize.Width = header.MinimumSize.Width + taskList.MinimumSize.Width;

                    // the height is the maximum height of header and task list
                    minimumSize.Height = Math.Max(header.MinimumSize.Height, taskList.MinimumSize.Height);
                }

                // add border size to the calculated minimum size
                // take the maximum height of header and tasklist plus the
                // double borderSize
                if ((borderStyle & PanelBorderStyle.FrameBorder) != 0)
                    minimumSize.Height += (int)(2 * BorderSize);
                else if ((borderStyle & PanelBorderStyle.HeadBorder) != 0)
                    minimumSize.Height += (int)(1 * BorderSize);

                // the width depends on the border styles
                if ((borderStyle & PanelBorderStyle.FrameBorder) != 0)
                {
                    minimumSize.Width += (int)(2 * BorderSize);

                    if ((borderStyle & PanelBorderStyle.TaskBorder) != 0)
                    {
                        // don't show task border if there is no task list
                        if ((bool)taskList.Tag)
                            minimumSize.Width += (int)(1 * BorderSize);
                    }
                }
                else if ((borderStyle & PanelBorderStyle.TaskBorder) != 0)
                {
                    // don't show task border if there is no task list
                    if ((bool)taskList.Tag)
                        minimumSize.Width += (int)(2 * BorderSize);
                }

                // respect the tasklist items when the panel is expanded
                if (!IsCollapsed)
                {
                    // make room for the hierarchical task listboxes
                    if ((bool)taskList.Tag)
                        minimumSize.Height += (int)taskList.PreferredHeight + (int)ListBottomOffset;

                    // if our panel is bigger than the calculated minimum size,
                    // we take the user-defined dimensions
                    if (base.MinimumSize.Width > minimumSize.Width)
                        minimumSize.Width = base.MinimumSize.Width;

                    // base.MinimumSize still holds the value last assigned below, so a user-set
                    // minimum larger than the calculated one persists across updates.
                    if (base.MinimumSize.Height > minimumSize.Height)
                        minimumSize.Height = base.MinimumSize.Height;

                    // store minimum height for this panel when we're expanded
                    expandedMinSize = minimumSize;

                    // expandedHeight only grows here and never shrinks below the calculated
                    // minimum. Shrinking it is left to OnResize and OnControlResized.
                    if (expandedHeight < minimumSize.Height)
                        expandedHeight = minimumSize.Height;
                }

                // set new minimum size to the calculated minimum size if panel
                // is expanded, and the header's minimum size if panel is
                // collapsed
                MinimumSize = minimumSize;

                // the bounds the header must have
                Size headerSize = new Size(0, 0);
                Point headerLocation = new Point(0, 0);

                // we need header height for calculation
                headerSize.Height = header.MinimumSize.Height;

                // use the taskList height, if its higher than the header
                if ((bool)taskList.Tag)
                {
                    if (taskList.MinimumSize.Height > headerSize.Height)
                    {
                        // set the header's preferred height the same as the
                        // tasklist, so they "overlap" nicely
                        header.PreferredHeight = (uint)taskList.MinimumSize.Height;

                        headerSize.Height = taskList.MinimumSize.Height;
                    }
                    else
                        header.PreferredHeight = 0;
                }
                else
                    header.PreferredHeight = 0;

                // set the size of the header, the outer-border style defines
                // the size of the header
                if (borderStyle != PanelBorderStyle.NoBorder && borderStyle != PanelBorderStyle.TaskBorder)
                {
                    if ((borderStyle & PanelBorderStyle.FrameBorder) != 0)
                    {
                        // shift the header in the frame
                        headerLocation.X = headerLocation.X + (int)(1 * BorderSize);
                        headerLocation.Y = headerLocation.Y + (int)(1 * BorderSize);

                        headerSize.Width = Width - (int)(2 * BorderSize);

                        // strip off width of tasklist
                        headerSize.Width -= ((bool)taskList.Tag)? taskList.Width : 0;

                        // strip off width of taskborder
                        if ((bool)taskList.Tag && (borderStyle & PanelBorderStyle.TaskBorder) != 0)
                            headerSize.Width -= (int)(1 * BorderSize);
                    }
                    else if ((borderStyle & PanelBorderStyle.HeadBorder) != 0)
                    {
                        // shift the header downward
                        headerLocation.Y = headerLocation.Y + (int)(1 * BorderSize);

                        // fill up the whole panel with the header
                        headerSize.Width = Width;

                        // strip off the width of the tasklist if there is one
                        headerSize.Width -= ((bool)taskList.Tag) ? taskList.Width : 0;

                        // don't draw the task border if there is no tasklist
                        if ((bool)taskList.Tag && (borderStyle & PanelBorderStyle.TaskBorder) != 0)
                            headerSize.Width -= (int)(2 * BorderSize);
                    }
                }
                else
                {
                    // fill up the whole panel with the header
                    headerSize.Width = Width;

                    // strip off the width of the tasklist if there is one
                    headerSize.Width -= ((bool)taskList.Tag)? taskList.Width : 0;

                    // don't draw the task border if there is no tasklist
                    if ((bool)taskList.Tag && (borderStyle & PanelBorderStyle.TaskBorder) != 0)
                        headerSize.Width -= (int)(2 * BorderSize);
                }

                // set location and size of header
                header.Location = headerLocation;
                header.Size = headerSize;

                // location of the tasklist
                Point taskListLocation = new Point(0, 0);

                // its left margin is the header's width
                taskListLocation.X = header.Width + headerLocation.X;

                // if there is a task border, the tasklist is moved right
                if ((borderStyle & PanelBorderStyle.TaskBorder) != 0)
                    taskListLocation.X += (int)BorderSize;

                // also move the tasklist down if there is some top border
                if ((borderStyle & PanelBorderStyle.FrameBorder) != 0 ||
                    (borderStyle & PanelBorderStyle.HeadBorder) != 0)
                {
                    taskListLocation.Y += (int)BorderSize;
                }

                taskList.Location = taskListLocation;

                // schedule redraw of panel because the border may have changed
                // this forces the panel to redraw the borders
                this.Invalidate();
            }
        }

        /// <summary>
        /// Only controls of exactly type CollapsiblePanel are tracked, because the check compares
        /// types and excludes derived classes. Adding the same panel a second time without removing
        /// it makes Dictionary.Add throw.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            // save height of used controls, so we can check, if subcontrols are
            // changing in height, so we can adapt the panel to display the new
            // subcontrols properly
            if (e.Control.GetType() == typeof(CollapsiblePanel))
            {
                // The height at the moment of adding becomes the baseline for the differences
                // calculated in OnControlResized.
                subPanelHeights.Add((CollapsiblePanel)e.Control, e.Control.Height);

                e.Control.Resize += new EventHandler(OnControlResized);
            }

            base.OnControlAdded(e);
        }

        /// <summary>
        /// The Resize handler is detached when a child panel is removed, so a removed panel no
        /// longer moves this panel's controls.
        /// </summary>
        protected override void OnControlRemoved(ControlEventArgs e)
        {
            // remove height control
            if (e.Control.GetType() == typeof(CollapsiblePanel))
            {
                subPanelHeights.Remove((CollapsiblePanel)e.Control);

                e.Control.Resize -= new EventHandler(OnControlResized);
            }

            base.OnControlRemoved(e);
        }

        /// <summary>
        /// A new expandedHeight is recorded only when the panel is expanded and no animation is
        /// running. Without that check, every animation step would overwrite the height the panel
        /// should return to.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // remember resized height for expanded panel
            if (!IsCollapsed && animationTimer.Enabled == false)
                expandedHeight = Height;

            // This keeps the stored expanded height at least as large as the current minimum, so
            // expanding never aims at a height the minimum size would reject.
            if (expandedHeight < MinimumSize.Height)
                expandedHeight = MinimumSize.Height;

            UpdatePanel();
        }

        /// <summary>
        /// The pen is rebuilt only when the system frame colour has changed, for example after a
        /// theme change. The old pen is disposed first, so only one pen is held at a time.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // change pen-color only if required, because we need to dispose
            // the unused pen-object, which may cause the garbage-collector to
            // run
            if (borderPen.Color != SystemColors.WindowFrame)
            {
                IDisposable oldBorderPen = borderPen;

                if (oldBorderPen != null)
                    oldBorderPen.Dispose();

                borderPen = new Pen(SystemColors.WindowFrame);
            }

            base.OnPaint(e);

            // paint the borders according to the flags of the border style
            if (borderStyle != PanelBorderStyle.NoBorder)
            {
                if ((borderStyle & PanelBorderStyle.HeadBorder) != 0)
                {
                    // draw the top border
                    e.Graphics.DrawLine(borderPen, 0, 0, Width - 1, 0);
                }

                if ((borderStyle & PanelBorderStyle.FrameBorder) != 0)
                {
                    // draw the whole panel frame
                    e.Graphics.DrawRectangle(borderPen, 0, 0, Width - 1, Height - 1);
                }

                if ((borderStyle & PanelBorderStyle.TaskBorder) != 0)
                {
                    // draw only the task border if we have a tasklist
                    CollapsiblePanelHeader header = (CollapsiblePanelHeader)Controls[PanelName];
                    TaskItemList taskList = (TaskItemList)Controls[TaskListName];

                    // The task border rectangle starts one border to the left of the list, which
                    // is the gap kept in UpdatePanel. Its height is capped at Height minus one
                    // border so that it stays inside the panel.
                    if ((bool)taskList.Tag)
                    {
                        e.Graphics.DrawRectangle(borderPen,
                            taskList.Left - (int)BorderSize,
                            0,
                            taskList.Width + (int)BorderSize,
                            Math.Min(taskList.Height + (int)BorderSize, Height - (int)BorderSize));
                    }
                }
            }
        }

        /// <summary>
        /// This handler is attached only to direct child CollapsiblePanels, in OnControlAdded, so
        /// the cast holds for every call it receives. It widens this panel to fit the child plus
        /// one border, and moves siblings below the child by the change in its height.
        /// </summary>
        protected void OnControlResized(object sender, EventArgs resizeArgs)
        {
            CollapsiblePanel panel = (CollapsiblePanel)sender;

            // just keep panel width in parent's width
            if (panel.Width + panel.Left > Width)
                Width = panel.Width + panel.Left + (int)BorderSize;

            if (subPanelHeights.ContainsKey(panel))
            {
                // adjust height of currently modified panel
                int heightDifference = panel.Height - subPanelHeights[panel];

                if (heightDifference != 0)
                {
                    // shift all panels, that are located below the current
                    // modified one down by the height-difference
                    foreach (Control control in Controls)
                    {
                        if (control == sender)
                            continue;

                        // Only controls whose top edge is below the changed panel's top are moved.
                        // Controls beside it or above it keep their position.
                        if (control.Top > panel.Top)
                            control.Top += heightDifference;
                    }

                    // remember new height for updated panel
                    subPanelHeights[panel] = panel.Height;

                    // adjust height of expanded panel by the difference between
                    // panel and previous panel height
                    expandedHeight += heightDifference;

                    // adjust panel height, but only while expanded
                    if (!IsCollapsed)
                    {
                        Height += heightDifference;

                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// This handles a size change of the header or the task list. Handlers of ItemsSizeChanged
        /// run after the new layout has been applied.
        /// </summary>
        protected void OnInternalControlResized(object sender, EventArgs resizeArgs)
        {
            // header resize
            UpdatePanel();

            // raise event
            if (ItemsSizeChanged != null)
                ItemsSizeChanged(this);
        }

        protected void PanelHeader_Collapsed(object sender)
        {
            InternalCollapse();
        }

        protected void PanelHeader_Expanded(object sender)
        {
            InternalExpand();
        }

        protected void PanelHeader_HelpClicked(object sender)
        {
            // raise event
            if (HelpClicked != null)
                HelpClicked(this);
        }

        /// <summary>
        /// The Task was stored in the item's Tag by AddTask. The event is not raised when Tag is
        /// null.
        /// </summary>
        protected void TaskItem_Clicked(object sender)
        {
            // get task of the clicked task item
            Task task = (Task)((TaskItem)sender).Tag;

            if (task != null && TaskClicked != null)
                TaskClicked(this, task);
        }

        /// <summary>
        /// Each tick moves Height by at most AnimationResizeStep (50) pixels toward the target. The
        /// timer is switched off only on the tick that finds the target already reached, so the
        /// final UpdatePanel and the event come one tick after the last resize. Example: collapsing
        /// from 230 to a target of 26 takes 50, 50, 50, 50 and then 4 pixels, and a sixth tick
        /// stops the timer.
        /// </summary>
        protected void AnimationTimer_Tick(object sender, EventArgs e)
        {
            TimerAction action = (TimerAction)animationTimer.Tag;

            if (action == TimerAction.ActionCollapse)
            {
                // collapsing
                int minHeight = ((CollapsiblePanelHeader)Controls[PanelName]).Height;

                // add border size to calculated minimum size, so that the
                // panel will collapse into the correct height
                if ((borderStyle & PanelBorderStyle.FrameBorder) != 0)
                    minHeight += (int)(2 * BorderSize);
                else if ((borderStyle & PanelBorderStyle.HeadBorder) != 0)
                    minHeight += (int)(1 * BorderSize);

                // look, if we must continue resizing
                if (Height > minHeight)
                {
                    // collapse some pixels from bottom
                    Height -= (int)Math.Min((uint)(Height - minHeight), AnimationResizeStep);
                }
                else
                {
                    // stop animation
                    animationTimer.Enabled = false;

                    // update panel
                    UpdatePanel();

                    // fire collapsed event
                    if (Collapsed != null)
                        Collapsed(this);
                }
            }
            else if (action == TimerAction.ActionExpand)
            {
                // expanding
                if (Height < expandedHeight)
                {
                    // expand some pixels from bottom
                    Height += (int)Math.Min((uint)(expandedHeight - Height), AnimationResizeStep);
                }
                else
                {
                    // stop animation
                    animationTimer.Enabled = false;

                    // enable controls
                    EnableControls(true);

                    // update panel
                    UpdatePanel();

                    // fire expanding event
                    if (Expanded != null)
                        Expanded(this);
                }
            }
        }

        protected void Task_Changed(Task sender)
        {
            TaskItemList taskList = (TaskItemList)Controls[TaskListName];

            // Changes to a task that is not in the list are ignored.
            foreach (TaskItem item in taskList.Controls)
            {
                if (item.Tag == sender)
                {
                    // found the associated item, so adapt it
                    item.TaskImage = sender.TaskImage;
                    item.TaskText = sender.TaskText;
                    item.Enabled = sender.Enabled;

                    // force update
                    UpdatePanel();
                    break;
                }
            }
        }

        #endregion

        #region Const Fields
        // space between list-bottom and panel-bottom
        protected const uint ListBottomOffset = 5;

        // pixels per animation-step
        protected const uint AnimationResizeStep = 50;

        // size of the panel's border
        protected const uint BorderSize = 1;

        // names of internally used components
        protected const string PanelName = "panelHeader";
        protected const string TaskListName = "taskList";

        #endregion

        #region Fields

        /// <summary>
        /// a value that indicates whether animations shall be shown, when the
        /// panel expands or collapses
        /// </summary>
        protected bool showAnimation;

        /// <summary>
        /// the timer for animated expanding/collapsing of the panel
        /// </summary>
        protected System.Windows.Forms.Timer animationTimer;

        /// <summary>
        /// the border-style of the panel
        /// </summary>
        protected PanelBorderStyle borderStyle;

        /// <summary>
        /// the pen for border drawing
        /// </summary>
        protected Pen borderPen;

        /// <summary>
        /// the height of the panel in expanded state
        /// </summary>
        protected int expandedHeight;

        /// <summary>
        /// the minimum size of the panel when its expanded
        /// </summary>
        protected Size expandedMinSize;

        /// <summary>
        /// the heights of subpanels, so that we can track changes caused by
        /// built-in resizing capabilities of the CollapsiblePanel (external
        /// container resizing, text resizing, etc.)
        /// </summary>
        protected Dictionary<CollapsiblePanel, int> subPanelHeights;
        #endregion
    }
}
