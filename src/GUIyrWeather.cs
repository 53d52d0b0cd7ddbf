/*
 * Implements a MediaPortal window plugin that shows a four-period weather forecast for one day at
 * a time. On each page load it reads a location URL prefix from the MediaPortal settings and
 * downloads forecast.xml from it into the config folder. It then parses that file into a list of
 * per-day Forecast values and writes the selected day into the skin's labels and images. The
 * switch button steps through the days and wraps back to the first. The parse fills
 * _forecastEachDay and resets _actualDay, the refresh sets _downloadOk, and the display reads all
 * three.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using MediaPortal.Configuration;
using MediaPortal.GUI.Library;
using MediaPortal.Profile;
using MediaPortal.Dialogs;

namespace yrWeather
{
	/// <summary>
	/// Serves both as the GUI window, through GUIInternalWindow, and as the plugin descriptor
	/// MediaPortal queries through ISetupForm and IShowPlugin, so one instance answers setup
	/// queries and window events.
	/// </summary>
	public class GUIyrWeather : GUIInternalWindow, ISetupForm, IShowPlugin
	{
		#region Constant declarations
		/// <summary>
		/// Control ids that must match the ids in the skin file loaded by Init. Each period has its
		/// own block of ten, and the units digit means the same field in every block: 0 temperature
		/// caption, 1 temperature, 2 wind caption, 3 wind, 4 precipitation caption, 5
		/// precipitation, 6 icon, 7 period caption, 8 weather text. So night is 10-18, AM 20-28, PM
		/// 30-38 and evening 40-48.
		/// </summary>
		private enum Controls
		{
			CONTROL_BTNSWITCH				= 2,
			CONTROL_LBLWEEKDAY				= 3,
			CONTROL_LBLDATE					= 4,
			CONTROL_LBLLOCATION				= 5,			
		
			CONTROL_LBLNIGHTTEMPERATURESTATIC	= 10,
			CONTROL_LBLNIGHTTEMPERATURE			= 11,
			CONTROL_LBLNIGHTWINDSTATIC			= 12,
			CONTROL_LBLNIGHTWIND				= 13,
			CONTROL_LBLNIGHTPRECIPTATIONSTATIC	= 14,
			CONTROL_LBLNIGHTPRECIPTATION		= 15,			
			CONTROL_IMGNIGHTCURRENTWEATHERICON	= 16,
			CONTROL_LBLNIGHTSTATIC				= 17,		
			CONTROL_LBLNIGHTTYPEWEATHER			= 18,		

			CONTROL_LBLAMTEMPERATURESTATIC	= 20,
			CONTROL_LBLAMTEMPERATURE		= 21,
			CONTROL_LBLAMWINDSTATIC			= 22,
			CONTROL_LBLAMWIND				= 23,
			CONTROL_LBLAMPRECIPTATIONSTATIC	= 24,
			CONTROL_LBLAMPRECIPTATION		= 25,			
			CONTROL_IMGAMCURRENTWEATHERICON	= 26,
			CONTROL_LBLAMSTATIC				= 27,		
			CONTROL_LBLAMTYPEWEATHER		= 28,		

			CONTROL_LBLPMTEMPERATURESTATIC	= 30,
			CONTROL_LBLPMTEMPERATURE		= 31,
			CONTROL_LBLPMWINDSTATIC			= 32,
			CONTROL_LBLPMWIND				= 33,
			CONTROL_LBLPMPRECIPTATIONSTATIC	= 34,
			CONTROL_LBLPMPRECIPTATION		= 35,			
			CONTROL_IMGPMCURRENTWEATHERICON	= 36,
			CONTROL_LBLPMSTATIC				= 37,		
			CONTROL_LBLPMTYPEWEATHER		= 38,		

			CONTROL_LBLEVENINGTEMPERATURESTATIC	= 40,
			CONTROL_LBLEVENINGTEMPERATURE		= 41,
			CONTROL_LBLEVENINGWINDSTATIC		= 42,
			CONTROL_LBLEVENINGWIND				= 43,
			CONTROL_LBLEVENINGPRECIPTATIONSTATIC	= 44,
			CONTROL_LBLEVENINGPRECIPTATION			= 45,			
			CONTROL_IMGEVENINGCURRENTWEATHERICON	= 46,
			CONTROL_LBLEVENINGSTATIC				= 47,		
			CONTROL_LBLEVENINGTYPEWEATHER			= 48,		
		}

		/// <summary>
		/// Icon path shown when a period has no data, when download or parse failed, or when
		/// ParseWeatherIcon has no mapping for a symbol number.
		/// </summary>
		private const string _naIcon = "weather\\128x128\\na.png";
		/// <summary>
		/// Placeholder text for any value field that cannot be filled.
		/// </summary>
		private const string _naString = "???";
		private const string _celsiusString = "°C";
		private const string _milimeterString = "mm";		
		#endregion

		#region Variable declarations
		/// <summary>
		/// URL prefix read from settings; Download appends forecast.xml to it directly, so the
		/// stored value must already end with a slash.
		/// </summary>
		string _urlLocation = "";
		/// <summary>
		/// Place name taken from location/name in the parsed file and shown after the location
		/// caption.
		/// </summary>
		string _location = "";
		/// <summary>
		/// Index into _forecastEachDay of the day on screen; reset to 0 at the start of each parse
		/// and wrapped by OnNextDay.
		/// </summary>
		int _actualDay = 0;
		/// <summary>
		/// Set by RefreshMe; when false, SetWeatherControls ignores the list and shows
		/// placeholders, even if the list still holds older or partial data.
		/// </summary>
		bool _downloadOk = false;

		/// <summary>
		/// One forecast period as read from a time element. All values except type stay as raw
		/// attribute strings. dataExists is false in a default instance, which is how a period
		/// absent from the file is recognised.
		/// </summary>
		struct ForecastData
		{
			public int type;
			public string precipitation;
			public string windDir;
			public string windSpeed;
			public string temperature;
			public bool dataExists;
		}
		/// <summary>
		/// All periods of one calendar day; Date is the from time of the first element seen for
		/// that day. Because these are structs, assigning a ForecastData into a Forecast or adding
		/// a Forecast to the list copies it.
		/// </summary>
		struct Forecast
		{
			public DateTime Date;
			public ForecastData Night;
			public ForecastData AM;
			public ForecastData PM;
			public ForecastData Evening;
		}

		/// <summary>
		/// One entry per day in file order; only ParseWeatherInfoFromFile changes its contents.
		/// </summary>
		List<Forecast> _forecastEachDay = new List<Forecast>();

		#endregion

		#region Constructors/Destructors
		public GUIyrWeather()
		{
		}
		#endregion

		#region Overrides

		/// <summary>
		/// Reads the location setting into _urlLocation, with an empty string when it is not set.
		/// </summary>
		void LoadSettings()
		{
			// The using block disposes the settings reader once the value has been read.
			using (MediaPortal.Profile.Settings xmlreader = new MPSettings())
			{
				_urlLocation = xmlreader.GetValueAsString("yrWeather", "location", string.Empty);
			}
		}
		/// <summary>
		/// No per-frame work; the window only changes on page load and on button clicks.
		/// </summary>
		public override void Process()
		{
		}

		public override void Render(float timePassed)
		{
			base.Render(timePassed);
		}
		
		/// <summary>
		/// Loads the window layout from yrWeather.xml in the active skin folder; the result tells
		/// the window manager whether loading worked.
		/// </summary>
		public override bool Init()
		{
			return Load(GUIGraphicsContext.Skin + @"\yrWeather.xml");
		}

		public override void OnAction(MediaPortal.GUI.Library.Action action)
		{
			switch (action.wID)
			{
				// previous menu
				case MediaPortal.GUI.Library.Action.ActionType.ACTION_PREVIOUS_MENU:	
					// Returning here keeps base.OnAction from handling the same action a second
					// time.
					GUIWindowManager.ShowPreviousWindow(); 
					return;
			}
			// Every action other than previous-menu goes to the base window handling.
			base.OnAction(action);
		}

		/// <summary>
		/// Order matters: the URL must be loaded before RefreshMe downloads, and RefreshMe must set
		/// _downloadOk and fill the list before SetWeatherControls reads them. Every visit to the
		/// page therefore downloads and parses afresh and starts again at the first day.
		/// </summary>
		protected override void OnPageLoad()
		{
			base.OnPageLoad();

			LoadSettings();
			RefreshMe();
			SetWeatherControls();
		}

		protected override void OnPageDestroy(int new_windowId)
		{
			base.OnPageDestroy(new_windowId);
		}

		public override bool OnMessage(GUIMessage message)
		{
			switch(message.Message)
			{
				// Only a click from the switch button is acted on here; the message is still
				// passed to the base class afterwards.
				case GUIMessage.MessageType.GUI_MSG_CLICKED:
					int iControl = message.SenderControlId;
					if (iControl == (int)Controls.CONTROL_BTNSWITCH)
					{
						OnNextDay();
					}
					break;
			}

			return base.OnMessage(message);
		}
		#endregion

		#region IShowPlugin methods
		/// <summary>
		/// We need an unique GUI window id of this plugin. You must set a unique id or this plugin
		/// won't be accessible
		/// </summary>
		public override int GetID
		{
			get
			{
				// Ties the window id to GetWindowId, so the window manager and the ISetupForm side
				// report the same id.
				return GetWindowId();
			}
		}
		#endregion

		#region Private methods
		
		/// <summary>
		/// Advances to the next day and wraps. With three days, index 2 becomes 3, which is not
		/// below Count, so it goes back to 0. With an empty list the index is reset to 0 on every
		/// click.
		/// </summary>
		private void OnNextDay()
		{
			++_actualDay;
			if(_actualDay >= _forecastEachDay.Count)
			{
				_actualDay = 0;
			}
			SetWeatherControls();			
		}

		/// <summary>
		/// Writes the captions, then either the selected day's values or placeholders into every
		/// field. Night and evening pass dark as true to the icon and text helpers, and AM and PM
		/// pass false.
		/// </summary>
		private void SetWeatherControls()
		{
			// Refresh buttons so that the user can't know what interval the info is representing
			// this is in case the weather forecast does not give data for each 6:th hour
			// (Date seems to sort of match but don't know, don't want to rely on them)
			GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_BTNSWITCH, 
				GUILocalizeStrings.Get(19009) + " " + GUILocalizeStrings.Get(3014));

			// The captions are set on every call, whether or not data was loaded.
			GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLNIGHTTEMPERATURESTATIC, GUILocalizeStrings.Get(1954));
			GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLNIGHTWINDSTATIC, GUILocalizeStrings.Get(404));
			GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLNIGHTPRECIPTATIONSTATIC, GUILocalizeStrings.Get(748));
			GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLNIGHTSTATIC, "Night");

			GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLAMTEMPERATURESTATIC, GUILocalizeStrings.Get(1954));
			GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLAMWINDSTATIC, GUILocalizeStrings.Get(404));
			GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLAMPRECIPTATIONSTATIC, GUILocalizeStrings.Get(748));
			GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLAMSTATIC, "AM");

			GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLPMTEMPERATURESTATIC, GUILocalizeStrings.Get(1954));
			GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLPMWINDSTATIC, GUILocalizeStrings.Get(404));
			GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLPMPRECIPTATIONSTATIC, GUILocalizeStrings.Get(748));
			GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLPMSTATIC, "PM");

			GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLEVENINGTEMPERATURESTATIC, GUILocalizeStrings.Get(1954));
			GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLEVENINGWINDSTATIC, GUILocalizeStrings.Get(404));
			GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLEVENINGPRECIPTATIONSTATIC, GUILocalizeStrings.Get(748));
			GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLEVENINGSTATIC, "Evening");

			if (_downloadOk)
			{
				// The weekday comes from the Date of the selected day, which is the from time of
				// that day's first element.
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLWEEKDAY, 
					LocalizeDay(_forecastEachDay[_actualDay].Date.DayOfWeek));
				// The date label joins the day of month with a localized string whose id is the
				// month plus 20; for example 14 March gives 14, a space and string 23.
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLDATE, 
					_forecastEachDay[_actualDay].Date.Day + " "
					+ GUILocalizeStrings.Get(20 + _forecastEachDay[_actualDay].Date.Month));
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLLOCATION, 
					GUILocalizeStrings.Get(1028) + ": " + _location);
				
				// Each value falls back to _naString when the period was not in the file, that is
				// when dataExists is still false.
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLNIGHTTEMPERATURE,
					_forecastEachDay[_actualDay].Night.dataExists ? _forecastEachDay[_actualDay].Night.temperature : _naString);
				// Wind text is the raw speed, two localized words and then the localized
				// direction; a direction code LocalizeWindDirection does not know leaves the last
				// part empty.
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLNIGHTWIND,
					_forecastEachDay[_actualDay].Night.dataExists ? 
					_forecastEachDay[_actualDay].Night.windSpeed + " " 
					+ GUILocalizeStrings.Get(564) + " " + GUILocalizeStrings.Get(1024) + " "
					+ LocalizeWindDirection(_forecastEachDay[_actualDay].Night.windDir) : _naString);
				// Precipitation is the raw value with the millimetre suffix added.
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLNIGHTPRECIPTATION,
					_forecastEachDay[_actualDay].Night.dataExists ? _forecastEachDay[_actualDay].Night.precipitation 
					+ " " + _milimeterString : _naString);		
				GUIImage image;
				// The cast expects the skin's control with this id to be an image control.
				image = (GUIImage)GetControl((int)Controls.CONTROL_IMGNIGHTCURRENTWEATHERICON);
				image.SetFileName(_forecastEachDay[_actualDay].Night.dataExists ? 
					ParseWeatherIcon(_forecastEachDay[_actualDay].Night.type, true) : _naIcon);		
				// The weather text is set even when dataExists is false; type is then 0, which
				// ParseWeatherString turns into Unknown weather rather than _naString.
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLNIGHTTYPEWEATHER,
					ParseWeatherString(_forecastEachDay[_actualDay].Night.type, true));		

				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLAMTEMPERATURE, 
					_forecastEachDay[_actualDay].AM.dataExists ? _forecastEachDay[_actualDay].AM.temperature : _naString);
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLAMWIND,
					_forecastEachDay[_actualDay].AM.dataExists ? 
					_forecastEachDay[_actualDay].AM.windSpeed + " " 
					+ GUILocalizeStrings.Get(564) + " " + GUILocalizeStrings.Get(1024) + " "
					+ LocalizeWindDirection(_forecastEachDay[_actualDay].AM.windDir) : _naString);
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLAMPRECIPTATION,
					_forecastEachDay[_actualDay].AM.dataExists ? _forecastEachDay[_actualDay].AM.precipitation 
					+ " " + _milimeterString : _naString);		
				// AM and PM use the light variants of icon and text, dark being false.
				image = (GUIImage)GetControl((int)Controls.CONTROL_IMGAMCURRENTWEATHERICON);
				image.SetFileName(_forecastEachDay[_actualDay].AM.dataExists ? 
					ParseWeatherIcon(_forecastEachDay[_actualDay].AM.type, false) : _naIcon);		
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLAMTYPEWEATHER,
					ParseWeatherString(_forecastEachDay[_actualDay].AM.type, false));		
 
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLPMTEMPERATURE, 
					_forecastEachDay[_actualDay].PM.dataExists ? _forecastEachDay[_actualDay].PM.temperature : _naString);
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLPMWIND,
					_forecastEachDay[_actualDay].PM.dataExists ? 
					_forecastEachDay[_actualDay].PM.windSpeed + " " 
					+ GUILocalizeStrings.Get(564) + " " + GUILocalizeStrings.Get(1024) + " "
					+ LocalizeWindDirection(_forecastEachDay[_actualDay].PM.windDir) : _naString);
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLPMPRECIPTATION,
					_forecastEachDay[_actualDay].PM.dataExists ? _forecastEachDay[_actualDay].PM.precipitation 
					+ " " + _milimeterString : _naString);		
				image = (GUIImage)GetControl((int)Controls.CONTROL_IMGPMCURRENTWEATHERICON);
				image.SetFileName(_forecastEachDay[_actualDay].PM.dataExists ? 
					ParseWeatherIcon(_forecastEachDay[_actualDay].PM.type, false) : _naIcon);		
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLPMTYPEWEATHER,
					ParseWeatherString(_forecastEachDay[_actualDay].PM.type, false));		
 
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLEVENINGTEMPERATURE, 
					_forecastEachDay[_actualDay].Evening.dataExists ? _forecastEachDay[_actualDay].Evening.temperature : _naString);
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLEVENINGWIND,
					_forecastEachDay[_actualDay].Evening.dataExists ? 
					_forecastEachDay[_actualDay].Evening.windSpeed + " " 
					+ GUILocalizeStrings.Get(564) + " " + GUILocalizeStrings.Get(1024) + " "
					+ LocalizeWindDirection(_forecastEachDay[_actualDay].Evening.windDir) : _naString);
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLEVENINGPRECIPTATION,
					_forecastEachDay[_actualDay].Evening.dataExists ? _forecastEachDay[_actualDay].Evening.precipitation 
					+ " " + _milimeterString : _naString);		
				// Evening, like night, uses the dark variants of icon and text.
				image = (GUIImage)GetControl((int)Controls.CONTROL_IMGEVENINGCURRENTWEATHERICON);
				image.SetFileName(_forecastEachDay[_actualDay].Evening.dataExists ? 
					ParseWeatherIcon(_forecastEachDay[_actualDay].Evening.type, true) : _naIcon);		
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLEVENINGTYPEWEATHER,
					ParseWeatherString(_forecastEachDay[_actualDay].Evening.type, true));		
			}
			else
			{
				// Download or parse failed: every value field gets _naString and every icon
				// _naIcon, while the location label keeps its localized prefix.
				GUIImage image;
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLWEEKDAY, _naString);
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLDATE, _naString);
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLLOCATION, 
					GUILocalizeStrings.Get(1028) + ": " + _naString);
				
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLNIGHTTEMPERATURE, _naString);
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLNIGHTWIND, _naString);
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLNIGHTPRECIPTATION, _naString);		
				image = (GUIImage)GetControl((int)Controls.CONTROL_IMGNIGHTCURRENTWEATHERICON);
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLNIGHTTYPEWEATHER, _naString);		
				image.SetFileName(_naIcon);		

				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLAMTEMPERATURE, _naString);
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLAMWIND, _naString);
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLAMPRECIPTATION, _naString);		
				image = (GUIImage)GetControl((int)Controls.CONTROL_IMGAMCURRENTWEATHERICON);
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLAMTYPEWEATHER, _naString);		
				image.SetFileName(_naIcon);		
 
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLPMTEMPERATURE, _naString);
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLPMWIND, _naString);
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLPMPRECIPTATION, _naString);		
				image = (GUIImage)GetControl((int)Controls.CONTROL_IMGPMCURRENTWEATHERICON);
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLPMTYPEWEATHER, _naString);		
				image.SetFileName(_naIcon);		
 
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLEVENINGTEMPERATURE, _naString);
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLEVENINGWIND, _naString);
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLEVENINGPRECIPTATION, _naString);		
				image = (GUIImage)GetControl((int)Controls.CONTROL_IMGEVENINGCURRENTWEATHERICON);
				GUIControl.SetControlLabel(GetID, (int)Controls.CONTROL_LBLEVENINGTYPEWEATHER, _naString);		
				image.SetFileName(_naIcon);						
			}
		}

		/// <summary>
		/// Downloads and parses under a wait cursor and stores the outcome in _downloadOk. On any
		/// failure it shows a modal error dialog, which blocks until dismissed before control
		/// returns to OnPageLoad.
		/// </summary>
		private void RefreshMe()
		{
			using (new WaitCursor())
			{
				// Creates the config folder so that the target path for the downloaded file
				// exists.
				if (!Directory.Exists(Config.GetFolder(Config.Dir.Config)))
				{
					Directory.CreateDirectory(Config.GetFolder(Config.Dir.Config));
				}

				// The file is overwritten on each refresh, and parsing reads it back from disk.
				string weatherFile = Config.GetFile(Config.Dir.Config, @"curYrWeather.xml");
				
				bool parsedOK = false;

				// Parsing runs only after a successful download, so an older file left from an
				// earlier visit is never shown after a failed download.
				bool downloaded = Download(weatherFile);
				if (downloaded)
				{
					parsedOK = ParseWeatherInfoFromFile(weatherFile);
				}

				// error
				if (!downloaded || !parsedOK)
				{                  
					_downloadOk = false;
					// The dialog carries only the error heading; its three text lines are set to
					// empty strings.
					GUIDialogOK dlg = (GUIDialogOK) GUIWindowManager.GetWindow((int) GUIWindow.Window.WINDOW_DIALOG_OK);
					dlg.SetHeading(412); //Error
					dlg.SetLine(1, string.Empty);
					dlg.SetLine(2, string.Empty);
					dlg.SetLine(3, string.Empty);
					dlg.DoModal(GetID);
				} 
				// success
				else 
				{
					_downloadOk = true;
				}
			}
		}
		/// <summary>
		/// Fetches forecast.xml from the configured prefix into weatherFile and reports success.
		/// Proxy credentials are taken from the current user's default credentials. Any exception
		/// is logged at info level and turned into false.
		/// </summary>
		private bool Download(string weatherFile)
		{
			using (WebClient client = new WebClient())
			{
				try
				{
					client.Proxy.Credentials = CredentialCache.DefaultCredentials;

					client.DownloadFile(_urlLocation + @"forecast.xml", weatherFile);
					return true;
				}
				catch (Exception ex)
				{
					Log.Info(@"Failed to download weather: {0} {1}", ex.Message, ex.Source);
				}
			}
			return false;
		}

		/// <summary>
		/// Reads the saved file into _location and _forecastEachDay and returns false if the file
		/// is absent or any step throws. The root element needs location/name and forecast/tabular.
		/// Each tabular child needs from and period attributes and symbol, precipitation,
		/// windDirection, windSpeed and temperature children. A missing element or attribute raises
		/// a NullReferenceException and a bad number or date a FormatException, both caught below.
		/// </summary>
		private bool ParseWeatherInfoFromFile(string weatherFile)
		{
			if (File.Exists(weatherFile))
			{
				try
				{
					XmlDocument doc = new XmlDocument();
					// With no resolver, DTDs and other external references in the file are not
					// fetched during Load.
					doc.XmlResolver = null;
					doc.Load(weatherFile);

					XmlNode weatherdata = doc.DocumentElement;

					XmlNode location = weatherdata.SelectSingleNode("location");
					XmlNode name = location.SelectSingleNode("name");
					_location = name.InnerText;

					XmlNode forecast = weatherdata.SelectSingleNode("forecast");
					XmlNode tabular = forecast.SelectSingleNode("tabular");

					// The list is cleared only after the location name was read; a failure later
					// in the loop leaves it partly filled, and RefreshMe then keeps _downloadOk
					// false.
					_forecastEachDay.Clear();
					_actualDay = 0;

					Forecast forecastTemp = new Forecast();
					// day holds the day of month of the previous element. A real day is never 0,
					// so the first element always opens a new Forecast without adding the empty
					// initial one.
					int day = 0;
					foreach (XmlNode time in tabular.ChildNodes)
					{
						// DateTime.Parse reads the from attribute using the current culture.
						DateTime actualDate = DateTime.Parse(time.Attributes.GetNamedItem("from").Value);

						// Elements are grouped by a change in day of month. For from times on the
						// 2nd at 00, 06, 12 and 18 followed by the 3rd at 00, the first four fill
						// one Forecast. The element on the 3rd then adds that Forecast to the list
						// and starts the next.
						if (actualDate.Day != day)
						{
							if (day != 0)
							{
								_forecastEachDay.Add(forecastTemp);
							}
							forecastTemp = new Forecast();
							forecastTemp.Date = actualDate;
						}
						// A fresh ForecastData for each element, so a period never keeps values
						// from an earlier one.
						ForecastData dataTemp = new ForecastData();

						XmlNode symbol = time.SelectSingleNode("symbol");
						// Int32.Parse throws on a missing or non-numeric number attribute, which
						// fails the whole parse.
						dataTemp.type = Int32.Parse(symbol.Attributes.GetNamedItem("number").Value);
						
						XmlNode precipitation = time.SelectSingleNode("precipitation");
						dataTemp.precipitation = precipitation.Attributes.GetNamedItem("value").Value;

						XmlNode windDirection = time.SelectSingleNode("windDirection");
						dataTemp.windDir = windDirection.Attributes.GetNamedItem("code").Value;

						XmlNode windSpeed = time.SelectSingleNode("windSpeed");
						dataTemp.windSpeed = windSpeed.Attributes.GetNamedItem("mps").Value;

						XmlNode temperature = time.SelectSingleNode("temperature");
						dataTemp.temperature = temperature.Attributes.GetNamedItem("value").Value;
						
						// Marks the period as read, so SetWeatherControls shows its values instead
						// of placeholders.
						dataTemp.dataExists = true;

						// Period values outside 0 to 3 are dropped, but the day check above still
						// records their day.
						switch (Int32.Parse(time.Attributes.GetNamedItem("period").Value))
						{
							case 0:
								forecastTemp.Night = dataTemp;
								break;
							case 1:
								forecastTemp.AM = dataTemp;
								break;
							case 2:
								forecastTemp.PM = dataTemp;
								break;
							case 3:
								forecastTemp.Evening = dataTemp;
								break;
						}
						day = actualDate.Day;
					}
					// The last day has no following element to trigger its Add, so it is added
					// here. If tabular has no children, this adds one default Forecast with the
					// default date and no period data.
					_forecastEachDay.Add(forecastTemp);
					return true;
				}
				catch (Exception ex)
				{
					Log.Error(ex);
				}
			}
			return false;
		}

		/// <summary>
		/// Maps a symbol number and the dark flag to an icon path. Symbols 1, 2, 3 and 15 have
		/// different icons for dark and light, while 4 through 14 use the same icon either way. Any
		/// other number, including 0 from a period without data, gives _naIcon.
		/// </summary>
		private string ParseWeatherIcon(int symbol, bool dark)
		{
			string icon = _naIcon;

			if (symbol == 1 && !dark)				
			{
				icon = @"weather\128x128\32.png";
			}
			else if (symbol == 1 && dark == true)
			{
				icon = @"weather\128x128\31.png";
			}
			else if (symbol == 2 && !dark)				
			{
				icon = @"weather\128x128\30.png";
			}
			else if (symbol == 2 && dark == true)				
			{
				icon = @"weather\128x128\29.png";
			}
			else if (symbol == 3 && !dark)				
			{
				icon = @"weather\128x128\28.png";
			}
			else if (symbol == 3 && dark == true)				
			{
				icon = @"weather\128x128\27.png";
			}
			else if (symbol == 4 && !dark)				
			{
				icon = @"weather\128x128\26.png";
			}
			else if (symbol == 4 && dark == true)				
			{
				icon = @"weather\128x128\26.png";
			}
			else if (symbol == 5 && !dark)				
			{
				icon = @"weather\128x128\11.png";
			}
			else if (symbol == 5 && dark == true)				
			{
				icon = @"weather\128x128\11.png";
			}
			else if (symbol == 6 && !dark)				
			{
				icon = @"weather\128x128\17.png";
			}
			else if (symbol == 6 && dark == true)				
			{
				icon = @"weather\128x128\17.png";
			}
			else if (symbol == 7 && !dark)				
			{
				icon = @"weather\128x128\5.png";
			}
			else if (symbol == 7 && dark == true)				
			{
				icon = @"weather\128x128\5.png";
			}
			else if (symbol == 8 && !dark)				
			{
				icon = @"weather\128x128\13.png";
			}
			else if (symbol == 8 && dark == true)				
			{
				icon = @"weather\128x128\13.png";
			}
			else if (symbol == 9 && !dark)				
			{
				icon = @"weather\128x128\12.png";
			}
			else if (symbol == 9 && dark == true)				
			{
				icon = @"weather\128x128\12.png";
			}
			else if (symbol == 10 && !dark)				
			{
				icon = @"weather\128x128\10.png";
			}
			else if (symbol == 10 && dark == true)				
			{
				icon = @"weather\128x128\10.png";
			}
			else if (symbol == 11  && !dark)				
			{
				icon = @"weather\128x128\4.png";
			}
			else if (symbol == 11 && dark == true)				
			{
				icon = @"weather\128x128\4.png";
			}
			else if (symbol == 12 && !dark)				
			{
				icon = @"weather\128x128\5.png";
			}
			else if (symbol == 12 && dark == true)				
			{
				icon = @"weather\128x128\5.png";
			}
			else if (symbol == 13 && !dark)				
			{
				icon = @"weather\128x128\16.png";
			}
			else if (symbol == 13 && dark == true)				
			{
				icon = @"weather\128x128\16.png";
			}
			else if (symbol == 14 && !dark)				
			{
				icon = @"weather\128x128\3.png";
			}
			else if (symbol == 14 && dark == true)				
			{
				icon = @"weather\128x128\3.png";
			}
			else if (symbol == 15 && !dark)				
			{
				icon = @"weather\128x128\34.png";
			}
			else if (symbol == 15 && dark == true)				
			{
				icon = @"weather\128x128\33.png";
			}


			return icon;
		}

		/// <summary>
		/// Builds a description by joining localized words with spaces. Only symbol 1 depends on
		/// dark. Numbers outside 1 to 15 return the fixed English text Unknown weather.
		/// </summary>
		private string ParseWeatherString(int symbol, bool dark)
		{
			string weather = "Unknown weather";
			if (symbol == 1 && !dark)
			{
				weather = string.Format("{0} {1} {2}", GUILocalizeStrings.Get(386),
					GUILocalizeStrings.Get(388), GUILocalizeStrings.Get(373));
			}
			else if (symbol == 1 && dark == true)
			{
				weather = GUILocalizeStrings.Get(386);
			}
			else if (symbol == 2)
			{
				weather = string.Format("{0} {1}", GUILocalizeStrings.Get(371),
					GUILocalizeStrings.Get(374));
			}
			else if (symbol == 3)
			{
				weather = string.Format("{0} {1}", GUILocalizeStrings.Get(372),
					GUILocalizeStrings.Get(374));
			}
			else if (symbol == 4)
			{
				weather = GUILocalizeStrings.Get(374);
			}
			else if (symbol == 5)
			{
				weather = string.Format("{0} {1}", GUILocalizeStrings.Get(382),
					GUILocalizeStrings.Get(380));
			}
			else if (symbol == 6)
			{
				weather = string.Format("{0} {1} {2} {3}", GUILocalizeStrings.Get(382),
					GUILocalizeStrings.Get(380), GUILocalizeStrings.Get(388),
					GUILocalizeStrings.Get(370));
			}
			else if (symbol == 7)
			{
				weather = string.Format("{0} {1} {2} {3}", GUILocalizeStrings.Get(382),
					GUILocalizeStrings.Get(380), GUILocalizeStrings.Get(388),
					GUILocalizeStrings.Get(375));
			}
			else if (symbol == 8)
			{
				weather = string.Format("{0} {1}", GUILocalizeStrings.Get(371),
					GUILocalizeStrings.Get(375));
			}
			else if (symbol == 9)
			{
				weather = GUILocalizeStrings.Get(376);
			}
			else if (symbol == 10)
			{
				weather = GUILocalizeStrings.Get(376);
			}
			else if (symbol == 11)
			{
				weather = string.Format("{0} {1} {2}", GUILocalizeStrings.Get(376),
					GUILocalizeStrings.Get(388), GUILocalizeStrings.Get(370));
			}
			else if (symbol == 12)
			{
				weather = string.Format("{0} {1} {2}", GUILocalizeStrings.Get(376),
					GUILocalizeStrings.Get(388), GUILocalizeStrings.Get(375));
			}
			else if (symbol == 13)
			{
				weather = GUILocalizeStrings.Get(375);
			}
			else if (symbol == 14)
			{
				weather = string.Format("{0} {1} {2}", GUILocalizeStrings.Get(375),
					GUILocalizeStrings.Get(388), GUILocalizeStrings.Get(370));
			}
			else if (symbol == 15)
			{
				weather = GUILocalizeStrings.Get(389);
			}


			return weather;
		}

		/// <summary>
		/// Maps each DayOfWeek to localized string ids 11 through 17, Monday first; any other value
		/// returns an empty string.
		/// </summary>
		private string LocalizeDay(DayOfWeek dayOfWeek)
		{
			string dayName = string.Empty;
			if (dayOfWeek == DayOfWeek.Monday)
			{
				dayName = GUILocalizeStrings.Get(11);
			}
			else if (dayOfWeek == DayOfWeek.Tuesday)
			{
				dayName = GUILocalizeStrings.Get(12);
			}
			else if (dayOfWeek == DayOfWeek.Wednesday)
			{
				dayName = GUILocalizeStrings.Get(13);
			}
			else if (dayOfWeek == DayOfWeek.Thursday)
			{
				dayName = GUILocalizeStrings.Get(14);
			}
			else if (dayOfWeek == DayOfWeek.Friday)
			{
				dayName = GUILocalizeStrings.Get(15);
			}            
			else if (dayOfWeek == DayOfWeek.Saturday)
			{
				dayName = GUILocalizeStrings.Get(16);
			}
			else if (dayOfWeek == DayOfWeek.Sunday)
			{
				dayName = GUILocalizeStrings.Get(17);
			}
			else
			{
				dayName = string.Empty;
			}

			return  dayName;
		}

		/// <summary>
		/// Maps the sixteen compass codes to localized names. The comparison is exact and
		/// case-sensitive, so any other code, including lower case or null, gives an empty string.
		/// </summary>
		private string LocalizeWindDirection(string direction)
		{
			string localizedDirection = string.Empty;
			if (direction == "N")
			{
				localizedDirection = GUILocalizeStrings.Get(535);
			}
			else if (direction == "NNE")
			{
				localizedDirection = GUILocalizeStrings.Get(544);
			}
			else if (direction == "NE")
			{
				localizedDirection = GUILocalizeStrings.Get(539);
			}
			else if (direction == "ENE")
			{
				localizedDirection = GUILocalizeStrings.Get(545);
			}
			else if (direction == "E")
			{
				localizedDirection = GUILocalizeStrings.Get(536);
			}
			else if (direction == "ESE")
			{
				localizedDirection = GUILocalizeStrings.Get(546);
			}
			else if (direction == "SE")
			{
				localizedDirection = GUILocalizeStrings.Get(540);
			}
			else if (direction == "SSE")
			{
				localizedDirection = GUILocalizeStrings.Get(547);
			}
			else if (direction == "S")
			{
				localizedDirection = GUILocalizeStrings.Get(537);
			}
			else if (direction == "SSW")
			{
				localizedDirection = GUILocalizeStrings.Get(548);
			}
			else if (direction == "SW")
			{
				localizedDirection = GUILocalizeStrings.Get(541);
			}
			else if (direction == "WSW")
			{
				localizedDirection = GUILocalizeStrings.Get(549);
			}
			else if (direction == "W")
			{
				localizedDirection = GUILocalizeStrings.Get(538);
			}
			else if (direction == "WNW")
			{
				localizedDirection = GUILocalizeStrings.Get(551);
			}
			else if (direction == "NW")
			{
				localizedDirection = GUILocalizeStrings.Get(542);
			}
			else if (direction == "NNW")
			{
				localizedDirection = GUILocalizeStrings.Get(552);
			}
			else 
			{
				localizedDirection = string.Empty;
			}

			return localizedDirection;
		}
		#endregion

		#region ISetupForm methods
		/// <summary>
		/// Lets the plugin always be enabled; DefaultEnabled below leaves it off until it is
		/// switched on.
		/// </summary>
		public bool CanEnable()
		{
			return true;
		}

		public string PluginName()
		{
			return "yrWeather";
		}

		public bool DefaultEnabled()
		{
			return false;
		}

		/// <summary>
		/// Returning true makes ShowPlugin the plugin's setup entry.
		/// </summary>
		public bool HasSetup()
		{
			return true;
		}

		/// <summary>
		/// This is the id GetID returns, so the window manager and the setup side refer to the
		/// window by the same number.
		/// </summary>
		public int GetWindowId()
		{
			return 3231;
		}

		/// <summary>
		/// Supplies the home-screen button: text from localized string 8, no button images and a
		/// hover picture. Returning true asks for the button to be shown.
		/// </summary>
		public bool GetHome(out string strButtonText, out string strButtonImage, out string strButtonImageFocus, out string strPictureImage)
		{
			strButtonText = GUILocalizeStrings.Get(8);
			strButtonImage = string.Empty;
			strButtonImageFocus = string.Empty;
			strPictureImage = "hover_my weather.png";
			return true;
		}

		public string Author()
		{
			return "Jon Sample";
		}

		public string Description()
		{
			return "Shows weather data from yr.no";
		}

		/// <summary>
		/// Creates a Settings instance and calls its Show method.
		/// </summary>
		public void ShowPlugin()
		{
			Settings settings = new Settings();
			settings.Show();
		}

		/// <summary>
		/// Returning true asks for the plugin to be listed on the default home screen.
		/// </summary>
		public bool ShowDefaultHome()
		{
			return true;
		}
		#endregion
	}
}
