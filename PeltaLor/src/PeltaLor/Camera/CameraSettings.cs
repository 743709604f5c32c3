/*
 * Plain data holders for camera settings, focus details and LED parts, filled by callers such as
 * CameraInfoParser; the only logic is one constructor.
 */
using System;

namespace PeltaLor
{
    public class CameraSettings
    {
        public NetInfo netInfo;

        public CameraResolution Resolution;
        /// <summary>
        /// These nullable members let a value be left unset, which keeps it apart from zero or a
        /// default enum value.
        /// </summary>
        public StreamFormat? StreamFormat;
        public PixFormat? PixFormat;
        public string RcMode;
        public string Quality;
        public int? FrameRate;
        public int? Bitrate;
        public int? KeyFrameInterval;
    }
    public class FocusInfo
    {
        public FocusMode Mode;
        public bool Enable;
        public CommonAttribute Value;
        public CommonAttribute Speed;
        public FocusRegion Region;
        public FocusRegionV2 RegionV2;
        /// <summary>
        /// Starts at 1, but CameraInfoParser overwrites it from JSON, with 0 when the key is
        /// absent.
        /// </summary>
        public int RegionVersion = 1;
    }
    public class LedPartInfo
    {
        public int Index;
        public int Level;
        public bool Enable = true;

        public LedPartInfo(int index, bool enable, int level)
        {
            Index = index;
            Enable = enable;
            Level = level;
        }
    }
}
