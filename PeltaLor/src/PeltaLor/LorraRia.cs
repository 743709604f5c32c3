/*
 * Wraps a native camera SDK loaded from l_sdk.dll, covering network setup and device discovery,
 * per-camera login, a decoder bound to the camera's stream, recording, and reading or changing
 * image, exposure, white balance, focus, zoom, network and firmware settings. Most settings travel
 * one path: a method builds a JSON command whose top-level "cmd" names a nested object, SetRequest
 * or GetRequest sends it through l_sdk_request with the login id, copies and frees the native
 * reply, and checks the reply's "code" under the same key. Each NetCamera keeps a CameraInfo
 * cache. The Get* methods fill it from replies, and the Set* methods update it before sending, so
 * many setters resend the whole cached image state. Callers run InitNet before
 * SearchAvailableCameras, and they set the camera settings and call Login before Open or any
 * request. Close undoes Open and logs out, and DestroyNet stops discovery and shuts the SDK down.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace PeltaLor
{
    /// <summary>
    /// Holds the native entry points and nests the camera and helper types that use them. Every
    /// import uses the Cdecl convention and ExactSpelling, so the exported symbol names in the
    /// library must match these method names letter for letter.
    /// </summary>
    unsafe class LorraRia
    {
        /// <summary>
        /// The same name serves two purposes. It is the library for every import below, and it is
        /// the module name that LOG hands to DllHelper to find the log directory, so it must match
        /// the module as it is loaded into the process.
        /// </summary>
        const string LSdkDll = "l_sdk.dll";

        /// <summary>
        /// One calling convention shared by all imports, so a change here affects every native call
        /// at once.
        /// </summary>
        const CallingConvention cc = CallingConvention.Cdecl;

        // 声明外部函数
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern void l_sdk_init(string config);
        /// <summary>
        /// InitNet calls l_sdk_init, this open call and then l_sdk_discover_run(true), in that
        /// order. DestroyNet calls the matching stop, close and quit in reverse.
        /// </summary>
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern void l_sdk_discover_open(string config);
        /// <summary>
        /// The flag starts discovery when true and stops it when false. DestroyNet stops discovery
        /// before closing it.
        /// </summary>
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern void l_sdk_discover_run(bool start);
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern void l_sdk_discover_close();
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern void l_sdk_quit();
        /// <summary>
        /// Hands back a pointer to a native string holding the discovered devices.
        /// SearchAvailableCameras copies it into a managed string and then releases it with
        /// l_sdk_free.
        /// </summary>
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern void l_sdk_discover_get_devs(out IntPtr devices);
        /// <summary>
        /// Every reply pointer from discovery or l_sdk_request is released here, and only after its
        /// text has been copied with Marshal.PtrToStringAnsi.
        /// </summary>
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern void l_sdk_free(IntPtr memory);
        /// <summary>
        /// Sends one JSON command for the session named by id and returns a status plus a reply
        /// pointer. GetRequest ignores the status and relies on the reply's code, while SetRequest
        /// requires both to be 0.
        /// </summary>
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern int l_sdk_request(int id, string request,out IntPtr response);
        /// <summary>
        /// Writes the session handle into id. Login passes m_id so that every later request and the
        /// decoder bind use it.
        /// </summary>
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern int l_sdk_login(out int id,string config);
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern int l_sdk_logout(int id);
        /// <summary>
        /// Opens decoder decId with a JSON config carrying md_fmt and pix_fmt. The id is chosen by
        /// the caller, and this class always uses kStreamDecID.
        /// </summary>
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern int l_sdk_dec_open(int decId, string config);
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern int l_sdk_dec_close(int decId);
        /// <summary>
        /// Ties decoder decId to a login session, channel and stream index. The last argument is
        /// passed as 0 everywhere in this class.
        /// </summary>
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern int l_sdk_dec_bind(int decId, int id, int chnn, int idx, int reserved);
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern int l_sdk_dec_unbind(int decId);
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern int l_sdk_dec_get_md_data(int decId, ref IntPtr frameData);
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern void l_sdk_dec_free_md_data(IntPtr frameData);
        /// <summary>
        /// Recording is keyed by recId, which NetCamera gives each instance from a static counter.
        /// The info struct is passed by value.
        /// </summary>
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern int l_sdk_video_record_start(int recId, l_record_info_t info);
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern int l_sdk_video_record_append_frame(int recId, IntPtr frameData);
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern int l_sdk_video_record_stop(int recId);
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern int l_sdk_md_get(int id, int chnn, int idx, int mdId, ref IntPtr buf);
        [DllImport(LSdkDll, ExactSpelling = true, CallingConvention = cc)]
        unsafe public static extern int l_sdk_md_buf_sub(IntPtr buf);
        /// <summary>
        /// Recording parameters handed to l_sdk_video_record_start. StartRecord fills them from the
        /// current CameraSettings resolution and frame rate.
        /// </summary>
        public struct l_record_info_t
        {
            public string savePath;
            public int width;
            public int height;
            public int fps;
        }
        
        /// <summary>
        /// One camera session. It holds login and stream state, the settings used to connect and
        /// stream, and a CameraInfo cache of the device's image and network parameters. Most
        /// methods are virtual so that the types chosen in Create can change behaviour per model.
        /// </summary>
        public class NetCamera
        {
            /// <summary>
            /// Session handle written by l_sdk_login and passed to every request and to dec_bind.
            /// Upgrade and GetUpgradeStatusJson pass 0 instead and put the address in the request.
            /// </summary>
            protected int m_id;
            /// <summary>
            /// Recording id fixed once in the constructor from s_recIdCounter, so two instances
            /// never share a recording slot within one process run.
            /// </summary>
            protected int m_recId;
            /// <summary>
            /// Channel and index that go into nearly every request body. This class only reads
            /// m_chnn and m_idx, so they keep the default 0 unless something outside these methods
            /// sets them.
            /// </summary>
            protected int m_chnn;
            protected int m_idx;
            /// <summary>
            /// Decoder id shared by Open, Close and ChangeStreamSettings. Changing it through
            /// SetStreamDecID after Open makes Close unbind and close the new id, not the one that
            /// was opened.
            /// </summary>
            int kStreamDecID = 100;
            protected int m_picIdx = 64;
            /// <summary>
            /// Static, so the count is shared by all instances: the first camera created gets
            /// recording id 1, the second gets 2, and so on.
            /// </summary>
            static int s_recIdCounter = 1;
            /// <summary>
            /// Static switch that LOG checks before doing anything, so it turns file logging on or
            /// off for every instance at once.
            /// </summary>
            public static bool IsLoggingEnabled { get; set; } = false;
            /// <summary>
            /// When left empty, LOG writes to log_labview.txt in the native library's directory.
            /// Otherwise this path is used as given.
            /// </summary>
            public static string LogPath { get; set; } = string.Empty;

            public NetCamera()
            {
                // Post-increment hands out the current counter value and then advances it, which
                // is why the first instance receives 1.
                m_recId = s_recIdCounter++;
            }

            /// <summary>
            /// Holds the address, port, credentials, model and stream parameters. Login, Open,
            /// Upgrade and GetUpgradeStatusJson read from it, and StartRecord reads the resolution
            /// and frame rate.
            /// </summary>
            private CameraSettings m_cameraSettings = new CameraSettings();

            // 获取相机信息
            protected CameraInfo m_cameraInfo = new CameraInfo();

            public CameraInfo GetCameraInfo()
            {
                return m_cameraInfo;
            }
            /// <summary>
            /// Replaces the whole cache, so later setters resend the values from the supplied
            /// object until a Get* call refreshes them.
            /// </summary>
            public void InitCameraInfo(CameraInfo info)
            {
                m_cameraInfo = info;
            }
            /// <summary>
            /// Sets the decoder id used by Open, Close and ChangeStreamSettings. Call it before
            /// Open so that the same id is opened and later closed.
            /// </summary>
            public void SetStreamDecID(int value)
            {
                kStreamDecID = value;
            }
            // 开始录制，返回是否成功
            public virtual bool StartRecord(string savePath)
            {
                // Width and height come from Resolution, so without one there is nothing to
                // describe the recording with and no native call is made.
                if(m_cameraSettings.Resolution == null)
                    return false;
                l_record_info_t info = new l_record_info_t();
                info.savePath = savePath;
                info.width = m_cameraSettings.Resolution.Width;
                info.height = m_cameraSettings.Resolution.Height;
                info.fps = m_cameraSettings.FrameRate.Value;
                return l_sdk_video_record_start(m_recId, info) == 0;
            }
            // 将一帧数据添加到录制的视频中 返回流是否成功
            public virtual bool AppendRecordFrame(IntPtr frameData)
            {
                return l_sdk_video_record_append_frame(m_recId, frameData) == 0;
            }
            // 停止录制 返回录制是否停止
            public virtual bool StopRecord()
            {
                return l_sdk_video_record_stop(m_recId) == 0;
            }
            // 工厂方法：根据标志创建不同类型的实例
            public static NetCamera? Create(string cameraModel,int version)
            {
                // These five models map to the base class regardless of version.
                if (cameraModel == "M112_IPC" 
                || cameraModel == "M114_IPC"
                || cameraModel == "M202_IPC"
                || cameraModel == "F901W_IPC"
                || cameraModel == "SD506_IPC")
                {
                    return new NetCamera();
                }
                else if (cameraModel == "F801W_IPC")
                {
                    return new F801WNetCamera();
                }
                else if (( cameraModel == "C312_IPC"
                    ||cameraModel == "C313_IPC"
                    ||cameraModel == "C314_IPC"
                    ||cameraModel == "L313_IPC"
                    ||cameraModel == "L314_IPC") && version < 180)
                {
                    return new NetCamera();
                }
                else if (cameraModel == "L116_IPC" && version < 170)
                {
                    return new NetCamera();
                }
                else
                    return new NewNetCamera();
            }
            public CameraSettings GetCameraSettings()=> m_cameraSettings;
            public void SetCameraSettings(CameraSettings settings) => m_cameraSettings = settings;
            /// <summary>
            /// The base class has no stream-ability query. It prints a notice and returns null, and
            /// derived types may override this.
            /// </summary>
            public virtual JObject? GetStreamAbility()
            {
                Console.WriteLine("Current camera does not support GetStreamAbility");
                return null;
            }
            /// <summary>
            /// Must run before SearchAvailableCameras, because discovery has to be initialised,
            /// opened and running before l_sdk_discover_get_devs can return devices.
            /// </summary>
            public static void InitNet()
            {
                l_sdk_init("");
                l_sdk_discover_open("");
                l_sdk_discover_run(true);
            }
            /// <summary>
            /// Tears down in the reverse of InitNet: stop discovery, close it, then quit the SDK.
            /// </summary>
            public static void DestroyNet()
            {
                l_sdk_discover_run(false);
                l_sdk_discover_close();
                l_sdk_quit();
            }
            /// <summary>
            /// Reads the SDK's current discovery list and turns each JSON entry into a NetInfo.
            /// Returns an empty list when there is no reply or the reply is too short to hold a
            /// device array.
            /// </summary>
            public static List<NetInfo> SearchAvailableCameras()
            {
                List<NetInfo> infos = new List<NetInfo>();
                l_sdk_discover_get_devs(out IntPtr response);
                // A null pointer means no list is available, and an empty list is returned before
                // anything is freed.
                if (response == IntPtr.Zero)
                    return infos;
                // The text is copied before l_sdk_free, since reading the pointer after it has
                // been released would read freed native memory.
                string res = Marshal.PtrToStringAnsi(response);
                l_sdk_free(response);
                JArray? devices = null;
                LOG("res length() = "+res.Length.ToString());
                // Empty text, "{}", or anything under 10 characters is treated as "no devices"
                // rather than parsed, so JArray.Parse never sees an object or a stub.
                if (string.IsNullOrEmpty(res) || res.Equals("{}") || res.Length < 10)
                    return infos;
                // This parse is outside the per-device try, so text that is not a JSON array
                // throws out of this method to the caller.
                devices = JArray.Parse(res);
                foreach (var dev in devices)
                {
                    // Each entry gets its own try, so a device missing "ip" or any "discover"
                    // field is logged and skipped while the rest are still returned.
                    try
                    {
                        NetInfo info = new NetInfo
                        {
                            Ip = dev["ip"].ToString(),
                            Model = dev["discover"]["model"].ToString(),
                            SoftwareVersion = dev["discover"]["sw_ver"].ToString(),
                            HardwareVersion = dev["discover"]["hw_ver"].ToString(),
                            Port = dev["discover"]["port"].ToObject<int>()
                        };
                        // Turns the software version string into the integer that Create compares
                        // against, for example "V1.8.0" becomes 180.
                        info.Version = VersionFromSoftwareVer(info.SoftwareVersion);
                        infos.Add(info);
                    }
                    catch(Exception e)
                    {
                        LOG("json throw an error:" + e.Message);
                    }
                }
                return infos;
            }
            // 获取相机请求
            JObject GetRequest(JObject requestJson)
            {
                // Formatting.None produces single-line JSON for the native request string.
                string request = requestJson.ToString(Newtonsoft.Json.Formatting.None);
                l_sdk_request(m_id, request, out IntPtr response);
                if(response == IntPtr.Zero)
                {
                    LOG("Get request failed resultStr");
                    return null;
                }
                // The reply is copied into managed memory first and only then freed, so the parse
                // below never touches native memory.
                string res = Marshal.PtrToStringAnsi(response);
                l_sdk_free(response);
                JObject resJson = JObject.Parse(res);
                // The reply nests its status under the same key as the request's cmd. For example,
                // a request with cmd "img_drc" is checked at reply["img_drc"]["code"].
                int code = resJson[requestJson["cmd"].ToString()]["code"].ToObject<int>();
                if (code != 0)
                {
                    LOG("Get request failed code != 0");
                    return null;
                }
                return resJson;
            }
            // 设置相机请求
            bool SetRequest(JObject requestJson)
            {
                string request = requestJson.ToString(Newtonsoft.Json.Formatting.None);
                int ret = l_sdk_request(m_id, request, out IntPtr response);
                if (response == IntPtr.Zero)
                {
                    LOG("Set request failed");
                    return false;
                }
                LOG("ret ptr = "+ret.ToString());
                string res = Marshal.PtrToStringAnsi(response);
                l_sdk_free(response);
                JObject resJson = JObject.Parse(res);
                int code = resJson[requestJson["cmd"].ToString()]["code"].ToObject<int>();
                LOG("code ptr = " + code.ToString());
                LOG("resJson ptr = " + resJson.ToString());
                // Both checks must pass. A 0 status with a non-zero reply code, or the reverse,
                // counts as failure.
                return ret == 0 && code == 0;
            }
            // 登录相机
            public bool Login()
            {
                JObject json = new JObject
                {
                    ["ip"] = m_cameraSettings.netInfo.Ip,
                    ["port"] = m_cameraSettings.netInfo.Port,
                    ["cmd"] = "login",
                    ["login"] = new JObject
                    {
                        ["username"] = m_cameraSettings.netInfo.Username,
                        ["passwd"] = m_cameraSettings.netInfo.Password
                    }
                };
                // A non-zero status means failure, and m_id then holds whatever the SDK wrote to
                // it.
                if(l_sdk_login(out m_id, json.ToString(Newtonsoft.Json.Formatting.None)) != 0)
                    return false;
                LOG(string.Format("login success! id={0}", m_id));
                return true;
            }
            // 登出相机
            public bool Logout() => l_sdk_logout(m_id) == 0;
            // 打开视频流，返回视频流设置是否成功
            public bool Open()
            {
                JObject json = new JObject();
                int ret;
                // md_fmt tells the decoder which compressed format it will receive. The same text,
                // lowercased, is later sent to the camera in set_stream, so the two stay in
                // agreement.
                switch(m_cameraSettings.StreamFormat){
                    case StreamFormat.MJPEG:
                        json["md_fmt"] = "MJPEG";
                        break;
                    case StreamFormat.H264:
                        json["md_fmt"] = "H264";
                        break;
                };
                // Translates the requested pixel layout into the decoder's name for it. YUV420P is
                // sent as the separate-plane variant.
                switch (m_cameraSettings.PixFormat)
                {
                    case PixFormat.YUV420P:
                        json["pix_fmt"] = "YUV420P_SEPARATE";
                        break;
                    case PixFormat.RGB888:
                        json["pix_fmt"] = "RGB888";
                        break;
                    case PixFormat.RGBA8888:
                        json["pix_fmt"] = "RGBA8888";
                        break;
                    case PixFormat.BGR888:
                        json["pix_fmt"] = "BGR888";
                        break;
                    case PixFormat.BGRA8888:
                        json["pix_fmt"] = "BGRA8888";
                        break;
                    case PixFormat.ABGR8888:
                        json["pix_fmt"] = "ABGR8888";
                        break;
                    case PixFormat.ARGB8888:
                        json["pix_fmt"] = "ARGB8888";
                        break;
                    // Any layout not listed above falls back to BGRA8888.
                    default:
                        json["pix_fmt"] = "BGRA8888";
                        break;
                }
                // Step one: without a decoder there is nothing to bind, so the method returns
                // before touching the camera.
                ret = l_sdk_dec_open(kStreamDecID, json.ToString(Newtonsoft.Json.Formatting.None));
                if (ret != 0)
                {
                    LOG("Create decoder failed!" + ret.ToString());
                    return false;
                }
                // Step two links the decoder to this login session, channel and index. The
                // reserved argument is always 0 here.
                ret = l_sdk_dec_bind(kStreamDecID, m_id, m_chnn, m_idx, 0);
                if (ret != 0)
                {
                    // Binding failed, so the decoder just opened is closed again and is not left
                    // allocated under kStreamDecID.
                    l_sdk_dec_close(kStreamDecID);
                    LOG("Bind decoder failed!");
                    return false;
                }
                // Non-MJPEG streams have their bitrate capped at 30000 before sending, so 50000
                // becomes 30000, while MJPEG values pass unchanged. The cap is written back into
                // m_cameraSettings.
                if (m_cameraSettings.StreamFormat != StreamFormat.MJPEG && m_cameraSettings.Bitrate > 30000)
                    m_cameraSettings.Bitrate = 30000;
                // Sends the stream settings. Its result does not affect the outcome, and success
                // depends only on the open_stream request below. For example, "H264" becomes
                // "h264" for the camera.
                SetStream(json["md_fmt"].ToString().ToLower(),
                    m_cameraSettings.RcMode,
                    m_cameraSettings.Resolution.Size,
                    m_cameraSettings.Quality,
                    m_cameraSettings.FrameRate.Value,
                    m_cameraSettings.Bitrate.Value,
                    m_cameraSettings.KeyFrameInterval.Value
                    );
                if (RequestStream())
                    return true;
                // open_stream failed, so the decoder is unbound before it is closed, the reverse
                // of the order in which it was set up.
                l_sdk_dec_unbind(kStreamDecID);
                l_sdk_dec_close(kStreamDecID);
                return false;
            }
            // 关闭视频流，返回是否请求流关闭成功
            public bool Close()
            {
                CloseStream();
                l_sdk_dec_unbind(kStreamDecID);
                l_sdk_dec_close(kStreamDecID);
                Logout();
                return true;
            }
            // 重新设置视频流参数
            public bool ChangeStreamSettings(CameraSettings settings)
            {
                // The comparison must happen before m_cameraSettings is replaced on the next line,
                // otherwise old and new would always be equal.
                bool bChangeDecoder = m_cameraSettings.StreamFormat != settings.StreamFormat;
                m_cameraSettings = settings;
                JObject json = new JObject();
                // Starts at "h264", so a StreamFormat that is neither MJPEG nor H264 is sent as
                // h264 while md_fmt is left out of the decoder config.
                string fmt = "h264";
                if (settings.StreamFormat == StreamFormat.MJPEG)
                {
                    json["md_fmt"] = "MJPEG";
                    fmt = "mjpeg";
                }
                else if(settings.StreamFormat == StreamFormat.H264)
                {
                    json["md_fmt"] = "H264";
                    fmt = "h264";
                }
                if (bChangeDecoder)
                {
                    // 格式发生变化 先关闭解码器
                    LOG("Stream format changed!");
                    l_sdk_dec_unbind(kStreamDecID);
                    l_sdk_dec_close(kStreamDecID);
                }
                // Same cap as in Open: non-MJPEG bitrates above 30000 are lowered to 30000 before
                // set_stream.
                if (settings.StreamFormat != StreamFormat.MJPEG && settings.Bitrate > 30000)
                {
                    settings.Bitrate = 30000;
                }
                SetStream(fmt, settings.RcMode,
                    settings.Resolution.Size, settings.Quality,
                    settings.FrameRate.Value,
                    settings.Bitrate.Value,
                    settings.KeyFrameInterval.Value
                    );
                LOG("change streaming");
                // Reopens and rebinds the decoder with the new md_fmt and the pixel layout. Unlike
                // Open, this switch has no default branch, so an unlisted PixFormat leaves pix_fmt
                // out of the config.
                if (bChangeDecoder)
                {
                    // 如果格式发生变化，重新创建解码器
                    switch (settings.PixFormat)
                    {
                        case PixFormat.YUV420P:
                            json["pix_fmt"] = "YUV420P_SEPARATE";
                            break;
                        case PixFormat.RGB888:
                            json["pix_fmt"] = "RGB888";
                            break;
                        case PixFormat.RGBA8888:
                            json["pix_fmt"] = "RGBA8888";
                            break;
                        case PixFormat.BGR888:
                            json["pix_fmt"] = "BGR888";
                            break;
                        case PixFormat.BGRA8888:
                            json["pix_fmt"] = "BGRA8888";
                            break;
                        case PixFormat.ABGR8888:
                            json["pix_fmt"] = "ABGR8888";
                            break;
                        case PixFormat.ARGB8888:
                            json["pix_fmt"] = "ARGB8888";
                            break;
                    }
                    
                    // The results of reopening and rebinding are not checked, so a failure here
                    // still ends with a true return.
                    l_sdk_dec_open(kStreamDecID, json.ToString(Newtonsoft.Json.Formatting.None));
                    l_sdk_dec_bind(kStreamDecID, m_id, m_chnn, m_idx, 0);
                }
                return true;
            }
            /// <summary>
            /// Refreshes the whole cache from the device in one pass and returns it. Ranges and
            /// defaults are read before current values, and the wireless queries run only when the
            /// system info reports wireless support.
            /// </summary>
            public virtual CameraInfo GetNetCameraAllInfo()
            {
                // The support query and getStreamInfo only write their replies to the log and do
                // not change the cache.
                GetSupportFuncInfo();
                GetRangeInfo();
                getStreamInfo();
                GetControlInfo();
                GetFocusRegionInfo();
                GetExposureInfo();
                GetWbInfo();
                // mirror, flip and gamma receive values here only because these methods have out
                // parameters. The cache is updated inside each call.
                bool mirror, flip;
                GetFlipMirrorStatus(out mirror, out flip);
                GetGammaValue(out int gamma);
                GetDefogStatus();
                GetFlickStatus();
                // Must come before the wireless check below, because this call is what sets
                // ipInfo.EnWireless from the system reply.
                GetSystemBaseInfo();
                GetIpv4Info();
                if(m_cameraInfo.ipInfo.EnWireless)
                {
                    GetWirelessIpv4Info();
                    GetWirelessInfo();
                }
                GetCACInfo();
                GetDRCInfo();
                GetSceneInfo();
                return m_cameraInfo;
            }
            /// <summary>
            /// Queries the current stream configuration and only logs it. Nothing in the cache
            /// changes.
            /// </summary>
            void getStreamInfo()
            {
                JObject json = getStreamInfoJson();
                if (json is null) return;
                LOG("getStreamInfo, " + json.ToString());
            }
            /// <summary>
            /// Caches the focus mode, value and speed and then resends the full image state through
            /// Control, where the speed is stored but not part of the request. For M202_IPC,
            /// M114_IPC and M112_IPC the cached and sent focus value is forced to 0 whatever value
            /// was passed.
            /// </summary>
            public virtual bool SetFocus(FocusMode mode, int value , int speed )
            {
                m_cameraInfo.Focus.Mode = mode;
                if (m_cameraSettings.netInfo.Model == "M202_IPC" || m_cameraSettings.netInfo.Model == "M114_IPC" || m_cameraSettings.netInfo.Model == "M112_IPC")
                {
                    m_cameraInfo.Focus.Value.Cur = 0;
                }
                else
                {
                    m_cameraInfo.Focus.Value.Cur = value;
                }
                m_cameraInfo.Focus.Speed.Cur = speed;
                // Mode is sent as a number: auto 0, manual 1, once 2, and -1 for anything else.
                int focusMode = ConvertNetFocusMode(mode);
                // The zoom argument is the sum of optical and digital zoom, matching how
                // GetControlInfo splits ezoom_value back apart.
                return Control(m_cameraInfo.Exposure.Bright.Cur,
                    m_cameraInfo.Contrast.Cur,
                    m_cameraInfo.Saturation.Cur,
                    m_cameraInfo.Hue.Cur,
                    focusMode,
                    m_cameraInfo.Focus.Value.Cur,
                    m_cameraInfo.Zoom.Cur + m_cameraInfo.Dzoom.Cur,
                    m_cameraInfo.Sharpness.Cur);
            }
            /// <summary>
            /// Caches the focus region fields and sends them in set_img_roi for this channel.
            /// Returns the SetRequest result.
            /// </summary>
            public virtual bool SetFocusRegion(bool enable, int x, int y, int mode)
            {
                m_cameraInfo.Focus.Region.Enable = enable;
                m_cameraInfo.Focus.Region.X.Cur = x;
                m_cameraInfo.Focus.Region.Y.Cur = y;
                m_cameraInfo.Focus.Region.Mode = mode;
                JObject json = new JObject() {
                    ["cmd"] = "set_img_roi",
                    ["set_img_roi"] = new JObject()
                    {
                        ["chnn"] = m_chnn,
                        ["roi"] = enable,
                        ["roi_x"] = x,
                        ["roi_y"] = y,
                        ["roi_mode"] = mode
                    }
                };
                return SetRequest(json);
            }
            /// <summary>
            /// Region, enhancement and V2 focus methods are stubs in the base class. They log and
            /// return false, and the getter zeroes its outputs, so only overriding types support
            /// them.
            /// </summary>
            public virtual bool SetFocusRegionV2(bool enable, int x, int y, int width, int height)
            {
                LOG("SetFocusRegionV2 not supported in base class");
                return false;
            }
            public virtual bool GetFocusRegionV2(out bool enable, out int x, out int y, out int width, out int height)
            {
                enable = false;
                x = 0;
                y = 0;
                width = 0;
                height = 0;
                LOG("GetFocusRegionV2 not supported in base class");
                return false;
            }
            public virtual bool SetExposureRegion(bool enable, int x, int y, int width, int height)
            {
                LOG("SetExposureRegion not supported in base class");
                return false;
            }
            public virtual bool SetWhiteBalanceRegion(bool enable, int x, int y, int width, int height)
            {
                LOG("SetWhiteBalanceRegion not supported in base class");
                return false;
            }
            public virtual bool SetSharpnessEnhancement(bool enable)
            {
                LOG("SetSharpnessEnhancement not supported in base class");
                return false;
            }
            public virtual bool SetContrastEnhancementValue(int value)
            {
                LOG("SetContrastEnhancementValue not supported in base class");
                return false;
            }
            /// <summary>
            /// Works only in manual focus mode and otherwise returns false without sending
            /// anything. Sends the current image state with focus value 1 in place of the cached
            /// value, and the cached focus value is left unchanged.
            /// </summary>
            public virtual bool FocusAdd()
            {
                if (m_cameraInfo.Focus.Mode != FocusMode.FocusManual)
                    return false;
                return Control(
                    m_cameraInfo.Exposure.Bright.Cur,
                    m_cameraInfo.Contrast.Cur,
                    m_cameraInfo.Saturation.Cur,
                    m_cameraInfo.Hue.Cur,
                    ConvertNetFocusMode(m_cameraInfo.Focus.Mode),
                     1,
                    m_cameraInfo.Zoom.Cur + m_cameraInfo.Dzoom.Cur,
                    m_cameraInfo.Sharpness.Cur
                    );
            }
            /// <summary>
            /// Mirror of FocusAdd with focus value -1: manual mode only, and the cache is not
            /// touched.
            /// </summary>
            public virtual bool FocusSub()
            {
                if (m_cameraInfo.Focus.Mode != FocusMode.FocusManual)
                    return false;
                return Control(
                    m_cameraInfo.Exposure.Bright.Cur,
                    m_cameraInfo.Contrast.Cur,
                    m_cameraInfo.Saturation.Cur,
                    m_cameraInfo.Hue.Cur,
                    ConvertNetFocusMode(m_cameraInfo.Focus.Mode),
                    -1,
                    m_cameraInfo.Zoom.Cur + m_cameraInfo.Dzoom.Cur,
                    m_cameraInfo.Sharpness.Cur
                    );
            }
            /// <summary>
            /// Caches all four exposure values, then sends two requests: set_img_meexposure for
            /// mode, gain and shutter time, then set_image carrying the compensation as bright.
            /// Only the second request decides the return value.
            /// </summary>
            public virtual bool SetExposure(ExposureMode mode, int compensation, int gain, int shutterTime)
            {
                m_cameraInfo.Exposure.Mode = mode;
                m_cameraInfo.Exposure.Bright.Cur = compensation;
                m_cameraInfo.Exposure.Gain.Cur = gain;
                m_cameraInfo.Exposure.Time.Cur = shutterTime;
                SetMEExposure(m_cameraInfo.Exposure.Mode, m_cameraInfo.Exposure.Gain.Cur, m_cameraInfo.Exposure.Time.Cur);
                
                return Control(m_cameraInfo.Exposure.Bright.Cur,
                    m_cameraInfo.Contrast.Cur,
                    m_cameraInfo.Saturation.Cur,
                    m_cameraInfo.Hue.Cur,
                    ConvertNetFocusMode(m_cameraInfo.Focus.Mode),
                    m_cameraInfo.Focus.Value.Cur,
                    m_cameraInfo.Zoom.Cur + m_cameraInfo.Dzoom.Cur,
                    m_cameraInfo.Sharpness.Cur
                    );
            }
            /// <summary>
            /// Caches the three gains and sends set_img_awb with the mode as text. The single green
            /// value is sent as both gb and gr.
            /// </summary>
            public virtual bool SetWb(WbMode mode, int red, int green, int blue)
            {
                // WBManual maps to "manual", and every other mode, including unknown ones, maps to
                // "auto".
                string modestr = ConvertNetWhiteBalanceMode(mode);
                m_cameraInfo.WhiteBalance.Red.Cur = red;
                m_cameraInfo.WhiteBalance.Green.Cur = green;
                m_cameraInfo.WhiteBalance.Blue.Cur = blue;
                JObject json = new JObject()
                {
                    ["cmd"] = "set_img_awb",
                    ["set_img_awb"] = new JObject()
                    {
                        ["chnn"] = m_chnn,
                        ["awb"] = modestr,
                        ["b"] = m_cameraInfo.WhiteBalance.Blue.Cur,
                        ["gb"] = m_cameraInfo.WhiteBalance.Green.Cur,
                        ["gr"] = m_cameraInfo.WhiteBalance.Green.Cur,
                        ["r"] = m_cameraInfo.WhiteBalance.Red.Cur,
                    }
                };
                return SetRequest(json);
            }
            /// <summary>
            /// Clamps both zoom parts to their cached maxima, caches them with the speed, and sends
            /// the sum as ezoom_value. Digital zoom is kept only when optical zoom sits at its
            /// maximum. With Zoom.Max 10 and Dzoom.Max 5, asking for (7, 3) sends 7 and stores
            /// Dzoom 0, while (12, 3) clamps optical to 10 and sends 13.
            /// </summary>
            public virtual bool SetZoom(int ezoomValue, int dzoomValue, int speed, ZoomMode mode = ZoomMode.ZoomAbsolute)
            {
                // Only the upper bound is enforced, so negative values pass through unchanged.
                if (ezoomValue > m_cameraInfo.Zoom.Max)
                    ezoomValue = m_cameraInfo.Zoom.Max;
                if (dzoomValue > m_cameraInfo.Dzoom.Max) 
                    dzoomValue = m_cameraInfo.Dzoom.Max;
                m_cameraInfo.Zoom.Cur = ezoomValue;
                // Below maximum optical zoom, digital zoom is dropped to 0 so that the sum sent
                // stays equal to the optical position.
                m_cameraInfo.Dzoom.Cur = ezoomValue == m_cameraInfo.Zoom.Max ? dzoomValue : 0;
                m_cameraInfo.ZoomSpeed.Cur = speed;
                return Control(m_cameraInfo.Exposure.Bright.Cur,
                    m_cameraInfo.Contrast.Cur,
                    m_cameraInfo.Saturation.Cur,
                    m_cameraInfo.Hue.Cur,
                    ConvertNetFocusMode(m_cameraInfo.Focus.Mode),
                    m_cameraInfo.Focus.Value.Cur,
                    m_cameraInfo.Zoom.Cur + m_cameraInfo.Dzoom.Cur,
                    m_cameraInfo.Sharpness.Cur
                    );
            }
            /// <summary>
            /// Zoom values come back inside the get_image reply, so this rereads the whole control
            /// block.
            /// </summary>
            public virtual void GetZoomInfo()
            {
                GetControlInfo();
            }
            /// <summary>
            /// Flip and mirror share one request, so each setter updates its own cached flag and
            /// resends both together with the other's cached value.
            /// </summary>
            public virtual bool SetFlip(bool enable)
            {
                m_cameraInfo.Flip = enable;
                return SetFlipMirror(m_cameraInfo.Flip, m_cameraInfo.Mirror);
            }
            public virtual bool SetMirror(bool enable)
            {
                m_cameraInfo.Mirror = enable;
                return SetFlipMirror(m_cameraInfo.Flip, m_cameraInfo.Mirror);
            }
            /// <summary>
            /// Caches the chromatic aberration flag and sends it alone with set_img_cac.
            /// </summary>
            public virtual bool SetCAC(bool enable)
            {
                m_cameraInfo.Cac = enable;
                JObject json = new JObject() {
                    ["cmd"] = "set_img_cac",
                    ["set_img_cac"] = new JObject()
                    {
                        ["chnn"] = m_chnn,
                        ["cac"] = m_cameraInfo.Cac
                    }
                };
                return SetRequest(json);
            }
            /// <summary>
            /// Caches the flag in PowerlineFrequency and sends it as a boolean "flick" value. No
            /// frequency number is sent.
            /// </summary>
            public virtual bool SetFlick(bool enable)
            {
                m_cameraInfo.PowerlineFrequency = enable;
                JObject json = new JObject() {
                    ["cmd"] = "set_img_flick_hz",
                    ["set_img_flick_hz"] = new JObject()
                    {
                        ["chnn"] = m_chnn,
                        ["flick"] = m_cameraInfo.PowerlineFrequency
                    }
                };
                return SetRequest(json);
            }
            /// <summary>
            /// Sends saturation 0 while enabled, but leaves Saturation.Cur as it was. Disabling
            /// therefore sends the cached saturation back without the caller having to remember it.
            /// </summary>
            public virtual bool SetMonochrome(bool enable)
            {
                m_cameraInfo.Monochrome = enable;
                int saturation = enable ? 0 : m_cameraInfo.Saturation.Cur;
                return Control(m_cameraInfo.Exposure.Bright.Cur,
                    m_cameraInfo.Contrast.Cur,
                    saturation,
                    m_cameraInfo.Hue.Cur,
                    ConvertNetFocusMode(m_cameraInfo.Focus.Mode),
                    m_cameraInfo.Focus.Value.Cur,
                    m_cameraInfo.Zoom.Cur + m_cameraInfo.Dzoom.Cur,
                    m_cameraInfo.Sharpness.Cur
                    );
            }
            /// <summary>
            /// Caches the flag and sends it as "demist" through set_motor_demist.
            /// </summary>
            public virtual bool SetDefog(bool enable)
            {
                m_cameraInfo.Defog = enable;
                JObject json = new JObject() {
                    ["cmd"] = "set_motor_demist",
                    ["set_motor_demist"] = new JObject()
                    {
                        ["chnn"] = m_chnn,
                        ["demist"] = m_cameraInfo.Defog
                    }
                };
                return SetRequest(json);
            }
            /// <summary>
            /// LED control is not available in the base class. It logs and returns false.
            /// </summary>
            public virtual bool SetLed(int index,int level)
            {
                LOG("Led not support!");
                return false;
            }
            /// <summary>
            /// The contrast, saturation, hue and sharpness setters each change one cached value and
            /// then resend the full set_image state. An image value cached out of date is therefore
            /// sent back to the device along with the change.
            /// </summary>
            public virtual bool SetContrastValue(int value)
            {
                m_cameraInfo.Contrast.Cur = value;
                return Control(m_cameraInfo.Exposure.Bright.Cur,
                    m_cameraInfo.Contrast.Cur,
                    m_cameraInfo.Saturation.Cur,
                    m_cameraInfo.Hue.Cur,
                    ConvertNetFocusMode(m_cameraInfo.Focus.Mode),
                    m_cameraInfo.Focus.Value.Cur,
                    m_cameraInfo.Zoom.Cur + m_cameraInfo.Dzoom.Cur,
                    m_cameraInfo.Sharpness.Cur
                    );
            }
            public virtual bool SetSaturationValue(int value)
            {
                m_cameraInfo.Saturation.Cur = value;
                return Control(m_cameraInfo.Exposure.Bright.Cur,
                    m_cameraInfo.Contrast.Cur,
                    m_cameraInfo.Saturation.Cur,
                    m_cameraInfo.Hue.Cur,
                    ConvertNetFocusMode(m_cameraInfo.Focus.Mode),
                    m_cameraInfo.Focus.Value.Cur,
                    m_cameraInfo.Zoom.Cur + m_cameraInfo.Dzoom.Cur,
                    m_cameraInfo.Sharpness.Cur
                    );
            }
            public virtual bool SetHueValue(int value)
            {
                m_cameraInfo.Hue.Cur = value;
                return Control(m_cameraInfo.Exposure.Bright.Cur,
                    m_cameraInfo.Contrast.Cur,
                    m_cameraInfo.Saturation.Cur,
                    m_cameraInfo.Hue.Cur,
                    ConvertNetFocusMode(m_cameraInfo.Focus.Mode),
                    m_cameraInfo.Focus.Value.Cur,
                    m_cameraInfo.Zoom.Cur + m_cameraInfo.Dzoom.Cur,
                    m_cameraInfo.Sharpness.Cur
                    );
            }
            public virtual bool SetSharpnessValue(int value)
            {
                m_cameraInfo.Sharpness.Cur = value;
                return Control(m_cameraInfo.Exposure.Bright.Cur,
                    m_cameraInfo.Contrast.Cur,
                    m_cameraInfo.Saturation.Cur,
                    m_cameraInfo.Hue.Cur,
                    ConvertNetFocusMode(m_cameraInfo.Focus.Mode),
                    m_cameraInfo.Focus.Value.Cur,
                    m_cameraInfo.Zoom.Cur + m_cameraInfo.Dzoom.Cur,
                    m_cameraInfo.Sharpness.Cur
                    );
            }
            /// <summary>
            /// Replaces the cached GammaInfo and sends only its current level in set_img_hdr_gamma.
            /// </summary>
            public virtual bool SetGamma(GammaInfo info)
            {
                m_cameraInfo.Gamma = info;
                JObject json = new JObject() {
                    ["cmd"] = "set_img_hdr_gamma",
                    ["set_img_hdr_gamma"] = new JObject()
                    {
                        ["chnn"] = m_chnn,
                        ["level"] = m_cameraInfo.Gamma.Value.Cur
                    }
                };
                return SetRequest(json);
            }
            /// <summary>
            /// Updates the cached level and delegates to SetGamma, so both paths send the same
            /// request.
            /// </summary>
            public virtual bool SetGammaValue(int value)
            {
                m_cameraInfo.Gamma.Value.Cur = value;
                return SetGamma(m_cameraInfo.Gamma);
            }
            /// <summary>
            /// Caches the DRC level and sends it with set_img_drc.
            /// </summary>
            public virtual bool SetDRCValue(int value)
            {
                m_cameraInfo.Drc.Cur = value;
                JObject json = new JObject() {
                    ["cmd"] = "set_img_drc",
                    ["set_img_drc"] = new JObject()
                    {
                        ["chnn"] = m_chnn,
                        ["drc"] = m_cameraInfo.Drc.Cur
                    }
                };
                return SetRequest(json);
            }
            /// <summary>
            /// Sends the default contrast, saturation, hue and sharpness from the cached ranges
            /// while keeping the current brightness, focus and zoom. The cached Cur values are not
            /// updated, so a later setter resends the old values.
            /// </summary>
            public virtual bool SetImageDefault()
            {
                int focusMode = ConvertNetFocusMode(m_cameraInfo.Focus.Mode);
                return Control(m_cameraInfo.Exposure.Bright.Cur,
                    m_cameraInfo.Contrast.Def,
                    m_cameraInfo.Saturation.Def,
                    m_cameraInfo.Hue.Def,
                    focusMode,
                    m_cameraInfo.Focus.Value.Cur,
                    m_cameraInfo.Zoom.Cur + m_cameraInfo.Dzoom.Cur,
                    m_cameraInfo.Sharpness.Def
                    );
            }
            /// <summary>
            /// Caches the scene mode number and sends it unchanged with set_img_mode.
            /// </summary>
            public virtual bool SetScene(int mode)
            {
                m_cameraInfo.SceneMode = mode;
                JObject json = new JObject() {
                    ["cmd"] = "set_img_mode",
                    ["set_img_mode"] = new JObject()
                    {
                        ["chnn"] = m_chnn,
                        ["mode"] = m_cameraInfo.SceneMode
                    }
                };
                return SetRequest(json);
            }
            /// <summary>
            /// Picture-stream methods and white balance temperature are not supported by the base
            /// class. They log or print and return false.
            /// </summary>
            public virtual bool GetPicStream()
            {
                LOG("GetPicStream not supported in base class");
                return false;
            }
            public virtual bool SetPicStream(CameraPicStreamSettings settings)
            {
                LOG("SetPicStream not supported in base class");
                return false;
            }
            public virtual bool RequestPicStream()
            {
                LOG("RequestPicStream not supported in base class");
                return false;
            }
            public virtual bool ClosePicStream()
            {
                LOG("ClosePicStream not supported in base class");
                return false;
            }
            public virtual bool SavePic(string filePath)
            {
                LOG("SavePic not supported in base class");
                return false;
            }
            public virtual bool SetWbTemperature(int temperature)
            {
                Console.WriteLine("Current camera does not support setting wb temperature");
                return false;
            }
            /// <summary>
            /// Asks the camera to stop sending this channel and index. Close calls it before
            /// tearing down the decoder.
            /// </summary>
            public bool CloseStream()
            {
                JObject json = new JObject()
                {
                    ["cmd"] = "close_stream",
                    ["close_stream"] = new JObject()
                    {
                        ["chnn"] = m_chnn,
                        ["idx"] = m_idx
                    }
                };
                return SetRequest(json);
            }
            /// <summary>
            /// Sends the wired IPv4 configuration for this channel in one request, including the
            /// DHCP flag and MAC, and returns the SetRequest result without touching the cache.
            /// </summary>
            public bool SetIpv4(bool dhcp, string ip, string gateway, string netmask, string dns1, string dns2, string mac)
            {
                var cmdJson = new JObject
                {
                    ["cmd"] = "set_ipv4",
                    ["set_ipv4"] = new JObject
                    {
                        ["chnn"] = m_chnn,
                        ["dhcp"] = dhcp,
                        ["ip"] = ip,
                        ["gateway"] = gateway,
                        ["netmask"] = netmask,
                        ["dns1"] = dns1,
                        ["dns2"] = dns2,
                        ["mac"] = mac
                    }
                };
                return SetRequest(cmdJson);
            }
            /// <summary>
            /// Same shape as SetIpv4 but under set_wireless_ipv4, for the wireless interface.
            /// </summary>
            public bool SetWirelessIPv4(bool dhcp, string ip, string gateway, string netmask, string dns1, string dns2, string mac)
            {
                JObject cmdJson = new JObject
                {
                    ["cmd"] = "set_wireless_ipv4",
                    ["set_wireless_ipv4"] = new JObject
                    {
                        ["chnn"] = m_chnn,
                        ["dhcp"] = dhcp,
                        ["ip"] = ip,
                        ["gateway"] = gateway,
                        ["netmask"] = netmask,
                        ["dns1"] = dns1,
                        ["dns2"] = dns2,
                        ["mac"] = mac
                    }
                };
                return SetRequest(cmdJson);
            }
            /// <summary>
            /// Sends the wireless mode and both credential pairs. The generic ssid and passwd
            /// fields are filled from the pair that matches the mode.
            /// </summary>
            public bool SetWireless(string type,string net, string apSsid, string apPasswd, string staSsid, string staPasswd,string enc)
            {
                // The comparison ignores case, so "ap" and "Ap" both select the AP pair, and any
                // other text selects the STA pair.
                bool isAP = type.Equals("AP", StringComparison.OrdinalIgnoreCase);  // 判断是否为 AP
                string ssid = isAP ? apSsid : staSsid;
                string passwd = isAP ? apPasswd : staPasswd;
                JObject cmdJson = new JObject
                {
                    ["cmd"] = "set_wireless",
                    ["set_wireless"] = new JObject
                    {
                        ["chnn"] = m_chnn,
                        ["type"] = type,
                        ["net"] = net,
                        ["ssid"] = ssid,
                        ["passwd"] = passwd,
                        ["ap_ssid"] = apSsid,
                        ["ap_passwd"] = apPasswd,
                        ["sta_ssid"] = staSsid,
                        ["sta_passwd"] = staPasswd,
                        ["enc"] = enc,
                    }
                };
                return SetRequest(cmdJson);
            }
            /// <summary>
            /// Asks the SDK to push the firmware file at upgradeFilePath to the device, addressed
            /// by IP and port with the credentials in the request. Returns true only when both the
            /// status and the reply code are 0.
            /// </summary>
            public bool Upgrade(string upgradeFilePath)
            {
                JObject cmdJson = new JObject
                {
                    ["cmd"] = "upgrade",
                    ["ip"] = m_cameraSettings.netInfo.Ip,
                    ["port"] = m_cameraSettings.netInfo.Port,
                    ["path"] = upgradeFilePath,
                    ["upgrade"] = new JObject
                    {
                        ["username"] = m_cameraSettings.netInfo.Username,
                        ["passwd"] = m_cameraSettings.netInfo.Password,
                    }
                };
                string paramStr = cmdJson.ToString(Newtonsoft.Json.Formatting.None);
                // Passes 0 as the session id rather than m_id, because the device address and
                // credentials travel inside the request, as they do for login.
                int result = l_sdk_request(0, paramStr, out IntPtr response);
                if(response == IntPtr.Zero)
                    return false;
                string resultStr = Marshal.PtrToStringAnsi(response);
                l_sdk_free(response);
                JObject resJson = JObject.Parse(resultStr);
                // The reply code sits under "upgrade", the cmd of this request. A parse error or a
                // missing key throws to the caller.
                int code = resJson[cmdJson["cmd"].ToString()]["code"].ToObject<int>();
                return result == 0 && code == 0;
            }
            /// <summary>
            /// Builds the single set_image request that carries brightness, contrast, saturation,
            /// hue, focus mode and value, combined zoom and sharpness together. Every caller must
            /// supply all eight values, which is why the setters pass cached values for the ones
            /// they do not change.
            /// </summary>
            bool Control(int bright, int contrast, int saturation, int hue,
                int focusMode, int focusValue, int zoomValue, int sharpness)
            {
                JObject json = new JObject() {
                    ["cmd"] = "set_image",
                    ["set_image"] = new JObject()
                    {
                        ["chnn"] = m_chnn,
                        ["bright"] = bright,
                        ["contrast"] = contrast,
                        ["saturation"] = saturation,
                        ["hue"] = hue,
                        ["focus_mode"] = focusMode,
                        ["focus_value"] = focusValue,
                        ["ezoom_value"] = zoomValue,
                        ["sharpness"] = sharpness
                    }
                };
                return SetRequest(json);
            }
            /// <summary>
            /// Sends the stream encoding parameters for this channel and index. Open and
            /// ChangeStreamSettings call it with the lowercased format, and the request is logged
            /// before sending.
            /// </summary>
            bool SetStream(string streamFormat,
                string rcMode, string resolution,
                string quality, int frameRate,
                int bitrate, int keyFrameInterval)
            {
                JObject json = new JObject() {
                    ["cmd"] = "set_stream",
                    ["set_stream"] = new JObject()
                    {
                        ["chnn"] = m_chnn,
                        ["idx"] = m_idx,
                        ["fmt"] = streamFormat,
                        ["rc_mode"] = rcMode,
                        ["wh"] = resolution,
                        ["quality"] = quality,
                        ["frame_rate"] = frameRate,
                        ["bitrate"] = bitrate,
                        ["i_interval"] = keyFrameInterval
                    }
                };
                LOG("setStream: "+json.ToString(Newtonsoft.Json.Formatting.None));
                return SetRequest(json);
            }

            /// <summary>
            /// Starts delivery of the configured stream. Open treats its result as the overall
            /// success.
            /// </summary>
            bool RequestStream()
            {
                JObject json = new JObject() {
                    ["cmd"] = "open_stream",
                    ["open_stream"] = new JObject()
                    {
                        ["chnn"] = m_chnn,
                        ["idx"] = m_idx
                    }
                };
                return SetRequest(json);
            }

            /// <summary>
            /// Sends exposure mode as a number (auto 0, manual 1, other -1) together with shutter
            /// time and analog gain.
            /// </summary>
            bool SetMEExposure(ExposureMode mode,int gain, int shutterTime)
            {
                int exp_type = ConvertNetExposureMode(mode);
                JObject json = new JObject() {
                    ["cmd"] = "set_img_meexposure",
                    ["set_img_meexposure"] = new JObject()
                    {
                        ["chnn"] = m_chnn,
                        ["expo_type"] = exp_type,
                        ["shuttertime"] = shutterTime,
                        ["a_gain"] = gain
                    }
                };
                return SetRequest(json);
            }

            /// <summary>
            /// Sends both orientation flags in one request. This method does not update the cache,
            /// unlike SetFlip and SetMirror.
            /// </summary>
            public bool SetFlipMirror(bool flip, bool mirror)
            {
                JObject json = new JObject() {
                    ["cmd"] = "set_img_mirror_flip",
                    ["set_img_mirror_flip"] = new JObject()
                    {
                        ["chnn"] = m_chnn,
                        ["flip"] = flip,
                        ["mirror"] = mirror
                    }
                };
                return SetRequest(json);
            }

            /// <summary>
            /// Loads defaults and ranges for image controls, focus region, manual exposure, white
            /// balance, gamma and DRC. Each query catches its own failures, so one missing block
            /// does not stop the rest.
            /// </summary>
            public virtual void GetRangeInfo()
            {
                GetControlRangeInfo();
                GetFocusRegionRangeInfo();
                GetMExposureRangeInfo();
                GetWbRangeInfo();
                GetGammaRangeInfo();
                GetDRCRangeInfo();
            }

            /// <summary>
            /// Refreshes focus, brightness, contrast, saturation, hue, sharpness and zoom from
            /// get_image. A null reply leaves the cache untouched, and a missing field stops the
            /// update at that field and is logged.
            /// </summary>
            public void GetControlInfo()
            {
                JObject? json = GetControlInfoJson();
                if (json is null) return;
                try
                {
                    int netFocusMode = json[@"get_image"]["focus_mode"].ToObject<int>();
                    m_cameraInfo.Focus.Mode = ConvertFromNetFocusMode(netFocusMode);
                    m_cameraInfo.Focus.Value.Cur = json[@"get_image"]["focus_value"].ToObject<int>();
                    m_cameraInfo.Exposure.Bright.Cur = json[@"get_image"]["bright"].ToObject<int>();
                    m_cameraInfo.Contrast.Cur = json[@"get_image"]["contrast"].ToObject<int>();
                    m_cameraInfo.Saturation.Cur = json[@"get_image"]["saturation"].ToObject<int>();
                    // Monochrome is inferred from saturation: a device reporting saturation 0 is
                    // treated as monochrome, matching how SetMonochrome turns it on.
                    m_cameraInfo.Monochrome = m_cameraInfo.Saturation.Cur == 0;
                    m_cameraInfo.Hue.Cur = json[@"get_image"]["hue"].ToObject<int>();
                    m_cameraInfo.Sharpness.Cur = json[@"get_image"]["sharpness"].ToObject<int>();
                    m_cameraInfo.Zoom.Cur = json[@"get_image"]["ezoom_value"].ToObject<int>();
                    // ezoom_value carries optical plus digital zoom, so any excess over Zoom.Max
                    // becomes digital zoom. With Zoom.Max 10 and a reply of 14, Zoom.Cur becomes
                    // 10 and Dzoom.Cur 4. At or below the maximum, Dzoom.Cur keeps its previous
                    // value.
                    if (m_cameraInfo.Zoom.Cur > m_cameraInfo.Zoom.Max)
                    {
                        m_cameraInfo.Dzoom.Cur = m_cameraInfo.Zoom.Cur - m_cameraInfo.Zoom.Max;
                        m_cameraInfo.Zoom.Cur = m_cameraInfo.Zoom.Max;
                    }
                }
                catch (Exception e)
                {
                    LOG("json throw an error:" + e.Message);
                }
            }
            /// <summary>
            /// Reads the wireless mode and credentials into ipInfo and accepts two reply shapes. If
            /// ap_ssid is present, both pairs are read and the active pair is copied into the
            /// generic ssid and password. Otherwise the single ssid and passwd are read and copied
            /// into the pair matching the mode.
            /// </summary>
            public virtual void GetWirelessInfo()
            {
                JObject? json = GetWirelessInfoJson();
                if (json is null) return;
                try
                {
                    JToken wifi = json["wireless"];

                    // A reply without a "wireless" object is turned into an exception so that the
                    // catch below reports it.
                    if (wifi == null)
                        throw new Exception("Wireless data is missing in JSON.");

                    // Only the exact text "AP" counts as AP mode here, unlike SetWireless, which
                    // ignores case.
                    m_cameraInfo.ipInfo.WirelessType = wifi.Value<string>("type");
                    m_cameraInfo.ipInfo.WirelessNet = wifi.Value<string>("net");

                    // 解析 AP/STA 相关的字段
                    bool isAP = m_cameraInfo.ipInfo.WirelessType == "AP";

                    // 读取 Wi-Fi 相关设置
                    if (wifi["ap_ssid"] != null)
                    {
                        // 如果是 AP/STA 模式格式，解析 AP 和 STA 的 SSID 和密码
                        m_cameraInfo.ipInfo.WirelessApSsid = wifi.Value<string>("ap_ssid");
                        m_cameraInfo.ipInfo.WirelessApPasswd = wifi.Value<string>("ap_passwd");
                        m_cameraInfo.ipInfo.WirelessStaSsid = wifi.Value<string>("sta_ssid");
                        m_cameraInfo.ipInfo.WirelessStaPasswd = wifi.Value<string>("sta_passwd");

                        // 根据 WirelessType 选择使用哪个 SSID 和密码
                        if (isAP)
                        {
                            m_cameraInfo.ipInfo.WirelessSsid = m_cameraInfo.ipInfo.WirelessApSsid;
                            m_cameraInfo.ipInfo.WirelessPasswd = m_cameraInfo.ipInfo.WirelessApPasswd;
                        }
                        else
                        {
                            m_cameraInfo.ipInfo.WirelessSsid = m_cameraInfo.ipInfo.WirelessStaSsid;
                            m_cameraInfo.ipInfo.WirelessPasswd = m_cameraInfo.ipInfo.WirelessStaPasswd;
                        }
                    }
                    else
                    {
                        // 如果是旧格式，使用普通的 SSID 和密码
                        m_cameraInfo.ipInfo.WirelessSsid = wifi.Value<string>("ssid");
                        m_cameraInfo.ipInfo.WirelessPasswd = wifi.Value<string>("passwd");
                        if (isAP)
                        {
                            m_cameraInfo.ipInfo.WirelessApSsid = m_cameraInfo.ipInfo.WirelessSsid;
                            m_cameraInfo.ipInfo.WirelessApPasswd = m_cameraInfo.ipInfo.WirelessPasswd;
                        }
                        else
                        {
                            m_cameraInfo.ipInfo.WirelessStaSsid = m_cameraInfo.ipInfo.WirelessSsid;
                            m_cameraInfo.ipInfo.WirelessStaPasswd = m_cameraInfo.ipInfo.WirelessPasswd;
                        }
                    }

                    // 解析加密方式
                    string encryption = wifi.Value<string>("enc");
                    LOG("Wireless Encryption: " + encryption);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("GetWirelessInfo failed, JSON error: " + e.Message);
                }
                // The log gets a deep copy with every password field replaced by "***", so the
                // passwords in the cache and in the reply itself are left intact. This runs even
                // when parsing above failed.
                JObject logJson = (JObject)json.DeepClone();
                if (logJson["wireless"] is JObject logWifi)
                {
                    foreach (string key in new[] { "passwd", "ap_passwd", "sta_passwd" })
                        if (logWifi[key] != null) logWifi[key] = "***";
                }
                LOG("getWirelessInfo: " + logJson.ToString());
            }
            /// <summary>
            /// Reads the wireless interface addresses into ipInfo. A missing dhcp field becomes
            /// false and missing text fields become null.
            /// </summary>
            public virtual void GetWirelessIpv4Info()
            {
                JObject json = GetWirelessIpv4InfoJson();
                if (json is null) return;
                try
                {
                    JToken wirelessIpv4 = json["wireless_ipv4"];
                    if (wirelessIpv4 == null)
                        throw new Exception("Wireless IPv4 data is missing in JSON.");

                    // The null-conditional access and ?? make an absent dhcp field read as false
                    // instead of throwing.
                    m_cameraInfo.ipInfo.WirelessDhcp = wirelessIpv4["dhcp"]?.ToObject<bool>() ?? false;
                    m_cameraInfo.ipInfo.WirelessIp = wirelessIpv4["ip"]?.ToString();
                    m_cameraInfo.ipInfo.WirelessGateway = wirelessIpv4["gateway"]?.ToString();
                    m_cameraInfo.ipInfo.WirelessNetmask = wirelessIpv4["netmask"]?.ToString();
                    m_cameraInfo.ipInfo.WirelessDns1 = wirelessIpv4["dns1"]?.ToString();
                    m_cameraInfo.ipInfo.WirelessDns2 = wirelessIpv4["dns2"]?.ToString();
                    m_cameraInfo.ipInfo.WirelessMac = wirelessIpv4["mac"]?.ToString();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("GetWirelessIpv4Info failed, JSON error: " + e.Message);
                }
                LOG("GetWirelessIpv4Info: " + json.ToString());
            }
            /// <summary>
            /// Rereads only focus mode and value from get_image. Unlike GetControlInfo there is no
            /// try, so a missing field throws to the caller.
            /// </summary>
            internal virtual void GetFocusInfo()
            {
                JObject json = GetControlInfoJson();
                if (json is null) return;
                int netFocusMode = json["get_image"]["focus_mode"].ToObject<int>();
                m_cameraInfo.Focus.Mode = ConvertFromNetFocusMode(netFocusMode);
                m_cameraInfo.Focus.Value.Cur = json["get_image"]["focus_value"].ToObject<int>();
            }
            /// <summary>
            /// Refreshes focus mode and value from the device and returns the value. Falls back to
            /// the cached value when the query returns null.
            /// </summary>
            public int GetFocusValue()
            {
                JObject json = GetControlInfoJson();
                if (json is null) return m_cameraInfo.Focus.Value.Cur;
                int netFocusMode = json["get_image"]["focus_mode"].ToObject<int>();
                m_cameraInfo.Focus.Mode = ConvertFromNetFocusMode(netFocusMode);
                m_cameraInfo.Focus.Value.Cur = json["get_image"]["focus_value"].ToObject<int>();
                return m_cameraInfo.Focus.Value.Cur;
            }
            /// <summary>
            /// Same query as GetFocusValue, but it returns the mode and falls back to the cached
            /// mode on a null reply.
            /// </summary>
            public FocusMode GetFocusMode()
            {
                JObject json = GetControlInfoJson();
                if (json is null) return m_cameraInfo.Focus.Mode;
                int netFocusMode = json["get_image"]["focus_mode"].ToObject<int>();
                m_cameraInfo.Focus.Mode = ConvertFromNetFocusMode(netFocusMode);
                m_cameraInfo.Focus.Value.Cur = json["get_image"]["focus_value"].ToObject<int>();
                return m_cameraInfo.Focus.Mode;
            }

            /// <summary>
            /// Needs two replies, the exposure block and the get_image block, because the
            /// compensation is read from get_image's bright. If either is null nothing is updated.
            /// </summary>
            public virtual void GetExposureInfo()
            {
                JObject json = GetExposureInfoJson();
                if (json is null) return;
                JObject json2 = GetControlInfoJson();
                if (json2 is null) return;
                try
                {
                    m_cameraInfo.Exposure.Bright.Cur = json2[@"get_image"]["bright"].ToObject<int>();
                    int exp_type = json["img_meexposure"]["expo_type"].ToObject<int>();
                    m_cameraInfo.Exposure.Mode = ConvertFromNetExposureMode(exp_type);
                    m_cameraInfo.Exposure.Time.Cur = json["img_meexposure"]["shuttertime"].ToObject<int>();
                    m_cameraInfo.Exposure.Gain.Cur = json["img_meexposure"]["a_gain"].ToObject<int>();
                }
                catch (Exception e)
                {
                    LOG("json throw an error:" + e.Message);
                }
                return;
            }
            /// <summary>
            /// Reads the white balance mode text and maps it. Any text other than "manual" counts
            /// as auto.
            /// </summary>
            public virtual void GetWbMode()
            {
                JObject? json = GetWbModeJson();
                if (json is null) return;
                try
                {
                    string awb = json[@"img_awb"]["awb"].ToString();
                    m_cameraInfo.WhiteBalance.Mode = ConvertFromNetWhiteBalanceMode(awb);
                }
                catch (Exception e)
                {
                    LOG("json throw an error:" + e.Message);
                }
            }

            /// <summary>
            /// Refreshes the mode first, then the current gains. Green is read from gb.
            /// </summary>
            public virtual void GetWbInfo()
            {
                GetWbMode();
                JObject? json = GetWbInfoJson();
                if (json is null) return;
                try
                {
                    m_cameraInfo.WhiteBalance.Red.Cur = json[@"info_img_awb"]["r"].ToObject<int>();
                    m_cameraInfo.WhiteBalance.Green.Cur = json[@"info_img_awb"]["gb"].ToObject<int>();
                    m_cameraInfo.WhiteBalance.Blue.Cur = json[@"info_img_awb"]["b"].ToObject<int>();
                }
                catch (Exception e)
                {
                    LOG("json throw an error:" + e.Message);
                }
            }

            /// <summary>
            /// Reads mirror and flip into the cache and into the out parameters. A null reply
            /// returns the cached flags, while a parse error returns false for both.
            /// </summary>
            public void GetFlipMirrorStatus(out bool mirror, out bool flip)
            {
                JObject? json = GetFlipMirrorStatusJson();
                if (json is null) { mirror = m_cameraInfo.Mirror; flip = m_cameraInfo.Flip; return; }
                try
                {
                    m_cameraInfo.Mirror = json[@"img_mirror_flip"]["mirror"].ToObject<bool>();
                    m_cameraInfo.Flip = json[@"img_mirror_flip"]["flip"].ToObject<bool>();
                    mirror = m_cameraInfo.Mirror;
                    flip = m_cameraInfo.Flip;
                    return;
                }
                catch (Exception e)
                {
                    LOG("json throw an error:" + e.Message);
                }
                // Reached only after an exception. The outputs are set to false even if the cache
                // was partly updated before the error.
                mirror = false;
                flip = false;
                return;
            }
            /// <summary>
            /// Caches the device's flicker flag as PowerlineFrequency.
            /// </summary>
            public void GetFlickStatus()
            {
                JObject? json = GetFlickStatusJson();
                if (json is null) return;
                try
                {
                    m_cameraInfo.PowerlineFrequency = json[@"img_flick_hz"]["flick"].ToObject<bool>();
                }
                catch (Exception e)
                {
                    LOG("json throw an error:" + e.Message);
                }
            }
            /// <summary>
            /// Reads the current gamma level into the cache and gammaVal. Returns false, with
            /// gammaVal left at 0, when the query or the parse fails.
            /// </summary>
            public bool GetGammaValue(out int gammaVal)
            {
                JObject? json = GetGammaValueJson();
                gammaVal = 0;
                if (json is null) { return false; }
                try
                {
                    m_cameraInfo.Gamma.Value.Cur = json[@"img_hdr_gamma"]["level"].ToObject<int>();
                    gammaVal = m_cameraInfo.Gamma.Value.Cur;
                    return true;
                }
                catch (Exception e)
                {
                    LOG("json throw an error:" + e.Message);
                    return false;
                }
            }

            /// <summary>
            /// Reads the demist flag into Defog.
            /// </summary>
            public virtual void GetDefogStatus()
            {
                JObject? json = GetDefogStatusJson();
                if (json is null) return;
                try
                {
                    m_cameraInfo.Defog = json[@"motor_demist"]["demist"].ToObject<bool>();
                }
                catch (Exception e)
                {
                    LOG("json throw an error:" + e.Message);
                }
            }
            /// <summary>
            /// Reads the current DRC level. The explicit cast throws on a missing or non-numeric
            /// field, and the catch logs that.
            /// </summary>
            public void GetDRCInfo()
            {
                JObject json = GetDRCInfoJson();
                if (json is null) return;
                try
                {
                    m_cameraInfo.Drc.Cur = (int)json["img_drc"]["drc"];
                }
                catch (Exception e)
                {
                    LOG("getDRCInfo failed, throw an error: " + e.Message);
                }
            }
            /// <summary>
            /// Query for the current DRC level. Being virtual, it lets a model change the request
            /// while GetDRCInfo keeps the parsing.
            /// </summary>
            public virtual JObject GetDRCInfoJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "img_drc",
                    ["img_drc"] = new JObject { ["chnn"] = m_chnn, ["idx"] = m_idx }
                };
                return GetRequest(json);
            }
            /// <summary>
            /// Reads the chromatic aberration flag into the cache.
            /// </summary>
            public void GetCACInfo()
            {
                JObject json = GetCACInfoJson();
                if (json is null) return;
                try
                {
                    m_cameraInfo.Cac = (bool)json["img_cac"]["cac"];
                }
                catch (Exception e)
                {
                    LOG("getCACInfo failed, throw an error: " + e.Message);
                }
            }
            public JObject GetCACInfoJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "img_cac",
                    ["img_cac"] = new JObject { ["chnn"] = m_chnn, ["idx"] = m_idx }
                };
                return GetRequest(json);
            }
            /// <summary>
            /// Reads the scene mode number into SceneMode.
            /// </summary>
            public virtual void GetSceneInfo()
            {
                JObject json = GetSceneInfoJson();
                if (json is null) return;
                try
                {
                    m_cameraInfo.SceneMode = (int)json["img_mode"]["mode"];
                }
                catch (Exception e)
                {
                    LOG("getSceneInfo failed, throw an error: " + e.Message);
                }
            }
            public JObject GetSceneInfoJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "img_mode",
                    ["img_mode"] = new JObject { ["chnn"] = m_chnn, ["idx"] = m_idx }
                };
                return GetRequest(json);
            }
            /// <summary>
            /// Reads the wired IPv4 settings into ipInfo. The reply is logged even when parsing
            /// fails.
            /// </summary>
            public virtual void GetIpv4Info()
            {
                JObject json = GetIpv4InfoJson();
                if (json is null) return;
                try
                {
                    JToken ipv4 = json["ipv4"];
                    if (ipv4 == null)
                        throw new Exception("IPv4 data is missing in JSON.");

                    m_cameraInfo.ipInfo.Dhcp = ipv4["dhcp"]?.ToObject<bool>() ?? false;
                    m_cameraInfo.ipInfo.Ip = ipv4["ip"]?.ToString();
                    m_cameraInfo.ipInfo.Gateway = ipv4["gateway"]?.ToString();
                    m_cameraInfo.ipInfo.Netmask = ipv4["netmask"]?.ToString();
                    m_cameraInfo.ipInfo.Dns1 = ipv4["dns1"]?.ToString();
                    m_cameraInfo.ipInfo.Dns2 = ipv4["dns2"]?.ToString();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("GetIpv4Info failed, JSON error: " + e.Message);
                }
                LOG("GetIpv4Info: " + json.ToString());
            }

            /// <summary>
            /// Loads default, minimum and maximum for brightness, hue, contrast, saturation,
            /// sharpness and focus value from default_image. The query sits inside the try, so a
            /// null reply also lands in the catch and returns false.
            /// </summary>
            public bool GetControlRangeInfo()
            {
                try
                {
                    JObject json = GetControlRangeInfoJson();
                    // Defaults sit directly under default_image, while bounds sit under
                    // default_image.range.<name>.min and .max.
                    m_cameraInfo.Exposure.Bright.Def = json[@"default_image"]["bright"].Value<int>();
                    m_cameraInfo.Exposure.Bright.Min = json[@"default_image"]["range"]["bright"]["min"].Value<int>();
                    m_cameraInfo.Exposure.Bright.Max = json[@"default_image"]["range"]["bright"]["max"].Value<int>();
                    m_cameraInfo.Hue.Def = json[@"default_image"]["hue"].Value<int>();
                    m_cameraInfo.Hue.Min = json[@"default_image"]["range"]["hue"]["min"].Value<int>();
                    m_cameraInfo.Hue.Max = json[@"default_image"]["range"]["hue"]["max"].Value<int>();
                    m_cameraInfo.Contrast.Def = json[@"default_image"]["contrast"].Value<int>();
                    m_cameraInfo.Contrast.Min = json[@"default_image"]["range"]["contrast"]["min"].Value<int>();
                    m_cameraInfo.Contrast.Max = json[@"default_image"]["range"]["contrast"]["max"].Value<int>();
                    m_cameraInfo.Saturation.Def = json[@"default_image"]["saturation"].Value<int>();
                    m_cameraInfo.Saturation.Min = json[@"default_image"]["range"]["saturation"]["min"].Value<int>();
                    m_cameraInfo.Saturation.Max = json[@"default_image"]["range"]["saturation"]["max"].Value<int>();
                    m_cameraInfo.Sharpness.Def = json[@"default_image"]["sharpness"].Value<int>();
                    m_cameraInfo.Sharpness.Min = json[@"default_image"]["range"]["sharpness"]["min"].Value<int>();
                    m_cameraInfo.Sharpness.Max = json[@"default_image"]["range"]["sharpness"]["max"].Value<int>();
                    m_cameraInfo.Focus.Value.Def = json[@"default_image"]["focus_value"].Value<int>();
                    m_cameraInfo.Focus.Value.Min = json[@"default_image"]["range"]["focus_value"]["min"].Value<int>();
                    m_cameraInfo.Focus.Value.Max = json[@"default_image"]["range"]["focus_value"]["max"].Value<int>();
                    return true;
                }
                catch (Exception e) {
                    LOG("getControlRangeInfo failed, " + e.Message);
                    return false;
                }
            }
            /// <summary>
            /// Request for default image values and their ranges. It carries only the channel, with
            /// no stream index.
            /// </summary>
            JObject GetControlRangeInfoJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "default_image",
                    ["default_image"] = new JObject { ["chnn"] = m_chnn }
                };
                return GetRequest(json);
            }
            /// <summary>
            /// Loads the focus region X and Y defaults and bounds. A null reply makes the first
            /// lookup throw, and the catch logs it.
            /// </summary>
            public void GetFocusRegionRangeInfo()
            {
                JObject json = GetFocusRegionRangeInfoJson();
                try
                {
                    m_cameraInfo.Focus.Region.X.Def = json["default_img_roi"]["roi_x"].Value<int>();
                    m_cameraInfo.Focus.Region.X.Min = json["default_img_roi"]["range"]["roi_x"]["min"].Value<int>();
                    m_cameraInfo.Focus.Region.X.Max = json["default_img_roi"]["range"]["roi_x"]["max"].Value<int>();
                    m_cameraInfo.Focus.Region.Y.Def = json["default_img_roi"]["roi_y"].Value<int>();
                    m_cameraInfo.Focus.Region.Y.Min = json["default_img_roi"]["range"]["roi_y"]["min"].Value<int>();
                    m_cameraInfo.Focus.Region.Y.Max = json["default_img_roi"]["range"]["roi_y"]["max"].Value<int>();
                }
                catch (Exception e)
                {
                    LOG("GetFocusRegionRangeInfo failed, " + e.Message);
                }
            }
            public JObject GetFocusRegionRangeInfoJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "default_img_roi",
                    ["default_img_roi"] = new JObject { ["chnn"] = m_chnn }
                };
                return GetRequest(json);
            }
            /// <summary>
            /// Loads defaults and bounds for analog gain and shutter time. Failures are logged and
            /// leave the earlier values in place.
            /// </summary>
            public void GetMExposureRangeInfo()
            {
                JObject json = GetMExposureRangeInfoJson();
                try
                {
                    m_cameraInfo.Exposure.Gain.Def = json["default_img_meexposure"]["a_gain"].Value<int>();
                    m_cameraInfo.Exposure.Gain.Min = json["default_img_meexposure"]["range"]["a_gain"]["min"].Value<int>();
                    m_cameraInfo.Exposure.Gain.Max = json["default_img_meexposure"]["range"]["a_gain"]["max"].Value<int>();
                    m_cameraInfo.Exposure.Time.Def = json["default_img_meexposure"]["shuttertime"].Value<int>();
                    m_cameraInfo.Exposure.Time.Min = json["default_img_meexposure"]["range"]["shuttertime"]["min"].Value<int>();
                    m_cameraInfo.Exposure.Time.Max = json["default_img_meexposure"]["range"]["shuttertime"]["max"].Value<int>();
                }
                catch (Exception e)
                {
                    LOG("getMExposureRangeInfo failed: " + e.Message);
                }
            }
            public JObject GetMExposureRangeInfoJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "default_img_meexposure",
                    ["default_img_meexposure"] = new JObject { ["chnn"] = m_chnn }
                };
                return GetRequest(json);
            }
            /// <summary>
            /// Loads white balance defaults and bounds. Green is taken from the gr entry, while
            /// GetWbInfo reads the current green from gb.
            /// </summary>
            public void GetWbRangeInfo()
            {
                JObject json = GetWbRangeInfoJson();
                try
                {
                    m_cameraInfo.WhiteBalance.Red.Def = json["default_img_awb"]["r"].Value<int>();
                    m_cameraInfo.WhiteBalance.Red.Min = json["default_img_awb"]["range"]["r"]["min"].Value<int>();
                    m_cameraInfo.WhiteBalance.Red.Max = json["default_img_awb"]["range"]["r"]["max"].Value<int>();
                    m_cameraInfo.WhiteBalance.Green.Def = json["default_img_awb"]["gr"].Value<int>();
                    m_cameraInfo.WhiteBalance.Green.Min = json["default_img_awb"]["range"]["gr"]["min"].Value<int>();
                    m_cameraInfo.WhiteBalance.Green.Max = json["default_img_awb"]["range"]["gr"]["max"].Value<int>();
                    m_cameraInfo.WhiteBalance.Blue.Def = json["default_img_awb"]["b"].Value<int>();
                    m_cameraInfo.WhiteBalance.Blue.Min = json["default_img_awb"]["range"]["b"]["min"].Value<int>();
                    m_cameraInfo.WhiteBalance.Blue.Max = json["default_img_awb"]["range"]["b"]["max"].Value<int>();

                }
                catch (Exception e)
                {
                    LOG("getWbRangeInfo failed: " + e.Message);
                }
            }
            public JObject GetWbRangeInfoJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "default_img_awb",
                    ["default_img_awb"] = new JObject { ["chnn"] = m_chnn }
                };
                return GetRequest(json);
            }
            /// <summary>
            /// Loads the gamma level default and bounds.
            /// </summary>
            public void GetGammaRangeInfo()
            {
                JObject json = GetGammaRangeInfoJson();
                try
                {
                    m_cameraInfo.Gamma.Value.Def = json["default_img_hdr_gamma"]["level"].Value<int>();
                    m_cameraInfo.Gamma.Value.Min = json["default_img_hdr_gamma"]["range"]["level"]["min"].Value<int>();
                    m_cameraInfo.Gamma.Value.Max = json["default_img_hdr_gamma"]["range"]["level"]["max"].Value<int>();

                }
                catch (Exception e)
                {
                    LOG("getGammaRangeInfoJson failed, " + e.Message);
                }
            }
            public JObject GetGammaRangeInfoJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "default_img_hdr_gamma",
                    ["default_img_hdr_gamma"] = new JObject { ["chnn"] = m_chnn }
                };
                return GetRequest(json);
            }
            /// <summary>
            /// Loads the DRC default and bounds, using explicit casts that throw on missing fields
            /// into the catch.
            /// </summary>
            public void GetDRCRangeInfo()
            {
                JObject json = GetDRCRangeInfoJson();
                try
                {
                    m_cameraInfo.Drc.Def = (int)json["default_img_drc"]["drc"];
                    m_cameraInfo.Drc.Min = (int)json["default_img_drc"]["range"]["drc"]["min"];
                    m_cameraInfo.Drc.Max = (int)json["default_img_drc"]["range"]["drc"]["max"];
                }
                catch (Exception e)
                {
                    LOG("getDRCRangeInfoJson failed, " + e.Message);
                }
            }
            public JObject GetDRCRangeInfoJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "default_img_drc",
                    ["default_img_drc"] = new JObject { ["chnn"] = m_chnn }
                };
                return GetRequest(json);
            }
            /// <summary>
            /// Colour temperature queries are built here but their replies are not parsed in this
            /// class.
            /// </summary>
            public JObject GetWbTemperatureRangeInfoJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "default_img_color_temp",
                    ["default_img_color_temp"] = new JObject { ["chnn"] = m_chnn }
                };
                return GetRequest(json);
            }
            public JObject GetWbTemperatureInfoJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "img_color_temp",
                    ["img_color_temp"] = new JObject { ["chnn"] = m_chnn ,["idx"] = m_idx}
                };
                return GetRequest(json);
            }
            /// <summary>
            /// Current stream configuration query, used only for logging by getStreamInfo.
            /// </summary>
            public JObject getStreamInfoJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "stream",
                    ["stream"] = new JObject { ["chnn"] = m_chnn, ["idx"] = m_idx }
                };
                return GetRequest(json);
            }
            /// <summary>
            /// Reads model, optional model suffix and the wireless support flag. The suffix and
            /// flag keep their previous values when the reply omits them.
            /// </summary>
            public void GetSystemBaseInfo()
            {
                JObject json = GetSystemBaseJson();
                if (json is null) return;
                try
                {
                    JToken system = json["system"];
                    if (system == null)
                        throw new Exception("System data is missing in JSON.");

                    m_cameraInfo.Model = system["model"]?.ToString();

                    // 检查并赋值 m_modelSuffix
                    if (system["model_suffix"] != null)
                    {
                        m_cameraInfo.ModelSuffix = system["model_suffix"]?.ToString();
                    }

                    // 检查并赋值 m_enWireless
                    if (system["wifi"] != null)
                    {
                        // EnWireless decides whether GetNetCameraAllInfo goes on to query the
                        // wireless settings.
                        m_cameraInfo.ipInfo.EnWireless = system["wifi"]?.ToObject<bool>() ?? false;
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("GetSystemBaseInfo failed, JSON error: " + e.Message);
                }
                LOG("GetSystemBaseInfo: " + json.ToString());
            }
            /// <summary>
            /// Reports upgrade progress as a status text and a percentage. Returns false with empty
            /// text and 0 when the query or the parse fails.
            /// </summary>
            public bool GetUpgradeStatus(out string status, out double percentage)
            {
                status = string.Empty;
                percentage = 0;
                JObject json = GetUpgradeStatusJson();
                if (json is null) { return false; }
                try
                {
                    status = json["status_upgrade"]["status"].ToString();
                    percentage = json["status_upgrade"]["percentage"].ToObject<double>();
                    return true;
                }
                catch (Exception e)
                {
                    LOG("json throw an error:" + e.Message);
                    return false;
                }
            }
            /// <summary>
            /// Asks which functions the device supports and only logs the reply.
            /// </summary>
            public void GetSupportFuncInfo()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "support"
                };
                JObject res = GetRequest(json);
                if (res is null) return;
                LOG("getSupportFuncInfo, " + res.ToString());
            }

            public JObject GetStreamJson()
            {
                JObject json = new JObject
                {
                    { "cmd", "get_stream" },
                    { "get_stream", new JObject
                        {
                            { "chnn", m_chnn },
                            { "idx", m_idx }
                        }
                    }
                };
                return GetRequest(json);
            }
            /// <summary>
            /// The remaining base stubs log and report no support. GetFocusState also sets focusing
            /// to false.
            /// </summary>
            public virtual void getTofDistanceInfo()
            {
                LOG("getTofDistanceInfo not support!");
                return;
            }
            public virtual bool GetFocusState(out bool focusing)
            {
                focusing = false;
                LOG("GetFocusState not supported in base class");
                return false;
            }
            public virtual bool SetFocusRelative(int relative)
            {
                LOG("SetFocusRelative not supported in base class");
                return false;
            }
            /// <summary>
            /// Enum-to-wire mappings: focus auto 0, manual 1, once 2, exposure auto 0 and manual 1.
            /// Unknown values become -1.
            /// </summary>
            public static int ConvertNetFocusMode(FocusMode mode)
            {
                return mode switch
                {
                    FocusMode.FocusAuto => 0,
                    FocusMode.FocusManual => 1,
                    FocusMode.FocusOnce => 2,
                    _ => -1
                };
            }
            public static int ConvertNetExposureMode(ExposureMode mode)
            {
                return mode switch
                {
                    ExposureMode.ExpAuto => 0,
                    ExposureMode.ExpManual => 1,
                    _ => -1
                };
            }
            public string ConvertNetWhiteBalanceMode(WbMode mode)
            {
                return mode switch
                {
                    WbMode.WBManual => "manual",
                    WbMode.WBAuto => "auto",
                    _ => "auto"
                };
            }
            /// <summary>
            /// Numeric white balance mode, manual 1 and auto 0, the inverse of the int overload of
            /// ConvertFromNetWhiteBalanceMode.
            /// </summary>
            public static int ConvertNetWhiteBalanceModeToInt(WbMode mode)
            {
                return mode switch
                {
                    WbMode.WBManual => 1,
                    WbMode.WBAuto => 0,
                    _ => -1
                };
            }
            /// <summary>
            /// Joins every run of digits by multiplying the running total by 10 before adding the
            /// next number. "V1.7.9" gives 1, 17, then 179. A multi-digit part is added whole, so
            /// "V1.10.2" gives 1, 20, then 202. A string without digits gives 0.
            /// </summary>
            public static int VersionFromSoftwareVer(string softwareVer)
            {
                int result = 0;
                MatchCollection numbers = Regex.Matches(softwareVer, @"\d+");

                foreach (Match match in numbers)
                {
                    result = result * 10 + int.Parse(match.Value);
                }

                return result;
            }
            /// <summary>
            /// The reverse mappings from device numbers or text default to the auto mode for any
            /// unknown input instead of failing.
            /// </summary>
            public FocusMode ConvertFromNetFocusMode(int mode)
            {
                return mode switch
                {
                    0 => FocusMode.FocusAuto,
                    1 => FocusMode.FocusManual,
                    2 => FocusMode.FocusOnce,
                    _ => FocusMode.FocusAuto
                };
            }
            public ExposureMode ConvertFromNetExposureMode(int mode)
            {
                return mode switch
                {
                    0 => ExposureMode.ExpAuto,
                    1 => ExposureMode.ExpManual,
                    _ => ExposureMode.ExpAuto
                };
            }
            public WbMode ConvertFromNetWhiteBalanceMode(string mode)
            {
                return mode switch
                {
                    "manual" => WbMode.WBManual,
                    "auto" => WbMode.WBAuto,
                    _ => WbMode.WBAuto
                };
            }
            public WbMode ConvertFromNetWhiteBalanceMode(int mode)
            {
                return mode switch
                {
                    0 => WbMode.WBAuto,
                    1 => WbMode.WBManual,
                    _ => WbMode.WBAuto
                };
            }
            /// <summary>
            /// Reads the focus region enable flag, mode and position into the cache, with explicit
            /// casts that throw into the catch when a field is missing.
            /// </summary>
            public virtual void GetFocusRegionInfo()
            {
                JObject json = GetFocusRegionInfoJson();
                if (json is null) return;
                try
                {
                    m_cameraInfo.Focus.Region.Enable = (bool)json["img_roi"]["roi"];
                    m_cameraInfo.Focus.Region.Mode = (int)json["img_roi"]["roi_mode"];
                    m_cameraInfo.Focus.Region.X.Cur = (int)json["img_roi"]["roi_x"];
                    m_cameraInfo.Focus.Region.Y.Cur = (int)json["img_roi"]["roi_y"];
                }
                catch (Exception e)
                {
                    LOG("JSON parsing error: " + e.Message);
                }
            }
            /// <summary>
            /// The get_image query shared by GetControlInfo, GetFocusInfo, GetFocusValue,
            /// GetFocusMode and GetExposureInfo.
            /// </summary>
            public JObject GetControlInfoJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "get_image",
                    ["get_image"] = new JObject { ["chnn"] = m_chnn, ["idx"] = m_idx }
                };
                return GetRequest(json);
            }
            /// <summary>
            /// Same shape as GetControlInfoJson but with the "image" command.
            /// </summary>
            public JObject GetOldControlInfoJson()
            {
                JObject json = new JObject
                {
                    {"cmd", "image"},
                    { "image",
                        new JObject
                        {
                            {"chnn", m_chnn},
                            { "idx", m_idx }
                        }
                    },
                };
                return GetRequest(json);
            }
            /// <summary>
            /// Wireless, exposure, white balance, defog and IPv4 queries are virtual so that a
            /// model can use a different command while the parsing methods stay shared.
            /// </summary>
            public virtual JObject GetWirelessInfoJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "wireless"
                };
                return GetRequest(json);
            }
            public virtual JObject GetWirelessIpv4InfoJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "wireless_ipv4"
                };
                return GetRequest(json);
            }
            public virtual JObject GetExposureInfoJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "img_meexposure",
                    ["img_meexposure"] = new JObject { ["chnn"] = m_chnn }
                };
                return GetRequest(json);
            }
            public JObject GetWbModeJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "img_awb",
                    ["img_awb"] = new JObject { ["chnn"] = m_chnn }
                };
                return GetRequest(json);
            }
            public virtual JObject GetWbInfoJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "info_img_awb",
                    ["info_img_awb"] = new JObject { ["chnn"] = m_chnn }
                };
                return GetRequest(json);
            }
            JObject GetFlipMirrorStatusJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "img_mirror_flip",
                    ["img_mirror_flip"] = new JObject { ["chnn"] = m_chnn }
                };
                return GetRequest(json);
            }
            JObject GetFlickStatusJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "img_flick_hz",
                    ["img_flick_hz"] = new JObject { ["chnn"] = m_chnn }
                };
                return GetRequest(json);
            }
            JObject GetGammaValueJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "img_hdr_gamma",
                    ["img_hdr_gamma"] = new JObject { ["chnn"] = m_chnn, ["idx"] = m_idx }
                };
                return GetRequest(json);
            }
            public virtual JObject GetDefogStatusJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "motor_demist",
                    ["motor_demist"] = new JObject { ["chnn"] = m_chnn }
                };
                return GetRequest(json);
            }
            public virtual JObject GetIpv4InfoJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "ipv4"
                };
                return GetRequest(json);
            }
            public JObject GetSystemBaseJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "system"
                };
                return GetRequest(json);
            }

            /// <summary>
            /// Queries upgrade progress without a session, addressed by IP and port like Upgrade.
            /// Unlike GetRequest it checks the status, catches parse errors itself, and returns
            /// null for every failure.
            /// </summary>
            public JObject GetUpgradeStatusJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "status_upgrade",
                    ["ip"] = m_cameraSettings.netInfo.Ip,
                    ["port"] = m_cameraSettings.netInfo.Port,
                };
                string request = json.ToString(Newtonsoft.Json.Formatting.None);
                IntPtr response = IntPtr.Zero;
                int ret = l_sdk_request(0, request, out response);
                // Either a non-zero status or no reply pointer counts as failure, and in that case
                // nothing is freed.
                if (ret != 0 || response == IntPtr.Zero)
                {
                    LOG("getUpgradeStatusJson failed");
                    return null;
                }
                string resultStr = Marshal.PtrToStringAnsi(response);
                l_sdk_free(response);
                JObject resJson = null;
                int code = -1;
                // code starts at -1, so an empty reply string skips parsing and still fails the
                // check below.
                if (!string.IsNullOrEmpty(resultStr))
                {
                    try
                    {
                        resJson = JObject.Parse(resultStr);
                        string cmd = json["cmd"].ToString();
                        code = (int)resJson[cmd]["code"];
                    }
                    catch (Exception e)
                    {
                        LOG("JSON parsing error: " + e.Message);
                        return null;
                    }
                }
                // Only code 0 returns the parsed reply. A missing or non-zero code gives null.
                if (code != 0)
                {
                    LOG("getUpgradeStatusJson failed");
                    return null;
                }
                return resJson;
            }
            /// <summary>
            /// Focus region query, used by GetFocusRegionInfo.
            /// </summary>
            public virtual JObject GetFocusRegionInfoJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "img_roi",
                    ["img_roi"] = new JObject { ["chnn"] = m_chnn, ["idx"] = m_idx }
                };
                return GetRequest(json);
            }
            /// <summary>
            /// Name, NTP and default-value queries return the raw reply or null, and nothing in
            /// this class parses them.
            /// </summary>
            public JObject GetNameJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "name"
                };
                return GetRequest(json);
            }
            public JObject GetNtpJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "ntp"
                };
                return GetRequest(json);
            }
            public JObject GetDefaultStreamJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "default_stream",
                    ["default_stream"] = new JObject { ["chnn"] = m_chnn, ["idx"] = m_idx }
                };
                return GetRequest(json);
            }
            public JObject GetDefaultIpv4Json()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "default_ipv4",
                    ["default_ipv4"] = new JObject { ["chnn"] = m_chnn, ["idx"] = m_idx }
                };
                return GetRequest(json);
            }
            public JObject GetDefaultWirelessJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "default_wireless",
                    ["default_wireless"] = new JObject { ["chnn"] = m_chnn, ["idx"] = m_idx }
                };
                return GetRequest(json);
            }
            public JObject GetDefaultWirelessIpv4Json()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "default_wireless_ipv4",
                    ["default_wireless_ipv4"] = new JObject { ["chnn"] = m_chnn, ["idx"] = m_idx }
                };
                return GetRequest(json);
            }
            public JObject GetDefaultNameJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "default_name"
                };
                return GetRequest(json);
            }
            public JObject GetDefaultNtpJson()
            {
                JObject json = new JObject
                {
                    ["cmd"] = "default_ntp"
                };
                return GetRequest(json);
            }
            /// <summary>
            /// The base class reports no LED parts by setting PartNumber to 0 and returning false.
            /// </summary>
            public virtual bool GetLedInfo()
            {
                m_cameraInfo.Led.PartNumber = 0;
                return false;
            }
            /// <summary>
            /// Appends one timestamped line to the log file when IsLoggingEnabled is set, and does
            /// nothing otherwise. The default file is log_labview.txt in the directory of the
            /// loaded native library.
            /// </summary>
            public static void LOG(string s)
            {
                if (!IsLoggingEnabled) return;

                // The directory comes from wherever the process loaded l_sdk.dll, not from the
                // working directory, and it is created if missing.
                string dirPath = DllHelper.GetDllDirectory(LSdkDll);
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                string filePath = string.IsNullOrEmpty(LogPath) ? Path.Combine(dirPath, "log_labview.txt") : LogPath;

                // Each call reopens the file and appends a line in the form "yyyy-MM-dd HH:mm:ss -
                // message" ending in "\n".
                try
                {
                    // 将日志信息附加到文件末尾
                    File.AppendAllText(filePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} - {s}\n");
                }
                catch (Exception ex)
                {
                    // A failed write is reported on the console, followed by the message itself,
                    // so the text is not lost silently.
                    Console.WriteLine("日志写入失败: " + ex.Message);
                    // 如果写入失败，仍然输出到控制台
                    Console.WriteLine(s);
                }
            }
        }
        /// <summary>
        /// Finds the folder of a DLL already loaded into this process by asking Windows for its
        /// module handle and file path.
        /// </summary>
        internal static class DllHelper
        {
            // 声明 Win32 API GetModuleHandle 和 GetModuleFileName
            [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
            private static extern IntPtr GetModuleHandle(string lpModuleName);

            [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
            private static extern int GetModuleFileName(IntPtr hModule, StringBuilder lpFilename, int nSize);

            // 获取指定 DLL 所在的目录
            public static string GetDllDirectory(string dllName)
            {
                // 获取模块句柄
                IntPtr moduleHandle = GetModuleHandle(dllName);
                // A zero handle means the named module is not loaded in this process, so there is
                // no path to report.
                if (moduleHandle == IntPtr.Zero)
                {
                    return null; // 如果模块未加载，返回 null
                }

                // 分配一个足够大的缓冲区来存储文件路径
                StringBuilder pathBuilder = new StringBuilder(1024);
                // The buffer holds up to 1024 characters, and a return of 0 means Windows could
                // not supply the path.
                int length = GetModuleFileName(moduleHandle, pathBuilder, pathBuilder.Capacity);

                if (length == 0)
                {
                    return null; // 获取文件路径失败
                }

                string dllPath = pathBuilder.ToString();
                // Strips the file name and keeps the directory, for example the folder containing
                // l_sdk.dll.
                return Path.GetDirectoryName(dllPath); // 返回目录路径
            }
        }
    }

}
