// Stand-in for the Microsoft Office command bars (Microsoft.Office.Core), which are not available
// here: the host's command bars (menu bar, toolbars, context menus) with their controls, kept in
// lists. Controls are added, found (FindControl, through nested popups), enabled, hidden and
// deleted on this model, and Execute() runs a button's Click handlers. The enum values are the
// documented ones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.Office.Core
{
    public enum MsoControlType
    {
        msoControlButton = 1,
        msoControlPopup = 10
    }

    public enum MsoBarPosition
    {
        msoBarLeft = 0,
        msoBarTop = 1,
        msoBarRight = 2,
        msoBarBottom = 3,
        msoBarFloating = 4,
        msoBarPopup = 5,
        msoBarMenuBar = 6
    }

    [Flags]
    public enum MsoBarProtection
    {
        msoBarNoProtection = 0,
        msoBarNoCustomize = 1,
        msoBarNoResize = 2
    }

    public enum MsoAlertResponse
    {
        msoAlertResponseNo = 7
    }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public interface _CommandBars
    {
        CommandBar this[object Index] { get; }
    }

    /// <summary>
    /// The host's command bars. It starts with one bar, "Menu Bar", which is the active menu bar.
    /// </summary>
    public class CommandBars : _CommandBars, IEnumerable
    {
        private readonly List<CommandBar> bars = new List<CommandBar>();

        public CommandBars(object application)
        {
            Application = application;
            Add("Menu Bar", MsoBarPosition.msoBarTop, true);
        }

        internal object Application { get; private set; }

        public CommandBar ActiveMenuBar { get; private set; }

        /// <summary>The control whose Click handlers are running; null outside a click.</summary>
        public CommandBarControl ActionControl { get; internal set; }

        public int Count
        {
            get { return bars.Count; }
        }

        /// <summary>A bar by its 1-based position or by its name.</summary>
        public CommandBar this[object Index]
        {
            get
            {
                string name = Index as string;
                if (name == null)
                {
                    return bars[Convert.ToInt32(Index) - 1];
                }
                foreach (CommandBar bar in bars)
                {
                    if (bar.Name == name)
                    {
                        return bar;
                    }
                }
                throw new ArgumentException("No command bar named " + name);
            }
        }

        /// <summary>Adds a bar at the end; with MenuBar true it becomes the active menu bar.</summary>
        public CommandBar Add(object Name = null, object Position = null, object MenuBar = null, object Temporary = null)
        {
            CommandBar bar = new CommandBar(this, Given(Name) ? (string) Name : "Custom " + (bars.Count + 1));
            if (Given(Position))
            {
                bar.Position = (MsoBarPosition) Position;
            }
            bars.Add(bar);
            if (Given(MenuBar) && (bool) MenuBar)
            {
                ActiveMenuBar = bar;
                bar.Visible = true;
            }
            return bar;
        }

        public IEnumerator GetEnumerator()
        {
            return bars.GetEnumerator();
        }

        /// <summary>True when an optional argument was passed (not null or Missing).</summary>
        internal static bool Given(object arg)
        {
            return arg != null && !(arg is System.Reflection.Missing);
        }
    }

    public class CommandBar
    {
        internal CommandBar(CommandBars parent, string name)
        {
            Parent = parent;
            Name = name;
            Controls = new CommandBarControls(this);
            Position = MsoBarPosition.msoBarFloating;
        }

        internal CommandBars Parent { get; private set; }

        public string Name { get; internal set; }

        /// <summary>The host's id for one of its own bars; 0 for a bar added by Add.</summary>
        public int Id { get; internal set; }

        public MsoBarPosition Position { get; internal set; }

        public MsoBarProtection Protection { get; set; }

        /// <summary>Whether the host shows the bar; a bar added by Add starts hidden, a menu bar shown.</summary>
        public bool Visible { get; set; }

        public CommandBarControls Controls { get; private set; }

        /// <summary>
        /// The first control that matches every given criterion (type, id, tag; only visible ones
        /// when Visible is true), searching nested popups too when Recursive is true; else null.
        /// </summary>
        public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null, object Recursive = null)
        {
            bool onlyVisible = CommandBars.Given(Visible) && (bool) Visible;
            bool recursive = CommandBars.Given(Recursive) && (bool) Recursive;
            foreach (CommandBarControl control in Controls)
            {
                if ((!CommandBars.Given(Type) || (MsoControlType) Type == control.Type)
                    && (!CommandBars.Given(Id) || Convert.ToInt32(Id) == control.Id)
                    && (!CommandBars.Given(Tag) || (string) Tag == control.Tag)
                    && (!onlyVisible || control.Visible))
                {
                    return control;
                }
                CommandBarPopup popup = control as CommandBarPopup;
                if (recursive && popup != null)
                {
                    CommandBarControl found = popup.CommandBar.FindControl(Type, Id, Tag, Visible, Recursive);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>Back to the bar's own content: controls added without an id are removed.</summary>
        public void Reset()
        {
            for (int i = Controls.Count; i >= 1; i--)
            {
                CommandBarControl control = Controls[i];
                if (control.Id == 0)
                {
                    control.Delete();
                }
                else
                {
                    control.Reset();
                }
            }
        }
    }

    /// <summary>The controls of one bar, numbered from 1.</summary>
    public class CommandBarControls : IEnumerable
    {
        private readonly List<CommandBarControl> controls = new List<CommandBarControl>();

        internal CommandBarControls(CommandBar parent)
        {
            Parent = parent;
        }

        internal CommandBar Parent { get; private set; }

        public int Count
        {
            get { return controls.Count; }
        }

        public CommandBarControl this[int Index]
        {
            get { return controls[Index - 1]; }
        }

        /// <summary>
        /// Adds a button (or a popup for msoControlPopup) before the 1-based position Before, or
        /// at the end when Before is not given or lies past the last control. An Id stands for one
        /// of the host's own commands; a control added without one has Id 0.
        /// </summary>
        public CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
        {
            CommandBarControl control;
            if (CommandBars.Given(Type) && (MsoControlType) Type == MsoControlType.msoControlPopup)
            {
                control = new CommandBarPopup(Parent.Parent);
            }
            else
            {
                control = new CommandBarButton();
            }
            control.Id = CommandBars.Given(Id) ? Convert.ToInt32(Id) : 0;
            control.Parent = Parent;
            int before = CommandBars.Given(Before) ? Convert.ToInt32(Before) : 0;
            if (before >= 1 && before <= controls.Count)
            {
                controls.Insert(before - 1, control);
            }
            else
            {
                controls.Add(control);
            }
            return control;
        }

        internal void Remove(CommandBarControl control)
        {
            controls.Remove(control);
        }

        internal int IndexOf(CommandBarControl control)
        {
            return controls.IndexOf(control) + 1;
        }

        public IEnumerator GetEnumerator()
        {
            return controls.GetEnumerator();
        }
    }

    public abstract class CommandBarControl
    {
        protected CommandBarControl()
        {
            Enabled = true;
            Visible = true;
        }

        /// <summary>The bar that holds the control; null once it is deleted.</summary>
        internal CommandBar Parent { get; set; }

        public abstract MsoControlType Type { get; }

        public int Id { get; internal set; }

        public string Caption { get; set; }

        public string Tag { get; set; }

        public bool Enabled { get; set; }

        public bool Visible { get; set; }

        /// <summary>The 1-based position on its bar.</summary>
        public int Index
        {
            get { return Parent.Controls.IndexOf(this); }
        }

        public object Application
        {
            get { return Parent.Parent.Application; }
        }

        public void Delete(object Temporary = null)
        {
            Parent.Controls.Remove(this);
            Parent = null;
        }

        /// <summary>Back to the control's first state: enabled and visible.</summary>
        public virtual void Reset()
        {
            Enabled = true;
            Visible = true;
        }

        /// <summary>Runs the control's command, as a click on it does.</summary>
        public abstract void Execute();
    }

    public class CommandBarButton : CommandBarControl
    {
        private System.Drawing.Image face;

        public event _CommandBarButtonEvents_ClickEventHandler Click;

        public override MsoControlType Type
        {
            get { return MsoControlType.msoControlButton; }
        }

        public int FaceId { get; set; }

        /// <summary>Takes the picture on the clipboard as the button's face.</summary>
        public void PasteFace()
        {
            face = Clipboard.GetImage();
        }

        public override void Reset()
        {
            base.Reset();
            FaceId = 0;
            face = null;
        }

        /// <summary>Calls the Click handlers in turn, with this button as the action control.</summary>
        public override void Execute()
        {
            CommandBars bars = Parent.Parent;
            CommandBarControl running = bars.ActionControl;
            bars.ActionControl = this;
            try
            {
                bool cancelDefault = false;
                if (Click != null)
                {
                    Click(this, ref cancelDefault);
                }
            }
            finally
            {
                bars.ActionControl = running;
            }
        }
    }

    /// <summary>A control that opens a menu: its own bar holds the controls under it.</summary>
    public class CommandBarPopup : CommandBarControl
    {
        internal CommandBarPopup(CommandBars bars)
        {
            CommandBar = new CommandBar(bars, null);
            CommandBar.Position = MsoBarPosition.msoBarPopup;
        }

        public override MsoControlType Type
        {
            get { return MsoControlType.msoControlPopup; }
        }

        public CommandBar CommandBar { get; private set; }

        public CommandBarControls Controls
        {
            get { return CommandBar.Controls; }
        }

        public override void Reset()
        {
            base.Reset();
            CommandBar.Reset();
        }

        /// <summary>Opening a menu runs no command.</summary>
        public override void Execute()
        {
        }
    }
}
