/*
 * Provides a WinForms panel with a collapsible header on the left, an optional task list on the
 * right, selectable border lines and an optional animated height change. Many properties forward
 * to the header child, and the task list child holds one TaskItem per added Task, kept in step
 * through the Task Changed event. UpdatePanel is the central layout pass: it derives the minimum
 * size from the header, the list and the border flags, then positions both children, and it runs
 * after nearly every change. Collapse and expand are driven by the header's Collapsed and Expanded
 * events, which lead to InternalCollapse or InternalExpand; these either resize at once or let a
 * timer shrink or grow Height in steps. Nested CollapsiblePanel children are tracked by height, so
 * the parent widens, grows or shrinks and moves the children below them when they resize.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;




namespace DalroTo
{
    namespace Common
    {
        namespace UIComponents
        {
            #region CollapsiblePanel

            /// <summary>
            /// Both internal children are looked up by name on every access, so the header and the
            /// task list must keep the names PanelName and TaskListName, and their Tag must stay a
            /// bool, or the casts in the properties and in UpdatePanel fail.
            /// </summary>
            public class CollapsiblePanel : Panel
            {

                #region events

                public delegate void PanelCollapsedEventHandler(CollapsiblePanel sender);
                /// <summary>
                /// Raised once the panel has reached its collapsed height, either directly in
                /// InternalCollapse or on the final animation tick.
                /// </summary>
                public event PanelCollapsedEventHandler Collapsed;

                public delegate void PanelExpandedEventHandler(CollapsiblePanel sender);
                /// <summary>
                /// Raised once the panel has reached expandedHeight and its children are enabled
                /// again, either directly or on the final animation tick.
                /// </summary>
                public event PanelExpandedEventHandler Expanded;

                public delegate void PanelTaskClickedEventHandler(CollapsiblePanel sender, Task task);
                /// <summary>
                /// Raised with the Task whose TaskItem was clicked, looked up through the item's
                /// Tag.
                /// </summary>
                public event PanelTaskClickedEventHandler TaskClicked;

                public delegate void PanelHelpClickedEventHandler(CollapsiblePanel sender);
                /// <summary>
                /// Forwards the header's HelpClicked event with this panel as sender.
                /// </summary>
                public event PanelHelpClickedEventHandler HelpClicked;

                public delegate void PanelItemsSizeChangedEventHandler(CollapsiblePanel sender);
                /// <summary>
                /// Raised after the header or the task list resized and the layout was recomputed.
                /// </summary>
                public event PanelItemsSizeChangedEventHandler ItemsSizeChanged;

                #endregion

                #region enums

                /// <summary>
                /// Border styles of CollapsiblePanel
                /// </summary>
                [Flags]
                public enum PanelBorderStyle : uint
                {
                    /// <summary>
                    /// no border of whole panel will be visible, taskbox border shows border of taskbox
                    /// </summary>
                    TaskBorder = 0x04,
                    /// <summary>
                    /// border of whole panel is visible
                    /// </summary>
                    FrameBorder = 0x02,
                    /// <summary>
                    /// only the head of the panel shows a border
                    /// </summary>
                    HeadBorder = 0x01,
                    /// <summary>
                    /// no border
                    /// </summary>
                    NoBorder = 0x00
                }


                #endregion

                #region public members

                /// <summary>
                /// Nested class for panel tasks
                /// </summary>
                public class Task
                {
                    #region events

                    public delegate void TaskChangedEventHandler(Task sender);
                    /// <summary>
                    /// Raised by the TaskImage, TaskText and Enabled setters but not by the Tag
                    /// setter; the panel subscribes in AddTask and copies the new values into the
                    /// matching TaskItem.
                    /// </summary>
                    public event TaskChangedEventHandler Changed;

                    #endregion

                    #region members

                    protected Image image;
                    protected string text;
                    protected object tag;
                    protected bool enabled;

                    #endregion

                    #region constructors and destructors

                    /// <summary>
                    /// Every new task starts enabled.
                    /// </summary>
                    public Task(Image image, string text, object tag)
                    {
                        this.image = image;
                        this.text = text;
                        this.tag = tag;
                        enabled = true;
                    }

                    /// <summary>
                    /// tag is left null by this overload.
                    /// </summary>
                    public Task(Image image, string text)
                    {
                        this.image = image;
                        this.text = text;
                        enabled = true;
                    }

                    #endregion

                    #region properties

                    public Image TaskImage
                    {
                        get
                        {
                            return image;
                        }

                        set
                        {
                            image = value;

                            if(Changed != null)
                            {
                                Changed(this);
                            }
                        }
                    }

                    public string TaskText
                    {
                        get
                        {
                            return text;
                        }

                        set
                        {
                            text = value;

                            if(Changed != null)
                            {
                                Changed(this);
                            }
                        }
                    }

                    public bool Enabled
                    {
                        get
                        {
                            return enabled;
                        }

                        set
                        {
                            enabled = value;

                            if(Changed != null)
                            {
                                Changed(this);
                            }
                        }
                    }

                    public object Tag
                    {
                        get
                        {
                            return tag;
                        }
                        set
                        {
                            tag = value;
                        }
                    }

                    #endregion
                }

                #endregion

                #region properties

                /// <summary>
                /// The getter reports the base value, but any assignment forces AutoSize to false,
                /// because the panel sets its own MinimumSize and Height in UpdatePanel and in the
                /// collapse animation.
                /// </summary>
                public override bool AutoSize
                {
                    get
                    {
                        return base.AutoSize;
                    }
                    set
                    {
                        base.AutoSize = false;
                    }

                }

                /// <summary>
                /// panel header is visible (title showing)
                /// </summary>
                [DefaultValue(true)]
                public bool ShowPanelHeader
                {
                    get
                    {
                        // The header's Tag holds the requested visibility as a bool, set to true
                        // in InitializeComponent; Visible is not read because a WinForms control
                        // reports false while any parent is hidden.
                        return (bool)((CollapsiblePanelHeader)Controls[PanelName]).Tag;
                    }
                    set
                    {
                        CollapsiblePanelHeader panelHeader = (CollapsiblePanelHeader)Controls[PanelName];
                        // Tag is written before Visible so that layout code reading the flag sees
                        // the new state; it must stay a bool because PanelHeaderHeight unboxes it.
                        panelHeader.Tag = value;
                        panelHeader.Visible = value;
                    }
                }

                /// <summary>
                /// is the header gradient enabled
                /// </summary>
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
                /// are arrow-glyphs for open and close visible
                /// </summary>
                [DefaultValue(true)]
                public bool ShowStateGlyph
                {
                    get
                    {
                        return ((CollapsiblePanelHeader)Controls[PanelName]).ShowStateGlyph;
                    }
                    set
                    {
                        ((CollapsiblePanelHeader)Controls[PanelName]).ShowStateGlyph = value;
                        // Glyphs and captions can change the header's minimum size, so layout runs
                        // again; the image setters of this class do not call UpdatePanel.
                        UpdatePanel();
                    }
                }

                /// <summary>
                /// is additional glyph image visible
                /// </summary>
                [DefaultValue(false)]
                public bool ShowAdditionalGlyph
                {
                    get
                    {
                        return ((CollapsiblePanelHeader)Controls[PanelName]).ShowAdditionalGlyph;
                    }
                    set
                    {
                        ((CollapsiblePanelHeader)Controls[PanelName]).ShowAdditionalGlyph = value;
                        UpdatePanel();
                    }
                }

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

                [DefaultValue("BoldCaptionText")]
                public string BoldText
                {
                    get
                    {
                        return ((CollapsiblePanelHeader)Controls[PanelName]).BoldText;
                    }
                    set
                    {
                        ((CollapsiblePanelHeader)Controls[PanelName]).BoldText = value;
                        UpdatePanel();
                    }
                }

                [DefaultValue("NormalCaptionText")]
                public string NormalText
                {
                    get
                    {
                        return ((CollapsiblePanelHeader)Controls[PanelName]).NormalText;
                    }
                    set
                    {
                        ((CollapsiblePanelHeader)Controls[PanelName]).NormalText = value;
                        UpdatePanel();
                    }
                }

                [DefaultValue(true)]
                public bool ShowHelpGlyph
                {
                    get
                    {
                        return ((CollapsiblePanelHeader)Controls[PanelName]).ShowHelpGlyph;
                    }
                    set
                    {
                        ((CollapsiblePanelHeader)Controls[PanelName]).ShowHelpGlyph = value;
                        UpdatePanel();
                    }
                }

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

                [DefaultValue("HelpText")]
                public string HelpText
                {
                    get
                    {
                        return ((CollapsiblePanelHeader)Controls[PanelName]).HelpText;
                    }
                    set
                    {
                        ((CollapsiblePanelHeader)Controls[PanelName]).HelpText = value;
                        UpdatePanel();
                    }
                }

                [DefaultValue(true)]
                public bool CollapseEnabled
                {
                    get
                    {
                        return ((CollapsiblePanelHeader)Controls[PanelName]).CollapseEnabled;
                    }
                    set
                    {
                        ((CollapsiblePanelHeader)Controls[PanelName]).CollapseEnabled = value;
                        UpdatePanel();
                    }
                }


                /// <summary>
                /// animations are turned on/off
                /// </summary>
                [DefaultValue(true)]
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
                /// delay between animation steps in milliseconds
                /// </summary>
                [DefaultValue(30)]
                public uint AnimationDelay
                {
                    get
                    {
                        // Timer.Interval is an int; InitializeComponent sets it to 30 ms, matching
                        // the DefaultValue attribute.
                        return (uint)animationTimer.Interval;
                    }
                    set
                    {
                        // The Timer rejects intervals below 1, so 0 throws. With 50 pixels per
                        // tick, shrinking from 226 to 26 takes four resizing ticks plus one final
                        // tick, about 150 ms at 30 ms.
                        animationTimer.Interval = (int)value;
                    }
                }

                /// <summary>
                /// border of the panel
                /// </summary>
                [DefaultValue(PanelBorderStyle.TaskBorder | PanelBorderStyle.FrameBorder)]
                public PanelBorderStyle PanelBorder
                {
                    get
                    {
                        return borderStyle;
                    }
                    set
                    {
                        // Border flags change both the minimum size and the child positions;
                        // UpdatePanel also invalidates so the new lines are drawn.
                        borderStyle = value;
                        UpdatePanel();
                    }
                }

                /// <summary>
                /// readonly flag is panel totally collapsed (only header visible)
                /// </summary>
                public bool IsCollapsed
                {
                    get
                    {
                        // The collapsed state is kept only in the header; the panel stores no flag
                        // of its own.
                        return ((CollapsiblePanelHeader)Controls[PanelName]).IsCollapsed;
                    }
                }


                /// <summary>
                /// readonly flag height of panel header including border
                /// </summary>
                public int PanelHeaderHeight
                {
                    get
                    {
                        Control panelHeader = Controls[PanelName];

                        // A hidden header, by its Tag flag, counts as 0 height.
                        if((bool)panelHeader.Tag == false)
                        {
                            return 0;
                        }

                        // Includes the top border offset: with FrameBorder or HeadBorder the
                        // header sits at Top 1, so a 24 pixel header gives 25.
                        return panelHeader.Top + panelHeader.Height;
                    }
                }

                /// <summary>
                /// readonly flag width of task list including panel border - if task list is invisible width is 0
                /// </summary>
                public int TaskListWidth
                {
                    get
                    {
                        Control list = Controls[TaskListName];

                        // Reports 0 while the list flag is false, even if the list still has a
                        // width.
                        if((bool)list.Tag == false)
                        {
                            return 0;
                        }

                        // Measured from the list's left edge to the panel's right edge, so the
                        // right frame line is included: width 300 with the list at X 199 gives
                        // 101.
                        return this.Width - list.Left;
                    }
                }

                /// <summary>
                /// readonly flag height of task list minus panel header height - if task list is invisible height is 0
                /// </summary>
                public int TaskListHeight
                {
                    get
                    {
                        Control panelHeader = Controls[PanelName];
                        Control list = Controls[TaskListName];

                        if((bool)list.Tag == false)
                        {
                            return 0;
                        }

                        // Subtracts the header height from the list height; gives 0 while the list
                        // flag is false.
                        return list.Height - panelHeader.Height;
                    }
                }

                /// <summary>
                /// custom minimum width of task list by user
                /// </summary>
                public int CustomTaskListWidth
                {
                    get
                    {
                        TaskItemList list = (TaskItemList)Controls[TaskListName];

                        // Only when no control named TaskListName is in Controls; then 0 is
                        // reported.
                        if(list == null)
                        {
                            return 0;
                        }

                        return list.CustomMinimumWidth;
                    }
                    set
                    {
                        CollapsiblePanelHeader panelHeader = (CollapsiblePanelHeader)Controls[PanelName];
                        TaskItemList list = (TaskItemList)Controls[TaskListName];

                        if(list != null && panelHeader != null)
                        {
                            // Resize handlers are detached first so that resizing the list or
                            // header during UpdatePanel does not re-enter UpdatePanel through
                            // OnInternalControlResized or raise ItemsSizeChanged for this change.
                            panelHeader.Resize -= new EventHandler(OnInternalControlResized);
                            list.Resize -= new EventHandler(OnInternalControlResized);

                            list.CustomMinimumWidth = value;
                            UpdatePanel();

                            // Reattached after the layout pass; each must be added back exactly
                            // once, or later resizes would be missed or handled twice.
                            panelHeader.Resize += new EventHandler(OnInternalControlResized);
                            list.Resize += new EventHandler(OnInternalControlResized);
                        }
                    }
                }


                #endregion

                #region constructors and destructors

                public CollapsiblePanel()
                {
                    // success stays false if any step throws, so the finally block disposes the
                    // half-built control and the exception still propagates.
                    bool success = false;
                    try
                    {
                        // Fields are set before InitializeComponent because it ends with
                        // UpdatePanel, which reads borderStyle, and OnPaint needs borderPen.
                        showAnimation = true;
                        borderStyle = PanelBorderStyle.TaskBorder | PanelBorderStyle.FrameBorder;
                        borderPen = new Pen(SystemColors.WindowFrame);
                        expandedHeight = 0;
                        // Must exist before any nested CollapsiblePanel is added, since
                        // OnControlAdded writes to it.
                        subPanelHeights = new Dictionary<CollapsiblePanel, int>();

                        InitializeComponent();
                        success = true;
                    }
                    finally
                    {
                        if(!success)
                        {
                            Dispose(true);
                        }
                    }
                }


                #endregion

                #region public functions

                /// <summary>
                /// Add task to panel
                /// </summary>
                /// <param name="task"></param>
                public void AddTask(Task task)
                {
                    // A null task is ignored without error.
                    if(task == null)
                    {
                        return;
                    }

                    TaskItemList list = (TaskItemList)Controls[TaskListName];

                    // Each Task gets its own TaskItem copying image, text and enabled state;
                    // adding the same Task twice creates two items and subscribes Task_Changed
                    // twice.
                    TaskItem taskItem = new TaskItem();
                    taskItem.TaskImage = task.TaskImage;
                    taskItem.TaskText = task.TaskText;
                    taskItem.Enabled = task.Enabled;
                    // Tag links the item back to its Task; RemoveTask, RemoveAllTasks,
                    // Task_Changed and TaskItem_Clicked all go through this reference.
                    taskItem.Tag = task;
                    taskItem.TaskClicked += new TaskItem.TaskItemClickedEventHandler(this.TaskItem_Clicked);

                    // The panel listens to the Task so later property changes reach the copied
                    // TaskItem.
                    task.Changed += new Task.TaskChangedEventHandler(this.Task_Changed);

                    list.AddTaskItem(taskItem);

                    // Marks the list as shown; UpdatePanel, OnPaint and the size properties test
                    // this bool flag, not Visible.
                    list.Tag = true;
                    list.Visible = true;

                    // A new item changes the list's minimum and preferred size, so minimum size
                    // and positions are recalculated.
                    UpdatePanel();
                }

                /// <summary>
                /// remove task from panel
                /// </summary>
                /// <param name="task"></param>
                public void RemoveTask(Task task)
                {
                    if(task != null)
                    {
                        TaskItemList list = (TaskItemList)Controls[TaskListName];

                        // Only the first item whose Tag is this task is removed; a task that was
                        // never added leaves the list unchanged but layout still runs.
                        foreach(TaskItem taskItem in list.Controls)
                        {
                            if(taskItem.Tag == task)
                            {
                                // Removing with a fresh delegate works because delegate equality
                                // compares target and method, so the handler added in AddTask is
                                // found.
                                task.Changed -= new Task.TaskChangedEventHandler(this.Task_Changed);
                                taskItem.TaskClicked -= new TaskItem.TaskItemClickedEventHandler(this.TaskItem_Clicked);

                                list.RemoveTaskItem(taskItem);

                                // Breaking right after RemoveTaskItem keeps the loop from
                                // continuing over the changed Controls collection.
                                break;
                            }
                        }

                        // When the last item goes, the list flag and visibility are cleared so the
                        // header takes the whole width again.
                        if(list.Controls.Count == 0)
                        {
                            list.Tag = false;
                            list.Visible = false;
                        }

                        UpdatePanel();
                    }
                }

                /// <summary>
                /// remove all tasks belonging to the panel
                /// </summary>
                public void RemoveAllTasks()
                {
                    TaskItemList list = (TaskItemList)Controls[TaskListName];

                    // Handlers are unhooked before the items are cleared so removed tasks no
                    // longer call back into this panel; each item's Tag is cast to Task, so every
                    // item must come from AddTask.
                    foreach(TaskItem taskItem in list.Controls)
                    {
                        ((Task)taskItem.Tag).Changed -= new Task.TaskChangedEventHandler(this.Task_Changed);
                        taskItem.TaskClicked -= new TaskItem.TaskItemClickedEventHandler(this.TaskItem_Clicked);
                    }

                    // The list is hidden afterwards, so the next AddTask has to show it again.
                    list.RemoveAllTaskItems();
                    list.Tag = false;
                    list.Visible = false;

                    UpdatePanel();
                }

                /// <summary>
                /// collapse the header
                /// </summary>
                public void Collapse()
                {
                    ((CollapsiblePanelHeader)Controls[PanelName]).Collapse();
                }

                /// <summary>
                /// expand the header
                /// </summary>
                public void Expand()
                {
                    ((CollapsiblePanelHeader)Controls[PanelName]).Expand();
                }

                #endregion

                #region protected functions

                /// <summary>
                /// starts the expand procedure
                /// </summary>
                protected void InternalExpand()
                {
                    // With animation on, only the timer's action is set here; resizing,
                    // EnableControls, UpdatePanel and the Expanded event happen in
                    // AnimationTimer_Tick once expandedHeight is reached.
                    if(showAnimation == true)
                    {
                        animationTimer.Tag = TimerAction.ActionExpand;
                        animationTimer.Enabled = true;
                    }
                    else
                    {
                        // expandedHeight is the height OnResize recorded while expanded, possibly
                        // raised by UpdatePanel or by nested panel growth.
                        Height = expandedHeight;
                        // Restores the minimum saved by InternalCollapse, which had lowered it to
                        // the header height.
                        MinimumSize = expandedMinSize;

                        // Children are enabled before layout and before Expanded is raised, so
                        // handlers of the event find them usable.
                        EnableControls(true);
                        UpdatePanel();

                        // raise event
                        if(Expanded != null)
                        {
                            Expanded(this);
                        }
                    }
                }

                /// <summary>
                /// starts the collapse procedure
                /// </summary>
                protected void InternalCollapse()
                {
                    CollapsiblePanelHeader panelHeader = (CollapsiblePanelHeader)Controls[PanelName];

                    // Children are disabled at once, even when the animation runs, so they cannot
                    // take clicks while the panel shrinks.
                    EnableControls(false);

                    // Saved so a later non-animated InternalExpand can restore the expanded
                    // minimum.
                    expandedMinSize = MinimumSize;

                    Size collapsedMinSize = expandedMinSize;
                    // The collapsed minimum keeps the expanded width and lowers only the height to
                    // the header's minimum plus border lines: a 24 pixel header gives 26 with
                    // FrameBorder, 25 with HeadBorder only, 24 otherwise.
                    collapsedMinSize.Height = panelHeader.MinimumSize.Height;

                    if((borderStyle & PanelBorderStyle.FrameBorder) == PanelBorderStyle.FrameBorder)
                    {
                        collapsedMinSize.Height += 2 * (int)BorderSize;
                    }
                    else if((borderStyle & PanelBorderStyle.HeadBorder) == PanelBorderStyle.HeadBorder)
                    {
                        collapsedMinSize.Height += (int)BorderSize;
                    }

                    // Lowered before shrinking, because Height cannot be set below MinimumSize.
                    MinimumSize = collapsedMinSize;

                    if(showAnimation == true)
                    {
                        animationTimer.Tag = TimerAction.ActionCollapse;
                        animationTimer.Enabled = true;
                    }
                    else
                    {
                        // Uses the header's minimum height, whereas the animated path stops at the
                        // header's actual Height plus borders.
                        Height = collapsedMinSize.Height;

                        UpdatePanel();

                        // raise event
                        if(Collapsed != null)
                        {
                            Collapsed(this);
                        }
                    }
                }


                /// <summary>
                /// initializes all components and controls
                /// </summary>
                protected void InitializeComponent()
                {
                    CollapsiblePanelHeader panelHeader = new CollapsiblePanelHeader();
                    TaskItemList taskList = new TaskItemList();

                    animationTimer = new Timer();

                    // suspend layout
                    this.SuspendLayout();

                    // 
                    // CollapsiblePanel
                    // 
                    this.Controls.Add(panelHeader);
                    this.Controls.Add(taskList);

                    // 
                    // animationTimer
                    // 
                    animationTimer.Enabled = false;
                    animationTimer.Interval = 30;
                    animationTimer.Tick += new System.EventHandler(this.AnimationTimer_Tick);

                    // 
                    // panelHeader
                    // 
                    panelHeader.Name = PanelName;
                    panelHeader.TabStop = true;
                    panelHeader.TabIndex = 0;
                    panelHeader.Visible = true;
                    panelHeader.Tag = true;
                    panelHeader.Collapsed += new CollapsiblePanelHeader.PanelCollapsedEventHandler(this.PanelHeader_Collapsed);
                    panelHeader.Expanded += new CollapsiblePanelHeader.PanelExpandedEventHandler(this.PanelHeader_Expanded);
                    panelHeader.HelpClicked += new CollapsiblePanelHeader.PanelHelpClickedEventHandler(this.PanelHeader_HelpClicked);
                    panelHeader.Resize += new EventHandler(this.OnInternalControlResized);

                    //
                    // taskList
                    //
                    taskList.Name = TaskListName;
                    taskList.TabStop = true;
                    taskList.TabIndex = 1;
                    taskList.Visible = false;
                    taskList.Tag = false;
                    taskList.Resize += new EventHandler(this.OnInternalControlResized);



                    // 
                    // CollapsiblePanel
                    // 
                    this.DoubleBuffered = true;
                    this.BackColor = Color.Transparent;

                    // resume layout
                    this.ResumeLayout(false);

                    UpdatePanel();
                }

                /// <summary>
                /// enables/disables all child controls of the panel
                /// </summary>
                /// <param name="enable"></param>
                protected void EnableControls(bool enable)
                {
                    // The task list itself stays enabled; its items are switched through
                    // SubTasksEnabled.
                    TaskItemList taskList = (TaskItemList)Controls[TaskListName];
                    if(taskList != null)
                    {
                        taskList.SubTasksEnabled = enable;
                    }

                    foreach(Control ctrl in this.Controls)
                    {
                        // Every other child, such as user controls and nested panels, is switched
                        // directly; the header is skipped and stays usable while the panel is
                        // collapsed.
                        if(string.Compare(ctrl.Name, PanelName) != 0 && string.Compare(ctrl.Name, TaskListName) != 0)
                        {
                            ctrl.Enabled = enable;
                        }
                    }
                }

                /// <summary>
                /// update panel after tasks, border or controls changed
                /// </summary>
                protected void UpdatePanel()
                {
                    CollapsiblePanelHeader panelHeader = (CollapsiblePanelHeader)Controls[PanelName];
                    TaskItemList taskList = (TaskItemList)Controls[TaskListName];

                    // Layout is skipped while either internal child is missing from Controls.
                    if(taskList != null && panelHeader != null)
                    {
                        // Each task row gets at least the header's minimum height.
                        taskList.MinimumTaskHeight = (uint)panelHeader.MinimumSize.Height;

                        Size minSize = new Size(0, 0);

                        // minimum size needed for textbox, picturebox & panelheader
                        // this is needed to prevent the panel from drawing into it's controls
                        Size controlsMinSize = minSize;

                        // calculate minsize of panel
                        if((bool)taskList.Tag == false)
                        {
                            // Without tasks only the header's minimum size counts.
                            controlsMinSize = panelHeader.MinimumSize;
                        }
                        else
                        {
                            // With tasks the list sits beside the header, so widths add: 100 for
                            // the header plus 80 for the list gives 180.
                            controlsMinSize.Width = taskList.MinimumSize.Width + panelHeader.MinimumSize.Width;
                            // The taller of the two minimum heights wins, e.g. max(24, 20) = 24,
                            // before border lines are added.
                            controlsMinSize.Height = Math.Max(panelHeader.MinimumSize.Height, taskList.MinimumSize.Height);
                        }

                        // CollapsiblePanel width + border & border divider
                        if((borderStyle & PanelBorderStyle.FrameBorder) == PanelBorderStyle.FrameBorder)
                        {
                            // frame border + height of divider if tasks visible + height of divider if taskbox header visible
                            controlsMinSize.Height += (2 * (int)(BorderSize));
                        }
                        // CollapsiblePanel width + border
                        else if((borderStyle & PanelBorderStyle.HeadBorder) == PanelBorderStyle.HeadBorder)
                        {
                            // divider + height of divider
                            controlsMinSize.Height += (int)BorderSize;
                        }

                        // CollapsiblePanel width + border & border divider
                        if((borderStyle & PanelBorderStyle.FrameBorder) == PanelBorderStyle.FrameBorder)
                        {
                            // A frame adds a left and right line, and a visible task list with
                            // TaskBorder one more divider pixel: 180 + 2 + 1 = 183.
                            controlsMinSize.Width += (2 * (int)BorderSize);

                            if((borderStyle & PanelBorderStyle.TaskBorder) == PanelBorderStyle.TaskBorder && (bool)taskList.Tag == true)
                            {
                                controlsMinSize.Width += (int)BorderSize;
                            }
                        }
                        // CollapsiblePanel width + border
                        else if((borderStyle & PanelBorderStyle.TaskBorder) == PanelBorderStyle.TaskBorder && (bool)taskList.Tag == true)
                        {
                            // Without a frame, TaskBorder draws its own rectangle around the list,
                            // adding two pixels.
                            controlsMinSize.Width += (2 * (int)BorderSize);
                        }

                        // Only while expanded are the list height and the user minimum added;
                        // collapsed, the minimum stays at header plus borders.
                        if(IsCollapsed == false)
                        {
                            if((bool)taskList.Tag == true)
                            {
                                // Adds the list's preferred height plus a 5 pixel bottom margin,
                                // e.g. 26 + 60 + 5 = 91.
                                controlsMinSize.Height += (int)taskList.PreferredHeight + (int)ListBottomOffset;
                            }

                            // check if control sizes are smaller than the new user defined minimal size
                            if(MinimumSize.Width > controlsMinSize.Width)
                            {
                                // A larger existing MinimumSize wins in each dimension, so while
                                // expanded UpdatePanel never lowers MinimumSize.
                                controlsMinSize.Width = MinimumSize.Width;
                            }

                            if(MinimumSize.Height > controlsMinSize.Height)
                            {
                                controlsMinSize.Height = MinimumSize.Height;
                            }

                            // Remembered so InternalExpand can restore it after a non-animated
                            // collapse.
                            expandedMinSize = controlsMinSize;
                            // expandedHeight is only raised here, so the next expand never opens
                            // below the minimum height.
                            if(expandedHeight < controlsMinSize.Height)
                            {
                                expandedHeight = controlsMinSize.Height;
                            }

                        }

                        // set min size of panel
                        MinimumSize = controlsMinSize;

                        Size dock = new Size(0, 0);

                        Point panelloc = new Point(0, 0);
                        Point taskloc = new Point(0, 0);

                        // min height needed for both, icon and textboxes
                        dock.Height = panelHeader.MinimumSize.Height;

                        // When the task list needs more height than the header, the header is
                        // stretched to match through PreferredHeight; 0 leaves the header at its
                        // own height.
                        if((bool)taskList.Tag == true && taskList.MinimumSize.Height > dock.Height)
                        {
                            panelHeader.PreferredHeight = (uint)taskList.MinimumSize.Height;
                            dock.Height = taskList.MinimumSize.Height;
                        }
                        else
                        {
                            panelHeader.PreferredHeight = 0;
                        }

                        // position of panelHeader (left & top) accounting the border of the panel - right and bottom is accounted by the bounds of the panel
                        if((uint)borderStyle == (uint)PanelBorderStyle.NoBorder || borderStyle == PanelBorderStyle.TaskBorder)
                        {
                            // width size of the panelHeader, accounting the border - left is accounted by border, right is accounted by mininized size of task head
                            dock.Width = this.Width;
                            // This branch covers only NoBorder and TaskBorder alone; the header
                            // stays at (0,0) and fills the width left of the list.
                            dock.Width = dock.Width - (((bool)taskList.Tag) ? taskList.Width : 0);
                            // Two pixels are reserved for the task rectangle drawn around the list
                            // when no frame exists.
                            if((bool)taskList.Tag == true && (borderStyle & PanelBorderStyle.TaskBorder) == PanelBorderStyle.TaskBorder)
                            {
                                dock.Width -= (int)(BorderSize * 2);
                            }
                        }
                        else if((borderStyle & PanelBorderStyle.FrameBorder) == PanelBorderStyle.FrameBorder)
                        {
                            // Inside a frame the header is moved one pixel away from the left and
                            // top lines.
                            panelloc.X += (int)BorderSize;
                            panelloc.Y += (int)BorderSize;

                            // width size of the panelHeader, accounting the border - left is accounted by border, right is accounted by border and task border
                            dock.Width = this.Width - (int)(BorderSize * 2);
                            // Width 300 with a 100 pixel list gives 300 - 2 - 100 = 198 here.
                            dock.Width = dock.Width - (((bool)taskList.Tag) ? taskList.Width : 0);
                            // One more pixel for the divider before the list, giving 197 in the
                            // example.
                            if((bool)taskList.Tag == true && (borderStyle & PanelBorderStyle.TaskBorder) == PanelBorderStyle.TaskBorder)
                            {
                                dock.Width -= (int)(BorderSize);
                            }
                        }
                        else if((borderStyle & PanelBorderStyle.HeadBorder) == PanelBorderStyle.HeadBorder)
                        {
                            // A head border only moves the header down below the top line; the
                            // width is computed as in the borderless case.
                            panelloc.Y += (int)BorderSize;

                            // width size of the panelHeader, accounting the border - left is accounted by border, right is accounted by mininized size of task head
                            dock.Width = this.Width;
                            dock.Width = dock.Width - (((bool)taskList.Tag) ? taskList.Width : 0);
                            if((bool)taskList.Tag == true && (borderStyle & PanelBorderStyle.TaskBorder) == PanelBorderStyle.TaskBorder)
                            {
                                dock.Width -= (int)(BorderSize * 2);
                            }
                        }

                        // Setting Size can fire the header's Resize event, which calls
                        // OnInternalControlResized and so UpdatePanel again.
                        panelHeader.Location = panelloc;
                        panelHeader.Size = dock;

                        // position of taksList (left & top) accounting the border of the panel - right and bottom is accounted by the size of the list
                        taskloc.X = panelHeader.Width + panelloc.X;

                        // for task border
                        if((borderStyle & PanelBorderStyle.TaskBorder) == PanelBorderStyle.TaskBorder)
                        {
                            // The list starts after the header plus the divider pixel: 197 + 1 + 1
                            // = 199 in the framed example.
                            taskloc.X += (int)BorderSize;
                        }

                        // for frame or head border and shifting heigth of frame or head border
                        if((borderStyle & PanelBorderStyle.FrameBorder) == PanelBorderStyle.FrameBorder ||
                           (borderStyle & PanelBorderStyle.HeadBorder) == PanelBorderStyle.HeadBorder)
                        {
                            // A frame or head border moves the list one pixel down, below the top
                            // line.
                            taskloc.Y += (int)BorderSize;
                        }

                        // assign values
                        taskList.Location = taskloc;

                        // update drawing
                        Invalidate();
                    }
                }


                #endregion

                #region base class override functions

                /// <summary>
                /// add event handler to added controls
                /// </summary>
                /// <param name="e"></param>
                protected override void OnControlAdded(ControlEventArgs e)
                {
                    // Only exact CollapsiblePanel instances are tracked; a derived type fails this
                    // GetType comparison.
                    if(e.Control.GetType() == typeof(CollapsiblePanel))
                    {
                        // Dictionary.Add throws if the same panel is already a key; the height at
                        // insertion is the baseline OnControlResized compares against.
                        subPanelHeights.Add((CollapsiblePanel)e.Control, e.Control.Height);

                        // register to resize control of subpanel
                        e.Control.Resize += new EventHandler(this.OnControlResized);
                    }

                    base.OnControlAdded(e);
                }

                /// <summary>
                /// remove event handler from to removed controls
                /// </summary>
                /// <param name="e"></param>
                protected override void OnControlRemoved(ControlEventArgs e)
                {
                    if(e.Control.GetType() == typeof(CollapsiblePanel))
                    {
                        // Dropping the entry and handler stops a removed child from moving this
                        // panel's controls.
                        subPanelHeights.Remove((CollapsiblePanel)e.Control);

                        // remove resize event handler from subpanel
                        e.Control.Resize -= new EventHandler(this.OnControlResized);
                    }

                    base.OnControlRemoved(e);
                }

                /// <summary>
                /// control has resized - manually update the panel for recalculation/repositioning of internal controls
                /// </summary>
                /// <param name="e"></param>
                protected override void OnResize(EventArgs e)
                {
                    // The base call runs first so Resize handlers fire before the layout pass.
                    base.OnResize(e);

                    if(IsCollapsed == false)
                    {
                        if(animationTimer.Enabled == false)
                        {
                            // Heights set while expanded and not animating become the height to
                            // restore; animation steps are excluded so the expand target does not
                            // move mid-animation.
                            expandedHeight = Height;
                        }
                    }

                    // Keeps the restore height at or above the minimum height, also while
                    // collapsed.
                    if(expandedHeight < MinimumSize.Height)
                    {
                        expandedHeight = MinimumSize.Height;
                    }

                    // Every resize, including each animation step, repositions the children.
                    UpdatePanel();
                }

                /// <summary>
                /// draw border
                /// </summary>
                /// <param name="e"></param>
                protected override void OnPaint(PaintEventArgs e)
                {
                    // The pen is rebuilt when the system frame color no longer matches, and the
                    // old pen is disposed first.
                    if(borderPen.Color != SystemColors.WindowFrame)
                    {
                        borderPen.Dispose();
                        borderPen = new Pen(SystemColors.WindowFrame);
                    }

                    base.OnPaint(e);

                    if(borderStyle != PanelBorderStyle.NoBorder)
                    {
                        // Flags are drawn independently, so combined flags overlap; the head
                        // border is a single line across the top.
                        if((borderStyle & PanelBorderStyle.HeadBorder) == PanelBorderStyle.HeadBorder)
                        {
                            // head border is visible
                            e.Graphics.DrawLine(borderPen, 0, 0, Width - 1, 0);
                        }

                        // Width - 1 and Height - 1 keep the one pixel rectangle inside the client
                        // area.
                        if((borderStyle & PanelBorderStyle.FrameBorder) == PanelBorderStyle.FrameBorder)
                        {
                            // frame border is visible
                            e.Graphics.DrawRectangle(borderPen, 0, 0, Width - 1, Height - 1);
                        }

                        if((borderStyle & PanelBorderStyle.TaskBorder) == PanelBorderStyle.TaskBorder)
                        {
                            TaskItemList taskList = (TaskItemList)Controls[TaskListName];

                            if((bool)taskList.Tag == true)
                            {
                                // The rectangle starts one pixel left of the list, on the divider
                                // column, and its height is clipped to Height - 1 so it ends on
                                // the bottom edge.
                                e.Graphics.DrawRectangle(borderPen, taskList.Left - 1, 0, taskList.Width + 1, Math.Min(taskList.Height + 1, this.Height - 1));
                            }
                        }
                    }
                }

                #endregion

                #region event handler

                /// <summary>
                /// resize subcontrol - (nested collapsible panel can group another nested collapsible panel)
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="resizeArgs"></param>
                protected void OnControlResized(object sender, EventArgs resizeArgs)
                {
                    // Subscribed only for CollapsiblePanel children in OnControlAdded, so the cast
                    // holds.
                    CollapsiblePanel ctrl = (CollapsiblePanel)sender;

                    // resize panel if control right edge exceeds panel right edge
                    if((ctrl.Width + ctrl.Left) > Width)
                    {
                        // Widens this panel so the child's right edge plus one pixel fits; the
                        // width is never reduced here.
                        Width = ctrl.Width + ctrl.Left + 1;
                    }

                    // resize panel if control differs vertically in size
                    if(subPanelHeights.ContainsKey(ctrl))
                    {
                        int newControlHeight = ctrl.Height;
                        int oldControlHeight = subPanelHeights[ctrl];
                        // A child growing from 100 to 150 gives diff 50; shrinking gives a
                        // negative diff.
                        int diff = newControlHeight - oldControlHeight;

                        if(diff != 0)
                        {
                            // shift all controls below resized control vertically
                            foreach(Control oc in Controls)
                            {
                                // The resized panel itself is not moved.
                                if((Object)oc == (Object)sender)
                                {
                                    continue;
                                }

                                // Each other child whose Top is greater than the resized panel's
                                // Top moves by diff, so stacked children neither overlap nor leave
                                // a gap.
                                if(oc.Top > ctrl.Top)
                                {
                                    oc.Top += diff;
                                }
                            }

                            // The baseline is updated so the next resize is measured from the new
                            // height.
                            subPanelHeights[ctrl] = newControlHeight;
                            // The restore height follows the child even while collapsed, so a
                            // later expand opens to the matching size.
                            expandedHeight += diff;

                            // A collapsed panel keeps its header-only height; only an expanded one
                            // grows or shrinks by diff.
                            if(IsCollapsed == false)
                            {
                                Height += diff;
                                Invalidate();
                            }
                        }
                    }
                }

                /// <summary>
                /// update control
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="resizeArgs"></param>
                protected void OnInternalControlResized(object sender, EventArgs resizeArgs)
                {
                    // Header or list size changes alter the minimum size and the positions, so
                    // layout is redone before owners are told.
                    UpdatePanel();

                    // raise event
                    if(ItemsSizeChanged != null)
                    {
                        ItemsSizeChanged(this);
                    }
                }

                /// <summary>
                /// handler for collapsed event of CollapsiblePanelHeader
                /// </summary>
                /// <param name="sender"></param>
                protected void PanelHeader_Collapsed(object sender)
                {
                    // Wired in InitializeComponent to the header's Collapsed event.
                    InternalCollapse();
                }

                /// <summary>
                /// handler for expanded event of CollapsiblePanelHeader
                /// </summary>
                /// <param name="sender"></param>
                protected void PanelHeader_Expanded(object sender)
                {
                    // Wired in InitializeComponent to the header's Expanded event.
                    InternalExpand();
                }

                /// <summary>
                /// handler for help clicked event of CollapsiblePanelHeader
                /// </summary>
                /// <param name="sender"></param>
                protected void PanelHeader_HelpClicked(object sender)
                {
                    // raise event
                    if(HelpClicked != null)
                    {
                        HelpClicked(this);
                    }
                }

                /// <summary>
                /// item in task list clicked - bubble event to owner
                /// </summary>
                /// <param name="sender"></param>
                protected void TaskItem_Clicked(object sender)
                {
                    // Tag holds the Task set in AddTask; a null Tag means no event is raised.
                    Task task = (Task)((TaskItem)sender).Tag;

                    if(task != null)
                    {
                        if(TaskClicked != null)
                        {
                            TaskClicked(this, task);
                        }
                    }
                }

                /// <summary>
                /// timer event for collapsing/expanding animation
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                protected void AnimationTimer_Tick(object sender, EventArgs e)
                {
                    // The Tag set by InternalCollapse or InternalExpand selects the direction; it
                    // is unboxed on each tick.
                    switch((TimerAction)animationTimer.Tag)
                    {

                        case TimerAction.ActionCollapse:
                            {
                                CollapsiblePanelHeader panelHeader = (CollapsiblePanelHeader)Controls[PanelName];

                                // The target is the header's current height plus border lines,
                                // e.g. 24 + 2 = 26 with FrameBorder.
                                int collapsedHeight = panelHeader.Height;

                                if((borderStyle & PanelBorderStyle.FrameBorder) == PanelBorderStyle.FrameBorder)
                                {
                                    collapsedHeight += (2 * (int)BorderSize);
                                }
                                else if((borderStyle & PanelBorderStyle.HeadBorder) == PanelBorderStyle.HeadBorder)
                                {
                                    collapsedHeight += (int)BorderSize;
                                }

                                if(Height > collapsedHeight)
                                {
                                    // Shrinks by at most 50 pixels per tick: from 130 the heights
                                    // are 80, 30, then 26; the difference is positive in this
                                    // branch, so the uint cast cannot wrap.
                                    Height -= (int)Math.Min((uint)(Height - collapsedHeight), AnimationResizeStep);
                                }
                                else
                                {
                                    // The timer stops on the first tick that finds Height at or
                                    // below the target, one tick after the last resize.
                                    animationTimer.Enabled = false;

                                    UpdatePanel();

                                    // raise event
                                    if(Collapsed != null)
                                    {
                                        Collapsed(this);
                                    }
                                }
                            }
                            break;

                        case TimerAction.ActionExpand:
                            if(Height < expandedHeight)
                            {
                                // Grows by at most 50 pixels per tick toward expandedHeight: 26,
                                // 76, 126, then 130 for a target of 130.
                                Height += (int)Math.Min((uint)(expandedHeight - Height), AnimationResizeStep);
                            }
                            else
                            {
                                animationTimer.Enabled = false;

                                // Children are re-enabled only once the animation has finished.
                                EnableControls(true);
                                UpdatePanel();

                                // raise event
                                if(Expanded != null)
                                {
                                    Expanded(this);
                                }
                            }
                            break;
                    }
                }

                /// <summary>
                /// delegate function bubbling task changed events to panel 
                /// </summary>
                /// <param name="sender"></param>
                protected void Task_Changed(Task sender)
                {
                    // Finds the item whose Tag is the changed task and copies all three values,
                    // whichever one changed.
                    foreach(TaskItem taskItem in ((TaskItemList)Controls[TaskListName]).Controls)
                    {
                        if(taskItem.Tag == sender)
                        {
                            taskItem.TaskImage = sender.TaskImage;
                            taskItem.TaskText = sender.TaskText;
                            taskItem.Enabled = sender.Enabled;

                            // New text or image can change the item size, so layout runs again;
                            // the break stops after the first matching item.
                            UpdatePanel();

                            break;
                        }
                    }
                }

                #endregion

                #region internal members

                /// <summary>
                /// Stored in animationTimer.Tag to tell the tick handler which way to resize.
                /// </summary>
                protected enum TimerAction : uint
                {
                    ActionExpand = 0x02,
                    ActionCollapse = 0x01
                }

                /// <summary>
                /// Read by InternalCollapse and InternalExpand when they start; switching it
                /// mid-animation does not stop a running timer.
                /// </summary>
                protected bool showAnimation;
                /// <summary>
                /// A WinForms Timer, so ticks run on the UI thread and can set Height directly.
                /// </summary>
                protected Timer animationTimer;

                protected PanelBorderStyle borderStyle;
                /// <summary>
                /// Recreated in OnPaint when SystemColors.WindowFrame changes.
                /// </summary>
                protected Pen borderPen;

                /// <summary>
                /// Target height for expanding: recorded by OnResize while expanded, raised by
                /// UpdatePanel to the minimum, and shifted by nested panel resizes.
                /// </summary>
                protected int expandedHeight;

                // minsize of panel without calculation of task list
                protected Size expandedMinSize;

                /// <summary>
                /// saves heights for child panels (UpdatePanel & ResizeControl)
                /// </summary>
                protected Dictionary<CollapsiblePanel, int> subPanelHeights;

                /// <summary>
                /// Bottom margin in pixels added below the task list in the expanded minimum
                /// height.
                /// </summary>
                protected const uint ListBottomOffset = 5;
                /// <summary>
                /// Pixels added or removed per animation tick.
                /// </summary>
                protected const uint AnimationResizeStep = 50;
                /// <summary>
                /// Width of every border line and divider in pixels; each border calculation
                /// multiplies this value.
                /// </summary>
                protected const uint BorderSize = 1;

                /// <summary>
                /// Must match the Name given to the header in InitializeComponent, since every
                /// lookup goes through Controls by name.
                /// </summary>
                protected const string PanelName = "panelHeader";
                protected const string TaskListName = "taskList";

                #endregion
            }

            #endregion

        } // end namespace UIComponents
    } // end namespace Common
} // end namespace DalroTo
