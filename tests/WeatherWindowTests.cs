/*
 * Runs the built plug-in through the host runner's List, Start, Screen and Command calls. The
 * tests check the listing, the shown controls, day stepping, going back, error handling and the
 * settings form. Each test gets a fresh random config folder and captured console output, and
 * Dispose undoes both. Screen turns the runner's printed text into a map from control id to text.
 * Period joins one period's five controls so a whole period compares as one string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MediaPortal;
using MediaPortal.Configuration;
using MediaPortal.GUI.Library;
using MediaPortal.Profile;
using Xunit;

// The stand-in host keeps its windows, skin and config folder in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace yrWeather.Tests
{
	/// <summary>
	/// Drives the plug-in through the stand-in host's runner, as `mono MediaPortal.exe yrWeather.dll`
	/// does, with the location pointing at the stubs/yr forecast through a file:// URL.
	/// </summary>
	public class WeatherWindowTests : IDisposable
	{
		static readonly string _pluginPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "yrWeather.dll");
		static readonly string _osloUrl = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "yr", "Oslo") + "/").AbsoluteUri;
		/// <summary>
		/// Every field of a period after a failed load or parse; only its weather text differs from
		/// a period with no data.
		/// </summary>
		const string _naPeriod = @"???|???|???|weather\128x128\na.png|???";
		/// <summary>
		/// A period that the feed did not send for the day shown.
		/// </summary>
		const string _noDataPeriod = @"???|???|???|weather\128x128\na.png|Unknown weather";
		readonly TextWriter _stdout = Console.Out;
		readonly StringWriter _console = new StringWriter();

		public WeatherWindowTests()
		{
			// The config folder is a shared static field, so each test points it at a new random
			// temp directory to keep saved locations apart.
			Config.BasePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			// Capturing output lets tests read the plug-in listing and the heading that the error
			// dialog prints.
			Console.SetOut(_console);
		}

		public void Dispose()
		{
			Console.SetOut(_stdout);
			// The folder exists only if some settings were changed, because the settings object
			// writes only on dispose after a change.
			if (Directory.Exists(Config.BasePath))
			{
				Directory.Delete(Config.BasePath, true);
			}
		}

		static void SaveLocation(string location)
		{
			using (MediaPortal.Profile.Settings settings = new MPSettings())
			{
				settings.SetValue("yrWeather", "location", location);
			}
		}

		static void Open(string location)
		{
			// The location is saved before the plug-in is listed and opened. Single throws if the
			// assembly holds more than one plug-in class.
			SaveLocation(location);
			Host.Start(_pluginPath, Host.List(_pluginPath).Single());
		}

		/// <summary>
		/// The runner's screen as control id to text.
		/// </summary>
		static Dictionary<int, string> Screen()
		{
			// Skip(1) drops the window header line, and the length filter drops the empty piece
			// after the last newline. Each line splits at its first colon, and +2 skips the colon
			// and its space. A repeated id would make ToDictionary throw.
			return Host.Screen().Split('\n').Skip(1).Where(line => line.Length > 0)
				.ToDictionary(line => Int32.Parse(line.Substring(0, line.IndexOf(':'))), line => line.Substring(line.IndexOf(':') + 2));
		}

		/// <summary>
		/// One period's temperature, wind, precipitation, icon and weather text.
		/// </summary>
		static string Period(Dictionary<int, string> screen, int tens)
		{
			// With tens 30, this reads controls 31, 33, 35, 36 and 38 and joins them with "|".
			return string.Join("|", new[] { 1, 3, 5, 6, 8 }.Select(field => screen[tens + field]));
		}

		[Fact]
		public void HostListsThePlugin()
		{
			Host.List(_pluginPath);
			string listing = _console.ToString();
			Assert.Contains("Plug-in: yrWeather", listing);
			Assert.Contains("Author: Jon Sample", listing);
			Assert.Contains("Window id: 3231", listing);
			Assert.Contains("Home button: True, text: Weather, image: , focus image: , picture: hover_my weather.png, ShowDefaultHome: True", listing);
		}

		[Fact]
		public void OpeningShowsTheFirstDay()
		{
			Open(_osloUrl);
			Dictionary<int, string> screen = Screen();
			Assert.Equal(3231, GUIWindowManager.ActiveWindow);
			Assert.Equal("Next day|Monday|14 December|Location: Oslo", string.Join("|", screen[2], screen[3], screen[4], screen[5]));
			// The feed starts the first day at PM, so Night and AM have no data.
			Assert.Equal(_noDataPeriod, Period(screen, 10));
			Assert.Equal(_noDataPeriod, Period(screen, 20));
			Assert.Equal(@"-2|3.4 m/s from South-southwest|0 mm|weather\128x128\26.png|Cloudy", Period(screen, 30));
			Assert.Equal(@"-5|1.2 m/s from North|0 mm|weather\128x128\33.png|Fog", Period(screen, 40));
		}

		[Fact]
		public void NextDayButtonStepsThroughTheDaysAndWraps()
		{
			Open(_osloUrl);
			// Control 5 shows the location, so clicking it leaves the day unchanged; clicking
			// control 2 is what advances the day.
			Host.Command("click 5");
			Assert.Equal("Monday", Screen()[3]);

			Host.Command("click 2");
			Dictionary<int, string> screen = Screen();
			Assert.Equal("Tuesday|15 December", screen[3] + "|" + screen[4]);
			Assert.Equal(@"-8|2.0 m/s from Northeast|0 mm|weather\128x128\31.png|Clear", Period(screen, 10));
			Assert.Equal(@"-3|5.1 m/s from Southeast|1.5 mm|weather\128x128\16.png|Snow", Period(screen, 30));

			Host.Command("click 2");
			screen = Screen();
			Assert.Equal("Wednesday", screen[3]);
			Assert.Equal(_noDataPeriod, Period(screen, 40));

			// A click past the last day of the feed wraps back to the first day.
			Host.Command("click 2");
			screen = Screen();
			Assert.Equal("Monday|14 December", screen[3] + "|" + screen[4]);
		}

		[Fact]
		public void BackReturnsToThePreviousWindow()
		{
			Open(_osloUrl);
			Host.Command("back");
			Assert.Equal(0, GUIWindowManager.ActiveWindow);
		}

		[Theory]
		[InlineData(null)]
		[InlineData("<weatherdata><location><name>Oslo</name></location><forecast><tabular>"
			+ "<time from=\"2026-12-14T12:00:00\" period=\"2\"><symbol number=\"x\" /></time></tabular></forecast></weatherdata>")]
		public void FailedDownloadOrParseShowsTheErrorAndPlaceholders(string forecast)
		{
			Open(_osloUrl);
			// Leaving and later reactivating the window makes it load again with the new location.
			// The null case writes no forecast.xml, while the other case writes a file whose
			// symbol number is not numeric.
			Host.Command("back");
			string place = Directory.CreateDirectory(Path.Combine(Config.BasePath, "place")).FullName;
			if (forecast != null)
			{
				File.WriteAllText(Path.Combine(place, "forecast.xml"), forecast);
			}
			SaveLocation(new Uri(place + "/").AbsoluteUri);
			GUIWindowManager.ActivateWindow(3231);

			Assert.Contains("+--- Error ---", _console.ToString());
			Dictionary<int, string> screen = Screen();
			Assert.Equal("???|???|Location: ???", string.Join("|", screen[3], screen[4], screen[5]));
			foreach (int tens in new[] { 10, 20, 30, 40 })
			{
				Assert.Equal(_naPeriod, Period(screen, tens));
			}
		}

		[Fact]
		public void SettingsFormSavesTheLocationThatTheWindowOpensWith()
		{
			SaveLocation("http://127.0.0.1:8000/Old/");
			ISetupForm plugin = Host.List(_pluginPath).Single();
			plugin.ShowPlugin();
			// ShowPlugin does not block, so the test finds the form among the open forms and
			// drives it without a message loop.
			Form form = Application.OpenForms.Cast<Form>().Single();
			TextBox location = form.Controls.OfType<TextBox>().Single();
			Assert.Equal("http://127.0.0.1:8000/Old/", location.Text);

			location.Text = _osloUrl;
			form.Controls.OfType<Button>().Single().PerformClick();
			// The click runs the form's OK handler, which saves and closes, so no form stays open.
			Assert.Empty(Application.OpenForms);

			// Starting the same plug-in instance after saving shows that the window opens with the
			// value the form wrote.
			Host.Start(_pluginPath, plugin);
			Assert.Equal("Location: Oslo", Screen()[5]);
		}
	}
}
