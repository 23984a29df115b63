// A small host that does Visio's part for the add-in: it opens drawings in the Visio stand-in,
// loads TelveBex through IDTExtensibility2 and shows the command bars the add-in builds.
// Usage: VisioHost [drawing.vdx ...] [--click TAG ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Visio = Microsoft.Office.Interop.Visio;

namespace VisioHost
{
    /// <summary>
    /// Window in place of Visio's: its menu strip mirrors the active menu bar after a File menu,
    /// its tool strip the visible toolbars and its list the active page's shapes. RefreshView
    /// rebuilds all three after each command, open and save, so they show what the add-in left.
    /// </summary>
    public class HostForm : Form
    {
        private readonly Visio.Application app;
        private readonly MenuStrip menu = new MenuStrip();
        private readonly ToolStrip toolbar = new ToolStrip();
        private readonly ListBox shapeList = new ListBox();
        /// <summary>
        /// Kept index for index with shapeList.Items; SelectShapes maps a selected list index
        /// straight to a shape here.
        /// </summary>
        private readonly List<Visio.Shape> shapes = new List<Visio.Shape>();
        /// <summary>
        /// True while RefreshView clears and refills the list, so the SelectedIndexChanged events
        /// that raises do not push a selection to the window.
        /// </summary>
        private bool refreshing;

        public HostForm(Visio.Application app)
        {
            this.app = app;
            Width = 800;
            Height = 600;
            shapeList.Dock = DockStyle.Fill;
            shapeList.SelectionMode = SelectionMode.MultiExtended;
            shapeList.SelectedIndexChanged += delegate { SelectShapes(); };
            shapeList.ContextMenuStrip = new ContextMenuStrip();
            // Rebuilt each time it opens, from bars whose Id is 32777; bars made by
            // CommandBars.Add have Id 0 and never contribute, and with no items the menu is not
            // opened.
            shapeList.ContextMenuStrip.Opening += (sender, e) =>
            {
                // the drawing-object context menu, as the add-in has left it
                shapeList.ContextMenuStrip.Items.Clear();
                foreach (CommandBar bar in Bars())
                {
                    if (bar.Id == 32777) shapeList.ContextMenuStrip.Items.AddRange(Items(bar));
                }
                e.Cancel = shapeList.ContextMenuStrip.Items.Count == 0;
            };
            Controls.Add(shapeList);
            Controls.Add(toolbar);
            Controls.Add(menu);
            MainMenuStrip = menu;
            RefreshView();
        }

        private CommandBars Bars()
        {
            return (CommandBars)app.CommandBars;
        }

        /// <summary>Menu items for a bar's visible controls: buttons run Execute, popups open submenus.</summary>
        private ToolStripItem[] Items(CommandBar bar)
        {
            List<ToolStripItem> items = new List<ToolStripItem>();
            foreach (CommandBarControl control in bar.Controls)
            {
                // A hidden control is left out along with everything under it.
                if (!control.Visible) continue;
                ToolStripMenuItem item = new ToolStripMenuItem(control.Caption);
                item.Enabled = control.Enabled;
                CommandBarPopup popup = control as CommandBarPopup;
                if (popup != null)
                {
                    item.DropDownItems.AddRange(Items(popup.CommandBar));
                }
                else
                {
                    // CommandBarControls.Add makes only popups and buttons, so anything not a
                    // popup is taken as a button.
                    CommandBarButton button = (CommandBarButton)control;
                    // A button with any FaceId set shows as checked; 0, the default that Reset
                    // restores, shows unchecked.
                    item.Checked = button.FaceId != 0;
                    // button is declared inside the loop, so each item's handler runs its own
                    // control.
                    item.Click += delegate { Run(button); };
                }
                items.Add(item);
            }
            return items.ToArray();
        }

        /// <summary>Runs a control's command as a click does, then shows what changed.</summary>
        private void Run(CommandBarControl control)
        {
            try
            {
                control.Execute();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }
            // BeginInvoke defers the rebuild until the current message is handled, so strip items
            // are not cleared while their own Click is still running; a failed command is
            // refreshed too.
            BeginInvoke(new MethodInvoker(RefreshView));
        }

        /// <summary>Clicks the control with each tag in turn, looked up in every command bar.</summary>
        public void ClickTags(IEnumerable<string> tags)
        {
            foreach (string tag in tags)
            {
                CommandBarControl found = null;
                foreach (CommandBar bar in Bars())
                {
                    // Visible is passed as Missing, so hidden buttons are found too; the search
                    // recurses into popups, and once a bar yields a match the later bars are
                    // walked but not searched.
                    if (found == null) found = bar.FindControl(MsoControlType.msoControlButton, Type.Missing, tag, Type.Missing, true);
                }
                // A tag found but disabled is reported and not clicked; each Run queues its own
                // refresh.
                if (found == null) Console.Error.WriteLine("No control tagged " + tag);
                else if (!found.Enabled) Console.Error.WriteLine("Control " + tag + " is disabled");
                else Run(found);
            }
        }

