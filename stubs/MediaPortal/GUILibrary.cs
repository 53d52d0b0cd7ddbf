// Stand-in of the MediaPortal host's GUI library, not the real one: just the members that the
// yrWeather plug-in, the runner (Host.cs) and the tests call. It draws nothing. A window holds
// its skin's controls with their labels and image files, and the runner prints them as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace MediaPortal.GUI.Library
{
	public interface ISetupForm
	{
		string PluginName();
		string Description();
		string Author();
		void ShowPlugin();
		bool CanEnable();
		int GetWindowId();
		bool DefaultEnabled();
		bool HasSetup();
		bool GetHome(out string strButtonText, out string strButtonImage, out string strButtonImageFocus, out string strPictureImage);
	}

	public interface IShowPlugin
	{
		bool ShowDefaultHome();
	}

	public class GUIControl
	{
		public readonly int Id;
		public string Label = string.Empty;

		public GUIControl(int id)
		{
			Id = id;
		}

		public static void SetControlLabel(int windowId, int controlId, string label)
		{
			GUIWindow window = GUIWindowManager.GetWindow(windowId);
			GUIControl control = window == null ? null : window.GetControl(controlId);
			if (control != null)
			{
				control.Label = label;
			}
		}

		public override string ToString()
		{
			return Id + ": " + Label;
		}
	}

	public class GUIImage : GUIControl
	{
		public string FileName = string.Empty;

		public GUIImage(int id) : base(id)
		{
		}

		public void SetFileName(string fileName)
		{
			FileName = fileName;
		}

		public override string ToString()
		{
			return Id + ": " + FileName;
		}
	}

	public class GUIWindow
	{
		public enum Window
		{
			WINDOW_DIALOG_OK = 100,
		}

		readonly int _windowId;
		/// <summary>
		/// The skin's controls, in skin order.
		/// </summary>
		public readonly List<GUIControl> Children = new List<GUIControl>();

		public GUIWindow()
		{
		}

		public GUIWindow(int windowId)
		{
			_windowId = windowId;
		}

		public virtual int GetID
		{
			get
			{
				return _windowId;
			}
		}

		public virtual bool Init()
		{
			return true;
		}

		public virtual void Process()
		{
		}

		public virtual void Render(float timePassed)
		{
		}

		public virtual void OnAction(Action action)
		{
		}

		protected virtual void OnPageLoad()
		{
		}

		protected virtual void OnPageDestroy(int new_windowId)
		{
		}

		public virtual bool OnMessage(GUIMessage message)
		{
			switch (message.Message)
			{
				case GUIMessage.MessageType.GUI_MSG_WINDOW_INIT:
					OnPageLoad();
					return true;
				case GUIMessage.MessageType.GUI_MSG_WINDOW_DEINIT:
					OnPageDestroy(message.Param1);
					return true;
			}
			return false;
		}

		/// <summary>
		/// Reads each control's type and id from the skin file. Plug-ins name the file with
		/// Windows separators, which are turned into this system's.
		/// </summary>
		public bool Load(string skinFile)
		{
			string path = skinFile.Replace('\\', Path.DirectorySeparatorChar);
			if (!File.Exists(path))
			{
				return false;
			}
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			Children.Clear();
			foreach (XmlNode control in doc.SelectNodes("/window/controls/control"))
			{
				int id = Int32.Parse(control.SelectSingleNode("id").InnerText);
				Children.Add(control.SelectSingleNode("type").InnerText == "image" ? new GUIImage(id) : new GUIControl(id));
			}
			return true;
		}

		public GUIControl GetControl(int controlId)
		{
			return Children.Find(control => control.Id == controlId);
		}
	}

	public class GUIInternalWindow : GUIWindow
	{
	}

	public class GUIMessage
	{
		public enum MessageType
		{
			GUI_MSG_WINDOW_INIT,
			GUI_MSG_WINDOW_DEINIT,
			GUI_MSG_CLICKED,
		}

		public readonly MessageType Message;
		public readonly int SenderControlId;
		/// <summary>
		/// For GUI_MSG_WINDOW_DEINIT, the id of the window that comes next.
		/// </summary>
		public readonly int Param1;

		public GUIMessage(MessageType message, int senderControlId, int param1)
		{
			Message = message;
			SenderControlId = senderControlId;
			Param1 = param1;
		}
	}

	public class Action
	{
		public enum ActionType
		{
			ACTION_PREVIOUS_MENU,
		}

		public readonly ActionType wID;

		public Action(ActionType actionType)
		{
			wID = actionType;
		}
	}

	public static class GUIWindowManager
	{
		static readonly Dictionary<int, GUIWindow> _windows = new Dictionary<int, GUIWindow>();
		static readonly Stack<int> _previousWindows = new Stack<int>();
		static int _activeWindow = -1;

		public static int ActiveWindow
		{
			get
			{
				return _activeWindow;
			}
		}

		public static void Add(GUIWindow window)
		{
			_windows[window.GetID] = window;
		}

		public static GUIWindow GetWindow(int windowId)
		{
			GUIWindow window;
			_windows.TryGetValue(windowId, out window);
			return window;
		}

		public static void ActivateWindow(int windowId)
		{
			if (_windows.ContainsKey(_activeWindow))
			{
				_previousWindows.Push(_activeWindow);
			}
			SwitchTo(windowId);
		}

		public static void ShowPreviousWindow()
		{
			if (_previousWindows.Count > 0)
			{
				SwitchTo(_previousWindows.Pop());
			}
		}

		static void SwitchTo(int windowId)
		{
			GUIWindow active = GetWindow(_activeWindow);
			if (active != null)
			{
				active.OnMessage(new GUIMessage(GUIMessage.MessageType.GUI_MSG_WINDOW_DEINIT, 0, windowId));
			}
			_activeWindow = windowId;
			GetWindow(windowId).OnMessage(new GUIMessage(GUIMessage.MessageType.GUI_MSG_WINDOW_INIT, 0, 0));
		}
	}

	public static class GUILocalizeStrings
	{
		static Dictionary<int, string> _strings;

		/// <summary>
		/// Reads language/strings_en.xml beside the running program; an unknown id gives "".
		/// </summary>
		public static string Get(int id)
		{
			if (_strings == null)
			{
				_strings = new Dictionary<int, string>();
				XmlDocument doc = new XmlDocument();
				doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "language", "strings_en.xml"));
				foreach (XmlElement text in doc.SelectNodes("/strings/string"))
				{
					_strings[Int32.Parse(text.GetAttribute("id"))] = text.InnerText;
				}
			}
			string localized;
			return _strings.TryGetValue(id, out localized) ? localized : string.Empty;
		}
	}

	public static class GUIGraphicsContext
	{
		/// <summary>
		/// The skin folder, which the runner sets.
		/// </summary>
		public static string Skin = string.Empty;
	}

	public static class Log
	{
		public static void Info(string format, params object[] args)
		{
			Console.WriteLine("log: " + format, args);
		}

		public static void Error(Exception ex)
		{
			Console.WriteLine("log: " + ex.Message);
		}
	}

	/// <summary>
	/// The stand-in shows no cursor, so this does nothing.
	/// </summary>
	public class WaitCursor : IDisposable
	{
		public void Dispose()
		{
		}
	}
}
