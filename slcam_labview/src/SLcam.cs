/*
 * Wraps a native camera library through P/Invoke and keeps one opened device handle per instance
 * in _handle. A session runs in this order: apiInit, openByIndex, then getVideoFormat and
 * getCaptureCapabilities to list modes, getResolutions to parse the chosen one, setCaptureContext,
 * repeated readFrame calls, and finally close and apiDestroy. Most per-device methods first check
 * HandleInvalid and then turn the native integer status into a bool through CheckHResult, so false
 * can mean either that no device is open or that the native call failed. Frames are copied into
 * one reused int array, one int per BGRA pixel, and that same array is returned to callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace slcam_labview
{
    public partial class SLcam
    {
        /// <summary>
        /// Name of the device opened by openByIndex. setCaptureContext copies it into the capture
        /// context, and close clears it. The private open(string) path does not set it.
        /// getUniqueName returns an empty string while it is null or empty.
        /// </summary>
        private string _unique_name;
        /// <summary>
        /// Last capture context sent to the device. setCaptureContext builds it from scratch;
        /// setResolution edits only its resolution and fps and sends it again. setResolution
        /// therefore depends on this struct already holding a positive resolution from an earlier
        /// setCaptureContext.
        /// </summary>
        private SLcamCaptureContext _context;
        /// <summary>
        /// Sets SizeConst of SLcamDevInfos.cameras, so it must equal the native array length.
        /// Otherwise the marshaled layout shifts and nb_cameras is read from the wrong offset.
        /// </summary>
        private const int SLCAM_MAX_DEVICES = 16;
        /// <summary>
        /// Sets SizeConst of SLcamVideoCaptureCapabilities.video_caps. It must match the native
        /// capability array length for the same layout reason, since nb_caps follows the inline
        /// array.
        /// </summary>
        private const int SLCAM_MAX_CAP_SIZE = 32;
        /// <summary>
        /// Native device handle from slcam_open. IntPtr.Zero means no device is open: HandleInvalid
        /// tests exactly this, and close and apiDestroy both reset the handle to zero.
        /// </summary>
        private IntPtr _handle;
        /// <summary>
        /// Pixel buffer reused across readFrame calls and handed out to callers directly, so each
        /// successful read overwrites the array returned by the previous read. It only ever grows,
        /// so after a drop in resolution its length can exceed width*height.
        /// </summary>
        private int[] _frameBuffer;
        /// <summary>
        /// Static, so the delegate handed to the native logger stays reachable for the life of the
        /// process. Without this reference the garbage collector could reclaim the delegate while
        /// native code still holds its function pointer. readFrame also invokes it to report
        /// exceptions, and does nothing when no callback has been registered.
        /// </summary>
        private static SLcamLogCallback _logCallback;

        #region dll
        /// <summary>
        /// Every import below binds to this library name with the cdecl convention. ExactSpelling
        /// stops the runtime from probing for A- or W-suffixed entry points, so each extern name
        /// must match the exported symbol exactly.
        /// </summary>
        private const string SLCamDll = "slcam.dll";
        private const CallingConvention cc = CallingConvention.Cdecl;

        /// <summary>
        /// Library-wide setup. apiInit calls it and treats any non-negative status as success.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_api_init();

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_api_destroy();

        /// <summary>
        /// The enum is marshaled as its underlying int: TRACE is 0 and OFF is 6.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_log_set_level(SLcamLogLevel level);

        /// <summary>
        /// Marshals the pattern as a single-byte ANSI string (LPStr); only slcam_upgrade further
        /// down takes a wide LPWStr path.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_log_set_pattern([MarshalAs(UnmanagedType.LPStr)] string pattern);

        /// <summary>
        /// The native side keeps the function pointer of the passed delegate, which is why
        /// RegisterLogCallback parks the delegate in a static field.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_log_set_callback(SLcamLogCallback callback);

        /// <summary>
        /// Fills a fixed 16-slot SLcamDevInfos passed by reference; only the first nb_cameras slots
        /// describe real devices.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_enum_devices(ref SLcamDevInfos info);

        /// <summary>
        /// On success, cam receives the handle that every other per-device import takes as its
        /// first argument. The name is sent as ANSI text.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_open([MarshalAs(UnmanagedType.LPStr)] string unique_name, out IntPtr cam);

        /// <summary>
        /// Returns up to SLCAM_MAX_CAP_SIZE entries, each pairing a resolution and video format
        /// with its frame rates; nb_caps says how many are filled.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_capture_capabilities(IntPtr cam, out SLcamVideoCaptureCapabilities capabilities);

        /// <summary>
        /// Passed by ref, so the native side reads the whole context struct, including its inline
        /// 128-character ANSI name.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_capture_context(IntPtr cam, ref SLcamCaptureContext ctx);
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_close(IntPtr cam);

        /// <summary>
        /// Fills an SLcamVideoFrame whose plane pointers belong to the native library. readFrame
        /// pairs every read with slcam_free_frame in its finally block.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_read_frame(IntPtr cam, ref SLcamVideoFrame frame);

        /// <summary>
        /// Releases the native buffers that slcam_read_frame attached to the frame struct; takes
        /// the same struct by ref.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_free_frame(ref SLcamVideoFrame frame);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_focus_mode(IntPtr cam, int mode);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_focus_mode(IntPtr cam, out int mode);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_focus_state(IntPtr cam, out int state);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_focus(IntPtr cam, int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_focus(IntPtr cam, out int value);

        /// <summary>
        /// Range getters return minimum, maximum, default and step through four out ints. The same
        /// shape repeats below for hue, sharpness, saturation, contrast, zoom, exposure, gamma,
        /// white balance, temperature, focus speed and contrast enhancement.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_focus_range(IntPtr cam, out int min_value, out int max_value, out int def_value,
            out int step_value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_auto_focus_range(IntPtr cam, int min_value, int max_value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_auto_focus_range(IntPtr cam, out int min_value, out int max_value);

        /// <summary>
        /// Step the focus by one unit with no argument; paired with slcam_decrease_focus below.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_increase_focus(IntPtr cam);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_decrease_focus(IntPtr cam);

        /// <summary>
        /// Three focus-region variants follow: v1 takes a point, v2 adds enable and mode flags, and
        /// v3 takes an enable flag plus a rectangle of x, y, width and height.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_focus_region_v1(IntPtr cam, int x, int y);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_focus_region_v1(IntPtr cam, out int x, out int y);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_focus_region_v2(IntPtr cam, int enable, int mode, int x, int y);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_focus_region_v2(IntPtr cam, out int enable, out int mode, out int x, out int y);

        /// <summary>
        /// Eight out values grouped by kind with x before y: minimum, maximum, default and step for
        /// each axis.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_focus_region_range(IntPtr cam, out int min_x, out int min_y, out int max_x, out int max_y,
            out int def_x, out int def_y, out int step_x, out int step_y);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_focus_region_v3(IntPtr cam, int enable, int x, int y, int width, int height);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_focus_region_v3(IntPtr cam, out int enable, out int x, out int y, out int width, out int height);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_version(IntPtr cam, out int version);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_power_line_frequency(IntPtr cam, int flag);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_power_line_frequency(IntPtr cam, out int flag);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_mirror(IntPtr cam, int enable);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_mirror(IntPtr cam, out int enable);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_flip(IntPtr cam, int enable);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_flip(IntPtr cam, out int enable);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_hue(IntPtr cam, int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_hue(IntPtr cam, out int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_hue_range(IntPtr cam, out int min_value, out int max_value, out int def_value, out int step_value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_sharpness(IntPtr cam, int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_sharpness(IntPtr cam, out int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_sharpness_range(IntPtr cam, out int min_value, out int max_value, out int def_value,
            out int step_value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_saturation(IntPtr cam, int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_saturation(IntPtr cam, out int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_saturation_range(IntPtr cam, out int min_value, out int max_value, out int def_value,
            out int step_value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_contrast(IntPtr cam, int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_contrast(IntPtr cam, out int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_contrast_range(IntPtr cam, out int min_value, out int max_value, out int def_value,
            out int step_value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_zoom(IntPtr cam, int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_zoom(IntPtr cam, out int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_ozoom_range(IntPtr cam, out int min_value, out int max_value, out int def_value,
            out int step_value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_dzoom_range(IntPtr cam, out int min_value, out int max_value, out int def_value,
            out int step_value);

        /// <summary>
        /// The signed byte gives the relative zoom direction and amount; the two unsigned bytes
        /// carry digital zoom and speed. Managed values must fit -128..127 and 0..255 respectively.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_zoom_relative(IntPtr cam, sbyte zoom_rel, byte digital_zoom, byte speed);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_zoom_relative(IntPtr cam, out sbyte zoom_rel, out byte digital_zoom, out byte speed);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_zoom_speed(IntPtr cam, int speed);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_zoom_speed(IntPtr cam, out int speed);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_exposure_mode(IntPtr cam, int mode);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_exposure_mode(IntPtr cam, out int mode);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_exposure_compensation(IntPtr cam, int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_exposure_compensation(IntPtr cam, out int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_exposure_compensation_range(IntPtr cam, out int min_value, out int max_value, out int def_value,
            out int step_value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_exposure_time(IntPtr cam, int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_exposure_time(IntPtr cam, out int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_exposure_time_range(IntPtr cam, out int min_value, out int max_value, out int def_value,
            out int step_value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_long_exposure_time(IntPtr cam, int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_long_exposure_time(IntPtr cam, out int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_long_exposure_time_range(IntPtr cam, out int min_value, out int max_value, out int def_value,
            out int step_value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_exposure_gain(IntPtr cam, int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_exposure_gain(IntPtr cam, out int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_exposure_gain_range(IntPtr cam, out int min_value, out int max_value, out int def_value,
            out int step_value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_exposure_gain_unit(IntPtr cam, int unit);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_exposure_gain_unit(IntPtr cam, out int unit);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_gamma(IntPtr cam, int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_gamma(IntPtr cam, out int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_gamma_range(IntPtr cam, out int min_value, out int max_value, out int def_value,
            out int step_value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_white_balance_mode(IntPtr cam, int mode);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_white_balance_mode(IntPtr cam, out int mode);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_white_balance_temperature(IntPtr cam, int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_white_balance_temperature(IntPtr cam, out int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_white_balance_temperature_range(IntPtr cam, out int min_value, out int max_value, out int def_value,
            out int step_value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_white_balance_component_red(IntPtr cam, int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_white_balance_component_red(IntPtr cam, out int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_white_balance_component_red_range(IntPtr cam, out int min_value, out int max_value, out int def_value,
            out int step_value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_white_balance_component_green(IntPtr cam, int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_white_balance_component_green(IntPtr cam, out int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_white_balance_component_green_range(IntPtr cam, out int min_value, out int max_value,
            out int def_value, out int step_value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_white_balance_component_blue(IntPtr cam, int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_white_balance_component_blue(IntPtr cam, out int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_white_balance_component_blue_range(IntPtr cam, out int min_value, out int max_value,
            out int def_value, out int step_value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_auto_exposure_region(IntPtr cam, int x, int y, int w, int h);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_auto_exposure_region(IntPtr cam, out int x, out int y, out int w, out int h);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_auto_whitebalance_region(IntPtr cam, int x, int y, int w, int h);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_auto_whitebalance_region(IntPtr cam, out int x, out int y, out int w, out int h);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_scene(IntPtr cam, int flag);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_scene(IntPtr cam, out int flag);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_drc(IntPtr cam, int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_drc(IntPtr cam, out int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_cac(IntPtr cam, int enable);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_cac(IntPtr cam, out int enable);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_ldci(IntPtr cam, int enable);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_ldci(IntPtr cam, out int enable);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_bayer_shp(IntPtr cam, int enable);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_bayer_shp(IntPtr cam, out int enable);

        /// <summary>
        /// The LED is addressed by led index and part index; slcam_get_led_info reports how many of
        /// each exist and the level range.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_led(IntPtr cam, int led_index, int part_index, int level);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_led(IntPtr cam, int led_index, int part_index, out int level);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_led_info(IntPtr cam, out int led_number, out int part_number, out int min_level, out int max_level,
            out int def_level, out int step_level);

        /// <summary>
        /// Four levels in up, left, right, down order, one call for all sides.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_a3xx_all_led(IntPtr cam, int up, int left, int right, int down);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_a3xx_all_led(IntPtr cam, out int up, out int left, out int right, out int down);

        /// <summary>
        /// Per-part form of the call above, with a separate enable flag and level.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_a3xx_led(IntPtr cam, int partIndex, int enable, int level);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_a3xx_led(IntPtr cam, int partIndex, out int enable, out int level);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_defog(IntPtr cam, int enable);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_defog(IntPtr cam, out int enable);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_user_id(IntPtr cam, int user_id);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_user_id(IntPtr cam, out int user_id);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_windows_version(IntPtr cam, int windows_version);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_model_suffix(IntPtr cam, [Out] out string suffix);

        /// <summary>
        /// The only public import; its file path is marshaled as a wide string. The progress
        /// delegate is passed straight to native code without being stored, so the caller owns its
        /// lifetime for as long as the library may invoke it.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        public static extern int slcam_upgrade(IntPtr cam, [MarshalAs(UnmanagedType.LPWStr)] string filePath, SLcamProgressCallback callback,
            IntPtr ctx);
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_device_name(IntPtr cam, [MarshalAs(UnmanagedType.LPStr)] string name);

        /// <summary>
        /// The caller supplies the byte buffer and its length; the library reports the bytes
        /// written in readLen, which GetUniqueId uses to trim the array.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_unique_id(IntPtr cam, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeConst = 16)]
            byte[] uniqueId, int len, [Out] out int readLen);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_gamma_mode(IntPtr cam, out int mode);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_gamma_mode(IntPtr cam, int mode);

        /// <summary>
        /// Points go out as an array of two-byte SLPoint structs with an explicit count, which the
        /// native side uses as the number of entries to read.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_gamma_bezier_curve(IntPtr cam, SLPoint[] points, int size);

        /// <summary>
        /// [Out] copies native writes back into the caller's preallocated array. real_size reports
        /// how many points the device holds, independent of the array size.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_gamma_bezier_curve(IntPtr cam, [Out] SLPoint[] points, int size, out int real_size);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_set_roi_region(IntPtr cam, int enable, int x, int y, int width, int height);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        internal static extern int slcam_get_roi_region(IntPtr cam, out int enable, out int x, out int y, out int width, out int height);

        /// <summary>
        /// Imports from here on have default private accessibility and are reached only through the
        /// wrapper methods further down.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_set_sharpness_enhancement(IntPtr cam, int enable);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_get_sharpness_enhancement(IntPtr cam, out int enable);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_set_high_performance_mode(IntPtr cam, int enable);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_get_high_performance_mode(IntPtr cam, out int enable);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_set_gpio(IntPtr cam, int type, int enable);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_get_gpio(IntPtr cam, int type, out int enable);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_set_target_temperature(IntPtr cam, int temp);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_get_target_temperature(IntPtr cam, out int temp);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_get_current_temperature(IntPtr cam, out int temp);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_get_target_temperature_range(IntPtr cam, out int minValue, out int maxValue, out int defValue, out int stepValue);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_set_detect_temperature_interval(IntPtr cam, int time);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_get_detect_temperature_interval(IntPtr cam, out int time);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_get_detect_temperature_interval_range(IntPtr cam, out int minValue, out int maxValue, out int defValue, out int stepValue);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_get_distance(IntPtr cam, out int distance);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_set_focus_speed(IntPtr cam, int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_get_focus_speed(IntPtr cam, out int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_get_focus_speed_range(IntPtr cam, out int minValue, out int maxValue, out int defValue, out int stepValue);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_set_auto_exposure_region_v2(IntPtr cam, int enable, int x, int y, int w, int h);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_get_auto_exposure_region_v2(IntPtr cam, out int enable, out int x, out int y, out int w, out int h);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_set_auto_whitebalance_region_v2(IntPtr cam, int enable, int x, int y, int w, int h);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_get_auto_whitebalance_region_v2(IntPtr cam, out int enable, out int x, out int y, out int w, out int h);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_set_external_exposure(IntPtr cam, int enable);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_get_external_exposure(IntPtr cam, out int enable);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_set_external_exposure_status(IntPtr cam, int status);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_get_external_exposure_status(IntPtr cam, out int status);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_set_contrast_enhancement(IntPtr cam, int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_get_contrast_enhancement(IntPtr cam, out int value);

        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_get_contrast_enhancement_range(IntPtr cam, out int minValue, out int maxValue, out int defValue, out int stepValue);

        /// <summary>
        /// byteLen reports how many of the 256 buffer bytes hold the feature bitmask that
        /// IsFeatureSupported reads bit by bit.
        /// </summary>
        [DllImport(SLCamDll, CallingConvention = cc, ExactSpelling = true)]
        static extern int slcam_get_support(IntPtr cam, out int byteLen, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeConst = 256)] byte[] supportBytes);

        #endregion

        #region com
        /// <summary>
        /// COM apartment entry points from the platform ole32 library. apiInit calls CoUninitialize
        /// on the calling thread before initializing the camera library.
        /// </summary>
        [DllImport("ole32.dll")]
        public static extern int CoInitializeEx(IntPtr pvReserved, uint dwCoInit);

        // COM apartment model constants
        public const uint COINIT_APARTMENTTHREADED = 0x2;

        [DllImport("ole32.dll")]
        public static extern void CoUninitialize();

        /// <summary>
        /// Holds only the width and height of the most recent successful readFrame, which
        /// getWidthAndHeight reports. Its plane pointers are not filled here.
        /// </summary>
        private SLcamVideoFrame _lastValidFrame = new SLcamVideoFrame();
        #endregion

        /// <summary>
        /// Treats any non-negative status as success, following the HRESULT sign convention.
        /// SLCAMRET_FAILURE is 0x80000000, which as an int is -2147483648 and so fails, while 0 and
        /// any positive code pass.
        /// </summary>
        private bool CheckHResult(int ret)
        {
            return ret >= 0;
        }

        /// <summary>
        /// Calls CoUninitialize on the calling thread and then initializes the native library.
        /// Returns true for any non-negative status; enumeration and opening follow this call in
        /// the session order.
        /// </summary>
        public bool apiInit()
        {
            CoUninitialize();
            return slcam_api_init()>=0;
        }

        /// <summary>
        /// Zeroes _handle before tearing down the library, so every per-device wrapper reports
        /// false afterwards. It does not call slcam_close, so an open device is released through
        /// close before this call.
        /// </summary>
        public bool apiDestroy()
        {
            _handle = IntPtr.Zero;
            return slcam_api_destroy()>=0;
        }

        /// <summary>
        /// Returns only the filled slots of the fixed 16-slot array. Unlike CheckHResult, success
        /// here requires the status to equal exactly 0, and anything else yields an empty array.
        /// Take stops at the array length, so a reported count of 20 still returns 16 entries.
        /// </summary>
        private SLcamDevInfo[] EnumerateDevices()
        {
            SLcamDevInfos cameras = new SLcamDevInfos();
            int ret = slcam_enum_devices(ref cameras);
            if (ret != (int)SLCamResultCode.SLCAMRET_SUCCESS)
                return Array.Empty<SLcamDevInfo>();

            return cameras.nb_cameras > 0
                ? cameras.cameras.Take(cameras.nb_cameras).ToArray()
                : Array.Empty<SLcamDevInfo>();
        }

        /// <summary>
        /// Re-enumerates on every call and returns nb_cameras as the native side left it. A freshly
        /// constructed SLcamDevInfos starts with nb_cameras at 0.
        /// </summary>
        public int getDevicesNum()
        {
            SLcamDevInfos cameras = new SLcamDevInfos();
            slcam_enum_devices(ref cameras);
            return cameras.nb_cameras;
        }

        /// <summary>
        /// Level values follow SLcamLogLevel; for example SLCAM_LOG_WARNING (3) and above.
        /// </summary>
        public bool logSetLevel(SLcamLogLevel level)
        {
            return slcam_log_set_level(level) >= 0;
        }

        /// <summary>
        /// The pattern string is passed as ANSI text and its syntax is interpreted by the native
        /// logger.
        /// </summary>
        public bool logSetPattern(string pattern)
        {
            return slcam_log_set_pattern(pattern) >= 0;
        }

        /// <summary>
        /// Enumerates, then opens the device at the given position and caches its handle and unique
        /// name. An index at or past nb_cameras returns IntPtr.Zero without touching _handle or
        /// _unique_name, so a previously opened device stays current. For example, with two cameras
        /// index 1 opens the second and index 2 returns zero.
        /// </summary>
        public IntPtr openByIndex(int index)
        {
            SLcamDevInfos cameras = new SLcamDevInfos();
            slcam_enum_devices(ref cameras);

            if (index >= cameras.nb_cameras)
                return IntPtr.Zero;
            slcam_open(cameras.cameras[index].unique_name, out IntPtr cam);
            _unique_name = cameras.cameras[index].unique_name;
            _handle = cam;
            return cam;

        }

        /// <summary>
        /// Opens a device by unique name and replaces _handle. Unlike openByIndex it leaves
        /// _unique_name unchanged, so a later setCaptureContext carries whatever name is cached.
        /// </summary>
        private IntPtr open(string unique_name)
        {
            slcam_open(unique_name, out IntPtr cam);
            _handle = cam;
            return _handle;
        }

        /// <summary>
        /// Returns the distinct short format names found in the device's capability list, such as
        /// MJPEG or YUY2. There is no handle check; the native query receives _handle as it stands.
        /// </summary>
        public string[] getVideoFormat()
        {
            var formatsHashSet = new HashSet<string>();
            slcam_get_capture_capabilities(_handle, out var capabilities);
            for (int i = 0; i < capabilities.nb_caps; i++)
            {
                // GetName returns null for a native value with no matching SLcamVideoFormat
                // member, so such entries are skipped rather than listed.
                string vidFormat = Enum.GetName(typeof(SLcamVideoFormat), capabilities.video_caps[i].video_fmt);
                if (vidFormat != null)
                {
                    // Keeps only the text after the last underscore: SLCAM_VIDEO_FORMAT_MJPEG
                    // becomes MJPEG. This is the short form that getCaptureCapabilities and
                    // setCaptureContext prefix again.
                    string format = vidFormat.Substring(vidFormat.LastIndexOf('_') + 1);
                    // The set collapses repeats, because several capability entries can share one
                    // format at different resolutions.
                    formatsHashSet.Add(format);
                }             
            }
            return formatsHashSet.ToArray();
        }

        /// <summary>
        /// Lists every resolution offered for one short format name as "width*height" strings, for
        /// example 1920*1080. getResolutions parses that form back into numbers.
        /// </summary>
        public string[] getCaptureCapabilities(string format)
        {
            var dimensionSet = new HashSet<string>();
            slcam_get_capture_capabilities(_handle,out var capabilities);
            string fullFormat = "SLCAM_VIDEO_FORMAT_" + format;
             // Enum.Parse is case-sensitive in this form and throws ArgumentException when the
             // rebuilt name is not a member. The format argument therefore has to be one of the
             // strings from getVideoFormat.
             SLcamVideoFormat videoFormat= (SLcamVideoFormat)Enum.Parse(typeof(SLcamVideoFormat), fullFormat);
            for (int i = 0; i < capabilities.nb_caps; i++)
            {
                // Entries of other formats are skipped, and the set drops duplicate sizes of the
                // same format.
                if(capabilities.video_caps[i].video_fmt== videoFormat)
                dimensionSet.Add($"{capabilities.video_caps[i].resolution.width}*{capabilities.video_caps[i].resolution.height}");
            }
            return dimensionSet.ToArray();
        }

        /// <summary>
        /// Parses the "width*height" strings produced above: "1280*720" gives width 1280 and height
        /// 720. Only an empty string is rejected with false. Text without a '*' throws
        /// IndexOutOfRangeException, a non-numeric part throws FormatException, and a null string
        /// throws when Length is read.
        /// </summary>
        public bool getResolutions(string resolution,out int width, out int height)
        {
            if (resolution.Length <= 0)
            {
                width = 0;
                height=0;
                return false;
            }
            var resolutionsArr = resolution.Split('*');
            width = int.Parse(resolutionsArr[0]);
            height = int.Parse(resolutionsArr[1]);
            return true;
        }


        /// <summary>
        /// Closes the native device, then clears the handle and cached name whatever the native
        /// status, so the instance reads as closed even when slcam_close reports failure.
        /// </summary>
        public bool close()
        {
            int ret=slcam_close(_handle);
            _handle = IntPtr.Zero;
            _unique_name = null;
            return CheckHResult(ret);
        }
        
        /// <summary>
        /// Checked variant used by the fps lookups. With no open device it returns default
        /// capabilities, whose null video_caps makes those lookups return 0 or null.
        /// </summary>
        private bool getCaptureCapabilities(out SLcamVideoCaptureCapabilities capabilities)
        {
            if (HandleInvalid())
            {
                capabilities = default;
                return false;
            }
            int ret= slcam_get_capture_capabilities(_handle, out capabilities);
            return CheckHResult(ret);
        }

        /// <summary>
        /// The index argument is not read. It returns the name cached by the last openByIndex, or
        /// an empty string before any open and after close.
        /// </summary>
        public string getUniqueName(int index)
        {
            if (!string.IsNullOrEmpty(_unique_name))
                return _unique_name;
            return "";
        }

        /// <summary>
        /// Sends a complete capture context. The short format name is expanded back to its enum,
        /// fps is the max_fps listed for that exact resolution and format, and the read format is
        /// fixed to BGRA. That fixed format is what lets readFrame copy each pixel as one 32-bit
        /// int. The context is also kept in _context for setResolution.
        /// </summary>
        public bool setCaptureContext(SLcamVideoResolution resolution, string format)        {
            if (HandleInvalid())
                return false;

            string fullFormat = "SLCAM_VIDEO_FORMAT_" + format;
            SLcamVideoFormat videoFormat = (SLcamVideoFormat)Enum.Parse(typeof(SLcamVideoFormat), fullFormat);
            // For example, if 1920x1080 MJPEG is listed with max_fps 30, fps becomes 30. A
            // resolution and format pair absent from the list gives 0, which is sent as is.
            int fps = GetMaxFpsByResolutionAndFormat(resolution.width, resolution.height, videoFormat);
            // unique_name is the value cached by openByIndex.
            _context = new SLcamCaptureContext
            {
                unique_name = _unique_name,
                cap_fmt = videoFormat,
                read_fmt = SLcamPixFormat.SLCAM_PIX_FORMAT_BGRA,
                resolution = resolution,
                fps = fps
            };
            // Passed by ref to the field itself, so any native write-back lands in _context.
            bool ret= CheckHResult(slcam_set_capture_context(_handle, ref _context));
            
            return ret;
        }
        /// <summary>
        /// Changes only resolution and fps in the stored context and resends it, keeping format and
        /// name. It refuses while _context still has a non-positive resolution, which holds until
        /// setCaptureContext has run once with a positive size. The check looks at the old stored
        /// resolution, not at the new argument.
        /// </summary>
        public bool setResolution(SLcamVideoResolution resolution)
        {
            if (HandleInvalid())
                return false;
            if (_context.resolution.width <= 0 || _context.resolution.height <= 0)
                return false;
            _context.resolution = resolution;
            // The frame rate is recomputed for the new size with the stored format, because
            // max_fps differs per resolution; an unlisted size gives 0.
            int fps = GetMaxFpsByResolutionAndFormat(_context.resolution.width, _context.resolution.height,
                _context.cap_fmt);
            _context.fps = fps;
            return CheckHResult(slcam_set_capture_context(_handle, ref _context));
        }

        /// <summary>
        /// Sends a context built by the caller. With no device, it resets the caller's struct to
        /// default and returns false.
        /// </summary>
        private bool setCaptureContext(ref SLcamCaptureContext context)
        {
            if (HandleInvalid())
            {
                context = default;
                return false;
            }
            int ret = slcam_set_capture_context(_handle, ref context);
            return CheckHResult(ret);
        }

        /// <summary>
        /// Reads one frame, copies its first plane into _frameBuffer as one int per pixel, and
        /// returns that shared array. On any failure after a device check it returns false but
        /// still hands back the previous buffer when one exists, so a display can keep showing the
        /// last image. With no open device, frameData stays null. The finally block frees the
        /// native frame on every path that received plane pointers.
        /// </summary>
        public bool readFrame(out int[] frameData)
        {
            // frameData stays null unless a buffer is handed out below. The bool, not a non-null
            // array, tells whether new pixels arrived.
            frameData = null;
            // A fresh frame struct per call. Its data array is null until the native read fills
            // it, and the finally block tests exactly that.
            SLcamVideoFrame frame = new SLcamVideoFrame();
            try
            {
                if (HandleInvalid())
                {
                    return false;
                }
                int ret = slcam_read_frame(_handle, ref frame);

                if (!CheckHResult(ret))
                {
                    // Returns the last good pixels together with false, so frameData can be
                    // non-null on a failed read.
                    if (_frameBuffer != null)
                        frameData = _frameBuffer;
                    return false;
                }
            
                // A zero or negative size would give a pixel count of zero or less, so such frames
                // are rejected before any copy.
                if (frame.width <= 0 || frame.height <= 0)
                {
                    if(_frameBuffer !=null)
                        frameData = _frameBuffer;
                    return false;
                }

                // Only plane 0 is used. With the BGRA read format set in setCaptureContext, the
                // whole image sits in that single packed plane.
                if (frame.data == null || frame.data.Length == 0 || frame.data[0] == IntPtr.Zero)
                {
                    if (_frameBuffer !=null)
                        frameData = _frameBuffer;
                    return false;
                }

                // One int per BGRA pixel: 1920*1080 gives 2,073,600 ints, about 8.3 MB.
                int totalPixels =  frame.width * frame.height;
                // The buffer only grows. Dropping from 1920*1080 to 640*480 keeps the
                // 2,073,600-int array and copies just 307,200 ints, leaving older pixels in the
                // tail.
                if (_frameBuffer == null || _frameBuffer.Length < totalPixels)
                {
                    // When the buffer being replaced is longer than 85000 ints, the old reference
                    // is dropped and a full collection forced before the larger one is allocated,
                    // so both arrays are not held at once.
                    if(_frameBuffer!=null&&_frameBuffer.Length>85000)
                    {
                        _frameBuffer = null;
                        GC.Collect();                        
                    }
                    _frameBuffer = new int[totalPixels];
                }

                // Bounded by the buffer length. After the growth step above, this equals
                // totalPixels.
                int copyLength = Math.Min(totalPixels, _frameBuffer.Length);
                // Marshal.Copy into an int[] counts in ints, so it reads copyLength*4 bytes from
                // plane 0. linesize is not consulted, so rows are taken as packed lines of width*4
                // bytes.
                Marshal.Copy(frame.data[0], _frameBuffer, 0, copyLength);
                
                // 更新有效帧缓存
                _lastValidFrame.width = frame.width;
                // Only the size is cached; getWidthAndHeight uses it to tell how much of the
                // shared buffer is current.
                _lastValidFrame.height = frame.height;
                
                // The caller gets the shared field itself, not a copy.
                frameData = _frameBuffer;
                return true;
            }
            catch (Exception e)
            {
                // Exceptions are reported through the registered log callback at SLCAM_LOG_ERROR,
                // value 4. Without RegisterLogCallback they are dropped and only false is
                // returned.
                _logCallback?.Invoke((int)SLcamLogLevel.SLCAM_LOG_ERROR, "readFrame failed: " + e.Message);
                return false;
            }
            finally
            {
                // Frees the native frame whenever the read produced a data array, whether the
                // method succeeded, failed or threw.
                if (frame.data != null)
                {
                    slcam_free_frame(ref frame);
                }
            }
        }
        
        /// <summary>
        /// Reports the size of the last successfully read frame, not the configured capture size.
        /// Before the first good readFrame it returns false with zeros. width*height tells how many
        /// leading entries of the readFrame array belong to the current image.
        /// </summary>
        public bool getWidthAndHeight(out int width, out int height) {
            if (_lastValidFrame.width > 0 && _lastValidFrame.height > 0) {
                width = _lastValidFrame.width;
                height = _lastValidFrame.height;
                return true;
            }
            width = 0;
            height = 0;
            return false;
        }

        /// <summary>
        /// The enum is sent as its int value: MANUAL 0, AUTO 1, ONCE 2.
        /// </summary>
        public bool SetFocusMode(SLcamFocusMode mode)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_focus_mode(_handle, (int)mode));
        }


        /// <summary>
        /// Returns the raw int rather than the enum; compare it against SLcamFocusMode. mode is
        /// zeroed first, so it reads 0 when no device is open.
        /// </summary>
        public bool GetFocusMode(out int mode)
        {
            mode = 0;
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_get_focus_mode(_handle, out mode));
        }


        /// <summary>
        /// The state is a raw int from the library; it is 0 when no device is open.
        /// </summary>
        public bool GetFocusState(out int state)
        {
            state = 0;
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_get_focus_state(_handle, out state));
        }


        /// <summary>
        /// The value is passed through unchecked; GetFocusRange reports the valid minimum, maximum
        /// and step.
        /// </summary>
        public bool SetFocus(int value)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_focus(_handle, value));
        }


        /// <summary>
        /// value is 0 with no device; otherwise it is whatever the library wrote.
        /// </summary>
        public bool GetFocus(out int value)
        {
            if (HandleInvalid())
            {
                value = 0;
                return false;
            }
            return CheckHResult(slcam_get_focus(_handle, out value));
        }


        /// <summary>
        /// With no device, all four outputs are zero and the method returns false, so a zero step
        /// alone does not mean the device is absent.
        /// </summary>
        public bool GetFocusRange(out int minValue, out int maxValue, out int defValue,
            out int stepValue)
        {
            if (HandleInvalid())
            {
                minValue = maxValue = defValue =  stepValue = 0;
                return false;
            }
            return CheckHResult(slcam_get_focus_range(_handle, out minValue, out maxValue, out defValue,
                out stepValue));
        }


        /// <summary>
        /// The two bounds go to the library as given; there is no managed check that minValue is
        /// below maxValue.
        /// </summary>
        public bool SetAutoFocusRange(int minValue, int maxValue)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_auto_focus_range(_handle, minValue, maxValue));
        }


        /// <summary>
        /// Reads back the bounds set above; both are 0 with no device.
        /// </summary>
        public bool GetAutoFocusRange(out int minValue, out int maxValue)
        {
            if (HandleInvalid())
            {
                minValue = 0;maxValue = 0;
                return false;
            }
            return CheckHResult(slcam_get_auto_focus_range(_handle, out minValue, out maxValue));
        }

        /// <summary>
        /// A single point; the matching coordinate limits come from GetFocusRegionRange.
        /// </summary>
        public bool SetFocusRegionV1(int x, int y)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_focus_region_v1(_handle, x, y));
        }


        public bool GetFocusRegionV1(out int x, out int y)
        {
            if (HandleInvalid())
            {
                x = y= 0;
                return false;
            }
            return CheckHResult(slcam_get_focus_region_v1(_handle, out x, out y));
        }


        /// <summary>
        /// enable and mode are raw ints forwarded with the point.
        /// </summary>
        public bool SetFocusRegionV2(int enable, int mode, int x, int y)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_focus_region_v2(_handle, enable, mode, x, y));
        }


        /// <summary>
        /// All four outputs are 0 with no device.
        /// </summary>
        public bool GetFocusRegionV2(out int enable, out int mode, out int x, out int y)
        {
            if (HandleInvalid())
            {
                enable = mode = x = y = 0;
                return false;
            }
            return CheckHResult(slcam_get_focus_region_v2(_handle, out enable,out mode, out x, out y));
        }


        /// <summary>
        /// Outputs are grouped by kind with x before y: minimum, maximum, default and step for each
        /// axis. All eight are zero with no device.
        /// </summary>
        public bool GetFocusRegionRange(out int min_x, out int min_y, out int max_x, out int max_y,
                out int def_x, out int def_y, out int step_x, out int step_y)
        {
            if (HandleInvalid())
            {
                min_x= min_y= max_x= max_y= def_x= def_y= step_x= step_y= 0;
                return false;
            }
            return CheckHResult(slcam_get_focus_region_range(_handle, out min_x, out min_y,out max_x,out max_y,
                out def_x,out def_y,out step_x,out step_y));
        }
        
        /// <summary>
        /// Rectangle form of the focus region; the enable flag and size are forwarded unchecked.
        /// </summary>
        public bool SetFocusRegionV3(int enable, int x, int y, int width, int height)
        {
            if (HandleInvalid())
            {
                return false;
            }
            int ret = slcam_set_focus_region_v3(_handle, enable, x, y, width, height);
            return CheckHResult(ret);
        }


        /// <summary>
        /// All five outputs are zeroed before the handle check, so they are defined on every return
        /// path.
        /// </summary>
        public bool GetFocusRegionV3(out int enable, out int x, out int y, out int width, out int height)
        {
            enable = x = y = width = height = 0;
            if (HandleInvalid())
            {
                return false;
            }
            int ret = slcam_get_focus_region_v3(_handle, out enable, out x, out y, out width, out height);
            return CheckHResult(ret);
        }

        /// <summary>
        /// The version is a single int; any field packing inside it is defined by the library.
        /// </summary>
        public bool GetVersion(out int version)
        {
            if (HandleInvalid())
            {
                version = 0;
                return false;
            }
            return CheckHResult(slcam_get_version(_handle, out  version));
        }

        
        /// <summary>
        /// The flag is forwarded as is. SLcamPowerLineFrequence lists 60HZ as 0 and 50HZ as 1, but
        /// this wrapper takes a plain int.
        /// </summary>
        public bool SetPowerLineFrequency(int flag)
        {
            if (HandleInvalid())
            {
                return false;
            }
            return CheckHResult(slcam_set_power_line_frequency(_handle,  flag));
        }

        
        /// <summary>
        /// Reads back the same raw flag; 0 with no device.
        /// </summary>
        public bool GetPowerLineFrequency(out int flag)
        {
            if (HandleInvalid())
            {
                flag = 0;
                return false;
            }
            return CheckHResult(slcam_get_power_line_frequency(_handle, out  flag));
        }

        
        /// <summary>
        /// A plain int switch; the library decides how non-zero values are read.
        /// </summary>
        public bool SetMirror(int enable)
        {
            if (HandleInvalid())
            {
                return false;
            }
            return CheckHResult(slcam_set_mirror(_handle,  enable));
        }

       
        /// <summary>
        /// enable is 0 with no device.
        /// </summary>
        public bool GetMirror(out int enable)
        {
            if (HandleInvalid())
            {
                enable=0;
                return false;
            }
            return CheckHResult(slcam_get_mirror(_handle, out  enable));
        }

        /// <summary>
        /// Same int switch shape as SetMirror, for the vertical counterpart.
        /// </summary>
        public bool SetFlip(int enable)
        {
            if (HandleInvalid())
            {
                return false;
            }
            return CheckHResult(slcam_set_flip(_handle,  enable));
        }


        public bool GetFlip(out int enable)
        {
            if (HandleInvalid())
            {
                enable = 0;
                return false;
            }
            return CheckHResult(slcam_get_flip(_handle, out  enable));
        }


        /// <summary>
        /// Hue, sharpness, saturation, contrast and the other scalar controls below share one
        /// shape: a handle check, then the value is forwarded and the status mapped to bool.
        /// </summary>
        public bool SetHue(int value)
        {
            if (HandleInvalid())
            {
                return false;
            }
            return CheckHResult(slcam_set_hue(_handle, value));
        }
        

        public bool GetHue(out int value)
        {
            if (HandleInvalid())
            {
                value = 0;
                return false;
            }
            return CheckHResult(slcam_get_hue(_handle, out value));
        }
        

        /// <summary>
        /// Use the returned minimum, maximum and step to bound values passed to SetHue.
        /// </summary>
        public bool GetHueRange(out int min_value, out int max_value, out int def_value, out int step_value)
        {
            if (HandleInvalid())
            {
                min_value = max_value = def_value =  step_value = 0;
                return false;
            }
            return CheckHResult(slcam_get_hue_range(_handle, out min_value, out max_value, out def_value, out step_value));
        }
        
        /// <summary>
        /// Forwarded unchecked; GetSharpnessRange reports the limits.
        /// </summary>
        public bool SetSharpness(int value)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_sharpness(_handle, value));
        }
        

        public bool GetSharpness(out int value)
        {
            if (HandleInvalid())
            {
                value = 0;
                return false;
            }
            return CheckHResult(slcam_get_sharpness(_handle, out value));
        }
        

        /// <summary>
        /// Four zeros with no device.
        /// </summary>
        public bool GetSharpnessRange(out int min_value, out int max_value, out int def_value,
            out int step_value)
        {
            if (HandleInvalid())
            {
                min_value= max_value= def_value= step_value=0;
                return false;
            }
            return CheckHResult(slcam_get_sharpness_range(_handle, out min_value, out max_value, out def_value, out step_value));
        }

        /// <summary>
        /// Forwarded unchecked; GetSaturationRange reports the limits.
        /// </summary>
        public bool SetSaturation(int value)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult( slcam_set_saturation(_handle, value));
        }

        public bool GetSaturation(out int value)
        {
            if (HandleInvalid())
            {
                value = 0;
                return false;
            }
            return CheckHResult(slcam_get_saturation(_handle, out value));
        }


        public bool GetSaturationRange(out int min_value, out int max_value, out int def_value,
            out int step_value)
        {
            if (HandleInvalid())
            {
                min_value = max_value = def_value =  step_value = 0;
                return false;
            }

           // Four-value range query mapped through CheckHResult.
           return  CheckHResult(slcam_get_saturation_range(_handle, out min_value, out max_value, out def_value,
                out step_value));
        }

        /// <summary>
        /// Forwarded unchecked; GetContrastRange reports the limits.
        /// </summary>
        public bool SetContrast(int value)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_contrast(_handle, value));
        }


        public bool GetContrast(out int value)
        {
            if (HandleInvalid())
            {
                value = 0;
                return false;
            }
            return CheckHResult(slcam_get_contrast(_handle, out value));
        }


        public bool GetContrastRange(out int min_value, out int max_value, out int def_value,
            out int step_value)
        {
            if (HandleInvalid())
            {
                min_value = max_value = def_value = step_value = 0;
                return false;
            }
            return   CheckHResult(slcam_get_contrast_range(_handle, out min_value, out max_value, out def_value,
                out step_value));
        }


        /// <summary>
        /// One setter covers zoom, while two separate range queries exist: optical through
        /// slcam_get_ozoom_range and digital through slcam_get_dzoom_range.
        /// </summary>
        public bool SetZoom(int value)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_zoom(_handle, value));
        }


        public bool GetZoom(out int value)
        {
            if (HandleInvalid())
            {
                value = 0;
                return false;
            }
            return CheckHResult(slcam_get_zoom(_handle, out value));
        }


        /// <summary>
        /// The optical half of the zoom range.
        /// </summary>
        public bool GetOpticalZoomRange(out int min_value, out int max_value, out int def_value,
            out int step_value)
        {
            if (HandleInvalid())
            {
                min_value = max_value = def_value =  step_value = 0;
                return false;
            }
            return  CheckHResult(slcam_get_ozoom_range(_handle, out min_value, out max_value, out def_value,
                out step_value));
        }


        /// <summary>
        /// The digital half of the zoom range; both range methods zero their outputs with no
        /// device.
        /// </summary>
        public bool GetDigitalZoomRange(out int min_value, out int max_value, out int def_value,
            out int step_value)
        {
            if (HandleInvalid())
            {
                min_value = max_value = def_value = step_value = 0;
                return false;
            }
            return  CheckHResult(slcam_get_dzoom_range(_handle, out min_value, out max_value, out def_value,
                out step_value));
        }


        /// <summary>
        /// The speed is a plain int here, unlike the byte-sized speed argument of SetZoomRelative.
        /// </summary>
        public bool SetZoomSpeed(int speed)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_zoom_speed(_handle, speed));
        }

        public bool GetZoomSpeed(out int speed)
        {
            if (HandleInvalid())
            {
                speed = 0;
                return false;
            }
            return CheckHResult(slcam_get_zoom_speed(_handle, out speed));
        }

        /// <summary>
        /// The enum is sent as its int value: MANUAL 0, AUTO 1.
        /// </summary>
        public bool SetExposureMode(SLcamExposureMode mode)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_exposure_mode(_handle, (int) mode));
        }

        /// <summary>
        /// Raw int result to compare with SLcamExposureMode.
        /// </summary>
        public bool GetExposureMode(out int mode)
        {
            if (HandleInvalid())
            {
                mode = 0;
                return false;
            }

            return CheckHResult(slcam_get_exposure_mode(_handle, out mode));
        }

        /// <summary>
        /// Forwarded unchecked; GetExposureCompensationRange reports the limits.
        /// </summary>
        public bool SetExposureCompensation(int value)
        {
            if (HandleInvalid())
                return false;
            return  CheckHResult(slcam_set_exposure_compensation(_handle, value));
        }


        public bool GetExposureCompensation(out int value)
        {
            if (HandleInvalid())
            {
                value = 0;
                return false;
            }
            return CheckHResult(slcam_get_exposure_compensation(_handle, out value));
        }


        public bool GetExposureCompensationRange(out int min_value, out int max_value,
            out int def_value, out int step_value)
        {
            if (HandleInvalid())
            {
                min_value = max_value = def_value = step_value = 0;
                return false;
            }

            return CheckHResult(slcam_get_exposure_compensation_range(_handle, out min_value, out max_value, out def_value,
                out step_value));
        }


        /// <summary>
        /// Forwarded unchecked; GetExposureTimeRange reports the limits. The unit is whatever the
        /// library uses.
        /// </summary>
        public bool SetExposureTime(int value)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_exposure_time(_handle, value));
        }


        public bool GetExposureTime(out int value)
        {
            if (HandleInvalid())
            {
                value = 0;
                return false;
            }
            return CheckHResult(slcam_get_exposure_time(_handle, out value));
        }


        public bool GetExposureTimeRange(out int min_value, out int max_value, out int def_value,
            out int step_value)
        {
            if (HandleInvalid())
            {
                min_value = max_value = def_value =  step_value = 0;
                return false;
            }
            return CheckHResult(slcam_get_exposure_time_range(_handle, out min_value, out max_value, out def_value,
                out step_value));
        }


        /// <summary>
        /// A separate control with its own range query from the regular exposure time.
        /// </summary>
        public bool SetLongExposureTime(int value)
        {
            if (HandleInvalid())
            {
                return false;
            }
            return CheckHResult(slcam_set_long_exposure_time(_handle, value));
        }


        public bool GetLongExposureTime(out int value)
        {
            // value is zeroed before the handle check, like the long-exposure range outputs below.
            value = 0;
            if (HandleInvalid())
            {
                return false;
            }
            return CheckHResult(slcam_get_long_exposure_time(_handle, out value));
        }

        public bool GetLongExposureTimeRange(out int minValue, out int maxValue, out int defValue,
            out int stepValue)
        {
            minValue = maxValue = defValue = stepValue = 0;
            if (HandleInvalid())
            {
                return false;
            }
            return CheckHResult(slcam_get_long_exposure_time_range(_handle, out minValue, out maxValue, out defValue,
                out stepValue));
        }


        /// <summary>
        /// Forwarded unchecked; GetExposureGainRange reports the limits.
        /// </summary>
        public bool SetExposureGain(int value)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_exposure_gain(_handle, value));
        }


        public bool GetExposureGain(out int value)
        {
            if (HandleInvalid())
            {
                value = 0;
                return false;
            }
            return CheckHResult(slcam_get_exposure_gain(_handle, out value));
        }


        public bool GetExposureGainRange(out int min_value, out int max_value, out int def_value,
            out int step_value)
        {
            if (HandleInvalid())
            {
                min_value = max_value = def_value =  step_value = 0;
                return false;
            }
            return  CheckHResult(slcam_get_exposure_gain_range(_handle, out min_value, out max_value, out def_value,
                out step_value));
        }


        /// <summary>
        /// The unit is a raw int. SLcamGainUnit lists MAGNIFICATION as 0 and DB as 1.
        /// </summary>
        public bool SetExposureGainUnit(int unit)
        {
            if (HandleInvalid())
            {
                return false;
            }
            return CheckHResult(slcam_set_exposure_gain_unit(_handle, unit));
        }


        public bool GetExposureGainUnit(out int unit)
        {
            if (HandleInvalid())
            {
                unit = 0;
                return false;
            }
            return CheckHResult(slcam_get_exposure_gain_unit(_handle, out unit));
        }


        /// <summary>
        /// Forwarded unchecked; GetGammaRange reports the limits. Gamma mode and bezier curve are
        /// separate calls further down.
        /// </summary>
        public bool SetGamma(int value)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_gamma(_handle, value));
        }


        public bool GetGamma(out int value)
        {
            if (HandleInvalid())
            {
                value = 0;
                return false;
            }
            return CheckHResult(slcam_get_gamma(_handle, out value));
        }


        public bool GetGammaRange(out int min_value, out int max_value, out int def_value,
            out int step_value)
        {
            if (HandleInvalid())
            {
                min_value = max_value = def_value = step_value = 0;
                return false;
            }
            return CheckHResult(slcam_get_gamma_range(_handle, out min_value, out max_value, out def_value,
                out step_value));
        }


        /// <summary>
        /// The enum is sent as its int value: MANUAL 0, AUTO 1.
        /// </summary>
        public bool SetWhiteBalanceMode(SLcamWhiteBalanceMode mode)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_white_balance_mode(_handle, (int) mode));
        }


        public bool GetWhiteBalanceMode(out int mode)
        {
            if (HandleInvalid())
            {
                mode=0;
                return false;
            }
            return CheckHResult(slcam_get_white_balance_mode(_handle, out mode));
        }


        /// <summary>
        /// Forwarded unchecked; GetWhiteBalanceTemperatureRange reports the limits.
        /// </summary>
        public bool SetWhiteBalanceTemperature(int value)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_white_balance_temperature(_handle, value));
        }


        public bool GetWhiteBalanceTemperature(out int value)
        {
            if (HandleInvalid())
            {
                value = 0;
                return false;
            }
            return CheckHResult(slcam_get_white_balance_temperature(_handle, out value));
        }


        public bool GetWhiteBalanceTemperatureRange(out int min_value, out int max_value,
            out int def_value, out int step_value)
        {
            if (HandleInvalid())
            {
                min_value = max_value = def_value =  step_value = 0;
                return false;
            }
            return CheckHResult(slcam_get_white_balance_temperature_range(_handle, out min_value, out max_value, out def_value,
                out step_value));
        }


        /// <summary>
        /// The red, green and blue components each have their own setter, getter and range query
        /// with the same shape.
        /// </summary>
        public bool SetWhiteBalanceComponentRed(int value)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_white_balance_component_red(_handle, value));
        }


        public bool GetWhiteBalanceComponentRed(out int value)
        {
            if (HandleInvalid())
            {
                value = 0;
                return false;
            }
            return CheckHResult(slcam_get_white_balance_component_red(_handle, out value));
        }


        public bool GetWhiteBalanceComponentRedRange(out int min_value, out int max_value,
            out int def_value, out int step_value)
        {
            if (HandleInvalid())
            {
                min_value = max_value = def_value =  step_value = 0;
                return false;
            }
            return CheckHResult(slcam_get_white_balance_component_red_range(_handle, out min_value, out max_value, out def_value,
                out step_value));
        }


        public bool SetWhiteBalanceComponentGreen(int value)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_white_balance_component_green(_handle, value));
        }


        public bool GetWhiteBalanceComponentGreen(out int value)
        {
            if (HandleInvalid())
            {
                value = 0;
                return false;
            }
            return  CheckHResult(slcam_get_white_balance_component_green(_handle, out value));
        }


        public bool GetWhiteBalanceComponentGreenRange(out int min_value, out int max_value,
            out int def_value, out int step_value)
        {
            if (HandleInvalid())
            {
                min_value = max_value = def_value =  step_value = 0;
                return false;
            }
            return  CheckHResult(slcam_get_white_balance_component_green_range(_handle, out min_value, out max_value,
                out def_value, out step_value));
        }


        public bool SetWhiteBalanceComponentBlue(int value)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_white_balance_component_blue(_handle, value));
        }


        public bool GetWhiteBalanceComponentBlue(out int value)
        {
            if (HandleInvalid())
            {
                value = 0;
                return false;
            }
            return CheckHResult(slcam_get_white_balance_component_blue(_handle, out value));
        }


        public bool GetWhiteBalanceComponentBlueRange(out int min_value, out int max_value,
            out int def_value, out int step_value)
        {
            if (HandleInvalid())
            {
                min_value = max_value = def_value = step_value = 0;
                return false;
            }
            return CheckHResult(slcam_get_white_balance_component_blue_range(_handle, out min_value, out max_value,
                out def_value, out step_value));
        }


        /// <summary>
        /// The region is given as x, y, width, height and forwarded unchecked; the V2 form further
        /// down adds an enable flag.
        /// </summary>
        public bool SetAutoExposureRegion(int x, int y, int w, int h)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_auto_exposure_region(_handle, x, y, w, h));
        }


        public bool GetAutoExposureRegion(out int x, out int y, out int w, out int h)
        {
            if (HandleInvalid())
            {
                x = y = w = h = 0;
                return false;
            }
            return CheckHResult(slcam_get_auto_exposure_region(_handle, out x, out y, out w, out h));
        }


        /// <summary>
        /// Same rectangle layout as the auto-exposure region.
        /// </summary>
        public bool SetAutoWhiteBalanceRegion(int x, int y, int w, int h)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_auto_whitebalance_region(_handle, x, y, w, h));
        }


        public bool GetAutoWhiteBalanceRegion(out int x, out int y, out int w, out int h)
        {
            if (HandleInvalid())
            {
                x = y = w =  h = 0;
                return false;
            }
            return CheckHResult(slcam_get_auto_whitebalance_region(_handle, out x, out y, out w, out h));
        }


        /// <summary>
        /// The scene flag is a raw int forwarded as is.
        /// </summary>
        public bool SetScene(int flag)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_scene(_handle, flag));
        }


        public bool GetScene(out int flag)
        {
            if (HandleInvalid())
            {
                flag = 0;
                return false;
            }
            return CheckHResult(slcam_get_scene(_handle, out flag));
        }

        /// <summary>
        /// A single int level forwarded unchecked.
        /// </summary>
        public bool SetDRC(int value)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_drc(_handle, value));
        }


        public bool GetDRC(out int value)
        {
            if (HandleInvalid())
            {
                value = 0;
                return false;
            }
            return CheckHResult(slcam_get_drc(_handle, out value));
        }


        /// <summary>
        /// The CAC, LDCI and Bayer SHP controls below are plain int switches sharing the same
        /// wrapper shape.
        /// </summary>
        public bool SetCAC(int enable)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_cac(_handle, enable));
        }


        public bool GetCAC(out int enable)
        {
            if (HandleInvalid())
            {
                enable = 0;
                return false;
            }
            return CheckHResult(slcam_get_cac(_handle, out enable));
        }


        public bool SetLDCI(int enable)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_ldci(_handle, enable));
        }


        public bool GetLDCI(out int enable)
        {
            if (HandleInvalid())
            {
                enable = 0;
                return false;
            }
            return  CheckHResult(slcam_get_ldci(_handle, out enable));
        }


        public bool SetBayerSHp(int enable)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_bayer_shp(_handle, enable));
        }


        public bool GetBayerSHp(out int enable)
        {
            if (HandleInvalid())
            {
                enable = 0;
                return false;
            }
            return CheckHResult(slcam_get_bayer_shp(_handle, out enable));
        }
        
        /// <summary>
        /// led_index and part_index select the target; GetLEDInfo reports how many LEDs and parts
        /// exist and the level range to use.
        /// </summary>
        public bool SetLED(int led_index, int part_index, int level)
        {
            if (HandleInvalid())
                return false;
            return  CheckHResult(slcam_set_led(_handle, led_index, part_index, level));
        }


        public bool GetLED(int led_index, int part_index, out int level)
        {
            if (HandleInvalid())
            {
                level = 0;
                return false;
            }
            return CheckHResult(slcam_get_led(_handle, led_index, part_index, out level));
        }

        /// <summary>
        /// Six outputs: the LED count, the part count, then minimum, maximum, default and step of
        /// the level. All six are zero with no device.
        /// </summary>
        public bool GetLEDInfo(out int led_number, out int part_number, out int min_level,
            out int max_level, out int def_level, out int step_level)
        {
            if (HandleInvalid())
            {
                led_number = part_number= min_level = max_level = def_level = step_level = 0;
                return false;
            }
            return  CheckHResult(slcam_get_led_info(_handle, out led_number, out part_number, out min_level, out max_level,
                out def_level, out step_level));
        }


        /// <summary>
        /// A plain int switch.
        /// </summary>
        public bool SetDefog(int enable)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_defog(_handle, enable));
        }


        public bool GetDefog(out int enable)
        {
            if (HandleInvalid())
            {
                enable = 0;
                return false;
            }
            return CheckHResult(slcam_get_defog(_handle, out enable));
        }


        /// <summary>
        /// The ID is stored on the device as an int; GetUserID reads it back.
        /// </summary>
        public bool SetUserID(int user_id)
        {
            if (HandleInvalid())
                return false;
            return  CheckHResult(slcam_set_user_id(_handle, user_id));
        }


        public bool GetUserID(out int user_id)
        {
            if (HandleInvalid())
            {
                user_id = 0;
                return false;
            }
            return  CheckHResult(slcam_get_user_id(_handle, out user_id));
        }


        /// <summary>
        /// Steps focus without an argument. Its size is chosen by the library.
        /// </summary>
        public bool IncreaseFocus()
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_increase_focus(_handle));
        }


        public bool DecreaseFocus()
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_decrease_focus(_handle));
        }
        

        /// <summary>
        /// Byte-typed arguments match the native signature, so out-of-range values fail to compile
        /// instead of being truncated.
        /// </summary>
        public bool SetZoomRelative(sbyte zoom_rel, byte digital_zoom, byte speed)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_zoom_relative(_handle, zoom_rel, digital_zoom, speed));
        }


        /// <summary>
        /// All three outputs are zeroed before the handle check.
        /// </summary>
        public bool GetZoomRelative(out sbyte zoom_rel, out byte digital_zoom,
            out byte speed)
        {
            zoom_rel = 0;
            digital_zoom = speed = 0;
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_get_zoom_relative(_handle, out zoom_rel, out digital_zoom,
                out speed));
        }
        

        /// <summary>
        /// Four levels in up, left, right, down order.
        /// </summary>
        public bool SetA3XXAllLED(int up, int left, int right, int down)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_a3xx_all_led(_handle, up, left, right, down));
        }


        public bool GetA3XXAllLED(out int up, out int left, out int right,
            out int down)
        {
            up = left = right = down = 0;
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_get_a3xx_all_led(_handle, out up, out left, out right,
                out down));
        }


        /// <summary>
        /// The bool becomes 1 or 0 for the native int flag.
        /// </summary>
        public bool SetA3xxLed(int partIndex, bool enable, int brightnessLevel)
        {
            if (HandleInvalid())
                return false;
            return CheckHResult(slcam_set_a3xx_led(_handle,  partIndex,  enable ? 1 : 0,  brightnessLevel));
        }


        /// <summary>
        /// Any non-zero native flag reads as enabled. The flag is converted even when the status
        /// reports failure, so enable is meaningful only when the method returns true.
        /// </summary>
        public bool GetA3xxLed(int partIndex, out bool enable, out int brightnessLevel)
        {
            if (HandleInvalid())
            {
                enable=false;
                brightnessLevel = 0;
                return false;
            }
            bool ret = CheckHResult(slcam_get_a3xx_led(_handle, partIndex, out int e, out brightnessLevel));
            enable=e != 0;
            return ret;
        }
        

        /// <summary>
        /// suffix starts as an empty string and is replaced by the marshaled native string only
        /// when a device is open.
        /// </summary>
        public bool GetModelSuffix(out string suffix)
        {
            suffix = string.Empty;
            if (HandleInvalid())
            {
                return false;
            }
            int ret = slcam_get_model_suffix(_handle, out suffix);
            return CheckHResult(ret);
        }


        /// <summary>
        /// The version number is forwarded as a raw int.
        /// </summary>
        public bool SetWindowsVersion(int windows_version)
        {
            if (HandleInvalid())
            {
                return false;
            }

            return CheckHResult(slcam_set_windows_version(_handle, windows_version));
        }
        
        /// <summary>
        /// Appends one line per message to log.txt on the current user's desktop, opening and
        /// closing the file each time. For example, level 4 with "readFrame failed: x" writes "Log
        /// Level: 4, Message: readFrame failed: x". It runs on whichever thread the library or
        /// readFrame calls it from, and it takes no lock.
        /// </summary>
        public static void MyLogCallbackFunction(int level, string msg)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            string filePath = Path.Combine(path, "log.txt");
            
            using (StreamWriter writer = new StreamWriter(filePath, true))
            {
                writer.WriteLine($"Log Level: {level}, Message: {msg}");
            }
        }

        /// <summary>
        /// Connects MyLogCallbackFunction to the native logger and to readFrame's error path. A
        /// repeated call replaces the static delegate and registers the new one.
        /// </summary>
        public void RegisterLogCallback()
        {
           
            // 创建委托实例
           SLcamLogCallback log = new SLcamLogCallback(MyLogCallbackFunction);
            // Stored before registration, so the delegate is already reachable when native code
            // first holds it.
            _logCallback = log;
            // 调用 API 注册日志回调函数
            slcam_log_set_callback(log);

        }
        #region Oper

        /// <summary>
        /// Passes the path, the progress callback and an opaque context pointer straight through;
        /// the result maps to bool like the other calls.
        /// </summary>
        public bool Upgrade(string filePath,SLcamProgressCallback callback,IntPtr ctx)
        {
            if (HandleInvalid())
            {
                return false;
            }
            return CheckHResult(slcam_upgrade(_handle, filePath,callback, ctx));

        }

        /// <summary>
        /// The name is sent as ANSI text, so characters outside the current code page may not
        /// survive.
        /// </summary>
        public bool SetDeviceName(string name)
        {
            if (HandleInvalid())
            {
                return false;
            }
            return CheckHResult(slcam_set_device_name(_handle,name));

        }

        /// <summary>
        /// Allocates maxLength bytes, lets the library fill them, and trims the array to
        /// actualLength on success: maxLength 16 with actualLength 8 gives an 8-byte array. With no
        /// device, it returns false with a zero-filled array of maxLength and actualLength 0. On
        /// native failure, the untrimmed array is left in uniqueId.
        /// </summary>
        public bool GetUniqueId(out byte[] uniqueId,int maxLength,out int actualLength)
        {
            uniqueId = new byte[maxLength];
            actualLength = 0;
            if (HandleInvalid())
            {
                return false;
            }
            int result = slcam_get_unique_id(_handle, uniqueId, maxLength, out actualLength);
            if (!CheckHResult(result))
            {
                return false;
            }
            Array.Resize(ref uniqueId, actualLength);
            return true;

        }
        #endregion
        
        #region EXT7 GammaMode
        /// <summary>
        /// The &amp;&amp; short-circuit skips the native call when no device is open. Modes follow
        /// SLcamGammaMode: NORMAL 0, BEZIER 1.
        /// </summary>
        public bool GetGammaMode(out int mode)
        {
            mode = 0;
            return !HandleInvalid() && CheckHResult(slcam_get_gamma_mode(_handle, out mode));
        }
        
        public bool SetGammaMode(int mode)
        {
            return !HandleInvalid() && CheckHResult(slcam_set_gamma_mode(_handle, mode));
        }
        
        /// <summary>
        /// points and size reach the library independently; size is the number of entries it reads
        /// from the array.
        /// </summary>
        public bool SetGammaBezierCurve(SLPoint[] points,int size)
        {
            return !HandleInvalid() && CheckHResult(slcam_set_gamma_bezier_curve(_handle, points,size));
        }
        
        /// <summary>
        /// The array is allocated at the requested size even when no device is open. realSize says
        /// how many points the device holds; the array is not trimmed to it.
        /// </summary>
        public bool GetGammaBezierCurve(out SLPoint[] points,int size,out int realSize)
        {
            points = new SLPoint[size];
            realSize = 0;
            return !HandleInvalid() && CheckHResult(slcam_get_gamma_bezier_curve(_handle, points,size,out realSize));
        }
        
        #endregion

        #region EXT7功能

        /// <summary>
        /// 设置ROI 区域
        /// </summary>
        public bool SetRoiRegion(int enable, int x, int y, int width, int height)
        {
            if (HandleInvalid())
            {
                return false;
            }
            // The enable flag and rectangle are forwarded as given; they are not compared with the
            // capture resolution.
            return CheckHResult(slcam_set_roi_region(_handle, enable, x, y, width, height));
        }

        /// <summary>
        /// 获取ROI 区域
        /// </summary>
        public bool GetRoiRegion(out int enable, out int x, out int y, out int width, out int height)
        {
            // All five outputs are zeroed before the handle check.
            enable = 0;
            x = 0;
            y = 0;
            width = 0;
            height = 0;
            if (HandleInvalid())
            {
                return false;
            }
            return CheckHResult(slcam_get_roi_region(_handle, out enable, out x, out y, out width, out height));
        }

        /// <summary>
        /// 设置锐化增强 开关 
        /// </summary>
        public bool SetSharpnessEnhancement(bool enable)
        {
            if (HandleInvalid())
            {
                return false;
            }
            // The bool becomes 1 or 0 for the native flag.
            return CheckHResult(slcam_set_sharpness_enhancement(_handle, enable ? 1 : 0));
        }

        /// <summary>
        /// 获取锐化增强 开关 
        /// </summary>
        public bool GetSharpnessEnhancement(out bool enable)
        {
            enable = false;
            if (HandleInvalid())
            {
                return false;
            }
            // Any non-zero native value reads as enabled. e is converted even when the status
            // reports failure.
            bool ret=CheckHResult(slcam_get_sharpness_enhancement(_handle, out int e));
            enable = e != 0;
            return ret;
        }

        /// <summary>
        /// 设置高性能模式 
        /// </summary>
        public bool SetHighPerformanceMode(bool enable)
        {
            if (HandleInvalid())
            {
                return false;
            }
            return CheckHResult(slcam_set_high_performance_mode(_handle, enable ? 1 : 0));
        }

        /// <summary>
        /// 获取高性能模式 
        /// </summary>
        public bool GetHighPerformanceMode(out bool enable)
        {
            enable = false;
            if (HandleInvalid())
            {
                return false;
            }
            // Same int-to-bool conversion as GetSharpnessEnhancement.
            bool ret = CheckHResult(slcam_get_high_performance_mode(_handle, out int e));
            enable = e != 0;
            return ret;
        }

        /// <summary>
        /// 设置风扇等控制 
        /// </summary>
        public bool SetGpio(int type, bool enable)
        {
            if (HandleInvalid())
            {
                return false;
            }
            // type is a raw int. SLcamGpioType numbers the targets from FAN at 0 to REFRIG_LED at
            // 4.
            return CheckHResult(slcam_set_gpio(_handle, type, enable ? 1 : 0));
        }

        /// <summary>
        /// 获取风扇等控制 
        /// </summary>
        public bool GetGpio(int type, out bool enable)
        {
            enable = false;
            if (HandleInvalid())
            {
                return false;
            }
            // Any non-zero state reads as enabled.
            bool ret = CheckHResult(slcam_get_gpio(_handle, type, out int e));
            enable = e != 0;
            return ret;
        }
        /// <summary>
        /// 设置目标温度 
        /// </summary>
        public bool SetTargetTemperature(int temp)
        {
            if (HandleInvalid())
            {
                return false;
            }
            // Forwarded unchecked; GetTargetTemperatureRange reports the limits.
            return CheckHResult(slcam_set_target_temperature(_handle, temp));
        }

        /// <summary>
        /// 获取目标温度 
        /// </summary>
        public bool GetTargetTemperature(out int temp)
        {
            temp = 0;
            if (HandleInvalid())
            {
                return false;
            }
            return CheckHResult(slcam_get_target_temperature(_handle, out temp));
        }
        /// <summary>
        /// 获取当前温度 
        /// </summary>
        public bool GetCurrentTemperature(out int temp)
        {
            temp = 0;
            if (HandleInvalid())
            {
                return false;
            }
            // Read-only: the device reports its measured temperature, and there is no matching
            // setter.
            return CheckHResult(slcam_get_current_temperature(_handle, out temp));
        }

        /// <summary>
        /// 获取目标温度范围 
        /// </summary>
        public bool GetTargetTemperatureRange(out int minValue, out int maxValue, out int defValue, out int stepValue)
        {
            minValue = maxValue = defValue = stepValue = 0;
            if (HandleInvalid())
            {
                return false;
            }
            return CheckHResult(slcam_get_target_temperature_range(_handle, out minValue, out maxValue, out defValue, out stepValue));
        }
        /// <summary>
        /// 设置温度检测时间间隔 
        /// </summary>
        public bool SetDetectTemperatureInterval(int time)
        {
            if (HandleInvalid())
            {
                return false;
            }
            // Forwarded unchecked; GetDetectTemperatureIntervalRange reports the limits.
            return CheckHResult(slcam_set_detect_temperature_interval(_handle, time));
        }

        /// <summary>
        /// 获取温度检测时间间隔 
        /// </summary>
        public bool GetDetectTemperatureInterval(out int time)
        {
            time = 0;
            if (HandleInvalid())
            {
                return false;
            }
            return CheckHResult(slcam_get_detect_temperature_interval(_handle, out time));
        }

        /// <summary>
        /// 获取温度检测时间间隔范围 
        /// </summary>
        public bool GetDetectTemperatureIntervalRange(out int minValue, out int maxValue, out int defValue, out int stepValue)
        {
            minValue = maxValue = defValue = stepValue = 0;
            if (HandleInvalid())
            {
                return false;
            }
            return CheckHResult(slcam_get_detect_temperature_interval_range(_handle, out minValue, out maxValue, out defValue, out stepValue));
        }
        /// <summary>
        /// 获取距离 
        /// </summary>
        public bool GetDistance(out int distance)
        {
            distance = 0;
            if (HandleInvalid())
            {
                return false;
            }
            // Read-only reading from the device; 0 with no device.
            return CheckHResult(slcam_get_distance(_handle, out distance));
        }

        /// <summary>
        /// 设置对焦速度 
        /// </summary>
        public bool SetFocusSpeed(int value)
        {
            if (HandleInvalid())
            {
                return false;
            }
            // Forwarded unchecked; GetFocusSpeedRange reports the limits.
            return CheckHResult(slcam_set_focus_speed(_handle, value));
        }

        /// <summary>
        /// 获取对焦速度 
        /// </summary>
        public bool GetFocusSpeed(out int value)
        {
            if (HandleInvalid())
            {
                value = 0;
                return false;
            }
            return CheckHResult(slcam_get_focus_speed(_handle, out value));
        }

        /// <summary>
        /// 获取对焦速度范围 
        /// </summary>
        public bool GetFocusSpeedRange(out int minValue, out int maxValue, out int defValue, out int stepValue)
        {
            if (HandleInvalid())
            {
                minValue = maxValue = defValue = stepValue = 0;
                return false;
            }
            return CheckHResult(slcam_get_focus_speed_range(_handle, out minValue, out maxValue, out defValue, out stepValue));
        }

        /// <summary>
        /// 设置自动曝光区域 V2
        /// </summary>
        public bool SetAutoExposureRegionV2(int enable, int x, int y, int w, int h)
        {
            if (HandleInvalid())
            {
                return false;
            }
            // Adds an enable flag in front of the rectangle used by SetAutoExposureRegion.
            return CheckHResult(slcam_set_auto_exposure_region_v2(_handle, enable, x, y, w, h));
        }

        /// <summary>
        /// 获取自动曝光区域 V2
        /// </summary>
        public bool GetAutoExposureRegionV2(out int enable, out int x, out int y, out int w, out int h)
        {
            if (HandleInvalid())
            {
                enable = x = y = w = h = 0;
                return false;
            }
            return CheckHResult(slcam_get_auto_exposure_region_v2(_handle, out enable, out x, out y, out w, out h));
        }

        /// <summary>
        /// 设置自动白平衡区域 
        /// </summary>
        public bool SetAutoWhiteBalanceRegionV2(int enable, int x, int y, int w, int h)
        {
            if (HandleInvalid())
            {
                return false;
            }
            // Same enable-plus-rectangle layout as the auto-exposure V2 region.
            return CheckHResult(slcam_set_auto_whitebalance_region_v2(_handle, enable, x, y, w, h));
        }

        /// <summary>
        /// 获取自动白平衡区域 
        /// </summary>
        public bool GetAutoWhiteBalanceRegionV2(out int enable, out int x, out int y, out int w, out int h)
        {
            if (HandleInvalid())
            {
                enable = x = y = w = h = 0;
                return false;
            }
            return CheckHResult(slcam_get_auto_whitebalance_region_v2(_handle, out enable, out x, out y, out w, out h));
        }
        
        /// <summary>
        /// 设置外部测光 
        /// </summary>
        public bool SetExternalExposure(int enable)
        {
            if (HandleInvalid())
            {
                return false;
            }
            // A raw int switch; its state is set and read separately through the status pair
            // below.
            return CheckHResult(slcam_set_external_exposure(_handle, enable));
        }

        /// <summary>
        /// 获取外部测光 
        /// </summary>
        public bool GetExternalExposure(out int enable)
        {
            if (HandleInvalid())
            {
                enable = 0;
                return false;
            }
            return CheckHResult(slcam_get_external_exposure(_handle, out enable));
        }

        /// <summary>
        /// 设置外部测光状态 
        /// </summary>
        public bool SetExternalExposureStatus(int status)
        {
            if (HandleInvalid())
            {
                return false;
            }
            return CheckHResult(slcam_set_external_exposure_status(_handle, status));
        }

        /// <summary>
        /// 获取外部测光状态 
        /// </summary>
        public bool GetExternalExposureStatus(out int status)
        {
            if (HandleInvalid())
            {
                status = 0;
                return false;
            }
            return CheckHResult(slcam_get_external_exposure_status(_handle, out status));
        }
        
        /// <summary>
        /// 设置对比度增强
        /// </summary>
        public bool SetContrastEnhancement(int value)
        {
            if (HandleInvalid())
            {
                return false;
            }
            // Forwarded unchecked; GetContrastEnhancementRange reports the limits.
            return CheckHResult(slcam_set_contrast_enhancement(_handle, value));
        }

        /// <summary>
        /// 获取对比度增强 
        /// </summary>
        public bool GetContrastEnhancement(out int value)
        {
            if (HandleInvalid())
            {
                value = 0;
                return false;
            }
            return CheckHResult(slcam_get_contrast_enhancement(_handle, out value));
        }

        /// <summary>
        /// 获取对比度增强范围 
        /// </summary>
        public bool GetContrastEnhancementRange(out int minValue, out int maxValue, out int defValue, out int stepValue)
        {
            if (HandleInvalid())
            {
                minValue = maxValue = defValue = stepValue = 0;
                return false;
            }
            return CheckHResult(slcam_get_contrast_enhancement_range(_handle, out minValue, out maxValue, out defValue, out stepValue));
        }
        #endregion

        /// <summary>
        /// 获取支持能力
        /// </summary>
        /// <param name="supportBytes">输出的能力字节数组</param>
        /// <returns></returns>
        public bool GetSupport(out byte[] supportBytes)
        {
            // null on every failure path, including a closed device.
            supportBytes = null;
            if (HandleInvalid())
            {
                return false;
            }

            // The fixed 256-byte buffer matches SizeConst in the import.
            byte[] buffer = new byte[256]; // 假设最大256字节
            int length = 0;
            int result = slcam_get_support(_handle, out length, buffer);

            if (CheckHResult(result))
            {
                supportBytes = new byte[length];
                // Only the first length bytes are kept: a length of 7 gives a 7-byte mask covering
                // feature indices 0 to 55.
                Array.Copy(buffer, supportBytes, length);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断是否支持某个采集设备能力
        /// </summary>
        /// <param name="feature">要检查的能力</param>
        /// <returns>是否支持</returns>
        public bool IsFeatureSupported(SLcamFeature feature)
        {
            // Queries the device again on each call. Each feature value is a bit index, least
            // significant bit first. SLCAM_FEATURE_FLIP is 8, giving byteIndex 1 and bitIndex 0
            // with mask 0x01. SLCAM_FEATURE_HUE is 9, giving mask 0x02 in byte 1. Indices beyond
            // the returned length, and any failed query, read as unsupported.
            if (GetSupport(out byte[] supportBytes))
            {
                int byteIndex = (int)feature / 8;
                int bitIndex = (int)feature % 8;
                if (byteIndex < supportBytes.Length)
                {
                    return (supportBytes[byteIndex] & (1 << bitIndex)) != 0;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns max_fps of the first capability entry matching width, height and format exactly.
        /// It returns 0 when nothing matches or when no capabilities were read, including with no
        /// open device. The loop is bounded by nb_caps as filled by the library.
        /// </summary>
        private int GetMaxFpsByResolutionAndFormat(int width, int height, SLcamVideoFormat videoFormat)
        {
            getCaptureCapabilities(out var capabilities);
            if (capabilities.video_caps == null || capabilities.nb_caps <= 0)
                return 0;
            for (int i = 0; i < capabilities.nb_caps; i++)
            {
                var vc = capabilities.video_caps[i];
                if (vc.resolution.width == width &&
                    vc.resolution.height == height &&
                    vc.video_fmt == videoFormat)
                {
                    return vc.max_fps;
                }
            }
            return 0;
        }
        
        /// <summary>
        /// Same first-match search, but it returns a copy of the first fpsNum entries of that
        /// entry's 32-slot list. A matching entry with an empty list does not end the search, so a
        /// later matching entry with a list can still be returned. Otherwise it returns null.
        /// </summary>
        private int[] GetFpsListByResolutionAndFormat(int width, int height, SLcamVideoFormat videoFormat)
        {
            getCaptureCapabilities(out var capabilities);
            if (capabilities.video_caps == null || capabilities.nb_caps <= 0)
                return null;
            for (int i = 0; i < capabilities.nb_caps; i++)
            {
                var vc = capabilities.video_caps[i];
                if (vc.resolution.width == width &&
                    vc.resolution.height == height &&
                    vc.video_fmt == videoFormat)
                {
                    if (vc.fpsList != null && vc.fpsNum > 0)
                    {
                        int[] fpsList = new int[vc.fpsNum];
                        Array.Copy(vc.fpsList, fpsList, vc.fpsNum);

                        return fpsList;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// The handle is zero before openByIndex or open, after close or apiDestroy, and when an
        /// open wrote zero; every guarded wrapper returns false in these states.
        /// </summary>
        private bool HandleInvalid()
        {
            return _handle == IntPtr.Zero;
        }
    }
}
