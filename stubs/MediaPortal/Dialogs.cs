// Stand-in of the MediaPortal host's OK dialog, not the real one: just the members that the
// yrWeather plug-in calls. It prints what a user would see and returns as if OK were pressed.
using System;
using MediaPortal.GUI.Library;

namespace MediaPortal.Dialogs
{
	public class GUIDialogOK : GUIWindow
	{
		string _heading = string.Empty;
		readonly string[] _lines = { string.Empty, string.Empty, string.Empty };

		public GUIDialogOK() : base((int)Window.WINDOW_DIALOG_OK)
		{
		}

		public void SetHeading(int iString)
		{
			_heading = GUILocalizeStrings.Get(iString);
		}

		public void SetLine(int iLine, string strLine)
		{
			_lines[iLine - 1] = strLine;
		}

		public void DoModal(int dwParentId)
		{
			Console.WriteLine("+--- " + _heading + " ---");
			foreach (string line in _lines)
			{
				Console.WriteLine("| " + line);
			}
			Console.WriteLine("+--- [OK] ---");
		}
	}
}
