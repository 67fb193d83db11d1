/*
 * Backs the settings screen. It exposes read-only device and app details, filled once in the
 * constructor, plus two switches and a language choice stored in Xamarin.Essentials Preferences.
 * It also provides commands that open the system app settings or the problem report page. The
 * Preferences-backed properties read the stored value on every get, write only when the value
 * changes, and raise PropertyChanged themselves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Input;
using DocScanner.Properties;
using Microsoft.AppCenter.Analytics;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DocScanner.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        private string _version;

        private string _model;
        
        private string _runtimePlatform;

        private bool _isAndroid;
        
        private bool _isIOs;
        
        public ICommand GoToSettingsCommand { get; }
        
        public ICommand GoToReportCommand { get; }
        
        public string Version
        {
            get => _version;
            set => SetProperty(ref _version, value);
        }
        
        public string RuntimePlatform
        {
            get => _runtimePlatform;
            set => SetProperty(ref _runtimePlatform, value);
        }

        public string Model
        {
            get => _model;
            set => SetProperty(ref _model, value);
        }
        
        public bool IsAndroid
        {
            get => _isAndroid;
            set => SetProperty(ref _isAndroid, value);
        }

        public bool IsIOs
        {
            get => _isIOs;
            set => SetProperty(ref _isIOs, value);
        }

        /// <summary>
        /// Defaults to true when nothing is stored. A change also turns App Center Analytics on or
        /// off, without awaiting that call.
        /// </summary>
        public bool Stats
        {
            get => Preferences.Get("stats", true);
            set
            {
                if (Preferences.Get("stats", true) == value) return;
                Preferences.Set("stats", value);
                Analytics.SetEnabledAsync(value);
                OnPropertyChanged();
            }
        }

        public bool ImagingLibrary
        {
            get => Preferences.Get("ImagingLibrary", true);
            set
            {
                if (Preferences.Get("ImagingLibrary", true) == value) return;
                Preferences.Set("ImagingLibrary", value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The index is the position of the stored language name in Langs. With nothing stored, the
        /// default name gives 0. A stored name that is missing from Langs gives -1.
        /// </summary>
        public int Language
        {
            get => Langs.IndexOf(Preferences.Get("language", Resources.DefaultLang));
            set
            {
                switch (value)
                {
                    // -1 is ignored and raises no change notification.
                    case -1:
                        return;
                    // 0 means the default: the saved choice is removed, and the current UI culture
                    // is reassigned to itself, so it stays as it is.
                    case 0:
                        Preferences.Remove("language");
                        Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                        break;
                    default:
                        // The display name is saved, not a culture code, and its index picks the
                        // culture. For this reason the order of Langs must match the switch: 2
                        // stores English and sets en. A value above 6 throws at Langs[value]
                        // before anything is saved.
                        Preferences.Set("language", Langs[value]);
                        Thread.CurrentThread.CurrentUICulture = value switch
                        {
                            1 => new CultureInfo("es"),
                            2 => new CultureInfo("en"),
                            3 => new CultureInfo("fr"),
                            4 => new CultureInfo("ca"),
                            5 => new CultureInfo("pt"),
                            6 => new CultureInfo("de"),
                            _ => Thread.CurrentThread.CurrentUICulture
                        };
                        break;
                }

                OnPropertyChanged();
            }
        }

        public ObservableRangeCollection<string> Langs { get; }

        public SettingsViewModel()
        {
            GoToSettingsCommand = new Xamarin.Forms.Command(GoToSettingsApple);
            GoToReportCommand = new Xamarin.Forms.Command(GoToReport);
            
            Version = AppInfo.Version.ToString();
            // Joins the platform name and its version string with a space.
            RuntimePlatform = DeviceInfo.Platform + " " + DeviceInfo.VersionString;
            Model = DeviceInfo.Model;

            IsAndroid = DeviceInfo.Platform.Equals(DevicePlatform.Android);
            IsIOs = DeviceInfo.Platform.Equals(DevicePlatform.iOS);

            Langs = new ObservableRangeCollection<string>
            {
                Resources.DefaultLang,
                "Español",
                "English",
                "Français",
                "Català",
                "Português",
                "Deutsch"
            };
        }

        private static void GoToSettingsApple()
        {
            // Opens the app-settings: URI on the main thread. The returned task is not awaited, so
            // the command returns at once.
            MainThread.BeginInvokeOnMainThread(() => { Launcher.OpenAsync(new Uri("app-settings:")); });
        }

        private static void GoToReport()
        {
            // A relative route, pushed on top of the current Shell location.
            Shell.Current.GoToAsync("user/settings/NotifyProblem");
        }
    }
}
