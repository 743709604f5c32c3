/*
 * xUnit tests drive the SLcam wrapper end to end against a native slcam.dll with two cameras. The
 * constructor calls apiInit and Dispose calls apiDestroy, so each test starts from a fresh library
 * state. Open picks a camera by index. SetAndGet and Range take the wrapper's getters as delegates
 * with out parameters, so one helper checks the set, read-back, refusal and range pattern for many
 * settings. The tests go through opening, capture setup, frames, picture, focus, zoom, exposure,
 * white balance, LEDs, identity, firmware upgrade and the feature bitmap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using slcam_labview;
using Xunit;
using static slcam_labview.SLcam;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// SLcam as LabVIEW calls it, against the slcam.dll stand-in (two cameras: usb-1-1-a313 and usb-1-2-u306).
public class SLcamTests : IDisposable
{
    /// <summary>
    /// Func cannot have out parameters, so these delegates let method groups such as _cam.GetFocus
    /// be passed to the helpers.
    /// </summary>
    delegate bool Getter(out int value);
    delegate bool RangeGetter(out int min, out int max, out int def, out int step);

    readonly SLcam _cam = new SLcam();

    public SLcamTests()
    {
        Assert.True(_cam.apiInit());
    }

    public void Dispose()
    {
        _cam.apiDestroy();
    }

    SLcam Open(int index = 0)
    {
        // A non-zero handle means the camera opened. IntPtr.Zero is returned for an index past the
        // last device or after apiDestroy.
        Assert.NotEqual(IntPtr.Zero, _cam.openByIndex(index));
        return _cam;
    }

    // each set is kept and read back; a value outside the range is refused and the value stays
    static void SetAndGet(Func<int, bool> set, Getter get, int value, int outside)
    {
        Assert.True(set(value));
        Assert.True(get(out int read));
        Assert.Equal(value, read);
        // Callers choose a value just past the range, such as 1001 for a focus range of 0 to 1000.
        Assert.False(set(outside));
        Assert.True(get(out read));
        Assert.Equal(value, read);
    }

    static void Range(RangeGetter get, int min, int max, int def)
    {
        Assert.True(get(out int mn, out int mx, out int df, out int step));
        Assert.Equal((min, max, def), (mn, mx, df));
        // The step is only checked to be positive, because its exact size varies by setting.
        Assert.True(step > 0);
    }

    [Fact]
    public void SessionAndLogCallbackWriteTheDesktopLog()
    {
        // The log callback writes Desktop/log.txt under HOME, so HOME is pointed at a temporary
        // folder and restored in finally.
        string home = Environment.GetEnvironmentVariable("HOME");
        string temp = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(temp, "Desktop"));
        Environment.SetEnvironmentVariable("HOME", temp);
        try
        {
            Assert.True(_cam.logSetLevel(SLcamLogLevel.SLCAM_LOG_INFO));
            // With level INFO and the pattern "[%l] %v", opening the first camera logs "[info]
            // open usb-1-1-a313". The callback prefixes this with the level number and "Message:".
            Assert.True(_cam.logSetPattern("[%l] %v"));
            _cam.RegisterLogCallback();
            Open();
            // After raising the level to ERROR, opening the second camera writes nothing, so its
            // name never reaches the log.
            Assert.True(_cam.logSetLevel(SLcamLogLevel.SLCAM_LOG_ERROR));
            _cam.openByIndex(1);
            string log = File.ReadAllText(Path.Combine(temp, "Desktop", "log.txt"));
            Assert.Contains("Log Level: 2, Message: [info] open usb-1-1-a313", log);
            Assert.DoesNotContain("usb-1-2-u306", log);
            Assert.True(_cam.apiDestroy());
            // Once apiDestroy has run, nothing can be opened. Dispose calls apiDestroy again
            // afterwards.
            Assert.Equal(IntPtr.Zero, _cam.openByIndex(0));
        }
        finally
        {
            // Logging is switched off before HOME is restored and the folder deleted, so later
            // tests do not write there.
            _cam.logSetLevel(SLcamLogLevel.SLCAM_LOG_OFF);
            Environment.SetEnvironmentVariable("HOME", home);
            Directory.Delete(temp, true);
        }
    }

    [Fact]
    public void FindOpenAndClose()
    {
        Assert.Equal(2, _cam.getDevicesNum());
        // getUniqueName(0) reports the opened camera's name. It is empty before opening and after
        // closing, even when the opened camera is the second device.
        Assert.Equal("", _cam.getUniqueName(0));
        Open(1);
        Assert.Equal("usb-1-2-u306", _cam.getUniqueName(0));
        Assert.True(_cam.close());
        Assert.Equal("", _cam.getUniqueName(0));
        Assert.False(_cam.GetFocus(out _));
        // once closed, it no longer reaches the camera when another opens it
        var other = new SLcam();
        Assert.NotEqual(IntPtr.Zero, other.openByIndex(1));
        Assert.False(_cam.SetHue(30));
        Assert.False(_cam.close());
        Assert.True(other.close());
        // There are only two devices, so index 2 fails.
        Assert.Equal(IntPtr.Zero, _cam.openByIndex(2));
    }

    [Fact]
    public void CaptureSetup()
    {
        Open();
        Assert.Equal(new[] { "MJPEG", "YUY2" }, _cam.getVideoFormat());
        Assert.Equal(new[] { "1280*720", "640*480" }, _cam.getCaptureCapabilities("YUY2"));
        // getResolutions turns a "W*H" entry from the capabilities list into width and height.
        Assert.True(_cam.getResolutions("1280*720", out int width, out int height));
        Assert.Equal((1280, 720), (width, height));
        var resolution = new SLcamVideoResolution { width = width, height = height };
        // The resolution cannot change before a capture context exists. After the context is set,
        // switching to 640 by 480 works and frames follow the new size.
        Assert.False(_cam.setResolution(resolution));
        Assert.True(_cam.setCaptureContext(resolution, "MJPEG"));
        Assert.True(_cam.setResolution(new SLcamVideoResolution { width = 640, height = 480 }));
        Assert.True(_cam.readFrame(out int[] frame));
        Assert.Equal(640 * 480, frame.Length);
    }

    [Fact]
    public void CaptureContextRefusesWhatIsNotOfferedAndEmptySize()
    {
        Open(1);
        // The second camera refuses 1920 by 1080 in MJPEG and 1280 by 720 in YUY2. An empty size
        // string is refused as well.
        Assert.False(_cam.setCaptureContext(new SLcamVideoResolution { width = 1920, height = 1080 }, "MJPEG"));
        Assert.False(_cam.setCaptureContext(new SLcamVideoResolution { width = 1280, height = 720 }, "YUY2"));
        Assert.False(_cam.getResolutions("", out _, out _));
        Assert.False(_cam.readFrame(out int[] frame));
        // Without a capture context, reading fails and gives no frame at all.
        Assert.Null(frame);
    }

    [Fact]
    public void FramesAreBgraAndMove()
    {
        Open();
        // The size is unknown until a capture context is set.
        Assert.False(_cam.getWidthAndHeight(out _, out _));
        Assert.True(_cam.setCaptureContext(new SLcamVideoResolution { width = 640, height = 480 }, "MJPEG"));
        Assert.True(_cam.readFrame(out int[] first));
        // Cloned so the comparison still holds if readFrame refills the same array.
        int[] firstCopy = (int[])first.Clone();
        Assert.True(_cam.readFrame(out int[] second));
        Assert.True(_cam.getWidthAndHeight(out int width, out int height));
        Assert.Equal((640, 480), (width, height));
        Assert.Equal(640 * 480, second.Length);
        Assert.All(second, pixel => Assert.Equal(0xFF, (pixel >> 24) & 0xFF));
        Assert.NotEqual(firstCopy, second);
    }

    [Fact]
    public void FailedReadGivesTheLastFrame()
    {
        Open();
        _cam.setCaptureContext(new SLcamVideoResolution { width = 640, height = 480 }, "MJPEG");
        Assert.True(_cam.readFrame(out int[] last));
        _cam.close();
        Open();
        Assert.False(_cam.readFrame(out int[] frame));
        // A failed read hands back the same array object as the last good read, even across close
        // and reopen.
        Assert.Same(last, frame);
    }

    [Fact]
    public void CallsBeforeOpenAreRefused()
    {
        Assert.False(_cam.SetFocus(100));
        Assert.False(_cam.GetHueRange(out _, out _, out _, out _));
        Assert.False(_cam.readFrame(out _));
        Assert.False(_cam.setCaptureContext(new SLcamVideoResolution { width = 640, height = 480 }, "MJPEG"));
        // Before opening, every call fails. GetSupport gives a null array and feature queries
        // answer false.
        Assert.False(_cam.GetSupport(out byte[] support));
        Assert.Null(support);
        Assert.False(_cam.IsFeatureSupported(SLcamFeature.SLCAM_FEATURE_FOCUS));
        Assert.False(_cam.Upgrade("firmware.bin", null, IntPtr.Zero));
    }

    [Fact]
    public void Focus()
    {
        Open();
        Assert.True(_cam.SetFocusMode(SLcamFocusMode.SLCAM_FOCUS_MODE_MANUAL));
        Assert.True(_cam.GetFocusMode(out int mode));
        Assert.Equal((int)SLcamFocusMode.SLCAM_FOCUS_MODE_MANUAL, mode);
        Assert.True(_cam.GetFocusState(out int state));
        Assert.Equal(0, state);
        // Focus takes 300 and refuses 1001. The range is 0 to 1000 with default 500.
        SetAndGet(_cam.SetFocus, _cam.GetFocus, 300, 1001);
        Range(_cam.GetFocusRange, 0, 1000, 500);
        Assert.True(_cam.IncreaseFocus());
        Assert.True(_cam.GetFocus(out int focus));
        // Each increase or decrease moves focus by 10, from 300 to 310 and back.
        Assert.Equal(310, focus);
        Assert.True(_cam.DecreaseFocus());
        Assert.True(_cam.GetFocus(out focus));
        Assert.Equal(300, focus);
        Assert.True(_cam.SetAutoFocusRange(100, 900));
        // A range whose minimum lies above its maximum is refused.
        Assert.False(_cam.SetAutoFocusRange(900, 100));
        Assert.True(_cam.GetAutoFocusRange(out int min, out int max));
        Assert.Equal((100, 900), (min, max));
        Assert.True(_cam.SetFocusRegionV1(10, 20));
        Assert.True(_cam.GetFocusRegionV1(out int x, out int y));
        Assert.Equal((10, 20), (x, y));
        Assert.True(_cam.SetFocusRegionV2(1, 1, 30, 40));
        // The V2 getter returns enable, mode, x and y, in the order they were set.
        Assert.True(_cam.GetFocusRegionV2(out int enable, out mode, out x, out y));
        Assert.Equal((1, 1, 30, 40), (enable, mode, x, y));
        Assert.True(_cam.SetFocusRegionV3(0, 5, 6, 7, 8));
        // A region height of 101 is refused. The region range read below tops out at 100.
        Assert.False(_cam.SetFocusRegionV3(0, 5, 6, 7, 101));
        Assert.True(_cam.GetFocusRegionV3(out enable, out x, out y, out int w, out int h));
        Assert.Equal((0, 5, 6, 7, 8), (enable, x, y, w, h));
        Assert.True(_cam.GetFocusRegionRange(out int minX, out _, out int maxX, out _, out _, out _, out _, out _));
        Assert.Equal((0, 100), (minX, maxX));
        // Focus speed runs from 1 to 7 with default 4, so 8 is refused.
        SetAndGet(_cam.SetFocusSpeed, _cam.GetFocusSpeed, 6, 8);
        Range(_cam.GetFocusSpeedRange, 1, 7, 4);
    }

    [Fact]
    public void Picture()
    {
        Open();
        // Hue is signed, from -180 to 180. Gamma runs from 72 to 500, so 50 is refused even though
        // it is positive.
        SetAndGet(_cam.SetHue, _cam.GetHue, -20, 181);
        Range(_cam.GetHueRange, -180, 180, 0);
        SetAndGet(_cam.SetSharpness, _cam.GetSharpness, 70, 101);
        Range(_cam.GetSharpnessRange, 0, 100, 50);
        SetAndGet(_cam.SetSaturation, _cam.GetSaturation, 30, -1);
        Range(_cam.GetSaturationRange, 0, 100, 64);
        SetAndGet(_cam.SetContrast, _cam.GetContrast, 80, 101);
        Range(_cam.GetContrastRange, 0, 100, 50);
        SetAndGet(_cam.SetGamma, _cam.GetGamma, 200, 50);
        Range(_cam.GetGammaRange, 72, 500, 100);
        // On/off settings take 0 or 1 and refuse 2. Power-line frequency accepts 0 and refuses 2.
        // Scene accepts 2 and refuses 4.
        SetAndGet(_cam.SetPowerLineFrequency, _cam.GetPowerLineFrequency, 0, 2);
        SetAndGet(_cam.SetMirror, _cam.GetMirror, 1, 2);
        SetAndGet(_cam.SetFlip, _cam.GetFlip, 1, 2);
        SetAndGet(_cam.SetScene, _cam.GetScene, 2, 4);
        SetAndGet(_cam.SetDRC, _cam.GetDRC, 75, 101);
        SetAndGet(_cam.SetCAC, _cam.GetCAC, 1, 2);
        SetAndGet(_cam.SetLDCI, _cam.GetLDCI, 1, 2);
        SetAndGet(_cam.SetBayerSHp, _cam.GetBayerSHp, 1, 2);
        SetAndGet(_cam.SetDefog, _cam.GetDefog, 1, 2);
    }

    [Fact]
    public void Zoom()
    {
        Open();
        // 401 is refused. That is one more than the optical and digital maxima read below added
        // together (100 + 300).
        SetAndGet(_cam.SetZoom, _cam.GetZoom, 250, 401);
        Range(_cam.GetOpticalZoomRange, 0, 100, 0);
        Range(_cam.GetDigitalZoomRange, 0, 300, 0);
        Assert.True(_cam.SetZoomRelative(-1, 1, 5));
        // The relative call accepts -1 and refuses 2 as its first argument. The values come back
        // as sbyte and byte and are widened to int for the comparison.
        Assert.False(_cam.SetZoomRelative(2, 0, 5));
        Assert.True(_cam.GetZoomRelative(out sbyte rel, out byte digital, out byte speed));
        Assert.Equal((-1, 1, 5), ((int)rel, (int)digital, (int)speed));
        // Zoom speed refuses 0.
        SetAndGet(_cam.SetZoomSpeed, _cam.GetZoomSpeed, 7, 0);
    }

    [Fact]
    public void Exposure()
    {
        Open();
        Assert.True(_cam.SetExposureMode(SLcamExposureMode.SLCAM_EXPOSURE_MODE_MANUAL));
        Assert.True(_cam.GetExposureMode(out int mode));
        Assert.Equal((int)SLcamExposureMode.SLCAM_EXPOSURE_MODE_MANUAL, mode);
        // Compensation runs from -64 to 64, exposure time from 1 to 10000, long exposure from 1 to
        // 30000, and gain from 0 to 100. Each setting is tested with a value just past its range.
        SetAndGet(_cam.SetExposureCompensation, _cam.GetExposureCompensation, -10, 65);
        Range(_cam.GetExposureCompensationRange, -64, 64, 0);
        SetAndGet(_cam.SetExposureTime, _cam.GetExposureTime, 500, 0);
        Range(_cam.GetExposureTimeRange, 1, 10000, 156);
        SetAndGet(_cam.SetLongExposureTime, _cam.GetLongExposureTime, 20000, 30001);
        Range(_cam.GetLongExposureTimeRange, 1, 30000, 1000);
        SetAndGet(_cam.SetExposureGain, _cam.GetExposureGain, 40, 101);
        Range(_cam.GetExposureGainRange, 0, 100, 0);
        SetAndGet(_cam.SetExposureGainUnit, _cam.GetExposureGainUnit, 1, 2);
        Assert.True(_cam.SetAutoExposureRegion(10, 20, 30, 40));
        Assert.True(_cam.GetAutoExposureRegionV2(out int enable, out int x, out int y, out int w, out int h));
        // The first-form region setter switches the region on, so the V2 getter reads enable as 1.
        Assert.Equal((1, 10, 20, 30, 40), (enable, x, y, w, h));
        Assert.True(_cam.SetAutoExposureRegionV2(0, 1, 2, 3, 4));
        // An enable value of 2 is refused. The first-form getter still reports the rectangle while
        // the region is switched off.
        Assert.False(_cam.SetAutoExposureRegionV2(2, 1, 2, 3, 4));
        Assert.True(_cam.GetAutoExposureRegion(out x, out y, out w, out h));
        Assert.Equal((1, 2, 3, 4), (x, y, w, h));
        SetAndGet(_cam.SetExternalExposure, _cam.GetExternalExposure, 1, 2);
        SetAndGet(_cam.SetExternalExposureStatus, _cam.GetExternalExposureStatus, 1, 2);
    }

    [Fact]
    public void WhiteBalance()
    {
        Open();
        Assert.True(_cam.SetWhiteBalanceMode(SLcamWhiteBalanceMode.SLCAM_WHITE_BALANCE_MODE_MANUAL));
        Assert.True(_cam.GetWhiteBalanceMode(out int mode));
        Assert.Equal((int)SLcamWhiteBalanceMode.SLCAM_WHITE_BALANCE_MODE_MANUAL, mode);
        // The temperature range is 2800 to 6500, so 7000 is refused. Each colour component runs
        // from 0 to 255 and refuses 256.
        SetAndGet(_cam.SetWhiteBalanceTemperature, _cam.GetWhiteBalanceTemperature, 3200, 7000);
        Range(_cam.GetWhiteBalanceTemperatureRange, 2800, 6500, 4600);
        SetAndGet(_cam.SetWhiteBalanceComponentRed, _cam.GetWhiteBalanceComponentRed, 200, 256);
        Range(_cam.GetWhiteBalanceComponentRedRange, 0, 255, 128);
        SetAndGet(_cam.SetWhiteBalanceComponentGreen, _cam.GetWhiteBalanceComponentGreen, 100, 256);
        Range(_cam.GetWhiteBalanceComponentGreenRange, 0, 255, 128);
        SetAndGet(_cam.SetWhiteBalanceComponentBlue, _cam.GetWhiteBalanceComponentBlue, 50, 256);
        Range(_cam.GetWhiteBalanceComponentBlueRange, 0, 255, 128);
        Assert.True(_cam.SetAutoWhiteBalanceRegion(10, 20, 30, 40));
        // A region height of 140 is refused, while 40 is accepted.
        Assert.False(_cam.SetAutoWhiteBalanceRegion(10, 20, 30, 140));
        Assert.True(_cam.GetAutoWhiteBalanceRegionV2(out int enable, out int x, out int y, out int w, out int h));
        Assert.Equal((1, 10, 20, 30, 40), (enable, x, y, w, h));
        Assert.True(_cam.SetAutoWhiteBalanceRegionV2(0, 1, 2, 3, 4));
        // As with exposure, the first-form getter reads the rectangle stored through V2, even with
        // enable 0.
        Assert.True(_cam.GetAutoWhiteBalanceRegion(out x, out y, out w, out h));
        Assert.Equal((1, 2, 3, 4), (x, y, w, h));
    }

    [Fact]
    public void Leds()
    {
        Open();
        Assert.True(_cam.GetLEDInfo(out int leds, out int parts, out int min, out int max, out _, out _));
        // The first camera reports 2 LEDs with 4 parts each and levels from 0 to 100. Setting LED
        // 1, part 3 succeeds and (2, 0, 80) is refused.
        Assert.Equal((2, 4, 0, 100), (leds, parts, min, max));
        Assert.True(_cam.SetLED(1, 3, 80));
        Assert.False(_cam.SetLED(2, 0, 80));
        Assert.True(_cam.GetLED(1, 3, out int level));
        Assert.Equal(80, level);
        Assert.True(_cam.SetA3XXAllLED(10, 20, 30, 40));
        Assert.True(_cam.GetA3XXAllLED(out int up, out int left, out int right, out int down));
        Assert.Equal((10, 20, 30, 40), (up, left, right, down));
        Assert.True(_cam.SetA3xxLed(2, true, 90));
        // An A3xx LED index of 2 is accepted and 4 is refused.
        Assert.False(_cam.SetA3xxLed(4, true, 90));
        Assert.True(_cam.GetA3xxLed(2, out bool enable, out level));
        Assert.Equal((true, 90), (enable, level));
    }

    [Fact]
    public void IdentityAndUpgrade()
    {
        Open();
        Assert.True(_cam.GetVersion(out int version));
        Assert.Equal(0x0210, version);
        Assert.True(_cam.GetModelSuffix(out string suffix));
        Assert.Equal("S", suffix);
        Assert.True(_cam.SetWindowsVersion(11));
        SetAndGet(_cam.SetUserID, _cam.GetUserID, 1234, -1);
        Assert.True(_cam.SetDeviceName("bench camera"));
        // A 200-character device name is too long and is refused.
        Assert.False(_cam.SetDeviceName(new string('n', 200)));
        Assert.True(_cam.GetUniqueId(out byte[] id, 16, out int length));
        // A 16-byte buffer comes back trimmed to the 8 bytes of the id. A 4-byte buffer gets the
        // first 4 of them.
        Assert.Equal(8, length);
        Assert.Equal(8, id.Length);
        Assert.True(_cam.GetUniqueId(out byte[] shortId, 4, out _));
        Assert.Equal(id.Take(4), shortId);

        string firmware = Path.GetTempFileName();
        // The upgrade file is 20000 zero bytes. Progress must start at 0, end at 100 and never go
        // down, which is checked by comparing the list with its sorted copy.
        File.WriteAllBytes(firmware, new byte[20000]);
        var progress = new List<int>();
        SLcamProgressCallback callback = (percent, ctx) => progress.Add(percent);
        Assert.True(_cam.Upgrade(firmware, callback, IntPtr.Zero));
        Assert.Equal(0, progress.First());
        Assert.Equal(100, progress.Last());
        Assert.Equal(progress.OrderBy(p => p), progress);
        File.Delete(firmware);
        // Once the file has been deleted, the upgrade fails.
        Assert.False(_cam.Upgrade(firmware, callback, IntPtr.Zero));
    }

    [Fact]
    public void Ext7()
    {
        Open();
        SetAndGet(_cam.SetGammaMode, _cam.GetGammaMode, (int)SLcamGammaMode.SLCAM_GAMMA_MODE_BEZIER, 2);
        var points = new[] { new SLPoint { x = 0, y = 0 }, new SLPoint { x = 128, y = 160 }, new SLPoint { x = 255, y = 255 } };
        // Three curve points are accepted. A count of 1 is refused.
        Assert.True(_cam.SetGammaBezierCurve(points, points.Length));
        Assert.False(_cam.SetGammaBezierCurve(points, 1));
        // With room for 16 points, realSize reports the 3 that were stored, and only those are
        // compared.
        Assert.True(_cam.GetGammaBezierCurve(out SLPoint[] read, 16, out int realSize));
        Assert.Equal(3, realSize);
        Assert.Equal(points, read.Take(realSize));
        Assert.True(_cam.SetRoiRegion(1, 10, 20, 30, 40));
        Assert.True(_cam.GetRoiRegion(out int enable, out int x, out int y, out int w, out int h));
        Assert.Equal((1, 10, 20, 30, 40), (enable, x, y, w, h));
        Assert.True(_cam.SetSharpnessEnhancement(true));
        Assert.True(_cam.GetSharpnessEnhancement(out bool on));
        Assert.True(on);
        Assert.True(_cam.SetHighPerformanceMode(true));
        Assert.True(_cam.GetHighPerformanceMode(out on));
        Assert.True(on);
        Assert.True(_cam.SetGpio((int)SLcamGpioType.SLCAM_GPIO_FAN, true));
        // GPIO 5 is refused. The system LED reads off because only the fan was switched on.
        Assert.False(_cam.SetGpio(5, true));
        Assert.True(_cam.GetGpio((int)SLcamGpioType.SLCAM_GPIO_FAN, out on));
        Assert.True(on);
        Assert.True(_cam.GetGpio((int)SLcamGpioType.SLCAM_GPIO_SYS_LED, out on));
        Assert.False(on);
        SetAndGet(_cam.SetTargetTemperature, _cam.GetTargetTemperature, 20, 61);
        Range(_cam.GetTargetTemperatureRange, -20, 60, 25);
        Assert.True(_cam.GetCurrentTemperature(out int first));
        Assert.True(_cam.GetCurrentTemperature(out int second));
        // Each temperature reading is one below the previous one.
        Assert.Equal(first - 1, second);
        // The detect interval runs from 1 to 60 with default 5, so 0 is refused.
        SetAndGet(_cam.SetDetectTemperatureInterval, _cam.GetDetectTemperatureInterval, 10, 0);
        Range(_cam.GetDetectTemperatureIntervalRange, 1, 60, 5);
        _cam.SetFocus(1000);
        Assert.True(_cam.GetDistance(out int near));
        _cam.SetFocus(0);
        Assert.True(_cam.GetDistance(out int far));
        // Focus 1000 gives a shorter distance than focus 0.
        Assert.True(far > near);
        SetAndGet(_cam.SetContrastEnhancement, _cam.GetContrastEnhancement, 70, 101);
        Range(_cam.GetContrastEnhancementRange, 0, 100, 50);
    }

    [Fact]
    public void FeatureSupportByBit()
    {
        Open();
        Assert.True(_cam.GetSupport(out byte[] support));
        // Seven bytes hold 56 feature bits, numbered 0 to 55, so feature 56 falls past the end and
        // reads as unsupported.
        Assert.Equal(7, support.Length);
        Assert.True(_cam.IsFeatureSupported(SLcamFeature.SLCAM_FEATURE_ZOOM_SPEED));
        _cam.close();
        Open(1);
        // The second camera supports focus and exposure mode but has neither zoom nor zoom speed.
        Assert.True(_cam.IsFeatureSupported(SLcamFeature.SLCAM_FEATURE_FOCUS));
        Assert.False(_cam.IsFeatureSupported(SLcamFeature.SLCAM_FEATURE_ZOOM));
        Assert.False(_cam.IsFeatureSupported(SLcamFeature.SLCAM_FEATURE_ZOOM_SPEED));
        Assert.True(_cam.IsFeatureSupported(SLcamFeature.SLCAM_FEATURE_EXPOSURE_MODE));
        Assert.False(_cam.IsFeatureSupported((SLcamFeature)56));
    }
}
