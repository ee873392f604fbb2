/*
 * Edits service settings held in the appSettings section of a config file beside the executable,
 * exposing each one as a bindable property. The constructor fills the properties from the file
 * while IsInitialising is set. URL, Token, Username, Password and Location reach the file again
 * only when the Save command names their key, whereas PollingPeriod, Version and Logging write
 * themselves on every assignment. Each read and write reopens the file through GetConfiguration,
 * and outcomes are reported through Status, which ignores writes until loading ends.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Windows.Input;

namespace BelnoVio.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// True only during the constructor; the Status setter checks it to drop messages raised
        /// while loading.
        /// </summary>
        private bool _initialising;
        private String _url;
        private String _token;
        private String _username;
        private String _password;
        private String _location;
        private int _pollingPeriod;
        /// <summary>
        /// The single choice offered through VersionOptions; the loaded Version string is not
        /// checked against this list.
        /// </summary>
        private List<string> _versionOptions = new List<string>() { "24" };
        private String _version;
        /// <summary>
        /// Choices offered through LoggingOptions; as with Version, the loaded Logging value is not
        /// matched against them.
        /// </summary>
        private List<string> _loggingOptions = new List<string>() { "On", "Off" };
        private String _logging;
        private String _status;
        public ICommand SaveCommand { get; set; }
        public MainViewModel()
        {
            // Set before any property is assigned so that status messages from the setter writes
            // below are discarded.
            IsInitialising = true;
            // The command's string parameter is passed to Save as the key to write, so the view
            // must supply a name Save recognises.
            SaveCommand = new GalaSoft.MvvmLight.Command.RelayCommand<string>(Save);
            URL = ReadAppSettings("URL");
            Token = ReadAppSettings("Token");
            Username = ReadAppSettings("Username");
            Password = ReadAppSettings("Password");
            Location = ReadAppSettings("Location");
     
            int pollingPeriod;
            // A missing or non-numeric value leaves PollingPeriod at 0 without calling its setter,
            // so nothing is written back; for example "abc" fails TryParse and the file keeps
            // "abc".
            if (int.TryParse(ReadAppSettings("PollingPeriod"), out pollingPeriod) == true)
            {
                PollingPeriod = pollingPeriod;
            }
            // This setter writes back at once, so a key absent from the file is added with the
            // empty string ReadAppSettings returns.
            Version = ReadAppSettings("Version");
            Logging = ReadAppSettings("Logging");
            // Cleared last; from here on Status changes reach the view.
            IsInitialising = false;
        }
        public Boolean IsInitialising
        {
            set
            {
                _initialising = value;
                RaisePropertyChanged("IsInitialising");
            }
            get
            {
                return _initialising;
            }
        }
        public String URL
        {
            set
            {
                _url = value;
                RaisePropertyChanged("URL");
            }
            get
            {
                return _url;
            }
        }
        public String Token
        {
            set
            {
                _token = value;
                RaisePropertyChanged("Token");
            }
            get
            {
                return _token;
            }
        }
        public String Username
        {
            set
            {
                _username = value;
                RaisePropertyChanged("Username");
            }
            get
            {
                return _username;
            }
        }
        public String Password
        {
            set
            {
                _password = value;
                RaisePropertyChanged("Password");
            }
            get
            {
                return _password;
            }
        }

        public String Location
        {
            set
            {
                _location = value;
                RaisePropertyChanged("Location");
            }
            get
            {
                return _location;
            }
        }
        public int PollingPeriod
        {
            set
            {
                _pollingPeriod = value;
                RaisePropertyChanged("PollingPeriod");
                // Every assignment writes straight to the file, including the one made in the
                // constructor while loading, so an existing value is saved back unchanged on
                // startup. A failed write keeps its error in Status.
                if (AddUpdateAppSettings("PollingPeriod", _pollingPeriod.ToString()) == true)
                {
                    Status = String.Format("Polling Period updated to {0}", _pollingPeriod);
                }
            }
            get
            {
                return _pollingPeriod;
            }
        }
        public List<String> VersionOptions
        {
            set
            {
                _versionOptions = value;
                RaisePropertyChanged("VersionOptions");
            }
            get
            {
                return _versionOptions;
            }
        }
        public String Version
        {
            set
            {
                _version = value;
                RaisePropertyChanged("Version");
                // The success flag is ignored; a failed write still sets Status, except while
                // loading.
                AddUpdateAppSettings("Version", _version);
            }
            get
            {
                return _version;
            }
        }
        public List<String> LoggingOptions
        {
            set
            {
                _loggingOptions = value;
                RaisePropertyChanged("LoggingOptions");
            }
            get
            {
                return _loggingOptions;
            }
        }
        public String Logging
        {
            set
            {
                _logging = value;
                RaisePropertyChanged("Logging");
                // Same write-through as Version: each assignment is saved immediately.
                AddUpdateAppSettings("Logging", _logging);
            }
            get
            {
                return _logging;
            }
        }

        private System.Configuration.Configuration GetConfiguration()
        {
            // Fixed file name resolved against the application's base directory, not the working
            // directory.
            string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LanreLorService.config");
            ExeConfigurationFileMap configFile = new ExeConfigurationFileMap();
            configFile.ExeConfigFilename = config;
            // A new Configuration object is opened on each call, so every read sees the file as
            // last saved and nothing is cached between calls.
            return ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);
        }

        private string ReadAppSettings(string key)
        {
            // Returned when the key is missing or opening the file throws
            // ConfigurationErrorsException, so callers can't tell those cases from a stored empty
            // value.
            String result = "";
            try
            {
                var configFile = GetConfiguration();
                var settings = configFile.AppSettings.Settings;
                if (settings[key] != null)
                {
                    result = settings[key].Value;
                }
            }
            catch (ConfigurationErrorsException ex)
            {
                // Only read while loading, when the Status setter drops messages, so set the field.
                _status = "Error exception: " + ex.ToString();
            }
            return result;
        }
        private bool AddUpdateAppSettings(string key, string value)
        {
            try
            {
                System.Configuration.Configuration configFile = GetConfiguration();

                var settings = configFile.AppSettings.Settings;
                // Unknown keys are added rather than indexed, because the indexer yields null for
                // them.
                if (settings[key] == null)
                {
                    settings.Add(key, value);
                }
                else
                {
                    settings[key].Value = value;
                }
                // Modified mode writes back only the changed properties.
                configFile.Save(ConfigurationSaveMode.Modified);
                // Drops ConfigurationManager's cached copy of the section so later reads through
                // it see the new values.
                ConfigurationManager.RefreshSection(configFile.AppSettings.SectionInformation.Name);
                return true;
            }
            catch (ConfigurationErrorsException ex)
            {
                // The full exception text, stack trace included, becomes the status message.
                Status = "Error exception: " + ex.ToString();
                return false;
            }
        }
        /// <summary>
        /// The command parameter names the key to save; unknown names save nothing and report an
        /// invalid parameter. A failed write leaves its error message in Status.
        /// </summary>
        public void Save(string parameter)
        {
            // Default message; the default case replaces it, so parameter "Foo" gives Status "Foo
            // Invalid parameter".
            String result = "updated sucessfully";
            // Starts true so an unknown parameter, which attempts no write, still reports its
            // message.
            bool saved = true;
            switch (parameter)
            {
                case "URL":
                    saved = AddUpdateAppSettings(parameter, URL);
                    break;
                case "Token":
                    saved = AddUpdateAppSettings(parameter, Token);
                    break;
                case "Username":
                    saved = AddUpdateAppSettings(parameter, Username);
                    break;
                case "Password":
                    saved = AddUpdateAppSettings(parameter, Password);
                    break;
                case "Location":
                    saved = AddUpdateAppSettings(parameter, Location);
                    break;
                // A null parameter also lands here, giving " Invalid parameter" because
                // concatenating null adds nothing.
                default: result = "Invalid parameter"; break;
            }
            // Skipped after a failed write so the error text set by AddUpdateAppSettings stays
            // visible.
            if (saved == true) { Status = parameter + " " + result; }
        }
        public String Status
        {
            set
            {
                // Status writes during construction are dropped; a read error while loading is
                // kept by ReadAppSettings, which sets the field itself.
                if (IsInitialising == true) { return; }
                _status = value;
                RaisePropertyChanged("Status");
            }
            get
            {
                return _status;
            }
        }


    }
}
