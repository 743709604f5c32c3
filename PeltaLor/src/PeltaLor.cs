/*
 * Wraps a native network-camera SDK and a NetCamera object behind a flat get/set API for
 * discovery, stream setup, frame capture, image controls and recording. The static InitNet starts
 * the SDK and discovery, then loads per-model capability data from cameras.json beside l_sdk.dll.
 * Scan fills the device list. InitCamera picks a CameraInfo for one IP, from the file or by
 * querying the device. The resolution, frame-rate, format and bitrate setters park their values in
 * _cameraTmp until SetCameraSettings builds the live _camera from them. After Login and Open,
 * ReadFrame pulls decoded BGRA frames from the SDK decoder named by kStreamDecID into a reused
 * buffer, and passes them to recording while it is active.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static PeltaLor.LorraRia;
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices;

namespace PeltaLor
{
    public class PeltaLor
    {
        /// <summary>
        /// Holds stream settings chosen before SetCameraSettings runs. The stream setters write
        /// here whenever _camera or the matching live setting is null, and SetCameraSettings reads
        /// the values back from here.
        /// </summary>
        NetCamera _cameraTmp = new NewNetCamera();

        /// <summary>
        /// Live camera. SetCameraSettings replaces it with the object NetCamera.Create returns, so
        /// the instance created here is used only until then.
        /// </summary>
        NetCamera _camera = new NetCamera();

        /// <summary>
        /// Decoder channel id passed to l_sdk_dec_get_md_data in ReadFrame and handed to each
        /// camera through SetStreamDecID; it defaults to 100.
        /// </summary>
        private int kStreamDecID = 100;

        /// <summary>
        /// Reused output buffer holding one int per BGRA pixel. ReadFrame hands out this same
        /// array, so a caller holding it sees its contents overwritten by the next successful read.
        /// It is reallocated only when the decoded pixel count changes.
        /// </summary>
        private int[] _frameBuffer = new int[1920 * 1080];

        // 真实分辨率
        int _realW = 1920;
        /// <summary>
        /// Size of the frame currently held in _frameBuffer. ReadFrame compares it with the
        /// configured resolution to decide whether the stale buffer may still be returned.
        /// </summary>
        int _realH = 1080;

        // 录制相关字段
        private bool _isRecording = false;

        /// <summary>
        /// Stores the decoder id for this wrapper and, when a camera exists, applies it there too.
        /// A camera created later by SetCameraSettings also receives the stored value.
        /// </summary>
        public void SetStreamDecID(int value)
        {
            kStreamDecID = value;
            _camera?.SetStreamDecID(value);
        }

        #region 公共接口

        /// <summary>
        /// Process-wide start-up: initialises the SDK, opens and runs device discovery, then loads
        /// cameras.json from the folder holding l_sdk.dll. If that folder cannot be found, only a
        /// log line is written and the model list stays as it was. DestroyNet undoes the SDK steps.
        /// </summary>
        public static void InitNet()
        {
            l_sdk_init("");
            l_sdk_discover_open("");
            l_sdk_discover_run(true);
            NetCamera.LOG("init over");

            string dllDirectory = DllHelper.GetDllDirectory("l_sdk.dll");
            if (string.IsNullOrEmpty(dllDirectory))
            {
                NetCamera.LOG("无法获取 l_sdk.dll 的路径，请检查 DLL 是否存在。");
            }
            else
            {
                string camerasFilePath = Path.Combine(dllDirectory, "cameras.json");
                NetCamera.LOG("TestFilePath = " + camerasFilePath);
                ReadCurCameraInfo(camerasFilePath);
                NetCamera.LOG("file loading over");
            }
        }

        /// <summary>
        /// Replaces the static model list, shared by all instances, with the cameras parsed from
        /// the file. File.ReadAllText throws if the file is missing, and nothing here catches that
        /// exception.
        /// </summary>
        internal static void ReadCurCameraInfo(string filePath)
        {
            _cameraInfoAllList?.Clear();
            CameraInfoParser parser = new CameraInfoParser();
            string jsonContent = File.ReadAllText(filePath);
            _cameraInfoAllList = parser.ParseAllCameras(jsonContent);
        }

        /// <summary>
        /// Refreshes _infos from discovery and returns the device IPs in the same order, so index i
        /// of the result matches _infos[i]. The strings are returned as discovered, without the NUL
        /// trimming that FindDeviceIndexByIp applies.
        /// </summary>
        public string[] Scan()
        {
            _infos = NetCamera.SearchAvailableCameras();
            string[] ips = new string[_infos.Count];
            for (int i = 0; i < _infos.Count; i++)
            {
                ips[i] = _infos[i].Ip;
            }
            return ips;
        }

        /// <summary>
        /// Chooses the CameraInfo for a discovered device in three steps. It first looks up the
        /// model in cameras.json. Failing that, it logs a temporary camera in and asks for its
        /// stream ability. Failing that too, it uses a default with one resolution. It needs Scan
        /// to have filled _infos, and returns false on an unknown IP, a missing model or a failed
        /// login.
        /// </summary>
        public bool InitCamera(string ip)
        {
            #region 1.获取能力集分辨率数组
            int index = FindDeviceIndexByIp(ip);
            if (index < 0 || index >= _infos?.Count)
            {
                NetCamera.LOG("未找到IP为 " + ip + " 的设备");
                return false;
            }
            var netInfo = _infos[index];
            if (netInfo.Model == null)
            {
                NetCamera.LOG("设备型号信息缺失");
                return false;
            }

            // The _IPC suffix is dropped before lookup, so a device reporting ABC_IPC matches an
            // entry for ABC.
            _cameraInfo = CameraInfoParser.FindCameraByModel(_cameraInfoAllList, netInfo.Model.Replace("_IPC", "")); 
            #endregion

            #region 获取型号为netInfo.Model的相机信息
            if (_cameraInfo == null)
            {
                NetCamera.LOG("在 cameras.json 中未找到型号 " + netInfo.Model + "，尝试动态获取能力集");

                var tempCamera = NetCamera.Create(netInfo.Model, netInfo.Version);

                // Placeholder stream settings that only let the temporary camera log in; its
                // stream is not opened here.
                var tempSettings = new CameraSettings
                {
                    netInfo = netInfo,
                    Resolution = new CameraResolution(1920, 1080),
                    StreamFormat = StreamFormat.MJPEG,
                    PixFormat = PixFormat.BGRA8888,
                    RcMode = "cbr",
                    Quality = "high",
                    FrameRate = 25,
                    Bitrate = 86000,
                    KeyFrameInterval = 90
                };
                // Login credentials are written onto the discovered netInfo object that is handed
                // to the temporary camera.
                tempSettings.netInfo.Username = "admin";
                tempSettings.netInfo.Password = "123456";
                tempCamera.SetCameraSettings(tempSettings);

                if (!tempCamera.Login())
                {
                    NetCamera.LOG("登录失败，无法获取能力集");
                    return false;
                }

                var streamAbility = tempCamera.GetStreamAbility();
                // Logs out right after the query; the temporary camera is not kept.
                tempCamera.Logout();

                if (streamAbility != null)
                {
                    _cameraInfo = ParseStreamAbilityToResolutionConfig(streamAbility, netInfo.Model);
                    NetCamera.LOG("成功从 GetStreamAbility 动态获取分辨率能力集");
                }
                else
                {
                    NetCamera.LOG("无法获取流能力集，使用默认配置");
                    _cameraInfo = CreateDefaultCameraInfo(netInfo.Model);
                }
            } 
            #endregion

            // This is still the camera object that existed before SetCameraSettings.
            // SetCameraSettings later passes the same _cameraInfo to the camera it creates.
            _camera.InitCameraInfo(_cameraInfo);

            return true;

        }

        /// <summary>
        /// Builds a CameraInfo from a stream-ability reply holding a get_stream_ability object with
        /// fmt, wh and frame_rate.max members, starting from the default info. Any parse exception
        /// is logged and the partly filled info is returned, so the caller never receives null from
        /// here.
        /// </summary>
        private CameraInfo ParseStreamAbilityToResolutionConfig(JObject streamAbility, string model)
        {
            var cameraInfo = CreateDefaultCameraInfo(model);

            try
            {
                var ability = streamAbility["get_stream_ability"];
                if (ability == null) return cameraInfo;

                // 解析格式
                var fmtArray = ability["fmt"];
                // Only mjpeg and h264, in any letter case, are kept. When fmt is present it
                // replaces the default format list, even with an empty one if nothing matches.
                if (fmtArray != null)
                {
                    var formats = new List<StreamFormat>();
                    foreach (var item in fmtArray)
                    {
                        string fmt = item.ToString().ToLower();
                        if (fmt == "mjpeg")
                            formats.Add(StreamFormat.MJPEG);
                        else if (fmt == "h264")
                            formats.Add(StreamFormat.H264);
                    }
                    cameraInfo.StreamFormats = formats.ToArray();
                }

                // 解析分辨率
                var whArray = ability["wh"];
                var frameRateObj = ability["frame_rate"];
                // Resolutions are read only when both wh and frame_rate are present; otherwise the
                // default 1920*1080 entry at 60 fps stays alone.
                if (whArray != null && frameRateObj != null)
                {
                    // A missing max falls back to 60 fps.
                    int maxFps = frameRateObj["max"]?.ToObject<int>() ?? 60;

                    foreach (var wh in whArray)
                    {
                        string whStr = wh.ToString();
                        // Entries must have the form W*H; malformed ones are skipped silently.
                        var parts = whStr.Split('*');
                        if (parts.Length == 2 &&
                            int.TryParse(parts[0].Trim(), out int w) &&
                            int.TryParse(parts[1].Trim(), out int h))
                        {
                            // Frames larger than 1920x1080 in pixel count are capped at 30 fps.
                            // With max 60, 2560*1440 (3,686,400 pixels) gets 30, while 1280*720
                            // keeps 60.
                            var resolution = new CameraResolution(w, h);

                            // 根据分辨率设置帧率
                            int fps = (w * h > 1920 * 1080) ? Math.Min(maxFps, 30) : maxFps;

                            cameraInfo.ResolutionConfig.AddOrUpdate(resolution, fps);
                            NetCamera.LOG($"添加分辨率: {whStr}, 最大帧率: {fps}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NetCamera.LOG("解析 StreamAbility 失败: " + ex.Message);
            }

            return cameraInfo;
        }

        // 创建默认相机信息
        private CameraInfo CreateDefaultCameraInfo(string model)
        {
            // Every sub-object is created empty, so later code can dereference Focus, Exposure,
            // Gamma.Points and the rest without null checks.
            var cameraInfo = new CameraInfo
            {
                Model = model,
                StreamFormats = new[] { StreamFormat.MJPEG, StreamFormat.H264 },
                Focus = new FocusInfo { },
                Exposure = new ExposureInfo { },
                WhiteBalance = new WhiteBalanceInfo { },
                Led = new LedInfo { },
                ipInfo = new IpInfo { },

                Hue = new CommonAttribute { },
                Saturation = new CommonAttribute { },
                Contrast = new CommonAttribute { },
                Sharpness = new CommonAttribute { },
                Gamma = new GammaInfo { Points = new List<PointF>() },
                Drc = new CommonAttribute { },
                ZoomSpeed = new CommonAttribute { },
                Zoom = new CommonAttribute { },
                Dzoom = new CommonAttribute { },
                ContrastEnhancement = new CommonAttribute { },
                TofModule = new CommonAttribute { },
            };

            // 添加默认分辨率
            cameraInfo.ResolutionConfig.AddOrUpdate(new CameraResolution(1920, 1080), 60);

            return cameraInfo;
        }

        /// <summary>
        /// Reverses InitNet: stops and closes discovery, then shuts the SDK down.
        /// </summary>
        public static void DestroyNet()
        {
            l_sdk_discover_run(false);
            l_sdk_discover_close();
            l_sdk_quit();
        }


        /// <summary>
        /// Returns each configured resolution's Size string. Returns an empty array when InitCamera
        /// has not set _cameraInfo, or when it lists no resolutions.
        /// </summary>
        public string[] GetResolutionList()
        {
            var all = _cameraInfo?.ResolutionConfig?.GetAllResolutions();
            if (all == null || !all.Any())
            {
                return Array.Empty<string>();
            }
            return all.Select(r => r.Size).ToArray();
        }

        /// <summary>
        /// Accepts only resolutions listed in _cameraInfo, so InitCamera must run first. Until a
        /// live resolution exists, the value is parked in _cameraTmp. With a live resolution, an
        /// unchanged size returns true without contacting the camera; any other size reconfigures
        /// the stream.
        /// </summary>
        public bool SetResolution(int w, int h)
        {
            bool exists = _cameraInfo.ResolutionConfig.GetAllResolutions().Any(res => res.Width == w && res.Height == h);
            if (!exists) return false;

            if (_camera == null || _camera.GetCameraSettings().Resolution == null)
            {
                _cameraTmp.GetCameraSettings().Resolution = new CameraResolution(w, h);
                return true;
            }

            var settings = _camera.GetCameraSettings();
            if (settings.Resolution.Equals(new CameraResolution(w, h)))
            {
                return true;
            }

            settings.Resolution = new CameraResolution(w, h);
            return _camera.ChangeStreamSettings(settings);
        }

        /// <summary>
        /// Reports the live camera's resolution. Returns false, with both outputs at 0, when no
        /// resolution is set yet.
        /// </summary>
        public bool GetResolution(out int width, out int height)
        {
            width = 0;
            height = 0;
            if (_camera.GetCameraSettings().Resolution == null)
                return false;
            width = _camera.GetCameraSettings().Resolution.Width;
            height = _camera.GetCameraSettings().Resolution.Height;
            return true;
        }

        /// <summary>
        /// Looks up the maximum frame rate recorded for w x h in _cameraInfo; returns false only
        /// when _cameraInfo is missing.
        /// </summary>
        public bool GetMaxFrameRate(out int maxFps, int w, int h)
        {
            maxFps = 0;
            if (_cameraInfo == null) return false;
            if (_camera != null || _camera.GetCameraSettings().Resolution != null)
                maxFps = _cameraInfo.ResolutionConfig.GetMaxFps(new CameraResolution(w, h));
            return true;
        }

        /// <summary>
        /// Parses W*H, allowing spaces around each number, so " 1280 * 720 " gives 1280 and 720.
        /// Other separators, extra parts and non-positive values return false. On failure the
        /// outputs can hold partial values, such as 1280 and 0 for 1280*abc.
        /// </summary>
        public bool ParseResolution(string resolution, out int width, out int height)
        {
            width = height = 0;
            if (string.IsNullOrWhiteSpace(resolution))
                return false;

            var parts = resolution.Split('*');
            if (parts.Length != 2)
                return false;

            if (!int.TryParse(parts[0].Trim(), out width))
                return false;
            if (!int.TryParse(parts[1].Trim(), out height))
                return false;
            if (width <= 0 || height <= 0)
                return false;

            return true;
        }

        /// <summary>
        /// Parks the rate in _cameraTmp until a live rate exists. A rate equal to the current one
        /// returns true before any clamping. Otherwise the request is clamped to the maximum for
        /// the current resolution, so 60 becomes 30 when the table lists 30, and the stream is
        /// reconfigured.
        /// </summary>
        public bool SetFrameRate(int fps)
        {
            if (_camera == null || _camera.GetCameraSettings().FrameRate == null)
            {
                _cameraTmp.GetCameraSettings().FrameRate = fps;
                return true;
            }

            if (fps == _camera.GetCameraSettings().FrameRate) return true;

            if (fps > _cameraInfo.ResolutionConfig.GetMaxFps(_camera.GetCameraSettings().Resolution))
                fps = _cameraInfo.ResolutionConfig.GetMaxFps(_camera.GetCameraSettings().Resolution);

            var settings = _camera.GetCameraSettings();
            settings.FrameRate = fps;
            return _camera.ChangeStreamSettings(settings);
        }

        /// <summary>
        /// Returns true whenever _cameraInfo exists, even if its format list is null and the output
        /// stays null.
        /// </summary>
        public bool GetStreamFormat(out StreamFormat[] streamFormat)
        {
            streamFormat = null;
            if (_cameraInfo == null) return false;

            if (_cameraInfo.StreamFormats != null)
                streamFormat = _cameraInfo.StreamFormats;
            return true;
        }

        /// <summary>
        /// Follows the same parking rule as the other stream setters; an unchanged format returns
        /// true without reconfiguring.
        /// </summary>
        public bool SetStreamFormat(StreamFormat streamFormat)
        {
            if (_camera == null || _camera.GetCameraSettings().StreamFormat == null)
            {
                _cameraTmp.GetCameraSettings().StreamFormat = streamFormat;
                return true;
            }

            if (streamFormat == _camera.GetCameraSettings().StreamFormat) return true;

            var settings = _camera.GetCameraSettings();
            settings.StreamFormat = streamFormat;
            return _camera.ChangeStreamSettings(settings);
        }

        /// <summary>
        /// Reads only the live settings; a bitrate still parked in _cameraTmp is not reported.
        /// </summary>
        public bool GetBitrate(out int bitrate)
        {
            bitrate = 0;
            if (_cameraInfo == null || _camera.GetCameraSettings() == null) return false;

            var settings = _camera.GetCameraSettings();
            if (settings.Bitrate == null)
                return false;

            bitrate = settings.Bitrate.Value;
            return true;
        }

        /// <summary>
        /// Clamps the bitrate by format before storing it: 86000 for MJPEG, 30000 otherwise. While
        /// the value is parked, an unset format counts as non-MJPEG, so 50000 becomes 30000. On the
        /// live camera, a null or H264 format also caps at 30000. An unchanged clamped value skips
        /// reconfiguration.
        /// </summary>
        public bool SetBitrate(int bitrate)
        {
            if (_camera == null || _camera.GetCameraSettings().Bitrate == null)
            {
                if (_cameraTmp.GetCameraSettings().StreamFormat == StreamFormat.MJPEG)
                {
                    if (bitrate > 86000) bitrate = 86000;
                }
                else
                {
                    if (bitrate > 30000) bitrate = 30000;
                }

                _cameraTmp.GetCameraSettings().Bitrate = bitrate;
                return true;
            }

            if (_camera.GetCameraSettings().StreamFormat == StreamFormat.H264 || _camera.GetCameraSettings().StreamFormat == null)
                if (bitrate > 30000) bitrate = 30000;
            if (_camera.GetCameraSettings().StreamFormat == StreamFormat.MJPEG)
                if (bitrate > 86000) bitrate = 86000;

            var settings = _camera.GetCameraSettings();
            if (settings.Bitrate == bitrate) return true;

            settings.Bitrate = bitrate;
            return _camera.ChangeStreamSettings(settings);
        }

        /// <summary>
        /// Turns the values parked in _cameraTmp into a new live _camera for the given IP, filling
        /// a missing bitrate with 86000. Returns false without creating a camera if the IP is
        /// unknown or if resolution, frame rate or format was never set. Needs Scan for _infos, and
        /// uses the _cameraInfo set by InitCamera.
        /// </summary>
        public bool SetCameraSettings(string ip)
        {
            #region 1.验证参数并获取设备信息
            if (string.IsNullOrWhiteSpace(ip))
            {
                NetCamera.LOG("IP地址不能为空");
                return false;
            }

            int index = FindDeviceIndexByIp(ip);
            if (index < 0 || index >= _infos?.Count)
            {
                NetCamera.LOG("未找到IP为 " + ip + " 的设备");
                return false;
            }

            var netInfo = _infos[index];
            if (netInfo.Model == null)
            {
                NetCamera.LOG("设备型号信息缺失");
                return false;
            }
            #endregion

            #region 2.获取和准备设备设置参数
            var settings = _cameraTmp.GetCameraSettings();

            if (settings.Bitrate == null)
                settings.Bitrate = 86000;

            if (settings == null ||
                settings.Resolution == null ||
                settings.Bitrate == null ||
                settings.FrameRate == null ||
                settings.StreamFormat == null)
            {
                return false;
            }

            // The pixel format is fixed at BGRA8888, which is the layout ReadFrame copies from
            // p_bgra.
            var cameraSettings = new CameraSettings
            {
                netInfo = netInfo,
                Resolution = settings.Resolution,
                StreamFormat = settings.StreamFormat,
                PixFormat = PixFormat.BGRA8888,
                RcMode = "cbr",
                Quality = "high",
                FrameRate = settings.FrameRate,
                Bitrate = settings.Bitrate,
                KeyFrameInterval = 90,
            };
            cameraSettings.netInfo.Username = "admin";
            cameraSettings.netInfo.Password = "123456";

            #endregion

            // The fresh object from Create receives the decoder id, the capability info and the
            // settings, in that order. The previous _camera is replaced, and nothing here closes
            // it or logs it out.
            _camera = NetCamera.Create(cameraSettings.netInfo.Model, cameraSettings.netInfo.Version);
            _camera.SetStreamDecID(kStreamDecID);
            _camera.InitCameraInfo(_cameraInfo);
            _camera.SetCameraSettings(cameraSettings);
            return true;
        }

        /// <summary>
        /// Login, Logout and Close forward to _camera without a null check; Open alone returns
        /// false when _camera is null.
        /// </summary>
        public bool Login() => _camera.Login();

        public bool Logout() => _camera.Logout();

        public bool Open()
        {
            return _camera != null && _camera.Open();
        }
        public bool Close() => _camera.Close();

        /// <summary>
        /// Pulls one decoded frame from decoder kStreamDecID and copies its BGRA pixels into
        /// _frameBuffer, w*h ints starting at p_bgra. Returns true with fresh data. On false,
        /// frameData is either null or the previous frame's buffer. The finally block frees the
        /// native frame on every path that still holds it.
        /// </summary>
        public bool ReadFrame(out int[] frameData)
        {
            frameData = null;
            IntPtr pdata = IntPtr.Zero;
            l_md_data_t md = new l_md_data_t();

            try
            {
                int st = l_sdk_dec_get_md_data(kStreamDecID, ref pdata);
                // No frame is available. The last frame is handed back so a display can keep
                // showing it, but only while its size still matches the configured resolution;
                // after a resolution change, null is returned instead.
                if (st != 0 || pdata == IntPtr.Zero)
                {
                    if (_frameBuffer != null)
                        frameData = _frameBuffer;
                    if (_realW != _camera.GetCameraSettings().Resolution.Width || _realH != _camera.GetCameraSettings().Resolution.Height)
                        frameData = null;

                    return false;
                }

                // 直接从指针读结构体（不要自己 new 数组传！尤其是 Pack=4）
                md = l_md_data_t.FromIntPtr(pdata);

                // 更新真实分辨率
                if (md.w != _camera.GetCameraSettings().Resolution.Width || md.h != _camera.GetCameraSettings().Resolution.Height)
                {
                    // The frame size differs from the configured resolution, as happens while a
                    // resolution change settles. The frame is freed here and pdata is cleared, so
                    // the finally block does not free it a second time.
                    l_sdk_dec_free_md_data(pdata);
                    pdata = IntPtr.Zero;
                    // 释放后内存已被底层回收，绝对不能再访问 md 或 md.p_bgra！
                    // 此时将实时数据标为空，交给外层去处理（比如展示上一帧冻结或纯黑）
                    frameData = null;
                    return false;
                }

                // 确保缓冲区足够大
                int needed = md.w * md.h;
                // Reallocates only when the pixel count changes. Switching from 1920x1080
                // (2,073,600 pixels) to 1280x720 (921,600) creates a new array and records the new
                // size.
                if (_frameBuffer.Length != needed)
                {
                    _realW = md.w;
                    _realH = md.h;
                    _frameBuffer = new int[needed];
                }

                // 拷贝数据
                Marshal.Copy(md.p_bgra, _frameBuffer, 0, _frameBuffer.Length);
                frameData = _frameBuffer;

                // Recording receives the native frame pointer before the finally block frees it.
                if (_isRecording && _camera != null)
                {
                    _camera.AppendRecordFrame(pdata);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported as a false return.
                NetCamera.LOG("帧处理异常: " + ex.Message);
                return false;
            }
            finally
            {
                // 必须释放解码器资源
                if (pdata != IntPtr.Zero)
                {
                    l_sdk_dec_free_md_data(pdata);
                }
            }
        }

        //实例化相机所有解析信息
        public void GetCameraAllInfo()
        {
            // Asks the camera to refresh all of its CameraInfo. The range getters below read that
            // cache without refreshing it.
            _camera.GetNetCameraAllInfo();
        }
        #region 对焦
        /// <summary>
        /// The focus getters refresh focus data from the camera first, then read the cached
        /// CameraInfo. They return true whatever the refresh did.
        /// </summary>
        public bool GetFocusMode(out FocusMode mode)
        {
            _camera.GetFocusInfo();
            mode = _camera.GetCameraInfo().Focus.Mode;
            return true;
        }

        public bool GetFocusValue(out int value)
        {
            _camera.GetFocusInfo();
            value = _camera.GetCameraInfo().Focus.Value.Cur;
            return true;
        }

        /// <summary>
        /// Each focus setter resends the whole focus state, taking the unchanged fields from the
        /// cache, so a stale cache sends stale values.
        /// </summary>
        public bool SetFocusMode(FocusMode mode)
            => _camera.SetFocus(mode, _camera.GetCameraInfo().Focus.Value.Cur, _camera.GetCameraInfo().Focus.Speed.Cur);

        public bool SetFocusValue(int value)
            => _camera.SetFocus(_camera.GetCameraInfo().Focus.Mode, value, _camera.GetCameraInfo().Focus.Speed.Cur);

        public bool FocusAdd() => _camera.FocusAdd();

        public bool FocusSub() => _camera.FocusSub();

        /// <summary>
        /// Reads cached limits only; call a refreshing getter or GetCameraAllInfo first.
        /// </summary>
        public bool GetFocusRange(out int min, out int max)
        {
            min = _camera.GetCameraInfo().Focus.Value.Min;
            max = _camera.GetCameraInfo().Focus.Value.Max;
            return true;
        }
        #endregion

        #region 曝光
        /// <summary>
        /// Refreshes exposure from the camera, then returns mode, brightness, shutter time and gain
        /// from the cache.
        /// </summary>
        public bool GetExposure(out ExposureMode mode, out int bright, out int shutterTime, out int gain)
        {
            _camera.GetExposureInfo();
            mode = _camera.GetCameraInfo().Exposure.Mode;
            bright = _camera.GetCameraInfo().Exposure.Bright.Cur;
            shutterTime = _camera.GetCameraInfo().Exposure.Time.Cur;
            gain = _camera.GetCameraInfo().Exposure.Gain.Cur;
            return true;
        }

        /// <summary>
        /// Changes only the mode and resends the cached brightness, gain and time; SetExposure
        /// takes gain before time.
        /// </summary>
        public bool setExposureMode(ExposureMode mode)
        {
            return _camera.SetExposure(mode, _camera.GetCameraInfo().Exposure.Bright.Cur, _camera.GetCameraInfo().Exposure.Gain.Cur, _camera.GetCameraInfo().Exposure.Time.Cur);
        }

        /// <summary>
        /// The range getters read cached Min, Max and Def with no refresh.
        /// </summary>
        public bool GetExposureBrightRange(out int min, out int max, out int def)
        {
            min = _camera.GetCameraInfo().Exposure.Bright.Min;
            max = _camera.GetCameraInfo().Exposure.Bright.Max;
            def = _camera.GetCameraInfo().Exposure.Bright.Def;
            return true;
        }

        public bool GetExposureShutterTimeRange(out int min, out int max, out int def)
        {
            min = _camera.GetCameraInfo().Exposure.Time.Min;
            max = _camera.GetCameraInfo().Exposure.Time.Max;
            def = _camera.GetCameraInfo().Exposure.Time.Def;
            return true;
        }

        public bool GetExposureGainRange(out int min, out int max, out int def)
        {
            min = _camera.GetCameraInfo().Exposure.Gain.Min;
            max = _camera.GetCameraInfo().Exposure.Gain.Max;
            def = _camera.GetCameraInfo().Exposure.Gain.Def;
            return true;
        }

        /// <summary>
        /// Brightness is rejected in manual mode, while gain and shutter time below are rejected in
        /// auto mode; any other mode passes all three checks.
        /// </summary>
        public bool SetExposureBright(int bright)
        {
            if (_camera.GetCameraInfo().Exposure.Mode == ExposureMode.ExpManual)
                return false;

            return _camera.SetExposure(
                _camera.GetCameraInfo().Exposure.Mode,
                bright,
                _camera.GetCameraInfo().Exposure.Gain.Cur,
                _camera.GetCameraInfo().Exposure.Time.Cur);
        }

        public bool SetExposureGain(int gain)
        {
            if (_camera.GetCameraInfo().Exposure.Mode == ExposureMode.ExpAuto)
                return false;

            return _camera.SetExposure(
                _camera.GetCameraInfo().Exposure.Mode,
                _camera.GetCameraInfo().Exposure.Bright.Cur,
                gain,
                _camera.GetCameraInfo().Exposure.Time.Cur);
        }

        public bool SetExposureShutterTime(int shutterTime)
        {
            if (_camera.GetCameraInfo().Exposure.Mode == ExposureMode.ExpAuto)
                return false;

            return _camera.SetExposure(
                _camera.GetCameraInfo().Exposure.Mode,
                _camera.GetCameraInfo().Exposure.Bright.Cur,
                _camera.GetCameraInfo().Exposure.Gain.Cur,
                shutterTime);
        }

        #endregion

        #region 白平衡
        /// <summary>
        /// Writes the mode into the cache before sending it, so the cache shows the new mode even
        /// if SetWb fails. The cached red, green and blue values are sent along with it.
        /// </summary>
        public bool SetWbMode(WbMode mode)
        {
            _camera.GetCameraInfo().WhiteBalance.Mode = mode;
            return _camera.SetWb(mode, _camera.GetCameraInfo().WhiteBalance.Red.Cur, _camera.GetCameraInfo().WhiteBalance.Green.Cur, _camera.GetCameraInfo().WhiteBalance.Blue.Cur);
        }

        /// <summary>
        /// Manual gains are refused while auto white balance is on.
        /// </summary>
        public bool SetWbRBG(int red, int green, int blue)
        {
            if (_camera.GetCameraInfo().WhiteBalance.Mode == WbMode.WBAuto)
                return false;
            return _camera.SetWb(_camera.GetCameraInfo().WhiteBalance.Mode, red, green, blue);
        }

        /// <summary>
        /// The only white-balance getter that checks for a null camera; in that case it reports
        /// WBAuto and returns false.
        /// </summary>
        public bool GetWbMode(out WbMode mode)
        {
            if (_camera == null)
            {
                mode = WbMode.WBAuto;
                return false;
            }
            _camera.GetWbMode();
            mode = _camera.GetCameraInfo().WhiteBalance.Mode;
            return true;
        }

        public bool GetWbRGB(out int red, out int green, out int blue)
        {
            _camera.GetWbInfo();
            red = _camera.GetCameraInfo().WhiteBalance.Red.Cur;
            green = _camera.GetCameraInfo().WhiteBalance.Green.Cur;
            blue = _camera.GetCameraInfo().WhiteBalance.Blue.Cur;
            return true;
        }

        /// <summary>
        /// Switches the cached mode to manual, sends the default red, green and blue values, and
        /// returns them through the outputs.
        /// </summary>
        public bool SetWbDefault(out int red, out int green, out int blue)
        {
            var wb = _camera.GetCameraInfo().WhiteBalance;
            wb.Mode = WbMode.WBManual;
            red = wb.Red.Def;
            green = wb.Green.Def;
            blue = wb.Blue.Def;
            return _camera.SetWb(wb.Mode, red, green, blue);
        }
        #endregion

        /// <summary>
        /// Flip and mirror share one status query; each getter keeps only its own half.
        /// </summary>
        public bool GetFlip(out bool enable)
        {
            _camera.GetFlipMirrorStatus(out var mirror, out var flip);
            enable = flip;
            return true;
        }

        public bool SetFlip(bool enable) => _camera.SetFlip(enable);

        public bool GetMirror(out bool enable)
        {
            _camera.GetFlipMirrorStatus(out var mirror, out var flip);
            enable = mirror;
            return true;
        }

        public bool SetMirror(bool enable) => _camera.SetMirror(enable);

        /// <summary>
        /// These boolean getters refresh the matching state first; GetMonochrome below reads the
        /// cache without refreshing.
        /// </summary>
        public bool GetCAC(out bool enable)
        {
            _camera.GetCACInfo();
            enable = _camera.GetCameraInfo().Cac;
            return true;
        }

        public bool SetCAC(bool enable) => _camera.SetCAC(enable);

        /// <summary>
        /// The flicker flag is read from the cached PowerlineFrequency value.
        /// </summary>
        public bool GetFlick(out bool enable)
        {
            _camera.GetFlickStatus();
            enable = _camera.GetCameraInfo().PowerlineFrequency;
            return true;
        }

        public bool SetFlick(bool enable) => _camera.SetFlick(enable);

        public bool GetMonochrome(out bool enable)
        {
            enable = _camera.GetCameraInfo().Monochrome;
            return true;
        }

        public bool SetMonochrome(bool enable) => _camera.SetMonochrome(enable);

        public bool GetDefog(out bool enable)
        {
            _camera.GetDefogStatus();
            enable = _camera.GetCameraInfo().Defog;
            return true;
        }

        public bool SetDefog(bool enable) => _camera.SetDefog(enable);

        // 补光灯（LED）
        internal bool GetLed(out int level)
        {
            _camera.GetLedInfo();
            level = 0;
            return false;
        }

        internal bool SetLed(int index, int level) 
        { 
            return false;
        }

        /// <summary>
        /// The contrast, saturation, hue, sharpness and gamma getters each call GetControlInfo to
        /// refresh the shared control values, then read their own Cur.
        /// </summary>
        public bool GetContrast(out int value)
        {
            _camera.GetControlInfo();
            value = _camera.GetCameraInfo().Contrast.Cur;
            return true;
        }

        /// <summary>
        /// Returns cached Min, Max and Def, not refreshed here.
        /// </summary>
        public bool GetContrastRange(out int min, out int max, out int def)
        {
            min = _camera.GetCameraInfo().Contrast.Min;
            max = _camera.GetCameraInfo().Contrast.Max;
            def = _camera.GetCameraInfo().Contrast.Def;
            return true;
        }

        public bool SetContrast(int value) => _camera.SetContrastValue(value);

        public bool GetSaturation(out int value)
        {
            _camera.GetControlInfo();
            value = _camera.GetCameraInfo().Saturation.Cur;
            return true;
        }

        public bool GetSaturationRange(out int min, out int max, out int def)
        {
            min = _camera.GetCameraInfo().Saturation.Min;
            max = _camera.GetCameraInfo().Saturation.Max;
            def = _camera.GetCameraInfo().Saturation.Def;
            return true;
        }

        public bool SetSaturation(int value) => _camera.SetSaturationValue(value);

        public bool GetHue(out int value)
        {
            _camera.GetControlInfo();
            value = _camera.GetCameraInfo().Hue.Cur;
            return true;
        }

        public bool GetHueRange(out int min, out int max, out int def)
        {
            min = _camera.GetCameraInfo().Hue.Min;
            max = _camera.GetCameraInfo().Hue.Max;
            def = _camera.GetCameraInfo().Hue.Def;
            return true;
        }

        public bool SetHue(int value) => _camera.SetHueValue(value);

        public bool GetSharpness(out int value)
        {
            _camera.GetControlInfo();
            value = _camera.GetCameraInfo().Sharpness.Cur;
            return true;
        }

        public bool GetSharpnessRange(out int min, out int max, out int def)
        {
            min = _camera.GetCameraInfo().Sharpness.Min;
            max = _camera.GetCameraInfo().Sharpness.Max;
            def = _camera.GetCameraInfo().Sharpness.Def;
            return true;
        }

        public bool SetSharpness(int value) => _camera.SetSharpnessValue(value);

        /// <summary>
        /// Gamma keeps its range under Gamma.Value, unlike the other controls.
        /// </summary>
        public bool GetGamma(out int value)
        {
            _camera.GetControlInfo();
            value = _camera.GetCameraInfo().Gamma.Value.Cur;
            return true;
        }

        public bool GetGammaRange(out int min, out int max, out int def)
        {
            min = _camera.GetCameraInfo().Gamma.Value.Min;
            max = _camera.GetCameraInfo().Gamma.Value.Max;
            def = _camera.GetCameraInfo().Gamma.Value.Def;
            return true;
        }

        public bool SetGamma(int value) => _camera.SetGammaValue(value);

        /// <summary>
        /// DRC is refreshed by its own query rather than by GetControlInfo.
        /// </summary>
        public bool GetDRC(out int value)
        {
            _camera.GetDRCInfo();
            value = _camera.GetCameraInfo().Drc.Cur;
            return true;
        }

        public bool GetDRCRange(out int min, out int max, out int def)
        {
            min = _camera.GetCameraInfo().Drc.Min;
            max = _camera.GetCameraInfo().Drc.Max;
            def = _camera.GetCameraInfo().Drc.Def;
            return true;
        }

        public bool SetDRC(int value) => _camera.SetDRCValue(value);

        /// <summary>
        /// The scene mode comes from the cache with no refresh.
        /// </summary>
        public bool GetSceneMode(out int mode)
        {
            mode = _camera.GetCameraInfo().SceneMode;
            return true;
        }

        public bool SetScene(int mode) => _camera.SetScene(mode);

        /// <summary>
        /// Gamma is reset separately before SetImageDefault. The outputs are the cached defaults,
        /// not values read back from the camera, and the results of both set calls are ignored.
        /// </summary>
        public bool SetImageDefault(out int hue, out int sharpness, out int saturation, out int contrast, out int gamma)
        {
            _camera.SetGammaValue(_camera.GetCameraInfo().Gamma.Value.Def);
            _camera.SetImageDefault();
            hue = _camera.GetCameraInfo().Hue.Def;
            sharpness = _camera.GetCameraInfo().Sharpness.Def;
            saturation = _camera.GetCameraInfo().Saturation.Def;
            contrast = _camera.GetCameraInfo().Contrast.Def;
            gamma = _camera.GetCameraInfo().Gamma.Value.Def;
            return true;
        }

        public bool SetIpv4(bool dhcp, string ip, string gateway, string netmask, string dns1, string dns2, string mac) => _camera.SetIpv4(dhcp, ip, gateway, netmask, dns1, dns2, mac);

        public bool SetWirelessIPv4(bool dhcp, string ip, string gateway, string netmask, string dns1, string dns2, string mac) => _camera.SetWirelessIPv4(dhcp, ip, gateway, netmask, dns1, dns2, mac);

        public bool SetWireless(string type, string net, string apSsid, string apPasswd, string staSsid, string staPasswd, string enc) => _camera.SetWireless(type, net, apSsid, apPasswd, staSsid, staPasswd, enc);

        /// <summary>
        /// Optical zoom, digital zoom and speed are sent together with the mode.
        /// </summary>
        public bool SetZoom(int eZoom, int dZoom, int speed, ZoomMode mode) => _camera.SetZoom(eZoom, dZoom, speed, mode);

        /// <summary>
        /// Returns zeros and false when no camera exists; otherwise it refreshes the zoom state
        /// before reading it.
        /// </summary>
        public bool GetZoom(out int eZoom, out int dZoom, out int speed)
        {
            if (_camera == null)
            {
                eZoom = dZoom = speed = 0;
                return false;
            }
            _camera.GetZoomInfo();
            eZoom = _camera.GetCameraInfo().Zoom.Cur;
            dZoom = _camera.GetCameraInfo().Dzoom.Cur;
            speed = _camera.GetCameraInfo().ZoomSpeed.Cur;
            return true;
        }

        /// <summary>
        /// The logging switches are static on NetCamera, so they affect every instance.
        /// </summary>
        public static void SetEnableLogger(bool enable)
        {
            NetCamera.IsLoggingEnabled = enable;
        }

        public static void SetLogPath(string filePath)
        {
            NetCamera.LogPath = filePath;
        }

        /// <summary>
        /// Recording starts only with a camera, no active recording and a non-blank path.
        /// _isRecording becomes true only if the camera accepts, and from then on ReadFrame feeds
        /// each good frame to the recorder.
        /// </summary>
        public bool StartRecord(string filePath)
        {
            if (_camera == null)
            {
                NetCamera.LOG("相机未初始化，无法开始录制");
                return false;
            }

            if (_isRecording)
            {
                NetCamera.LOG("已经在录制中");
                return false;
            }

            if (string.IsNullOrWhiteSpace(filePath))
            {
                NetCamera.LOG("录制文件路径不能为空");
                return false;
            }

            bool success = _camera.StartRecord(filePath);
            if (success)
            {
                _isRecording = true;
                NetCamera.LOG("开始录制视频到: " + filePath);
            }
            else
            {
                NetCamera.LOG("启动录制失败");
            }

            return success;
        }

        /// <summary>
        /// _isRecording is cleared only when the camera reports a successful stop, so after a
        /// failed stop ReadFrame keeps passing frames to the recorder.
        /// </summary>
        public bool StopRecord()
        {
            if (_camera == null)
            {
                NetCamera.LOG("相机未初始化");
                return false;
            }

            if (!_isRecording)
            {
                NetCamera.LOG("当前未在录制");
                return false;
            }

            bool success = _camera.StopRecord();
            if (success)
            {
                _isRecording = false;
                NetCamera.LOG("停止录制成功");
            }
            else
            {
                NetCamera.LOG("停止录制失败");
            }

            return success;
        }

        public bool IsRecording()
        {
            return _isRecording;
        }

        #endregion

        #region 内部工具方法

        /// <summary>
        /// Finds a device in _infos by IP, returning -1 for an empty list or a blank target. The
        /// target is trimmed and each stored IP is cut at its first NUL, then the two are compared
        /// ordinally, ignoring case. A typed address with a trailing space therefore matches a
        /// stored one padded with NULs.
        /// </summary>
        private int FindDeviceIndexByIp(string targetIp)
        {
            if (_infos == null || _infos.Count == 0 || string.IsNullOrWhiteSpace(targetIp))
                return -1;

            string normalizedTarget = targetIp.Trim();

            for (int i = 0; i < _infos.Count; i++)
            {
                var device = _infos[i];

                string deviceIp = TrimMarshalString(device.Ip);
                if (deviceIp.Equals(normalizedTarget, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Marshalled fixed-size strings can carry NUL padding. Everything from the first NUL on is
        /// cut, and null stays null.
        /// </summary>
        private static string TrimMarshalString(string input)
        {
            if (input == null) return null;
            int nullTerminatorIndex = input.IndexOf('\0');
            return nullTerminatorIndex == -1 ? input : input.Substring(0, nullTerminatorIndex);
        }

        #endregion


        #region 缓存信息
        /// <summary>
        /// Capability info for the device chosen by InitCamera; null until then.
        /// </summary>
        private CameraInfo _cameraInfo;

        /// <summary>
        /// Static, so the list loaded by InitNet is shared by all instances.
        /// </summary>
        private static List<CameraInfo> _cameraInfoAllList;

        /// <summary>
        /// Discovery results from the last Scan; their indices line up with Scan's returned array.
        /// </summary>
        List<NetInfo> _infos;
        #endregion

        /// <summary>
        /// Managed view of the SDK's decoded-frame record, with fixed byte offsets. From offset 20
        /// onward, YUV, RGB and RGBA views overlay the same bytes, and only the view matching the
        /// decoder's output format is meaningful. ReadFrame uses w, h and p_bgra.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 4)]
        internal struct l_md_data_t
        {
            [FieldOffset(0)] public int type;
            [FieldOffset(4)] public long time;
            [FieldOffset(12)] public int w;
            [FieldOffset(16)] public int h;

            // YUV
            [FieldOffset(20)] public IntPtr p_y;
            [FieldOffset(24)] public int pitch_y;
            [FieldOffset(28)] public IntPtr p_u;
            [FieldOffset(32)] public int pitch_u;
            [FieldOffset(36)] public IntPtr p_v;
            [FieldOffset(40)] public int pitch_v;

            // RGB/BGR
            [FieldOffset(20)] public IntPtr p_rgb;
            [FieldOffset(20)] public IntPtr p_bgr;
            [FieldOffset(24)] public int pitch_888;

            // RGBA/BGRA
            [FieldOffset(20)] public IntPtr p_argb;
            [FieldOffset(20)] public IntPtr p_abgr;
            [FieldOffset(20)] public IntPtr p_rgba;
            [FieldOffset(20)] public IntPtr p_bgra;
            [FieldOffset(24)] public int pitch_8888;

            // 动态缓冲区
            [FieldOffset(44)] public l_buf_t data;
            /// <summary>
            /// Copies the struct out of native memory. The copy's pointers still refer to SDK-owned
            /// memory, so they are usable only until l_sdk_dec_free_md_data is called.
            /// </summary>
            public static l_md_data_t FromIntPtr(IntPtr ptr)
            {
                return (l_md_data_t)Marshal.PtrToStructure(ptr, typeof(l_md_data_t));
            }

            /// <summary>
            /// Debug dump of every overlapping view; pointer fields that share an offset print the
            /// same address.
            /// </summary>
            public override string ToString()
            {
                return $"l_md_data_t: " +
                       $"\n  type: {type}" +
                       $"\n  time: {time}" +
                       $"\n  w: {w}, h: {h}" +
                       $"\n  p_y: 0x{p_y.ToInt64():X}, pitch_y: {pitch_y}" +
                       $"\n  p_u: 0x{p_u.ToInt64():X}, pitch_u: {pitch_u}" +
                       $"\n  p_v: 0x{p_v.ToInt64():X}, pitch_v: {pitch_v}" +
                       $"\n  p_rgb: 0x{p_rgb.ToInt64():X}, p_bgr: 0x{p_bgr.ToInt64():X}" +
                       $"\n  pitch_888: {pitch_888}" +
                       $"\n  p_argb: 0x{p_argb.ToInt64():X}, p_abgr: 0x{p_abgr.ToInt64():X}, p_rgba: 0x{p_rgba.ToInt64():X}, p_bgra: 0x{p_bgra.ToInt64():X}" +
                       $"\n  pitch_8888: {pitch_8888}" +
                       $"\n  data32: {data}";
            }
        }

        /// <summary>
        /// Buffer descriptor embedded at offset 44 of l_md_data_t, using the default sequential
        /// layout.
        /// </summary>
        internal struct l_buf_t
        {
            public IntPtr p_buf;
            public int buf_len;
            public int start;
            public int end;
        }

    }
}
