/*
 * Builds a fixed-layout form with a label, one text box and an OK button. The constructor fills
 * the box from the host's settings file, and OK writes the box back under the same section and
 * entry, then closes the form.
 */
using System;
using System.Windows.Forms;
using MediaPortal.Profile;

namespace yrWeather
{
	/// <summary>
	/// The plug-in's configuration form. It edits the location that GUIyrWeather.LoadSettings reads:
	/// the URL of the place's forecast folder, to which "forecast.xml" is joined.
	/// </summary>
	public class Settings : Form
	{
		#region Variable declarations
		private Label _locationLabel = new Label();
		private TextBox _locationTextBox = new TextBox();
		private Button _okButton = new Button();
		#endregion

		#region Constructors/Destructors
		public Settings()
		{
			Text = "yrWeather";
			ClientSize = new System.Drawing.Size(440, 90);

			_locationLabel.Text = "Forecast folder URL, ending with / :";
			_locationLabel.SetBounds(10, 10, 420, 20);
			_locationTextBox.SetBounds(10, 32, 420, 20);
			_okButton.Text = "OK";
			_okButton.SetBounds(355, 60, 75, 25);
			_okButton.Click += new EventHandler(OnOk);
			Controls.Add(_locationLabel);
			Controls.Add(_locationTextBox);
			Controls.Add(_okButton);
			// Making OK the accept button lets Enter save and close as a click would.
			AcceptButton = _okButton;

			// A missing settings file or entry leaves the box empty rather than failing.
			using (MediaPortal.Profile.Settings xmlreader = new MPSettings())
			{
				_locationTextBox.Text = xmlreader.GetValueAsString("yrWeather", "location", string.Empty);
			}
		}
		#endregion

		#region Private methods
		private void OnOk(object sender, EventArgs e)
		{
			// The settings object writes to disk only when disposed, so the using block stores the
			// value before the form closes.
			using (MediaPortal.Profile.Settings xmlwriter = new MPSettings())
			{
				xmlwriter.SetValue("yrWeather", "location", _locationTextBox.Text);
			}
			Close();
		}
		#endregion
	}
}
