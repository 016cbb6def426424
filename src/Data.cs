/*
 * Holds the publishing settings that a WPF view binds to, along with helpers for timed script
 * commands and for time shown as text. Config derives from PresentationPluginObject, so its
 * setters can raise PropertyChanged. Setting MediaFolderPath or LogoSource notifies the short
 * names MediaFolder and Logo, which are worked out from the stored path on every read. MainMedia
 * is never stored; it is read through the plugin's publishing host each time.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows;
using System.Windows.Data;
using Microsoft.Expression.Encoder;
using Microsoft.Expression.Encoder.Plugins;

namespace PresentationPlugin
{
    public class TimeSpanToTextFormat : IValueConverter
    {
        /// <summary>
        /// Uses the value's own ToString, so a TimeSpan of 1 minute 30 seconds shows as 00:01:30.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a string becomes null here, and TimeSpan.Parse then throws; it
            // also throws for text it cannot read, while "00:01:30" gives back 1 minute 30
            // seconds.
            return TimeSpan.Parse(value as string);
        }
    }

    public class ScriptCommandWrapper
    {
        PresentationPluginObject container;
        public PresentationPluginObject Container
        {
            get { return container; }
            set { container = value; }
        }

        ScriptCommand scriptCommand;
        public ScriptCommand ScriptCommand
        {
            get { return scriptCommand; }
            set { scriptCommand = value; }
        }

        /// <summary>
        /// Only the wrapped command is built here, so Container stays null until it is assigned.
        /// </summary>
        public ScriptCommandWrapper(TimeSpan time, string type, string name)
        {
            ScriptCommand = new ScriptCommand(time, type, name);
        }
    }

    public class PresentationPluginObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; with no subscriber the call does
        /// nothing.
        /// </summary>
        protected void NotifyPropertyChanged(String propertyName)
        {
            if(PropertyChanged != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, e);
            }
        }
    }

    public class Config : PresentationPluginObject
    {
        #region fields

        private UserInterface ui;
        private string mediaFolderPath = "";
        private string logoSource = "";
        private string presentationTitle;

        private bool enableFastForward = true;
        private bool showPresentationTimer = true;
        private bool trainingMode = false;

        private PresentationPlugin m_plugin;

        #endregion

        #region C-tor

        /// <summary>
        /// The plugin is kept for MainMedia, which reads through it on every access.
        /// </summary>
        public Config(UserInterface ui, PresentationPlugin plugin)
        {
            UI = ui;
            m_plugin = plugin;
        }

        #endregion

        #region properties

        protected UserInterface UI
        {
            get { return ui; }
            set { ui = value; }
        }

        public string MainMedia
        {
            // Needs at least one item in the host's current selection, and only the first item's
            // output file name is used.
            get{return m_plugin.PublishingHost.CurrentSelection[0].ActualOutputFileName;}
        }

        public string MediaFolderPath
        {
            get { return mediaFolderPath; }
            set
            {
                mediaFolderPath = value;
                // Notifies the derived MediaFolder name rather than MediaFolderPath, so views
                // bound to the short name refresh.
                NotifyPropertyChanged("MediaFolder");
            }
        }
        public string MediaFolder
        {
            get
            {
               // Keeps the last backslash-separated segment: "C:\media\clips" gives "clips", while
               // a path ending in a backslash, or an empty path, gives "".
               string[] folders = MediaFolderPath.Split('\\');
               return folders[folders.Length - 1];
            }
        }
        

        public string LogoSource
        {
            get { return logoSource; }
            set
            {
                logoSource = value;
                NotifyPropertyChanged("Logo");
            }
        }
        public string Logo
        {
            get
            {
                // Uses the same last-segment rule as MediaFolder, so "C:\img\logo.png" gives
                // "logo.png".
                string[] folders = LogoSource.Split('\\');
                return folders[folders.Length - 1];
            }
        }

        public string PresentationTitle
        {
            get 
            {
                // A null title is stored back as "" on first read, so callers always get a string.
                if (presentationTitle == null)
                    presentationTitle = "";
                return presentationTitle;
            }
            set { presentationTitle = value; }
        }

        public bool EnableFastForward
        {
            get { return enableFastForward; }
            set { enableFastForward = value; }
        }

        public bool ShowPresentationTimer
        {
            get { return showPresentationTimer; }
            set { showPresentationTimer = value; }
        }

        public bool TrainingMode
        {
            get { return trainingMode; }
            set { trainingMode = value; }
        }
        #endregion
    }

    public class Resource
    {
        public string ResourceName { get; set; }

        public string ResourceUrl { get; set; }
    }
}
