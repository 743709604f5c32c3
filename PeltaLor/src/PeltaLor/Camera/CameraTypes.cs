/*
 * Plain data holders and enums that the camera API passes around: network identity and login,
 * stream resolutions, attribute ranges, and the focus, exposure, white balance, LED, addressing,
 * gamma and picture-stream settings. The classes and structs only carry fields. CameraResolution
 * is the one type with behaviour: it gives a "W*H" string and compares by value, so a requested
 * size can be matched against a list of offered sizes.
 */
using System;
using System.Collections.Generic;

namespace PeltaLor
{
    public class NetInfo
    {
        public string Ip;
        public string Model;
        public string SoftwareVersion;
        public string HardwareVersion;
        public string Username;
        public string Password;
        public int Port;
        public int Version;
    }
    /// <summary>
    /// Width and height are fixed once the object is built. Two instances with the same width and
    /// height count as equal, so a requested size can be found with Contains or IndexOf in a list
    /// of supported sizes.
    /// </summary>
    public class CameraResolution
    {
        public int Width { get; }
        public int Height { get; }
        // "W*H"，set_stream 的 wh
        public string Size => $"{Width}*{Height}";

        public CameraResolution(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public override bool Equals(object obj)
        {
            return obj is CameraResolution other && other.Width == Width && other.Height == Height;
        }

        public override int GetHashCode()
        {
            // Equal resolutions hash alike. For example, 640 by 480 gives 640 * 31 + 480 = 20320.
            return Width * 31 + Height;
        }
    }
    /// <summary>
    /// One adjustable setting: its lower and upper bound, the value in effect now, and the default.
    /// All four are in the setting's own units.
    /// </summary>
    public struct CommonAttribute
    {
        public int Min;
        public int Max;
        public int Cur;
        public int Def;
    }
    public struct FocusRegion
    {
        public bool Enable;
        public CommonAttribute X;
        public CommonAttribute Y;
        public int Mode;
    }
    /// <summary>
    /// Rectangle form of a region: an origin plus a size, switched on by Enable. Exposure and white
    /// balance each carry one.
    /// </summary>
    public struct FocusRegionV2
    {
        public bool Enable;
        public int X;
        public int Y;
        public int Width;
        public int Height;
    }
    public class ExposureInfo
    {
        public ExposureMode Mode;
        public CommonAttribute Bright;
        public CommonAttribute Gain;
        public CommonAttribute Time;
        public FocusRegionV2 Region;
    }
    public class WhiteBalanceInfo
    {
        public WbMode Mode;
        public CommonAttribute Red;
        public CommonAttribute Green;
        public CommonAttribute Blue;
        public CommonAttribute Temperature;
        public FocusRegionV2 Region;
    }
    public class LedInfo
    {
        public int PartNumber;
        public CommonAttribute LevelRange;
        public List<LedPartInfo> LedPartVec;
    }
    public class IpInfo
    {
        public bool EnWireless;
        public bool Dhcp;
        public bool WirelessDhcp;
        public string Ip;
        public string Gateway;
        public string Netmask;
        public string Dns1;
        public string Dns2;
        public string WirelessType;
        public string WirelessNet;
        public string WirelessSsid;
        public string WirelessPasswd;
        public string WirelessApSsid;
        public string WirelessApPasswd;
        public string WirelessStaSsid;
        public string WirelessStaPasswd;
        public string WirelessIp;
        public string WirelessGateway;
        public string WirelessNetmask;
        public string WirelessDns1;
        public string WirelessDns2;
        public string WirelessMac;
    }
    public struct PointF
    {
        public double X;
        public double Y;
    }
    public class GammaInfo
    {
        public CommonAttribute Value;
        public GammaMode Mode;
        public List<PointF> Points;
    }
    public class CameraPicStreamSettings
    {
        public PicStreamFormat Format;
        public CameraResolution Resolution;
        public int Quality;
        public int Interval;
    }

    /// <summary>
    /// Where values are given explicitly, a cast to int yields exactly that number. StreamFormat
    /// and PixFormat count up from 0 in declaration order, so MJPEG is 0 and H264 is 1.
    /// </summary>
    public enum FocusMode { FocusAuto = 0, FocusManual = 1, FocusOnce = 2 }
    public enum ExposureMode { ExpAuto = 0, ExpManual = 1 }
    public enum WbMode { WBAuto = 0, WBManual = 1 }
    public enum GammaMode { kGammaNormal = 0 }
    public enum ZoomMode { ZoomAbsolute = 0 }
    public enum StreamFormat { MJPEG, H264 }
    public enum PixFormat { YUV420P, RGB888, RGBA8888, BGR888, BGRA8888, ABGR8888, ARGB8888 }
    public enum PicStreamFormat { kJPEG }
}
