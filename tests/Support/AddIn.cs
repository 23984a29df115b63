using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Visio = Microsoft.Office.Interop.Visio;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TelveBex.Tests
{
	/// <summary>
	/// The add-in loaded the way Visio loads it, into the Visio stand-in, with the drawings given
	/// opened first. Every dialog the add-in shows while it runs is answered by Dialogs.
	/// </summary>
	public sealed class AddIn : IDisposable
	{
		public readonly Visio.Application App = new Visio.Application();
		public readonly Connect Connect = new Connect();
		public readonly Dialogs Dialogs = new Dialogs();

		/// <summary>Leaves the settings this AddIn saves for the next one to start from.</summary>
		public bool KeepSettings;

		/// <summary>The settings files of the install folder as built, put back when an AddIn is done.</summary>
		private static readonly Dictionary<string, byte[]> settings = new Dictionary<string, byte[]>();

		static AddIn()
		{
			// Windows' own programs' stand-ins (xcopy.exe) sit beside the add-in, found on the path;
			// the system's opener (xdg-open) is the one in Data/Menu, which records what it is given.
			Environment.SetEnvironmentVariable("PATH", Install() + Path.PathSeparator + Data("Menu") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
			List<string> files = new List<string>(Directory.GetFiles(Install("Internal"), "*.xml", SearchOption.AllDirectories));
			files.Add(Install("Config.xml"));
			foreach (string file in files) settings[file] = File.ReadAllBytes(file);
		}

		/// <summary>A path in the add-in's install folder, the folder of TelveBex.dll.</summary>
		public static string Install(params string[] path)
		{
			return Path.Combine(Path.GetDirectoryName(typeof(Connect).Assembly.Location), Path.Combine(path));
		}

		/// <summary>Puts the settings files back as they were built.</summary>
		public static void RestoreSettings()
		{
			foreach (KeyValuePair<string, byte[]> file in settings) File.WriteAllBytes(file.Key, file.Value);
		}

		public AddIn(params string[] drawings)
		{
			// A new Visio process: the add-in's once-per-process state starts afresh.
			typeof(CreateMenu).GetField("_bAttrMenuAdded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
			typeof(Engine.Context.ExportContext).GetField("_htImportedFiles", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			foreach (string drawing in drawings)
			{
				App.Documents.Open(Data(drawing));
			}
			Array custom = new object[0];
			Dialogs.While(() => Connect.OnConnection(App, ext_ConnectMode.ext_cm_Startup, null, ref custom));
		}

		/// <summary>What the opener was handed while the action ran, one entry a call.</summary>
		public static string[] Opened(Action action)
		{
			string log = Data(Path.Combine("Menu", "opened.txt"));
			File.Delete(log);
			action();
			for (int i = 0; i < 100 && !File.Exists(log); i++) System.Threading.Thread.Sleep(50);
			System.Threading.Thread.Sleep(100);
			return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
		}

		/// <summary>The full path of a file in the tests' Data folder.</summary>
		public static string Data(string name)
		{
			return Path.Combine(Path.GetDirectoryName(typeof(AddIn).Assembly.Location), "Data", name);
		}

		public CommandBars Bars
		{
			get { return (CommandBars)App.CommandBars; }
		}

		/// <summary>The control with this tag on any command bar, or null.</summary>
		public CommandBarControl Find(string tag)
		{
			foreach (CommandBar bar in Bars)
			{
				CommandBarControl control = bar.FindControl(Type.Missing, Type.Missing, tag, Type.Missing, true);
				if (control != null) return control;
			}
			return null;
		}

		/// <summary>Clicks the control with this tag, as a user does.</summary>
		public void Click(string tag)
		{
			CommandBarControl control = Find(tag);
			if (control == null) throw new InvalidOperationException("No control tagged " + tag);
			Dialogs.While(() => control.Execute());
		}

		public void Dispose()
		{
			Array custom = new object[0];
			Dialogs.While(() => Connect.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom));
			foreach (Form form in new List<Form>(OpenForms())) form.Close();
			if (!KeepSettings) RestoreSettings();
		}

		internal static IEnumerable<Form> OpenForms()
		{
			List<Form> forms = new List<Form>();
			foreach (Form form in Application.OpenForms) forms.Add(form);
			return forms;
		}
	}

	/// <summary>
	/// Answers the modal dialogs that open while an action runs: each one is handed to the first
	/// answer queued for its type (or caption), else closed with Cancel. What they showed is kept.
	/// </summary>
	public sealed class Dialogs
	{
		private readonly List<KeyValuePair<Func<Form, bool>, Action<Form>>> answers = new List<KeyValuePair<Func<Form, bool>, Action<Form>>>();
		public readonly List<string> Shown = new List<string>();

		/// <summary>Queues an answer for the next dialog that matches.</summary>
		public void Answer(Func<Form, bool> match, Action<Form> answer)
		{
			answers.Add(new KeyValuePair<Func<Form, bool>, Action<Form>>(match, answer));
		}

		public void Answer<T>(Action<T> answer) where T : Form
		{
			Answer(f => f is T, f => answer((T)f));
		}

		/// <summary>Answers the next message box with this result.</summary>
		public void AnswerMessage(DialogResult result)
		{
			Answer(f => f.GetType().Name == "MessageBoxForm", f => f.DialogResult = result);
		}

		/// <summary>Answers the next file or folder dialog with this path, as a user picks it.</summary>
		public void AnswerFile(string path)
		{
			Answer(f => f.GetType().Name == "DialogForm", f =>
			{
				object dialog = f.GetType().GetField("owner", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(f);
				if (dialog is FileDialog) ((FileDialog)dialog).FileName = path;
				else ((FolderBrowserDialog)dialog).SelectedPath = path;
				f.DialogResult = DialogResult.OK;
			});
		}

		/// <summary>The Dialogs of the innermost While running; only they answer.</summary>
		private static readonly Stack<Dialogs> running = new Stack<Dialogs>();

		public void While(Action action)
		{
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate { if (running.Peek() == this) AnswerOpenDialogs(); };
			running.Push(this);
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				timer.Stop();
				timer.Dispose();
				running.Pop();
			}
		}

		private readonly HashSet<Form> handled = new HashSet<Form>();

		private void AnswerOpenDialogs()
		{
			foreach (Form form in AddIn.OpenForms())
			{
				if (!form.Visible || !form.Modal || handled.Contains(form)) continue;
				handled.Add(form);
				Shown.Add(form.GetType().Name + ": " + form.Text + " " + MessageText(form));
				int i = answers.FindIndex(a => a.Key(form));
				Action<Form> answer = f => f.DialogResult = DialogResult.Cancel;
				if (i >= 0)
				{
					answer = answers[i].Value;
					answers.RemoveAt(i);
				}
				// Answered from the dialog's own message loop, not from within this tick, so that a
				// dialog the answer opens is answered in turn.
				form.BeginInvoke((MethodInvoker)delegate
				{
					answer(form);
					if (form.Visible && form.DialogResult == DialogResult.None) form.Close();
				});
				return;
			}
		}

		private static string MessageText(Form form)
		{
			System.Reflection.FieldInfo field = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			return field == null ? "" : (string)field.GetValue(form);
		}
	}
}
