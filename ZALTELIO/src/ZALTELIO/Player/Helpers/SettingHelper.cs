using System;
using System.IO;
using ZALTELIO.Utilities.Helper;

namespace ZALTELIO.Player.Helpers
{
    static class SettingHelper
    {
        /// <summary>
        /// The factor from km/h to the speed unit of Setting.xml beside the program: 1 for km/h,
        /// 0.621371 for mph.
        /// </summary>
        internal static decimal GetSettingSpeedUnit()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setting.xml");
            var setting = (Setting)Serializer.DeserializeObject<Setting>(File.ReadAllText(path));
            return setting.SpeedUnitIsKM ? 1m : 0.621371m;
        }
    }

    /// <summary>
    /// The settings kept in Setting.xml.
    /// </summary>
    public class Setting
    {
        public bool SpeedUnitIsKM { get; set; }
    }
}
