/*
 * Declares the interop types that the camera wrapper exchanges with the native library. They
 * include sequential structs whose field order and fixed array sizes mirror the native layout,
 * enums whose values cross the boundary as plain ints, and the cdecl callback delegates. Device
 * lists, capabilities and frames use fixed-length inline arrays plus a separate count that says
 * how many entries are valid. SLcamFeature also serves as a bit index into the support mask, so
 * its member order is part of the contract.
 */
using System;
using System.Runtime.InteropServices;

namespace slcam_labview
{
    public partial class SLcam
    {
        #region Struct  

        /// <summary>
        /// Backed by uint so that SLCAMRET_FAILURE can hold 0x80000000. Native calls return int,
        /// and that value cast to int is negative, so CheckHResult treats it as failure.
        /// EnumerateDevices instead compares against SUCCESS, 0, exactly.
        /// </summary>
        public enum SLCamResultCode : uint
        {
            SLCAMRET_SUCCESS = 0x00000000,
            SLCAMRET_FAILURE = 0x80000000
        }

        /// <summary>
        /// Two ints, width then height; also embedded by value in the capability and context
        /// structs.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct SLcamVideoResolution
        {
            public int width;
            public int height;
        }

        /// <summary>
        /// One capture mode: a resolution, a format, its highest frame rate, and a list of the
        /// other rates. setCaptureContext picks max_fps.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SLcamVideoCaptureCapability
        {
            public SLcamVideoResolution resolution;
            public int max_fps;
            public SLcamVideoFormat video_fmt;
            /// <summary>
            /// SizeConst 32 must match the native array, or fpsNum and every later capability
            /// element would be read from shifted offsets. Only the first fpsNum entries hold
            /// rates.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public int[] fpsList;//可用帧率列表
            public int fpsNum;
        }

        /// <summary>
        /// Sent by reference to slcam_set_capture_context. unique_name is an inline 128-character
        /// ANSI buffer, and the marshaler truncates longer names. read_fmt is fixed to BGRA by
        /// setCaptureContext.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct SLcamCaptureContext
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string unique_name;
            public SLcamVideoResolution resolution;
            public SLcamVideoFormat cap_fmt;
            public SLcamPixFormat read_fmt;
            public int fps;
        }

        /// <summary>
        /// One enumerated device with inline 128-character name and unique_name buffers;
        /// openByIndex passes unique_name to slcam_open.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct SLcamDevInfo
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string name;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string unique_name;

            /// <summary>
            /// vendorId is 16 bits and model is a ushort-backed enum, so each occupies two bytes in
            /// the layout.
            /// </summary>
            public ushort vendorId;
            public SLcamModel model;
            public SLcamDevUsbSpeed speed;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SLcamDevInfos//cameras接收电脑连着的摄像头的个数
        {
            /// <summary>
            /// Fixed SLCAM_MAX_DEVICES (16) slots followed by nb_cameras. EnumerateDevices and
            /// openByIndex read only the first nb_cameras slots.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = SLCAM_MAX_DEVICES)]
            public SLcamDevInfo[] cameras;

            public int nb_cameras;
        }

        /// <summary>
        /// Numbered from LOW_SPEED 0 to SUPER_SPEED 3 and stored in each SLcamDevInfo.
        /// </summary>
        public enum SLcamDevUsbSpeed
        {
            SLCAM_USB_LOW_SPEED = 0,
            SLCAM_USB_FULL_SPEED,
            SLCAM_USB_HIGH_SPEED,
            SLCAM_USB_SUPER_SPEED
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SLcamVideoCaptureCapabilities
        {
            /// <summary>
            /// Inline block of SLCAM_MAX_CAP_SIZE (32) entries followed by nb_caps, which bounds
            /// every loop over video_caps.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = SLCAM_MAX_CAP_SIZE)]
            public SLcamVideoCaptureCapability[] video_caps;
            public int nb_caps;
        }

        /// <summary>
        /// UNKNOWN is -1 and the file formats start at 0.
        /// </summary>
        public enum SLcamImgFormat
        {
            SLCAM_IMG_FORMAT_UNKNOWN = -1,
            SLCAM_IMG_FORMAT_PNG = 0,
            SLCAM_IMG_FORMAT_JPG = 1,
            SLCAM_IMG_FORMAT_BMP = 2
        }