        private void RefreshView()
        {
            Text = "VisioHost" + (app.ActiveDocument == null ? "" : " - " + app.ActiveDocument.Name);

            menu.Items.Clear();
            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("&Open...", null, delegate { OpenDrawing(); });
            file.DropDownItems.Add("Save &As...", null, delegate { SaveDrawing(); });
            file.DropDownItems.Add("E&xit", null, delegate { Close(); });
            menu.Items.Add(file);
            menu.Items.AddRange(Items(Bars().ActiveMenuBar));

            // the visible toolbars (the add-in's), one after another
            toolbar.Items.Clear();
            foreach (CommandBar bar in Bars())
            {
                // Skips the active menu bar, already in the menu strip, plus hidden bars and bars
                // positioned as popups; a separator goes between the items of consecutive bars.
                if (bar == Bars().ActiveMenuBar || !bar.Visible || bar.Position == MsoBarPosition.msoBarPopup) continue;
                if (toolbar.Items.Count > 0) toolbar.Items.Add(new ToolStripSeparator());
                toolbar.Items.AddRange(Items(bar));
            }

            refreshing = true;
            shapeList.Items.Clear();
            shapes.Clear();
            if (app.ActivePage != null)
            {
                foreach (Visio.Shape shape in app.ActivePage.Shapes)
                {
                    shapes.Add(shape);
                    // A shape with ID 3, name Process and text Start lists as 3: Process "Start";
                    // empty text drops the quoted part.
                    shapeList.Items.Add(shape.ID + ": " + shape.Name + (string.IsNullOrEmpty(shape.Text) ? "" : " \"" + shape.Text + "\""));
                }
            }
            refreshing = false;
        }

        /// <summary>Gives the listed selection to the active window, which tells the add-in.</summary>
        private void SelectShapes()
        {
            if (refreshing || app.ActiveWindow == null) return;
            try
            {
                // With list indices 1 and 4 selected, shape 1 replaces the window's selection and
                // shape 4 is added to it; with none selected, the window is deselected instead.
                if (shapeList.SelectedIndices.Count == 0) app.ActiveWindow.DeselectAll();
                for (int i = 0; i < shapeList.SelectedIndices.Count; i++)
                {
                    // 256 clears the selection first, 2 adds the shape
                    app.ActiveWindow.Select(shapes[shapeList.SelectedIndices[i]], (short)(i == 0 ? 258 : 2));
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }
        }

        private void OpenDrawing()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Visio XML drawings (*.vdx;*.vsx)|*.vdx;*.vsx|All files (*.*)|*.*";
                // Cancelling returns before the refresh, so the view is rebuilt only after a
                // drawing is opened.
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                app.Documents.Open(dialog.FileName);
            }
            RefreshView();
        }

        private void SaveDrawing()
        {
            // With no drawing open there is nothing to save and the view is not rebuilt.
            if (app.ActiveDocument == null) return;
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "Visio XML drawings (*.vdx)|*.vdx|All files (*.*)|*.*";
                dialog.FileName = app.ActiveDocument.Name;
                if (dialog.ShowDialog(this) == DialogResult.OK) app.ActiveDocument.SaveAs(dialog.FileName);
            }
            RefreshView();
        }
    }

    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // The stand-ins for Windows' own programs (xcopy.exe) sit beside the host; Windows finds
            // those on its path.
            Environment.SetEnvironmentVariable("PATH", AppDomain.CurrentDomain.BaseDirectory + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            List<string> clicks = new List<string>();
            Visio.Application app = new Visio.Application();
            // Drawings are opened in argument order before the add-in connects; each --click takes
            // the next argument as a tag to click once the window is shown.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--click" && i + 1 < args.Length) clicks.Add(args[++i]);
                else app.Documents.Open(Path.GetFullPath(args[i]));
            }

            Array custom = new object[0];
            TelveBex.Connect addIn = new TelveBex.Connect();
            addIn.OnConnection(app, ext_ConnectMode.ext_cm_Startup, null, ref custom);

            HostForm form = new HostForm(app);
            form.Shown += delegate { form.BeginInvoke(new MethodInvoker(delegate { form.ClickTags(clicks); })); };
            // Closing the window quits the application first and then disconnects the add-in with
            // the host-shutdown mode.
            form.FormClosed += delegate { app.Quit(); addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom); };
            Application.Run(form);
        }
    }
}
