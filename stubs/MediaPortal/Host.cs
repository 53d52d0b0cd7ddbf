// Stand-in of the MediaPortal host program, not the real one: a console runner that does the
// host's part for one plug-in assembly and no more.
//   mono MediaPortal.exe <path of plug-in dll>        lists the plug-in, opens its window and prints
//                                                     the screen; then reads "click N" and "back"
//                                                     lines and prints the screen after each
//   mono MediaPortal.exe <path of plug-in dll> setup  lists the plug-in and shows its settings form
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using MediaPortal.Dialogs;
using MediaPortal.GUI.Library;
using Action = MediaPortal.GUI.Library.Action;

namespace MediaPortal
{
	public static class Host
	{
		public static int Main(string[] args)
		{
			List<ISetupForm> plugins = List(args[0]);
			if (args.Length > 1 && args[1] == "setup")
			{
				foreach (ISetupForm plugin in plugins)
				{
					// ShowPlugin shows the form without waiting, so the message loop runs here until
					// that form closes.
					plugin.ShowPlugin();
					Application.Run(Application.OpenForms[Application.OpenForms.Count - 1]);
				}
				return 0;
			}
			foreach (ISetupForm plugin in plugins)
			{
				Start(args[0], plugin);
			}
			Console.Write(Screen());
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				Command(line);
				Console.Write(Screen());
			}
			return 0;
		}

		/// <summary>
		/// Creates each ISetupForm class of the assembly and prints what the host lists of it.
		/// </summary>
		public static List<ISetupForm> List(string pluginPath)
		{
			List<ISetupForm> plugins = new List<ISetupForm>();
			foreach (Type type in Assembly.LoadFrom(pluginPath).GetTypes())
			{
				if (type.IsAbstract || !typeof(ISetupForm).IsAssignableFrom(type))
				{
					continue;
				}
				ISetupForm plugin = (ISetupForm)Activator.CreateInstance(type);
				string text, image, imageFocus, picture;
				bool home = plugin.GetHome(out text, out image, out imageFocus, out picture);
				IShowPlugin showPlugin = plugin as IShowPlugin;
				Console.WriteLine("Plug-in: {0}\nDescription: {1}\nAuthor: {2}\nWindow id: {3}",
					plugin.PluginName(), plugin.Description(), plugin.Author(), plugin.GetWindowId());
				Console.WriteLine("CanEnable: {0}, DefaultEnabled: {1}, HasSetup: {2}",
					plugin.CanEnable(), plugin.DefaultEnabled(), plugin.HasSetup());
				Console.WriteLine("Home button: {0}, text: {1}, image: {2}, focus image: {3}, picture: {4}, ShowDefaultHome: {5}",
					home, text, image, imageFocus, picture, showPlugin != null && showPlugin.ShowDefaultHome());
				plugins.Add(plugin);
			}
			return plugins;
		}

		/// <summary>
		/// Sets the skin folder beside the plug-in, adds the dialog, a home window (id 0) and the
		/// plug-in's window, then opens home and the plug-in's window.
		/// </summary>
		public static void Start(string pluginPath, ISetupForm plugin)
		{
			GUIGraphicsContext.Skin = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(pluginPath)), "skin");
			GUIWindow window = (GUIWindow)plugin;
			GUIWindowManager.Add(new GUIDialogOK());
			GUIWindowManager.Add(new GUIWindow(0));
			GUIWindowManager.Add(window);
			if (!window.Init())
			{
				Console.WriteLine("No skin file for window {0} in {1}", window.GetID, GUIGraphicsContext.Skin);
			}
			GUIWindowManager.ActivateWindow(0);
			GUIWindowManager.ActivateWindow(window.GetID);
		}

		/// <summary>
		/// Each control of the active window in skin order: its id, then its label or image file.
		/// </summary>
		public static string Screen()
		{
			StringBuilder screen = new StringBuilder("=== window " + GUIWindowManager.ActiveWindow + " ===\n");
			foreach (GUIControl control in GUIWindowManager.GetWindow(GUIWindowManager.ActiveWindow).Children)
			{
				screen.Append(control).Append('\n');
			}
			return screen.ToString();
		}

		/// <summary>
		/// "click N" sends a click from control N to the active window; "back" sends it the
		/// previous-menu action.
		/// </summary>
		public static void Command(string line)
		{
			GUIWindow window = GUIWindowManager.GetWindow(GUIWindowManager.ActiveWindow);
			string[] words = line.Trim().Split(' ');
			int controlId;
			if (words[0] == "click" && words.Length == 2 && Int32.TryParse(words[1], out controlId))
			{
				window.OnMessage(new GUIMessage(GUIMessage.MessageType.GUI_MSG_CLICKED, controlId, 0));
			}
			else if (words[0] == "back")
			{
				window.OnAction(new Action(Action.ActionType.ACTION_PREVIOUS_MENU));
			}
			else
			{
				Console.WriteLine("Commands: click N, back");
			}
		}
	}
}
