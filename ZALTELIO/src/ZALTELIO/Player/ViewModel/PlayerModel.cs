/*
 * View-model state for a speed and position display with a list of video entries. PlayerModel
 * stores speed, coordinates, maximum speed and acceleration times, and exposes derived strings
 * such as image paths and labels for bindings to read. Each setter raises PropertyChanged for the
 * derived names that depend on it, so bound computed properties refresh when the underlying value
 * changes. VideoItem is one entry of VideoItemList; setting IsPlaying raises a change for
 * BackgroundImage, which builds an image from a folder beside the running executable.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using System.IO;
using ZALTELIO.Utilities.Extension;
using ZALTELIO.Player.Helpers;

namespace ZALTELIO.Player.ViewModel
{
    public class PlayerModel : IPlayerModel, INotifyPropertyChanged
    {
        private bool _SpeedUnitIsKM;
        private decimal _NowSpeed;
        private decimal _Latitude;
        private decimal _Longitude;


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Created empty in the constructor, so bindings never see a null list unless a caller
        /// replaces it through the public setter.
        /// </summary>
        public ObservableCollection<VideoItem> VideoItemList { get; set; }

        public PlayerModel()
        {
            VideoItemList = new ObservableCollection<VideoItem>();
        }

        public bool SpeedUnitIsKM
        {
            get { return _SpeedUnitIsKM; }
            // Only the two unit-dependent derived names are raised here, not SpeedUnitIsKM itself.
            set { 
                _SpeedUnitIsKM = value;
                OnPropertyChanged("SpeedometerUnitPath");
                OnPropertyChanged("TimeLabel");
            }
        }

        public decimal NowSpeed
        {
            get { return _NowSpeed; }
            // One speed change invalidates the three digit images and the dial image, so all four
            // names are raised.
            set {
                _NowSpeed = value;
                OnPropertyChanged("NowSpeed");
                OnPropertyChanged("NowSpeedImagePath0");
                OnPropertyChanged("NowSpeedImagePath1");
                OnPropertyChanged("NowSpeedImagePath2");
                OnPropertyChanged("SpeedometerPath");
            }
        }
      
        public decimal Latitude
        {
            get { return _Latitude; }
            set
            {
                _Latitude = value;
                OnPropertyChanged("LatitudeLabel");
                OnPropertyChanged("SpeedometerPath");
            }
        }
      
        public string LatitudeLabel
        {
            get
            {
                // The sign is dropped with Math.Abs, so the label shows only the magnitude and
                // does not show hemisphere.
                return Math.Abs(_Latitude).ToCoordinateToString();
            }
        }

        public decimal Longitude
        {
            get { return _Longitude; }
            set
            {
                _Longitude = value;
                OnPropertyChanged("LongitudeLabel");
            }
        }

        public string LongitudeLabel
        {
            get
            {
                return Math.Abs(_Longitude).ToCoordinateToString();
            }
        }
 
        public string SpeedometerPath
        {
            get
            {
                // Speeds of 222 and above are held at the last dial image, 111.
                if (_NowSpeed >= 222)
                {
                    return "images/Speedometer/Speedometer-on-111.png";
                }
                else
                    return string.Format("images/Speedometer/Speedometer-on-{0}.png", (Convert.ToInt32(_NowSpeed)/2).ToString());
            }
        }

        public string SpeedometerUnitPath
        {
            get
            {
                if (_SpeedUnitIsKM)
                {
                    return "images/KM-H.png";
                }
                else
                {
                    return "images/MH.png";
                }
            }
        }

        public string TimeLabel
        {
            get
            {
                if (_SpeedUnitIsKM)
                {
                    return "KMH"; 
                }
                else
                {
                    return "mph";
                }
            }
        }


        public string NowSpeedImagePath0
        {
            get
            {
                // Takes the last character of the speed's text form. For 123 this is '3', the ones
                // digit, when the value has no fractional part.
                return string.Format("images/speed-num-{0}.png", _NowSpeed.ToString().ToList().Last());
            }
        }

        public string NowSpeedImagePath1
        {

            get
            {
                // For three-digit speeds the tens digit is at index 1 (123 gives '2'). For 10 to
                // 99 it is at index 0 (45 gives '4'). Below 10 an empty path leaves the tens slot
                // blank.
                if (_NowSpeed >= 100)
                {
                    return string.Format("images/speed-num-{0}.png",_NowSpeed.ToString()[1]); 
                }
                else if (_NowSpeed >= 10)
                {
                    return string.Format("images/speed-num-{0}.png", _NowSpeed.ToString()[0]);
                }
                else
                    return string.Empty;
            }
        }

        public string NowSpeedImagePath2
        {
            get
            {
                // The hundreds digit exists only from 100 upward. Below that the slot gets an
                // empty path.
                if (_NowSpeed >= 100)
                {
                    return string.Format("images/speed-num-{0}.png", _NowSpeed.ToString()[0]);
                }
                else
                    return string.Empty;
            }
        }


        /// <summary>
        /// A plain auto-property that raises no change notification, unlike MaxSpeed.
        /// </summary>
        public decimal ZeroToMaxSpeed { get; set; }
        private decimal _MaxSpeed { get; set; }
        public decimal MaxSpeed
        {
            get
            {
                return _MaxSpeed;
            }
            set
            {
                _MaxSpeed = value;
                OnPropertyChanged("MaxSpeedLabel");
            }
        }

        public string MaxSpeedLabel
        {
            get
            {
                // The stored maximum is multiplied by the value GetSettingSpeedUnit returns and
                // rounded up. For example, with a factor of 1 and a maximum of 99.2 the label is
                // "0-100".
                return "0-" + Math.Ceiling(_MaxSpeed * SettingHelper.GetSettingSpeedUnit());
            }

        }

        protected void OnPropertyChanged(string name)
        {
            // Copying the handler to a local before the null check means a subscriber removed
            // between the check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }



        private TimeSpan? _ZeroToMaxSpeedTime { get; set; }
        public TimeSpan? ZeroToMaxSpeedTime
        {
            get
            {
                return _ZeroToMaxSpeedTime;
            }
            set
            {
                _ZeroToMaxSpeedTime = value;
                OnPropertyChanged("ZeroToMaxSpeedTimeLabel");
            }
        }

        public string ZeroToMaxSpeedTimeLabel
        {
            get
            {
                // Shows "N/A" both when no time is set and when the time equals exactly one hour.
                // Any other value is shown as total seconds with one decimal, so 6.48 seconds
                // becomes "6.5".
                return _ZeroToMaxSpeedTime.HasValue ? _ZeroToMaxSpeedTime.Value == new TimeSpan(1, 0, 0) ? "N/A" : _ZeroToMaxSpeedTime.Value.TotalSeconds.ToString("F1") : "N/A";
            }
        }

        private TimeSpan? _ZeroTo100Time { get; set; }
        public TimeSpan? ZeroTo100Time
        {
            get
            {
                return _ZeroTo100Time;
            }
            set
            {
                _ZeroTo100Time = value;
                OnPropertyChanged("ZeroTo100TimeLabel");
            }
        }

        public string ZeroTo100TimeLabel
        {
            get
            {
                // Applies the same rule as ZeroToMaxSpeedTimeLabel: "N/A" for null or exactly one
                // hour, otherwise seconds to one decimal.
                return _ZeroTo100Time.HasValue ? _ZeroTo100Time.Value == new TimeSpan(1, 0, 0) ? "N/A" : _ZeroTo100Time.Value.TotalSeconds.ToString("F1") : "N/A";
            }
        }
    }

    /// <summary>
    /// One entry in the player's video list, carrying selection and playing flags that bindings
    /// observe.
    /// </summary>
    public class VideoItem:INotifyPropertyChanged
    {
        private string _guid;
        public string guid
        {
            get
            {
                return _guid;
            }
            set
            {
                _guid = value;
                OnPropertyChanged("guid");
            }
        }

        private string _Name;
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // This setter raises no PropertyChanged, so bound views pick up a new Name only
                // when they otherwise re-read it.
                _Name = value;
            }
        }


        private string _FileFullname;
        public string FileFullname
        {
            get
            {
                return _FileFullname;
            }
            set
            {
                _FileFullname = value;
                OnPropertyChanged("FileFullname");
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Evaluated once per VideoItem, when it is constructed, as the directory of the current
        /// process's main module.
        /// </summary>
        private string exePath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
        private bool _IsPlaying;
        public bool IsPlaying
        { 
            get
            {
                return _IsPlaying;
            }
            set
            {
                _IsPlaying = value;
                // Only BackgroundImage is announced, because it is the bound value that depends on
                // this flag.
                OnPropertyChanged("BackgroundImage");
            }
        }

        public BitmapImage BackgroundImage
        {
            get
            {
                // A new BitmapImage is built from the absolute path on every read while playing.
                // When not playing, null is returned so that no background image is shown.
                if (_IsPlaying)
                {
                    return new BitmapImage(new Uri(exePath + "/images/select-on.png"));
                }
                else
                {
                    return null;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Defaults to an empty name, which a PropertyChangedEventArgs consumer can treat as all
        /// properties changed.
        /// </summary>
        protected void OnPropertyChanged(string name = "")
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
