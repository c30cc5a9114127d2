/*
 * Event data holding one settable DirectoryInfo, named for a VLC library directory.
 */
using Vlc.DotNet;
using System;
using System.IO;
using Microsoft.Win32;

namespace ZALTELIO.Player.Extensions
{
    public sealed class VlcLibDirectoryNeededEventArgs : EventArgs
    {
        public DirectoryInfo VlcLibDirectory { get; set; }
    }
}
