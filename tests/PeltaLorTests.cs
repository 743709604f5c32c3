/*
 * xUnit tests drive the PeltaLor wrapper end to end against a native l_sdk.dll. Every test gets a
 * fresh instance, so InitNet runs in the constructor and DestroyNet runs in Dispose around each
 * one. CameraState logs in as a separate client through P/Invoke to check what the camera really
 * stored, independent of what the wrapper reports. Connect follows the order the wrapper needs:
 * Scan, InitCamera, then the stream settings, then SetCameraSettings, Login and optionally Open.
 * Each test then calls feature setters and getters and compares the results.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;
using PeltaLor;
using Xunit;

// PeltaLor as LabVIEW calls it, against the l_sdk.dll stand-in: M112_IPC (older firmware, in cameras.json),
// L116_IPC (newer firmware, not catalogued) and F801W_IPC, on loopback addresses.
public class PeltaLorTests : IDisposable
{
    /// <summary>
    /// Scan reports the three cameras in this order, as ScanGivesTheIpsFound expects.
    /// </summary>
    const string Older = "127.0.0.2", Newer = "127.0.0.3", F801W = "127.0.0.4";

    [DllImport("l_sdk.dll")] static extern int l_sdk_login(out int id, string config);
    [DllImport("l_sdk.dll")] static extern int l_sdk_logout(int id);
    /// <summary>
    /// The SDK allocates the response string, and it has to be handed back through l_sdk_free once
    /// it has been copied into managed memory.
    /// </summary>
    [DllImport("l_sdk.dll")] static extern int l_sdk_request(int id, string request, out IntPtr response);
    [DllImport("l_sdk.dll")] static extern void l_sdk_free(IntPtr memory);

    /// <summary>
    /// xUnit builds a new test class object for each test, so this instance never carries state
    /// from one test into another.
    /// </summary>
    readonly PeltaLor.PeltaLor _cam = new PeltaLor.PeltaLor();

    public PeltaLorTests()
    {
        PeltaLor.PeltaLor.InitNet();
    }

    public void Dispose()
    {
        PeltaLor.PeltaLor.DestroyNet();
    }

    // what the camera holds, read through the stand-in as a second client
    static JObject CameraState(string ip, string name)
    {
        // In the interpolated string, doubled braces stand for literal braces. The JSON carries
        // the address, port 80 and the admin login. A return of 0 means the login succeeded.
        Assert.Equal(0, l_sdk_login(out int id, $"{{\"ip\":\"{ip}\",\"port\":80,\"login\":{{\"username\":\"admin\",\"passwd\":\"123456\"}}}}"));
        l_sdk_request(id, $"{{\"cmd\":\"{name}\"}}", out IntPtr response);
        string json = Marshal.PtrToStringAnsi(response);
        l_sdk_free(response);
        l_sdk_logout(id);
        // The reply is an object keyed by the command name. For example, {"cmd":"stream"} is
        // answered under "stream".
        return (JObject)JObject.Parse(json)[name];
    }

    PeltaLor.PeltaLor Connect(string ip, int width = 640, int height = 480, StreamFormat format = StreamFormat.MJPEG, bool open = false)
    {
        // Scan has to come first. InitCamera fails for any address not found by a scan, as
        // InitCameraFallsBackToStreamAbilityThenDefault shows.
        _cam.Scan();
        Assert.True(_cam.InitCamera(ip));
        Assert.True(_cam.SetResolution(width, height));
        Assert.True(_cam.SetFrameRate(25));
        Assert.True(_cam.SetStreamFormat(format));
        Assert.True(_cam.SetCameraSettings(ip));
        Assert.True(_cam.Login());
        // Opening is optional, because several tests check what happens before the stream is
        // opened.
        if (open) Assert.True(_cam.Open());
        return _cam;
    }

    [Fact]
    public void InitNetReadsTheCatalogueBesideTheSdk()
    {
        _cam.Scan();
        Assert.True(_cam.InitCamera(Older));
        Assert.Equal(new[] { "1920*1080", "1280*720", "640*480" }, _cam.GetResolutionList());
        // After DestroyNet, Scan finds nothing until InitNet runs again.
        PeltaLor.PeltaLor.DestroyNet();
        Assert.Empty(_cam.Scan());
        // a malformed entry leaves the rest of the catalogue
        string catalogue = Path.Combine(AppContext.BaseDirectory, "cameras.json"), text = File.ReadAllText(catalogue);
        JArray entries = JArray.Parse(text);
        entries.Insert(0, new JObject { ["camera_model"] = "M114", ["focus_enable"] = "yes" });
        try
        {
            // Rewritten before InitNet, because InitNet is what reads the catalogue.
            File.WriteAllText(catalogue, entries.ToString());
            PeltaLor.PeltaLor.InitNet();
            _cam.Scan();
            Assert.True(_cam.InitCamera(Older));
            Assert.Equal(new[] { "1920*1080", "1280*720", "640*480" }, _cam.GetResolutionList());
        }
        finally
        {
            // Restoring the original text in finally keeps the damaged catalogue away from later
            // tests, even if an assertion above fails.
            File.WriteAllText(catalogue, text);
        }
    }

    [Fact]
    public void ScanGivesTheIpsFound()
    {
        Assert.Equal(new[] { Older, Newer, F801W }, _cam.Scan());
    }

    [Fact]
    public void InitCameraFromTheCatalogue()
    {
        _cam.Scan();
        Assert.True(_cam.InitCamera(Older));
        // The 60 fps maximum at 1280 by 720 comes from the catalogue entry for the older firmware.
        Assert.True(_cam.GetMaxFrameRate(out int fps, 1280, 720));
        Assert.Equal(60, fps);
        Assert.True(_cam.GetStreamFormat(out StreamFormat[] formats));
        Assert.Equal(new[] { StreamFormat.MJPEG, StreamFormat.H264 }, formats);
    }

    [Fact]
    public void InitCameraFallsBackToStreamAbilityThenDefault()
    {
        // Refused because no scan has run yet. The next refusal is for an address the scan did not
        // find.
        Assert.False(_cam.InitCamera(Older));
        _cam.Scan();
        Assert.False(_cam.InitCamera("127.0.0.99"));
        Assert.True(_cam.InitCamera(Newer));
        // The newer camera is not in the catalogue, so its list comes from what the camera
        // reports. The list keeps the camera's order and is not sorted.
        Assert.Equal(new[] { "1920*1080", "3840*2160", "640*480" }, _cam.GetResolutionList());
        _cam.GetMaxFrameRate(out int fps, 3840, 2160);
        Assert.Equal(30, fps);
        _cam.GetMaxFrameRate(out fps, 1920, 1080);
        Assert.Equal(60, fps);
        // F801W is neither catalogued nor asked, so it gets a single 1920*1080 entry at 60 fps.
        Assert.True(_cam.InitCamera(F801W));
        Assert.Equal(new[] { "1920*1080" }, _cam.GetResolutionList());
        _cam.GetMaxFrameRate(out fps, 1920, 1080);
        Assert.Equal(60, fps);
    }

    [Fact]
    public void StreamSettingsBeforeConnecting()
    {
        _cam.Scan();
        Assert.True(_cam.InitCamera(Older));
        // Index 1 of the older list is "1280*720". Parsing needs the "*" separator, so "1280x720"
        // is rejected.
        Assert.True(_cam.ParseResolution(_cam.GetResolutionList()[1], out int width, out int height));
        Assert.Equal((1280, 720), (width, height));
        Assert.False(_cam.ParseResolution("1280x720", out _, out _));
        // 800 by 600 is not in the camera's list, so the size is refused.
        Assert.False(_cam.SetResolution(800, 600));
        Assert.True(_cam.SetResolution(width, height));
        Assert.True(_cam.SetFrameRate(50));
        Assert.True(_cam.SetStreamFormat(StreamFormat.H264));
        Assert.True(_cam.SetBitrate(20000));
        // There is no resolution to report until SetCameraSettings has applied the chosen stream
        // settings to an address.
        Assert.False(_cam.GetResolution(out _, out _));
        Assert.True(_cam.SetCameraSettings(Older));
        Assert.True(_cam.GetResolution(out width, out height));
        Assert.Equal((1280, 720), (width, height));
        Assert.True(_cam.GetBitrate(out int bitrate));
        Assert.Equal(20000, bitrate);
        Assert.True(_cam.Login());
        Assert.True(_cam.Open());
        JObject stream = CameraState(Older, "stream");
        // The camera stores the format in lower case and the size in the same W*H form as
        // CameraResolution.Size.
        Assert.Equal(("h264", "1280*720", 50, 20000), ((string)stream["fmt"], (string)stream["wh"], (int)stream["frame_rate"], (int)stream["bitrate"]));
    }

    [Theory]
    [InlineData(StreamFormat.MJPEG, 100000, 86000)]
    [InlineData(StreamFormat.H264, 100000, 30000)]
    public void BitrateIsCappedByFormat(StreamFormat format, int asked, int capped)
    {
        _cam.Scan();
        _cam.InitCamera(Older);
        _cam.SetResolution(640, 480);
        _cam.SetFrameRate(25);
        _cam.SetStreamFormat(format);
        _cam.SetBitrate(asked);
        _cam.SetCameraSettings(Older);
        Assert.True(_cam.GetBitrate(out int bitrate));
        Assert.Equal(capped, bitrate);
        _cam.Login();
        _cam.Open();
        Assert.True(_cam.SetBitrate(asked + 1));
        Assert.True(_cam.GetBitrate(out bitrate));
        Assert.Equal(capped, bitrate);
        Assert.Equal(capped, (int)CameraState(Older, "stream")["bitrate"]);
    }

    [Fact]
    public void ConnectAndClose()
    {
        // The decoder id is set before Connect, showing that setting it early does not stop
        // connecting.
        _cam.SetStreamDecID(7);
        Connect(Older);
        // Logging out and in again, then reopening, works without repeating the scan or the
        // settings.
        Assert.True(_cam.Logout());
        Assert.True(_cam.Login());
        Assert.True(_cam.Open());
        Assert.True(_cam.GetResolution(out int width, out int height));
        Assert.Equal((640, 480), (width, height));
        Assert.True(_cam.ReadFrame(out _));
        Assert.True(_cam.Close());
        // After Close, frames can no longer be read and Logout fails. An address that was never
        // scanned is refused by SetCameraSettings.
        Assert.False(_cam.ReadFrame(out _));
        Assert.False(_cam.Logout());
        Assert.False(_cam.SetCameraSettings("127.0.0.99"));
    }

    [Fact]
    public void FramesAreBgraOfTheStreamSize()
    {
        // Reading fails until the stream is opened.
        Assert.False(Connect(Newer).ReadFrame(out _));
        Assert.True(_cam.Open());
        Assert.True(_cam.ReadFrame(out int[] first));
        // Cloned so the later comparison still holds if ReadFrame refills the same array.
        int[] firstCopy = (int[])first.Clone();
        Assert.True(_cam.ReadFrame(out int[] second));
        Assert.Equal(640 * 480, second.Length);
        // Each int is one pixel with alpha in the top byte, which is always 0xFF.
        Assert.All(second, pixel => Assert.Equal(0xFF, (pixel >> 24) & 0xFF));
        Assert.NotEqual(firstCopy, second);
    }

    [Fact]
    public void StreamChangesWhileOpen()
    {
        Connect(Older, open: true);
        // A new size takes effect on an open stream, so the next frame already has 1280 * 720
        // pixels.
        Assert.True(_cam.SetResolution(1280, 720));
        Assert.True(_cam.ReadFrame(out int[] frame));
        Assert.Equal(1280 * 720, frame.Length);
        Assert.True(_cam.SetFrameRate(100));
        // Asking for 100 fps leaves the camera at 60, the older camera's maximum.
        Assert.Equal(60, (int)CameraState(Older, "stream")["frame_rate"]);
        Assert.True(_cam.SetBitrate(50000));
        Assert.True(_cam.SetStreamFormat(StreamFormat.H264));
        JObject stream = CameraState(Older, "stream");
        // Switching to H264 also lowers the 50000 bitrate to the H264 cap of 30000.
        Assert.Equal(("h264", 30000), ((string)stream["fmt"], (int)stream["bitrate"]));
        Assert.True(_cam.ReadFrame(out frame));
        Assert.Equal(1280 * 720, frame.Length);
    }

    [Theory]
    [InlineData(Older, 255, 128, 200)]
    [InlineData(Newer, 100, 50, 100)]
    public void AllInfoReadsRangesFromTheCamera(string ip, int contrastMax, int contrastDef, int gainMax)
    {
        Connect(ip);
        _cam.GetCameraAllInfo();
        Assert.True(_cam.GetContrastRange(out int min, out int max, out int def));
        Assert.Equal((0, contrastMax, contrastDef), (min, max, def));
        _cam.GetExposureGainRange(out _, out max, out _);
        Assert.Equal(gainMax, max);
        _cam.GetExposureBrightRange(out _, out max, out _);
        Assert.Equal(contrastMax, max);
        _cam.GetFocusRange(out min, out max);
        Assert.Equal((0, 1000), (min, max));
        _cam.GetExposureShutterTimeRange(out min, out max, out _);
        Assert.Equal((100, 40000), (min, max));
        _cam.GetExposure(out _, out _, out int shutterTime, out _);
        Assert.Equal(10000, shutterTime);
        // with the camera's answers refused, the values read stay
        Assert.True(_cam.Logout());
        // After Logout every camera request fails, but the ranges read earlier remain cached.
        _cam.GetCameraAllInfo();
        Assert.True(_cam.GetContrastRange(out _, out max, out _));
        Assert.Equal(contrastMax, max);
    }

    [Theory]
    [InlineData(F801W)]
    [InlineData(Newer)]
    public void Focus(string ip)
    {
        // F801W only offers 1920*1080, so it must be connected at that size.
        Connect(ip, ip == F801W ? 1920 : 640, ip == F801W ? 1080 : 480);
        _cam.GetCameraAllInfo();
        Assert.True(_cam.GetFocusRange(out int min, out int max));
        Assert.Equal((0, 1000), (min, max));
        Assert.True(_cam.SetFocusMode(FocusMode.FocusManual));
        Assert.True(_cam.GetFocusMode(out FocusMode mode));
        Assert.Equal(FocusMode.FocusManual, mode);
        Assert.True(_cam.SetFocusValue(300));
        Assert.True(_cam.GetFocusValue(out int value));
        Assert.Equal(300, value);
        Assert.True(_cam.FocusAdd());
        Assert.True(_cam.FocusAdd());
        Assert.True(_cam.FocusSub());
        // On the newer camera each step moves focus by one: 300, +1, +1, -1 gives 301. The F801W
        // value is not checked.
        if (ip == Newer)
        {
            _cam.GetFocusValue(out value);
            Assert.Equal(301, value);
        }
        // with the camera's answers refused, the mode read stays
        Assert.True(_cam.Logout());
        // The mode remains readable from what was last read, even though the camera can no longer
        // be asked.
        Assert.True(_cam.GetFocusMode(out mode));
        Assert.Equal(FocusMode.FocusManual, mode);
    }

    [Fact]
    public void OlderFocusStepsOnlyInManualAndM112KeepsItsValueAtZero()
    {
        Connect(Older);
        // On the older camera, focus steps are refused in auto mode and only work in manual.
        Assert.True(_cam.SetFocusMode(FocusMode.FocusAuto));
        Assert.False(_cam.FocusAdd());
        Assert.False(_cam.FocusSub());
        Assert.True(_cam.SetFocusMode(FocusMode.FocusManual));
        Assert.True(_cam.SetFocusValue(300));
        _cam.GetFocusValue(out int value);
        // M112 accepts the value 300 but reads back 0. A step down from there leaves the camera at
        // -1.
        Assert.Equal(0, value);
        Assert.True(_cam.FocusSub());
        Assert.Equal(-1, (int)CameraState(Older, "image")["focus_value"]);
    }

    [Theory]
    [InlineData(Older)]
    [InlineData(Newer)]
    public void ExposureSetsRefusedInTheWrongMode(string ip)
    {
        Connect(ip);
        // In manual mode, brightness is refused while gain and shutter time are accepted. In auto
        // mode it is the other way round. The gain of 20 set in manual mode survives the switch to
        // auto.
        Assert.True(_cam.setExposureMode(ExposureMode.ExpManual));
        Assert.False(_cam.SetExposureBright(60));
        Assert.True(_cam.SetExposureGain(20));
        Assert.True(_cam.SetExposureShutterTime(5000));
        Assert.True(_cam.GetExposure(out ExposureMode mode, out _, out int shutterTime, out int gain));
        Assert.Equal((ExposureMode.ExpManual, 5000, 20), (mode, shutterTime, gain));
        Assert.True(_cam.setExposureMode(ExposureMode.ExpAuto));
        Assert.False(_cam.SetExposureGain(30));
        Assert.False(_cam.SetExposureShutterTime(6000));
        Assert.True(_cam.SetExposureBright(60));
        Assert.True(_cam.GetExposure(out mode, out int bright, out _, out gain));
        Assert.Equal((ExposureMode.ExpAuto, 60, 20), (mode, bright, gain));
    }

    [Theory]
    [InlineData(Older)]
    [InlineData(Newer)]
    public void WhiteBalance(string ip)
    {
        Connect(ip);
        _cam.GetCameraAllInfo();
        Assert.True(_cam.SetWbMode(WbMode.WBAuto));
        // Component values are refused while white balance is automatic.
        Assert.False(_cam.SetWbRBG(100, 110, 120));
        Assert.True(_cam.SetWbMode(WbMode.WBManual));
        Assert.True(_cam.GetWbMode(out WbMode mode));
        Assert.Equal(WbMode.WBManual, mode);
        Assert.True(_cam.SetWbRBG(100, 110, 120));
        Assert.True(_cam.GetWbRGB(out int red, out int green, out int blue));
        Assert.Equal((100, 110, 120), (red, green, blue));
        _cam.SetWbMode(WbMode.WBAuto);
        // Restoring the defaults also switches the mode to manual and returns the default
        // components 120, 128 and 136, which the camera then holds.
        Assert.True(_cam.SetWbDefault(out red, out green, out blue));
        Assert.Equal((120, 128, 136), (red, green, blue));
        _cam.GetWbMode(out mode);
        Assert.Equal(WbMode.WBManual, mode);
        _cam.GetWbRGB(out red, out green, out blue);
        Assert.Equal((120, 128, 136), (red, green, blue));
    }

    [Theory]
    [InlineData(Older)]
    [InlineData(Newer)]
    public void Switches(string ip)
    {
        Connect(ip);
        Assert.True(_cam.SetFlip(true));
        Assert.True(_cam.SetMirror(true));
        Assert.True(_cam.SetCAC(true));
        Assert.True(_cam.SetFlick(true));
        Assert.True(_cam.SetMonochrome(true));
        Assert.True(_cam.SetDefog(true));
        _cam.GetFlip(out bool flip);
        _cam.GetMirror(out bool mirror);
        _cam.GetCAC(out bool cac);
        _cam.GetFlick(out bool flick);
        _cam.GetMonochrome(out bool monochrome);
        _cam.GetDefog(out bool defog);
        Assert.True(flip && mirror && cac && flick && monochrome && defog);
        // Defog is stored on the camera under the motor_demist entry as its demist flag.
        Assert.True((bool)CameraState(ip, "motor_demist")["demist"]);
        Assert.True(_cam.SetFlip(false));
        _cam.GetFlip(out flip);
        _cam.GetMirror(out mirror);
        // Each switch is independent, so turning flip off leaves mirror on.
        Assert.Equal((false, true), (flip, mirror));
    }

    [Theory]
    [InlineData(Older)]
    [InlineData(Newer)]
    public void Picture(string ip)
    {
        Connect(ip);
        _cam.GetCameraAllInfo();
        Assert.True(_cam.SetContrast(60));
        Assert.True(_cam.SetSaturation(61));
        Assert.True(_cam.SetHue(62));
        Assert.True(_cam.SetSharpness(63));
        Assert.True(_cam.SetGamma(64));
        Assert.True(_cam.SetDRC(65));
        Assert.True(_cam.SetScene(2));
        _cam.GetContrast(out int contrast);
        _cam.GetSaturation(out int saturation);
        _cam.GetHue(out int hue);
        _cam.GetSharpness(out int sharpness);
        _cam.GetGamma(out int gamma);
        _cam.GetDRC(out int drc);
        _cam.GetSceneMode(out int scene);
        Assert.Equal((60, 61, 62, 63, 64, 65, 2), (contrast, saturation, hue, sharpness, gamma, drc, scene));
        Assert.True(_cam.GetDRCRange(out int min, out int max, out _));
        Assert.Equal((0, 100), (min, max));
        _cam.GetSaturationRange(out _, out max, out int def);
        // Restoring the picture defaults returns the defaults. Saturation comes back as the
        // default of its range.
        Assert.True(_cam.SetImageDefault(out hue, out sharpness, out saturation, out contrast, out gamma));
        Assert.Equal(def, saturation);
        // The older camera keeps contrast under "image" and the newer one under "image_value".
        Assert.Equal(contrast, (int)CameraState(ip, ip == Older ? "image" : "image_value")["contrast"]);
    }

    [Theory]
    [InlineData(Older)]
    [InlineData(Newer)]
    public void ZoomCappedAtItsMax(string ip)
    {
        Connect(ip);
        _cam.GetCameraAllInfo();
        Assert.True(_cam.SetZoom(150, 20, 5, ZoomMode.ZoomAbsolute));
        Assert.True(_cam.GetZoom(out int eZoom, out int dZoom, out int speed));
        // An optical zoom of 150 is cut to the maximum of 100, while digital zoom and speed are
        // kept.
        Assert.Equal((100, 20, 5), (eZoom, dZoom, speed));
        Assert.True(_cam.SetZoom(40, 20, 3, ZoomMode.ZoomAbsolute));
        _cam.GetZoom(out eZoom, out dZoom, out _);
        // After the second call, the older camera reports digital zoom 0 and the newer one keeps
        // 20.
        Assert.Equal((40, ip == Older ? 0 : 20), (eZoom, dZoom));
    }

    [Theory]
    [InlineData(Older)]
    [InlineData(Newer)]
    public void NetworkSetup(string ip)
    {
        Connect(ip);
        // A static address is set and then read back from the camera's ipv4 entry. The following
        // wireless call only asks for DHCP, with every address left empty.
        Assert.True(_cam.SetIpv4(false, "127.0.0.20", "127.0.0.1", "255.0.0.0", "127.0.0.1", "", "02:00:00:00:00:01"));
        Assert.Equal("127.0.0.20", (string)CameraState(ip, "ipv4")["ip"]);
        Assert.True(_cam.SetWirelessIPv4(true, "", "", "", "", "", ""));
        Assert.True((bool)CameraState(ip, "wireless_ipv4")["dhcp"]);
        Assert.True(_cam.SetWireless("AP", "5G", "bench-ap", "ap-secret", "bench-sta", "sta-secret", "wpa2"));
        JObject wireless = CameraState(ip, "wireless");
        // In AP mode, the camera stores the AP name and password as its ssid and passwd.
        Assert.Equal(("AP", "bench-ap", "ap-secret"), ((string)wireless["type"], (string)wireless["ssid"], (string)wireless["passwd"]));
    }

    [Fact]
    public void LogGoesToTheFileSet()
    {
        string log = Path.GetTempFileName();
        PeltaLor.PeltaLor.SetEnableLogger(true);
        // The path is set before InitNet, so the start-up line is already written to the file.
        PeltaLor.PeltaLor.SetLogPath(log);
        try
        {
            PeltaLor.PeltaLor.InitNet();
            Assert.Contains("init over", File.ReadAllText(log));
            Connect(Newer).GetCameraAllInfo();
            // GetCameraAllInfo logs each JSON request it sends, including the wireless address
            // query.
            Assert.Contains("\"get_wireless_ipv4\": {", File.ReadAllText(log));
        }
        finally
        {
            // Logging is switched off and the path cleared, so later tests do not write into a
            // deleted file.
            PeltaLor.PeltaLor.SetEnableLogger(false);
            PeltaLor.PeltaLor.SetLogPath("");
            File.Delete(log);
        }
    }

    [Fact]
    public void RecordingWritesTheFramesRead()
    {
        string video = Path.GetTempFileName();
        Connect(Older, open: true);
        // Stopping before starting fails. A path of only whitespace is refused. A second start
        // while recording is refused.
        Assert.False(_cam.StopRecord());
        Assert.False(_cam.StartRecord(" "));
        Assert.True(_cam.StartRecord(video));
        Assert.False(_cam.StartRecord(video));
        Assert.True(_cam.IsRecording());
        Assert.True(_cam.ReadFrame(out _));
        Assert.True(_cam.ReadFrame(out int[] frame));
        int[] second = (int[])frame.Clone();
        Assert.True(_cam.StopRecord());
        Assert.False(_cam.IsRecording());
        _cam.ReadFrame(out _);
        byte[] written = File.ReadAllBytes(video);
        File.Delete(video);
        // Only the two frames read while recording are written, as raw 640 * 480 * 4 bytes each.
        // The frame read after StopRecord is left out.
        Assert.Equal(2 * 640 * 480 * 4, written.Length);
        // The second frame starts at byte 640 * 480 * 4 = 1228800. Its first 16 pixels are rebuilt
        // from 4-byte groups with BitConverter and compared with the frame that was read.
        Assert.Equal(second.Take(16), Enumerable.Range(640 * 480 * 4, 16 * 4).Select(i => written[i]).Chunk(4).Select(b => BitConverter.ToInt32(b)));
    }
}
