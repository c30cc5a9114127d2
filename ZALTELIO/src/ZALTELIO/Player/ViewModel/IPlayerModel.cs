using System.Collections.ObjectModel;

namespace ZALTELIO.Player.ViewModel
{
    /// <summary>
    /// The player's view-model: the playlist, the speed gauge and digits, the position and the
    /// 0-max label.
    /// </summary>
    public interface IPlayerModel
    {
        ObservableCollection<VideoItem> VideoItemList { get; set; }
        bool SpeedUnitIsKM { get; set; }
        decimal NowSpeed { get; set; }
        decimal Latitude { get; set; }
        string LatitudeLabel { get; }
        decimal Longitude { get; set; }
        string LongitudeLabel { get; }
        string SpeedometerPath { get; }
        string TimeLabel { get; }
        string NowSpeedImagePath0 { get; }
        string NowSpeedImagePath1 { get; }
        string NowSpeedImagePath2 { get; }
        decimal MaxSpeed { get; set; }
        string MaxSpeedLabel { get; }
    }
}