        /// <summary>
        /// photo info
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct SLcamFileSaveInfo
        {
            /// <summary>
            /// save_path is marshaled as a pointer to ANSI text and frame as a raw pointer, so the
            /// struct carries references rather than inline data.
            /// </summary>
            public SLcamImgFormat format;
            [MarshalAs(UnmanagedType.LPStr)]
            public string save_path;
            public IntPtr frame;

        }

        /// <summary>
        /// record info
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct SLcamRecordSaveInfo
        {
            /// <summary>
            /// The path is a pointer to ANSI text, followed by three ints for size and rate.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string save_path;
            public int width;
            public int height;
            public int fps;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SLcamVideoFrame
        {
            /// <summary>
            /// Up to four plane pointers and four matching line sizes. readFrame uses only data[0],
            /// because the BGRA read format packs every pixel into one plane.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public IntPtr[] data;//显示存储原始帧数据的缓冲区

            public SLcamPixFormat fmt;//图像格式
            public int width;//图像的宽度
            public int height;//图像的高度
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public int[] linesize;//每行的字节数
            public long pts;//图像的时间戳（微秒）
        }
        
        public enum SLcamGpioType
        {
            /// <summary>
            /// Numbered FAN 0 through REFRIG_LED 4 and passed to SetGpio and GetGpio as a plain
            /// int.
            /// </summary>
            SLCAM_GPIO_FAN,
            SLCAM_GPIO_FAN_LED,
            SLCAM_GPIO_SYS_LED,
            SLCAM_GPIO_REFRIG,
            SLCAM_GPIO_REFRIG_LED
        }
        /// <summary>
        /// 表示支持的能力
        /// </summary>
        public enum SLcamFeature
        {
            /// <summary>
            /// Each member's position is its bit index in the support mask: FOCUS is bit 0 of byte
            /// 0, and FLIP at position 8 is bit 0 of byte 1. Inserting or reordering members shifts
            /// every later bit index that IsFeatureSupported reads.
            /// </summary>
            SLCAM_FEATURE_FOCUS,
            SLCAM_FEATURE_FOCUS_STATE,
            SLCAM_FEATURE_INCREASE_FOCUS,
            SLCAM_FEATURE_FOCUS_REGION_V1,
            SLCAM_FEATURE_FOCUS_REGION_V2,
            SLCAM_FEATURE_FOCUS_REGION_V3,

            SLCAM_FEATURE_POWER_LINE_FREQUENCY,
            SLCAM_FEATURE_MIRROR,
            SLCAM_FEATURE_FLIP,
            SLCAM_FEATURE_HUE,
            SLCAM_FEATURE_SHARPNESS,
            SLCAM_FEATURE_SATURATION,
            SLCAM_FEATURE_CONTRAST,
            SLCAM_FEATURE_ZOOM,
            SLCAM_FEATURE_DZOOM_INDEPENDENT,
            SLCAM_FEATURE_ZOOM_RELATIVE,
            SLCAM_FEATURE_ZOOM_SPEED,
            SLCAM_FEATURE_EXPOSURE_MODE,
            SLCAM_FEATURE_EXPOSURE_TIME,
            SLCAM_FEATURE_LONG_EXPOSURE_TIME,
            SLCAM_FEATURE_EXPOSURE_GAIN_UNIT,
            SLCAM_FEATURE_AUTO_EXPOSURE_REGION,
            SLCAM_FEATURE_AUTO_EXPOSURE_REGION_V2,
            SLCAM_FEATURE_GAMMA,
            SLCAM_FEATURE_WHITE_BALANCE_MODE,
            SLCAM_FEATURE_WHITE_BALANCE_TEMPERATURE,
            SLCAM_FEATURE_AUTO_WHITE_BALANCE_REGION,
            SLCAM_FEATURE_AUTO_WHITE_BALANCE_REGION_V2,
            SLCAM_FEATURE_SCENE,
            SLCAM_FEATURE_DRC,
            SLCAM_FEATURE_CAC,
            SLCAM_FEATURE_LDCI,
            SLCAM_FEATURE_BAYER_SHP,

            SLCAM_FEATURE_LED_A3XX,
            SLCAM_FEATURE_DEFOG,
            SLCAM_FEATURE_USER_ID,
            SLCAM_FEATURE_WINDOWS_VERSION,
            SLCAM_FEATURE_MODEL_SUFFIX,
            
            /// <summary>
            /// Position 38, which is byte 4 bit 6; the EXT7 members follow in sequence from here.
            /// </summary>
            SLCAM_FEATURE_EXT7_UNIQUE_ID,
            SLCAM_FEATURE_EXT7_GAMMA_MODE,
            SLCAM_FEATURE_EXT7_GAMMA_BEZIER_CURVE,
            SLCAM_FEATURE_EXT7_SHARPNESS_ENHANCEMENT,
            SLCAM_FEATURE_EXT7_HIGH_PERFORMANCE_MODE,
            SLCAM_FEATURE_EXT7_GPIO_CONTROL,
            SLCAM_FEATURE_EXT7_TARGET_TEMPERATURE,
            SLCAM_FEATURE_EXT7_CURRENT_TEMPERATURE,
            SLCAM_FEATURE_EXT7_DETECT_TEMPERATURE_INTERVAL,
            SLCAM_FEATURE_EXT7_DISTANCE,
            SLCAM_FEATURE_EXT7_CONTRAST_ENHANCEMENT,
            SLCAM_FEATURE_EXT7_EXTERNAL_EXPOSURE,
            SLCAM_FEATURE_EXT7_EXTERNAL_EXPOSURE_STATUS,
            /// <summary>
            /// Last member, at position 51 (byte 6 bit 3), so a mask needs at least 7 bytes to
            /// cover every feature.
            /// </summary>
            SLCAM_FEATURE_EXT7_FOCUS_SPEED
        }
        /// <summary>
        /// MANUAL 0 and AUTO 1, sent as ints by SetExposureMode.
        /// </summary>
        public enum SLcamExposureMode
        {
            SLCAM_EXPOSURE_MODE_MANUAL,
            SLCAM_EXPOSURE_MODE_AUTO,
        };
        /// <summary>
        /// MANUAL 0, AUTO 1, ONCE 2, sent as ints by SetFocusMode.
        /// </summary>
        public enum SLcamFocusMode
        {
            SLCAM_FOCUS_MODE_MANUAL,
            SLCAM_FOCUS_MODE_AUTO,
            SLCAM_FOCUS_MODE_ONCE,
        };
        /// <summary>
        /// MAGNIFICATION 0 and DB 1; SetExposureGainUnit takes the int form.
        /// </summary>
        public enum SLcamGainUnit
        {
            SLCAM_EXPOSURE_GAIN_MAGNIFICATION,
            SLCAM_EXPOSURE_GAIN_DB,
        };
        /// <summary>
        /// 60HZ is 0 and 50HZ is 1; SetPowerLineFrequency takes a plain int flag.
        /// </summary>
        public enum SLcamPowerLineFrequence
        {
            SLCAM_POWER_LINE_FREQUENCE_60HZ,
            SLCAM_POWER_LINE_FREQUENCE_50HZ,
        }

        /// <summary>
        /// MANUAL 0 and AUTO 1, sent as ints by SetWhiteBalanceMode.
        /// </summary>
        public enum SLcamWhiteBalanceMode
        {
            SLCAM_WHITE_BALANCE_MODE_MANUAL,
            SLCAM_WHITE_BALANCE_MODE_AUTO,
        };

        /// <summary>
        /// Pixel layouts for output frames. Values match SLcamVideoFormat only up to UYVY at 11:
        /// NV12 is 12 here but 15 there, and 12 there is MJPEG. Casting between the two enums is
        /// valid only up to UYVY.
        /// </summary>
        public enum SLcamPixFormat
        {
            SLCAM_PIX_FORMAT_UNKNOWN = -1,

            /* i420, i.e. YCbCr 4:2:0 planar (Y, then Cb, then Cr) */
            SLCAM_PIX_FORMAT_I420 = 0,
            /* jpeg yuv420p */
            SLCAM_PIX_FORMAT_J420 = 1,
            /* i.e. YCbCr 4:2:0 planar format */
            SLCAM_PIX_FORMAT_IYUV = 2,
            SLCAM_PIX_FORMAT_RGB24 = 3,
            SLCAM_PIX_FORMAT_BGR24 = 4,
            SLCAM_PIX_FORMAT_ABGR = 5,
            SLCAM_PIX_FORMAT_ARGB = 6,
            SLCAM_PIX_FORMAT_RGBA = 7,
            SLCAM_PIX_FORMAT_BGRA = 8,
            /* packed bbbbbggggggrrrrr, bpp=16 */
            SLCAM_PIX_FORMAT_RGB565 = 9,
            /* packed YUV 4:2:2 */
            SLCAM_PIX_FORMAT_YUY2 = 10,
            /* packed YUV 4:2:2 */
            SLCAM_PIX_FORMAT_UYVY = 11,
            SLCAM_PIX_FORMAT_NV12 = 12,
            SLCAM_PIX_FORMAT_GRAY8 = 13
        }
        public enum SLcamVideoFormat
        {
            /// <summary>
            /// Member names matter here: getVideoFormat strips the SLCAM_VIDEO_FORMAT_ prefix and
            /// setCaptureContext adds it back before Enum.Parse. Renaming a member changes the
            /// strings callers see and accept.
            /// </summary>
            SLCAM_VIDEO_FORMAT_UNKNOWN = -1,

            /* i420, i.e. YCbCr 4:2:0 planar (Y, then Cb, then Cr) */
            SLCAM_VIDEO_FORMAT_I420 = 0,
            /* jpeg yuv420p */
            SLCAM_VIDEO_FORMAT_J420 = 1,
            /* i.e. YCbCr 4:2:0 planar format */
            SLCAM_VIDEO_FORMAT_IYUV = 2,
            SLCAM_VIDEO_FORMAT_RGB24 = 3,
            SLCAM_VIDEO_FORMAT_BGR24 = 4,
            SLCAM_VIDEO_FORMAT_ABGR = 5,
            SLCAM_VIDEO_FORMAT_ARGB = 6,
            SLCAM_VIDEO_FORMAT_RGBA = 7,
            SLCAM_VIDEO_FORMAT_BGRA = 8,
            /* packed bbbbbggggggrrrrr, bpp=16 */
            SLCAM_VIDEO_FORMAT_RGB565 = 9,
            /* packed YUV 4:2:2 */
            SLCAM_VIDEO_FORMAT_YUY2 = 10,
            /* packed YUV 4:2:2 */
            SLCAM_VIDEO_FORMAT_UYVY = 11,
            SLCAM_VIDEO_FORMAT_MJPEG = 12,
            SLCAM_VIDEO_FORMAT_H264 = 13,
            SLCAM_VIDEO_FORMAT_H265 = 14,
            SLCAM_VIDEO_FORMAT_NV12 = 15
        }
        
        /// <summary>
        /// Cdecl progress callback taking a percent and the opaque context pointer given to
        /// Upgrade.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SLcamProgressCallback(int percent, IntPtr ctx);
        /// <summary>
        /// Backed by ushort to fill the two-byte model field of SLcamDevInfo; UNSUPPORT takes the
        /// top ushort value, 0xFFFF.
        /// </summary>
        public enum SLcamModel : ushort
        {
            /* UVC stream with color and infrared (IR) components */
            SLCAM_MODEL_M112U = 0x112,/* MINI12S USB */
            SLCAM_MODEL_M114U = 0x114,/* MINI14S USB / MINI16S USB */
            SLCAM_MODEL_M202U = 0x202,/* M202U USB */
            /* UVC stream with IR infrared component only */
            SLCAM_MODEL_M122 = 0x122,/* MINI12S */
            SLCAM_MODEL_M124 = 0x124,/* MINI14S / MINI16S */
            SLCAM_MODEL_M212 = 0x212,/* M212 */
            /* UVC stream with color component only */
            SLCAM_MODEL_C310 = 0xC310,/* C310 USB */
            SLCAM_MODEL_C311 = 0xC311,/* C311 USB */
            SLCAM_MODEL_C312 = 0xC312,/* C312 USB */
            SLCAM_MODEL_C313 = 0xC313,/* C313 USB */
            SLCAM_MODEL_C314 = 0xC314,/* C314 USB */
            SLCAM_MODEL_U106 = 0x1106,/* U106 USB */
            SLCAM_MODEL_U108 = 0x1108,/* U108 / U108_2 USB */
            SLCAM_MODEL_U112 = 0x1112,/* U112 / U112_2 USB */
            SLCAM_MODEL_U120 = 0x1120,/* U120 / U120_2 USB */
            /* UVC device, based on gadget */
            SLCAM_MODEL_A311U = 0xA311,/* T-SK311 USB */
            SLCAM_MODEL_A312U = 0xA312,/* T-SK312 USB */
            SLCAM_MODEL_A313 = 0xA313,/* T-SK313 USB */
            SLCAM_MODEL_A314 = 0xA314,/* T-SK314 USB */
            SLCAM_MODEL_A321U = 0xA321,/* T-SK321 USB */
            SLCAM_MODEL_A322U = 0xA322,/* T-SK322 USB */
            SLCAM_MODEL_A323 = 0xA323,/* T-SK323 USB */
            SLCAM_MODEL_A324 = 0xA324,/* T-SK324 USB */
            /* UVC stream with color and IR, dual lens camera product */
            SLCAM_MODEL_U405 = 0x1405,/* U405 USB */
            SLCAM_MODEL_U406 = 0x1406,/* TSDC / T-SD15 USB */
            SLCAM_MODEL_U408 = 0x1408,/* T-SD18 USB */
            /* UVC stream with IR infrared only, single-chip camera product */
            SLCAM_MODEL_U202 = 0x1202,
            SLCAM_MODEL_U205 = 0x1205,
            SLCAM_MODEL_U208 = 0x1208,

            /* UVC stream with color only, focusable series of single-chip camera product */
            SLCAM_MODEL_U304 = 0x1304,/* U304 USB */
            SLCAM_MODEL_U305 = 0x1305,/* SRC305U USB  */
            SLCAM_MODEL_U306 = 0x1306,/* U306 USB */
            SLCAM_MODEL_U308 = 0x1308,/* U308 USB */

            /* UVC stream with color and IR, thermal camera product */
            SLCAM_MODEL_B201 = 0x00F9,

            /* UVC stream with color and IR, UVC device */
            SLCAM_MODEL_L311 = 0x2311,/* L311 USB */
            SLCAM_MODEL_L313 = 0x2313,/* L313 USB */
            SLCAM_MODEL_L314 = 0x2314,/* L314 USB */

            /* UVC stream with color only, fireworks camera product */
            SLCAM_MODEL_R304 = 0x3304,/* R304 USB */

            /* UVC stream with color only, series of medical urology endoscopy camera product */
            SLCAM_MODEL_F901 = 0xF901,/* F901 USB */

            SLCAM_MODEL_L126 = 0x2126,/* L126 USB */
            SLCAM_MODEL_UNSUPPORT = 0xFFFF /* Unsupport device. */
        }

        #endregion
    
        #region 日志相关
        public enum SLcamLogLevel
        {
            /// <summary>
            /// Numbered TRACE 0 through OFF 6. readFrame reports exceptions at SLCAM_LOG_ERROR,
            /// value 4.
            /// </summary>
            SLCAM_LOG_TRACE,
            SLCAM_LOG_DEBUG,
            SLCAM_LOG_INFO,
            SLCAM_LOG_WARNING,
            SLCAM_LOG_ERROR,
            SLCAM_LOG_CRITICAL,
            SLCAM_LOG_OFF
        }


        /// <summary>
        /// Cdecl delegate whose message arrives as an ANSI string pointer; SLcam keeps its
        /// registered instance in the static _logCallback.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void SLcamLogCallback(int level, [MarshalAs(UnmanagedType.LPStr)] string msg);

        #endregion

        #region 伽马功能

        /// <summary>
        /// NORMAL 0 and BEZIER 1, the values GetGammaMode and SetGammaMode exchange as ints.
        /// </summary>
        public enum SLcamGammaMode
        {
            SLCAM_GAMMA_MODE_NORMAL,
            SLCAM_GAMMA_MODE_BEZIER,
        }
        #endregion

        /// <summary>
        /// There is no StructLayout attribute, but C# structs default to sequential layout, so each
        /// point is two consecutive bytes, x then y. The bezier curve imports pass arrays of these,
        /// so each coordinate lies in 0..255.
        /// </summary>
        public struct SLPoint
        {
            public byte x;
            public byte y;
        }
    }
}
