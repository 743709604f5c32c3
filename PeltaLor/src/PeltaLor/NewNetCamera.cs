/*
 * Drives a networked camera by building JSON command objects, sending them through the native
 * LorraRia request call, and mirroring the camera's state in the inherited m_cameraInfo cache.
 * Getters send a get_* command, accept the reply only when its per-command code is zero, and copy
 * fields into the cache. They log JSON errors, so a partial read keeps the fields set before the
 * failure. Setters write new values into the cache before sending the matching set_* command, so
 * the cache holds the requested value even when the camera rejects it. Image value and image bool
 * setters resend their whole group from the cache, so GetNetCameraAllInfo should fill it first.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;

namespace PeltaLor
{
    //! Concrete implementation of NetCamera
    internal sealed class NewNetCamera : LorraRia.NetCamera
    {
        //! get all basic informations
        public override CameraInfo GetNetCameraAllInfo()
        {
            // Each call below sends its own request and fills its own part of m_cameraInfo. A call
            // that gets no reply or a malformed reply returns or logs without throwing, so the
            // object returned at the end can mix fresh values with whatever the cache held before.
            GetSystemBaseInfo();
            GetStreamJson();
            GetStreamAbility();
            GetImageValueInfo();
            GetImageBoolInfo();
            GetFocusInfo();
            GetFocusRegionInfo();
            // Both the legacy get_roi query above and this get_focus_region query run, filling
            // Focus.Region and Focus.RegionV2 separately; neither overwrites the other.
            GetFocusRegionInfoV2();
            GetExposureInfo();
            GetWbInfo();
            GetLedInfo();
            GetIpv4Info();
            // Ability queries fill Min, Max and Def of the same range objects whose Cur the value
            // queries above filled, so the two groups do not overwrite each other whichever order
            // they run in.
            GetImageAbility();
            // Must stay after GetFocusRegionInfo: GetMotorAbility picks the roi_small_* or
            // roi_large_* ranges from Focus.Region.Mode, so calling it first would load ranges for
            // whatever mode the cache held before.
            GetMotorAbility();
            GetLedAbility();

            GetProductAbility();

            GetGammaInfo();
            GetExposureRegionInfo();
            GetWhiteBalanceRegionInfo();

            // The wireless queries run only when ipInfo.EnWireless is already true at this point;
            // none of the calls above assign that flag in this class, so its value comes from
            // earlier state.
            if (m_cameraInfo.ipInfo.EnWireless)
            {
                GetWirelessIpv4Info();
                GetWirelessInfo();
            }

            // The result is the cached m_cameraInfo itself as the calls above left it.
            return m_cameraInfo;
        }



        public override bool GetPicStream()
        {
            // Unlike the other picture stream commands, this one sends channel 0 rather than
            // m_chnn, together with the picture stream index m_picIdx.
            JObject requestJson = new JObject
            {
                { "cmd", "get_stream_pic" },
                { "get_stream_pic", new JObject
                    {
                        { "chnn", 0 },
                        { "idx", m_picIdx },
                    }
                }
            };

            // Success means only that GetRequest returned a reply with code 0; the reply body is
            // discarded.
            return GetRequest(requestJson) != null;
        }

        public override bool SetPicStream(CameraPicStreamSettings settings)
        {
            // Every PicStreamFormat value ends up as "jpeg": the default and the kJPEG branch
            // assign the same string.
            string format = "jpeg";
            if (settings.Format == PicStreamFormat.kJPEG)
            {
                format = "jpeg";
            }

            // The settings are sent as given, with no range checks; wh takes
            // settings.Resolution.Size and interval_ms takes settings.Interval.
            JObject requestJson = new JObject
            {
                { "cmd", "set_stream_pic" },
                { "set_stream_pic", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_picIdx },
                        { "fmt", format },
                        { "wh", settings.Resolution.Size },
                        { "quality", settings.Quality },
                        { "interval_ms", settings.Interval }

                    }
                }
            };

            return SetRequest(requestJson);
        }

        public override bool RequestPicStream()
        {
            // Opens the picture stream on m_chnn and m_picIdx; SetRequest requires both the native
            // return value and the reply code to be 0.
            JObject requestJson = new JObject
            {
                { "cmd", "open_stream" },
                { "open_stream", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_picIdx },
                    }
                }
            };

            return SetRequest(requestJson);
        }

        public override bool ClosePicStream()
        {
            // Mirror of RequestPicStream with close_stream, using the same channel and index so it
            // targets the stream that was opened.
            JObject requestJson = new JObject
            {
                { "cmd", "close_stream" },
                { "close_stream", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_picIdx },
                    }
                }
            };

            return SetRequest(requestJson);
        }

        public override bool SavePic(string filePath)
        {
            // The native call fills pMetaData with a buffer pointer; it must be released with
            // l_sdk_md_buf_sub on every path after this succeeds.
            IntPtr	pMetaData = IntPtr.Zero;
		    int ret = LorraRia.l_sdk_md_get(m_id, m_chnn, 64, 0, ref pMetaData);

		    // A nonzero return or a null buffer means nothing was allocated, so this returns
		    // without calling l_sdk_md_buf_sub.
		    if (ret != 0 || pMetaData == IntPtr.Zero)
			    return false;

		        try {
		            int psize = IntPtr.Size;
		            // The fields are read at fixed byte offsets from the buffer start: a pointer
		            // at 44, then two ints placed after it by the pointer size. On a 64-bit
		            // process psize is 8, so the ints are read at 56 and 60; on 32-bit at 52 and
		            // 56.
		            int pidx = 44;
		            IntPtr elementPtr = Marshal.ReadIntPtr(pMetaData, pidx);
		            int elementLen = Marshal.ReadInt32(pMetaData, pidx + psize + 4);
		            int elementOffset = Marshal.ReadInt32(pMetaData, pidx + psize + 8);
		            // The byte count is the difference of the two ints. Example: elementLen 16 and
		            // elementOffset 1040 give count 1024, copied from elementPtr + 16. A zero or
		            // negative difference, or a null pointer, writes no file and falls through to
		            // return false.
		            int count = elementOffset - elementLen;
		            if (count > 0 && elementPtr != IntPtr.Zero)
		            {
		                byte[] dataBytes = new byte[count];
		                Marshal.Copy(elementPtr + elementLen, dataBytes, 0, count);
		                // File.WriteAllBytes creates or overwrites filePath; any I/O exception
		                // from it lands in the catch below.
		                File.WriteAllBytes(filePath, dataBytes);
		                // Released here before returning true; the non-success paths release at
		                // the end instead, so each path releases exactly once.
		                LorraRia.l_sdk_md_buf_sub(pMetaData);
		                return true;
		            }
		        } catch(Exception e) {
		            // Exceptions from reading the buffer or writing the file are printed and turn
		            // into a false result rather than propagating.
		            Console.WriteLine("SavePic failed: " + e.Message);
		        }

		        LorraRia.l_sdk_md_buf_sub(pMetaData);
		        return false;
        }

        //! Query netcamera to get it's wireless information
        public override JObject GetWirelessInfoJson()
        {
            // The command has no body object, so it carries no channel or index; the reply is
            // expected under the get_wireless key.
            JObject sendJson = new JObject
            {
                { "cmd", "get_wireless" }
            };

            return GetRequest(sendJson);
        }
        /// <summary>
        /// Same shape as GetWirelessInfoJson; the reply is expected under get_wireless_ipv4.
        /// </summary>
        public override JObject GetWirelessIpv4InfoJson()
        {
            JObject sendJson = new JObject
            {
                { "cmd", "get_wireless_ipv4" }
            };

            return GetRequest(sendJson);
        }
        //! Get current wireless info from class
        public override void GetWirelessInfo()
        {
            // A null reply returns before logging, so nothing about a failed request reaches LOG
            // here.
            JObject infoRecJson = GetWirelessInfoJson();
            if (infoRecJson == null)
            {
                return;
            }
            try
            {
                // A reply without a get_wireless block also returns early without logging.
                JToken recvWirelessJson = infoRecJson["get_wireless"];
                if (recvWirelessJson == null)
                {
                    return;
                }

                // Missing keys become empty strings through the null-conditional chain rather than
                // throwing, so every field below is always assigned.
                m_cameraInfo.ipInfo.WirelessType = recvWirelessJson["type"]?.ToString() ?? string.Empty;
                m_cameraInfo.ipInfo.WirelessNet = recvWirelessJson["net"]?.ToString() ?? string.Empty;

                // The mode test ignores case, so "AP", "ap" and "Ap" all select the access point
                // credentials; any other value, including an empty string, is treated as station
                // mode.
                bool isApMode = string.Equals(m_cameraInfo.ipInfo.WirelessType, "AP", StringComparison.OrdinalIgnoreCase);

                // A reply carrying ap_ssid uses the separate access point and station fields; the
                // generic WirelessSsid and WirelessPasswd then copy whichever pair matches the
                // current mode.
                if (recvWirelessJson["ap_ssid"] != null)
                {
                    m_cameraInfo.ipInfo.WirelessApSsid = recvWirelessJson["ap_ssid"]?.ToString() ?? string.Empty;
                    m_cameraInfo.ipInfo.WirelessApPasswd = recvWirelessJson["ap_passwd"]?.ToString() ?? string.Empty;
                    m_cameraInfo.ipInfo.WirelessStaSsid = recvWirelessJson["sta_ssid"]?.ToString() ?? string.Empty;
                    m_cameraInfo.ipInfo.WirelessStaPasswd = recvWirelessJson["sta_passwd"]?.ToString() ?? string.Empty;
                    // Example: type "AP" with ap_ssid "cam" and sta_ssid "home" gives WirelessSsid
                    // "cam"; type "STA" gives "home".
                    if (isApMode)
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
                    // compatible with old firmware version "ssid" "passwd"
                    m_cameraInfo.ipInfo.WirelessSsid = recvWirelessJson["ssid"]?.ToString() ?? string.Empty;
                    // In the older reply format only one pair exists, and it is copied into the AP
                    // or STA fields for the current mode; the fields for the other mode keep their
                    // earlier values.
                    m_cameraInfo.ipInfo.WirelessPasswd = recvWirelessJson["passwd"]?.ToString() ?? string.Empty;
                    if (isApMode)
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
            }
            catch (Exception e)
            {
                // Console.WriteLine is used here rather than LOG, so JSON errors from this method
                // go to standard output.
                Console.WriteLine("GetWirelessInfo failed, JSON threw an error: " + e.Message);
            }

            // The log line always goes through MaskWirelessSecrets, so the passwords stored in
            // m_cameraInfo never appear in the log text. It also runs after a caught exception.
            LOG("GetWirelessInfo: " + MaskWirelessSecrets(infoRecJson));
        }

        public override void GetWirelessIpv4Info()
        {
            JObject infoRecJson = GetWirelessIpv4InfoJson();
            if (infoRecJson == null)
            {
                return;
            }
            try
            {
                JToken recvWirelessJson = infoRecJson["get_wireless_ipv4"];
                if (recvWirelessJson == null)
                {
                    return;
                }

                // A missing dhcp key yields false; a value that cannot convert to bool throws and
                // is caught below, leaving later fields unchanged.
                m_cameraInfo.ipInfo.WirelessDhcp = recvWirelessJson["dhcp"]?.ToObject<bool>() ?? false;
                m_cameraInfo.ipInfo.WirelessIp = recvWirelessJson["ip"]?.ToString() ?? string.Empty;
                m_cameraInfo.ipInfo.WirelessGateway = recvWirelessJson["gateway"]?.ToString() ?? string.Empty;
                m_cameraInfo.ipInfo.WirelessNetmask = recvWirelessJson["netmask"]?.ToString() ?? string.Empty;
                m_cameraInfo.ipInfo.WirelessDns1 = recvWirelessJson["dns1"]?.ToString() ?? string.Empty;
                m_cameraInfo.ipInfo.WirelessDns2 = recvWirelessJson["dns2"]?.ToString() ?? string.Empty;
                m_cameraInfo.ipInfo.WirelessMac = recvWirelessJson["mac"]?.ToString() ?? string.Empty;
            }
            catch (Exception e)
            {
                Console.WriteLine("GetWirelessIpv4Info failed, JSON threw an error: " + e.Message);
            }

            // This reply is logged unmasked; the masking helper only handles the get_wireless
            // block.
            LOG("GetWirelessIpv4Info: " + infoRecJson.ToString());
        }

        //! Copy wireless json for logging with passwords hidden
        private static string MaskWirelessSecrets(JObject json)
        {
            // The reply is deep-cloned so the masking below does not alter the JObject the caller
            // still holds.
            JObject copy = (JObject)json.DeepClone();
            // When get_wireless is absent or is not an object, the copy is returned unchanged.
            if (copy["get_wireless"] is JObject wireless)
            {
                foreach (string key in new[] { "passwd", "ap_passwd", "sta_passwd" })
                {
                    if (wireless[key] != null)
                    {
                        // Only keys already present are replaced with "***", so the masked output
                        // never gains a key the camera did not send.
                        wireless[key] = "***";
                    }
                }
            }
            return copy.ToString();
        }


        //! Get current focus region info from class - v2 interface with roi_x/roi_y/roi_width/roi_height
        private bool GetFocusRegionInfoV2()
        {
            // A null reply from GetRequest means a failed request or a nonzero code; the method
            // reports false and leaves RegionV2 unchanged.
            JObject focusRegionJsonV2 = GetFocusRegionInfoJsonV2();
            if (focusRegionJsonV2 == null)
            {
                return false;
            }
			try{
			    LOG("focusRegionJsonV2: " + focusRegionJsonV2.ToString());
			    // The direct casts throw when a key is missing; fields already assigned keep their
			    // new values and the method returns false.
			    m_cameraInfo.Focus.RegionV2.Enable = (bool)focusRegionJsonV2["get_focus_region"]["roi"];
			    m_cameraInfo.Focus.RegionV2.X = (int)focusRegionJsonV2["get_focus_region"]["roi_x"];
			    m_cameraInfo.Focus.RegionV2.Y = (int)focusRegionJsonV2["get_focus_region"]["roi_y"];
			    m_cameraInfo.Focus.RegionV2.Width = (int)focusRegionJsonV2["get_focus_region"]["roi_width"];
			    m_cameraInfo.Focus.RegionV2.Height = (int)focusRegionJsonV2["get_focus_region"]["roi_height"];
			} catch(Exception e) {
			    LOG("Json threw an error: " + e.Message);
			    return false;
			}
            return true;
        }

        //! Get focus region info JSON from camera - v2 interface
        private JObject GetFocusRegionInfoJsonV2()
        {
            JObject requestJson = new JObject
            {
                { "cmd", "get_focus_region" },
                { "get_focus_region", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_idx },
                    }
                }
            };

            return GetRequest(requestJson);
        }

        //! Get focus region v2 info from cache
        public override bool GetFocusRegionV2(out bool enable, out int x, out int y, out int width, out int height)
        {
            // The outputs are filled from the cache even when the query fails, so on a false
            // result they hold the last cached RegionV2 values rather than defaults.
            bool ret = GetFocusRegionInfoV2();

            enable = m_cameraInfo.Focus.RegionV2.Enable;
            x = m_cameraInfo.Focus.RegionV2.X;
            y = m_cameraInfo.Focus.RegionV2.Y;
            width = m_cameraInfo.Focus.RegionV2.Width;
            height = m_cameraInfo.Focus.RegionV2.Height;

            return ret;
        }

        //! Set focus region v2 to netCamera - use v2 interface with roi_x/roi_y/roi_width/roi_height
        public override bool SetFocusRegionV2(bool enable, int x, int y, int width, int height)
        {
            // The cache is updated before the request, so it keeps these values even if SetRequest
            // returns false.
            m_cameraInfo.Focus.RegionV2.Enable = enable;
            m_cameraInfo.Focus.RegionV2.X = x;
            m_cameraInfo.Focus.RegionV2.Y = y;
            m_cameraInfo.Focus.RegionV2.Width = width;
            m_cameraInfo.Focus.RegionV2.Height = height;

            // The set_focus_region body carries no idx; the same roi and roi_* keys are read back
            // by GetFocusRegionInfoV2.
            JObject requestJson = new JObject
            {
                { "cmd", "set_focus_region" },
                { "set_focus_region", new JObject
                    {
                        { "chnn", m_chnn },
                        { "roi", m_cameraInfo.Focus.RegionV2.Enable },
                        { "roi_x", m_cameraInfo.Focus.RegionV2.X },
                        { "roi_y", m_cameraInfo.Focus.RegionV2.Y },
                        { "roi_width", m_cameraInfo.Focus.RegionV2.Width },
                        { "roi_height", m_cameraInfo.Focus.RegionV2.Height },
                    }
                }
            };

            return SetRequest(requestJson);
        }

        //! Format getJson and query from NetCameraDevice, and return the result as JObject
        public JObject GetRequest(JObject requestJson)
        {
            // The request is serialized with no indentation before it is handed to the native
            // call.
            string str = requestJson.ToString(Newtonsoft.Json.Formatting.None);

            // The native return value is ignored here; only a null result pointer counts as a
            // failed call. SetRequest also checks the return value.
            LorraRia.l_sdk_request(m_id, str, out IntPtr result);
            if (result == IntPtr.Zero)
            {
                LOG("Get request failed resultStr");
                return null;
            }

            // PtrToStringAnsi copies the text into a managed string, which is why the native
            // buffer can be freed on the next line.
            string resultStr = Marshal.PtrToStringAnsi(result);
            LorraRia.l_sdk_free(result);

            // Parse errors are not caught here, so malformed reply text reaches the caller as an
            // exception.
            JObject resultJson = JObject.Parse(resultStr);
            // The status is read from the block named after the command. Example: cmd "get_zoom"
            // reads resultJson["get_zoom"]["code"]. A reply without that block throws rather than
            // returning null.
            int errorCode = (int)resultJson[requestJson["cmd"].ToString()]["code"];
            if (errorCode != 0)
            {
                LOG("Get request failed code != 0");
                return null;
            }

            return resultJson;
        }

        //! Set focus mode setting to NetCameraDevice and update class cache
        /*!
            \param FocusMode mode enum
            \param int value range[0, 1000]：0 is farthort focus distance, 1000 is most short distance 
            \param int speed slowest[1] - fastest[7]
        */
        public override bool SetFocus(FocusMode mode, int value, int speed)
        {
            // The cache takes the values before the request, with no clamping to Focus.Value or
            // Focus.Speed ranges.
            m_cameraInfo.Focus.Mode = mode;
            m_cameraInfo.Focus.Value.Cur = value;
            m_cameraInfo.Focus.Speed.Cur = speed;
            
            // The enum is turned into the camera's integer code by the base class helper;
            // GetFocusInfo converts back by casting the raw integer to FocusMode.
            int netFocusMode = LorraRia.NetCamera.ConvertNetFocusMode(mode);

            var requestJson = new JObject
            {
                ["cmd"] = "set_focus",
                ["set_focus"] = new JObject
                {
                    ["chnn"] = m_chnn,
                    ["focus_mode"] = netFocusMode,
                    ["focus_value"] = m_cameraInfo.Focus.Value.Cur,
                    ["focus_speed"] = m_cameraInfo.Focus.Speed.Cur
                }
            };

            return SetRequest(requestJson);
        }

        //! Set focus region to NetCameraDevice and update class cache
        public override bool SetFocusRegion(bool enable, int x, int y, int mode)
        {
            // Region.Mode is updated here but the X and Y Min/Max ranges are not; they switch
            // between small and large only when GetMotorAbility runs again.
            m_cameraInfo.Focus.Region.Enable = enable;
            m_cameraInfo.Focus.Region.X.Cur = x;
            m_cameraInfo.Focus.Region.Y.Cur = y;
            m_cameraInfo.Focus.Region.Mode = mode;

            // This uses the legacy set_roi command, which GetFocusRegionInfo reads back with
            // get_roi; the v2 region is a separate setting.
            var requestJson = new JObject
            {
                ["cmd"] = "set_roi",
                ["set_roi"] = new JObject
                {
                    ["chnn"] = m_chnn,
                    ["roi"] = m_cameraInfo.Focus.Region.Enable,
                    ["roi_x"] = m_cameraInfo.Focus.Region.X.Cur,
                    ["roi_y"] = m_cameraInfo.Focus.Region.Y.Cur,
                    ["roi_mode"] = mode
                }
            };

            return SetRequest(requestJson);
        }

        //! Set exposure setting to NetCameraDevice and update class cache
        public override bool SetExposure(ExposureMode mode, int compensation, int gain, int shutterTime)
        {
            // Compensation is stored in Exposure.Bright and sent as "compensation"; the cache
            // changes before the request and keeps the values if it fails.
            m_cameraInfo.Exposure.Mode = mode;
            m_cameraInfo.Exposure.Bright.Cur = compensation;
            m_cameraInfo.Exposure.Gain.Cur = gain;
            m_cameraInfo.Exposure.Time.Cur = shutterTime;

            // The enum goes through a converter on the way out; GetExposureInfo casts the returned
            // expo_type integer straight to ExposureMode.
            int netExposureMode = LorraRia.NetCamera.ConvertNetExposureMode(mode);

            var requestJson = new JObject
            {
                ["cmd"] = "set_exposure",
                ["set_exposure"] = new JObject
                {
                    ["chnn"] = m_chnn,
                    ["expo_type"] = netExposureMode,
                    ["compensation"] = m_cameraInfo.Exposure.Bright.Cur,
                    ["shuttertime"] = m_cameraInfo.Exposure.Time.Cur,
                    ["a_gain"] = m_cameraInfo.Exposure.Gain.Cur
                }
            };
            return SetRequest(requestJson);
        }

        //! Set exposure region to NetCameraDevice and update class cache
        /*!
            Each position parameter (x, y, width, height) is a ratio value whose range is [0, 100]
         */
        public override bool SetExposureRegion(bool enable, int x, int y, int width, int height)
        {
            // The cache takes the values first; the request itself sends the parameters directly
            // rather than rereading the cache.
            m_cameraInfo.Exposure.Region.Enable = enable;
            m_cameraInfo.Exposure.Region.X = x;
            m_cameraInfo.Exposure.Region.Y = y;
            m_cameraInfo.Exposure.Region.Width = width;
            m_cameraInfo.Exposure.Region.Height = height;

            var requestJson = new JObject
            {
                { "cmd", "set_exposure_region" },
                { "set_exposure_region", new JObject
                    {
                        { "chnn", m_chnn },
                        { "enable", enable },
                        { "x", x },
                        { "y", y },
                        { "width", width },
                        { "height", height }
                    }
                }
            };

            return SetRequest(requestJson);
        }

        //! Set white balance region to NetCameraDevice and update class cache
        /*!
            Each position parameter (x, y, width, height) is a ratio value whose range is [0, 100]
         */
        public override bool SetWhiteBalanceRegion(bool enable, int x, int y, int width, int height)
        {
            // Same pattern as SetExposureRegion: cache first, then a set_white_balance_region
            // request built from the parameters.
            m_cameraInfo.WhiteBalance.Region.Enable = enable;
            m_cameraInfo.WhiteBalance.Region.X = x;
            m_cameraInfo.WhiteBalance.Region.Y = y;
            m_cameraInfo.WhiteBalance.Region.Width = width;
            m_cameraInfo.WhiteBalance.Region.Height = height;

            var requestJson = new JObject
            {
                { "cmd", "set_white_balance_region" },
                { "set_white_balance_region", new JObject
                    {
                        { "chnn", m_chnn },
                        { "enable", enable },
                        { "x", x },
                        { "y", y },
                        { "width", width },
                        { "height", height }
                    }
                }
            };

            return SetRequest(requestJson);
        }

        //! Set white balance setting to NetCameraDevice and update class cache
        public override bool SetWb(WbMode mode, int red, int green, int blue)
        {
            // Red, green and blue are cached before the request, with no check against the ranges
            // that GetImageAbility loads.
            m_cameraInfo.WhiteBalance.Mode = mode;
            m_cameraInfo.WhiteBalance.Red.Cur = red;
            m_cameraInfo.WhiteBalance.Green.Cur = green;
            m_cameraInfo.WhiteBalance.Blue.Cur = blue;

            int netWbMode = LorraRia.NetCamera.ConvertNetWhiteBalanceModeToInt(mode);

            // Both green channels, gb and gr, are sent the same Green.Cur value; GetWbInfo reads
            // green back from gb.
            var requestJson = new JObject
            {
                ["cmd"] = "set_white_balance",
                ["set_white_balance"] = new JObject
                {
                    ["chnn"] = m_chnn,
                    ["awb"] = netWbMode,
                    ["b"] = m_cameraInfo.WhiteBalance.Blue.Cur,
                    ["gb"] = m_cameraInfo.WhiteBalance.Green.Cur,
                    ["gr"] = m_cameraInfo.WhiteBalance.Green.Cur,
                    ["r"] = m_cameraInfo.WhiteBalance.Red.Cur
                }
            };

            return SetRequest(requestJson);
        }

        //! Set zoom setting to NetCameraDevice and update class cache
        public override bool SetZoom(int ezoomValue, int dzoomValue, int speed, ZoomMode mode = ZoomMode.ZoomAbsolute)
        {
            // Only the upper bound is enforced. Example: with Zoom.Max 100, ezoomValue 150 becomes
            // 100; a negative value passes unchanged. The max is 0 until GetMotorAbility has
            // filled it.
            if(ezoomValue > m_cameraInfo.Zoom.Max)  ezoomValue = m_cameraInfo.Zoom.Max;
            if(dzoomValue > m_cameraInfo.Dzoom.Max) dzoomValue = m_cameraInfo.Dzoom.Max;

            m_cameraInfo.Zoom.Cur = ezoomValue;
            m_cameraInfo.Dzoom.Cur = dzoomValue;
            // The speed is cached and sent without clamping.
            m_cameraInfo.ZoomSpeed.Cur = speed;

            var requestJson = new JObject
            {
                ["cmd"] = "set_zoom",
                ["set_zoom"] = new JObject
                {
                    ["chnn"] = m_chnn,
                    ["ezoom_value"] = m_cameraInfo.Zoom.Cur,
                    ["dzoom_value"] = m_cameraInfo.Dzoom.Cur,
                    ["ezoom_speed"] = m_cameraInfo.ZoomSpeed.Cur,
                    ["ezoom_mode"] = (int)mode
                }
            };

            // The mode is sent as the raw integer of the ZoomMode enum, defaulting to
            // ZoomAbsolute.
            return SetRequest(requestJson);
        }

        //! Set flip setting to NetCameraDevice and update class cache
        public override bool SetFlip(bool enable)
        {
            // set_image_bool carries every flag, so the cached values of the other five flags are
            // resent with it; they must match the camera's state (as filled by GetImageBoolInfo),
            // or this call would change them too.
            m_cameraInfo.Flip = enable;
            return SetImageBool(CollectImageBoolSettings());
        }

        //! Set mirror setting to NetCameraDevice and update class cache
        public override bool SetMirror(bool enable)
        {
            m_cameraInfo.Mirror = enable;
            return SetImageBool(CollectImageBoolSettings());
        }

        //! Set cac setting to NetCameraDevice and update class cache
        public override bool SetCAC(bool enable)
        {
            m_cameraInfo.Cac = enable;
            return SetImageBool(CollectImageBoolSettings());
        }

        //! Set flick setting to NetCameraDevice and update class cache
        public override bool SetFlick(bool enable)
        {
            // The flicker flag is kept in PowerlineFrequency and sent under the "flick" key.
            m_cameraInfo.PowerlineFrequency = enable;
            return SetImageBool(CollectImageBoolSettings());
        }

        //! Set monochrome setting to NetCameraDevice and update class cache
        public override bool SetMonochrome(bool enable)
        {
            m_cameraInfo.Monochrome = enable;
            return SetImageBool(CollectImageBoolSettings());
        }

        //! Set led setting to NetCameraDevice
        public override bool SetLed(int partIndex, int level)
        {
            // A linear search finds the first part whose Index matches; list position and part
            // index can differ.
            for (int i = 0; i < m_cameraInfo.Led.LedPartVec.Count; ++i)
            {
                if(m_cameraInfo.Led.LedPartVec[i].Index == partIndex)
                {
                    // The element is read, its level changed, and the result written back into the
                    // list before the request is built.
                    LedPartInfo info = m_cameraInfo.Led.LedPartVec[i];
                    info.Level = level;
                    m_cameraInfo.Led.LedPartVec[i] = info;

                    var requestJson = new JObject
                    {
                        ["cmd"] = "set_led",
                        ["set_led"] = new JObject
                        {
                            ["chnn"] = m_chnn,
                            ["index"] = partIndex,
                            ["level"] = info.Level
                        }
                    };

                    return SetRequest(requestJson);
                }
            }
            // When no part has the requested index no request is sent and false is returned, for
            // example before GetLedInfo has filled LedPartVec.
            return false;
        }

        //! Set contrast setting to NetCameraDevice and update class cache
        public override bool SetContrastValue(int value)
        {
            // set_image_value carries all seven values, so the other cached values are resent
            // alongside the new contrast; the same holds for every value setter that calls
            // CollectImageValueSettings.
            m_cameraInfo.Contrast.Cur = value;
            return SetImageValue(CollectImageValueSettings());
        }

        //! Set saturation setting to NetCameraDevice and update class cache
        public override bool SetSaturationValue(int value)
        {
            m_cameraInfo.Saturation.Cur = value;
            return SetImageValue(CollectImageValueSettings());
        }

        //! Set hue setting to NetCameraDevice and update class cache
        public override bool SetHueValue(int value)
        {
            m_cameraInfo.Hue.Cur = value;
            return SetImageValue(CollectImageValueSettings());
        }

        //! Set sharpness setting to NetCameraDevice and update class cache
        public override bool SetSharpnessValue(int value)
        {
            m_cameraInfo.Sharpness.Cur = value;
            return SetImageValue(CollectImageValueSettings());
        }

        //! Set gamma setting to NetCameraDevice and update class cache
        public override bool SetGammaValue(int value)
        {
            // Only Value.Cur changes, but the whole cached GammaInfo is passed on, so the current
            // mode and points are resent too.
            m_cameraInfo.Gamma.Value.Cur = value;
            return SetGamma(m_cameraInfo.Gamma);
        }

        //! Set gamma setting to NetCameraDevice and update class cache
        public override bool SetGamma(GammaInfo info)
        {
            // The cache is replaced by the caller's GammaInfo before sending, even if the request
            // then fails.
            m_cameraInfo.Gamma = info;

            JArray pointsArray = new JArray();
            // A null Points list is sent as an empty points array rather than being left out.
            if (info.Points != null)
            {
                foreach (var pt in info.Points)
                {
                    pointsArray.Add(new JObject
                    {
                        { "x", pt.X },
                        { "y", pt.Y }
                    });
                }
            }

            var requestJson = new JObject
            {
                { "cmd", "set_gamma" },
                { "set_gamma", new JObject
                    {
                        { "chnn", m_chnn },
                        { "mode", (int)info.Mode },
                        { "points", pointsArray }
                    }
                }
            };

            // With a mode other than kGammaNormal, the result is this request's result alone.
            bool ret = SetRequest(requestJson);

            // Gamma setting only valid while parameter mode is 0， so reset gamma
            if(info.Mode == GammaMode.kGammaNormal)
                ret &= SetImageValue(CollectImageValueSettings());

            // For kGammaNormal the result is true only when both the set_gamma and the
            // set_image_value request succeed.
            return ret;
        }

        //! Set drc setting to NetCameraDevice and update class cache
        public override bool SetDRCValue(int value)
        {
            // DRC shares the set_image_value group, so the other six cached values are resent with
            // it.
            m_cameraInfo.Drc.Cur = value;
            return SetImageValue(CollectImageValueSettings());
        }

        //! Set defog setting to NetCameraDevice and update class cache
        public override bool SetDefog(bool enable)
        {
            // Defog goes through the motor demist command rather than the image groups, so only
            // the demist flag is sent.
            m_cameraInfo.Defog = enable;

            var requestJson = new JObject
            {
                { "cmd", "set_motor_demist" },
                { "set_motor_demist", new JObject
                    {
                        { "chnn", m_chnn },
                        { "demist", m_cameraInfo.Defog }
                    }
                }
            };

            return SetRequest(requestJson);
        }
        
        //! Get defog status from NetCameraDevice and save to camera info
        public override void GetDefogStatus()
        {
            // A null reply leaves the cached Defog value untouched.
            JObject infoRecJson = GetDefogStatusJson();
            if(infoRecJson == null)
            {
                return;
            }
            try{
                // A missing block or key yields false rather than throwing; only a value that
                // cannot convert to bool reaches the catch.
                m_cameraInfo.Defog = infoRecJson["get_motor_demist"]?["demist"]?.ToObject<bool>() ?? false;
            } catch(Exception e) {
                Console.WriteLine("GetDefogStatus threw an error: " + e.Message);
            }
        }

        //! Query and get defog status from NetCameraDevice
        public override JObject GetDefogStatusJson()
        {
            // Reply is expected under get_motor_demist; the request carries both m_chnn and m_idx.
            JObject requestJson = new JObject
            {
                { "cmd", "get_motor_demist" },
                { "get_motor_demist", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_idx },
                    }
                }
            };

            return GetRequest(requestJson);
        }

        //! Collect settings structure for image value
        private class ImageValueSettings
        {
            /// <summary>
            /// The zero defaults are never seen by the camera, because CollectImageValueSettings
            /// assigns every property.
            /// </summary>
            public int Contrast { get; set; } = 0;
            public int Saturation { get; set; } = 0;
            public int Hue { get; set; } = 0;
            public int Sharpness { get; set; } = 0;
            public int Gamma { get; set; } = 0;
            public int Drc { get; set; } = 0;
            public int ContrastEnhancement { get; set; } = 0;
        }

        //! Collect settings structure for image bool
        private class ImageBoolSettings
        {
            /// <summary>
            /// Like ImageValueSettings, the defaults are overwritten by CollectImageBoolSettings,
            /// which assigns every property from the cache.
            /// </summary>
            public bool Flip { get; set; } = false;
            public bool Mirror { get; set; } = false;
            public bool Cac { get; set; } = false;
            public bool Flick { get; set; } = false;
            public bool Monochrome { get; set; } = false;
            public bool SharpnessEnhancement { get; set; } = false;
        }

        //! Combine and set image value settings to NetCameraDevice
        /*!
            Face with value[0, 100] of Value Image adjustment: contrast、saturation、hue、sharpness、gamma、DRC
        */
        private bool SetImageValue(ImageValueSettings settings)
        {
            // The existing doc comment gives the value range; nothing here clamps to it, so values
            // go out exactly as cached.
            var requestJson = new JObject
            {
                ["cmd"] = "set_image_value",
                ["set_image_value"] = new JObject 
                {
                    ["chnn"] = m_chnn,
                    ["contrast"] = settings.Contrast,
                    ["saturation"] = settings.Saturation,
                    ["hue"] = settings.Hue,
                    ["sharpness"] = settings.Sharpness,
                    ["gamma"] = settings.Gamma,
                    ["drc"] = settings.Drc,
                    ["contrast_enhance"] = settings.ContrastEnhancement
                }
            };

            return SetRequest(requestJson);
        }

        /// <summary>
        /// This overload omits contrast_enhance from the request; SetImageDefault is the only
        /// caller shown.
        /// </summary>
        private bool SetImageValue(int contrast, int saturation, int hue, int sharpness, int gamma, int drc)
        {
            var requestJson = new JObject
            {
                ["cmd"] = "set_image_value",
                ["set_image_value"] = new JObject 
                {
                    ["chnn"] = m_chnn,
                    ["contrast"] = contrast,
                    ["saturation"] = saturation,
                    ["hue"] = hue,
                    ["sharpness"] = sharpness, 
                    ["gamma"] = gamma,
                    ["drc"] = drc
                }
            };

            return SetRequest(requestJson);
        }

        //! Combine and set image bool settings to NetCameraDevice
        private bool SetImageBool(ImageBoolSettings settings)
        {
            // SharpnessEnhancement is sent under the key "enhance", which GetImageBoolInfo reads
            // back into the same field.
            var requestJson = new JObject
            {
                ["cmd"] = "set_image_bool",
                ["set_image_bool"] = new JObject
                {
                    ["chnn"] = m_chnn,
                    ["flip"] = settings.Flip,
                    ["mirror"] = settings.Mirror,
                    ["cac"] = settings.Cac,
                    ["flick"] = settings.Flick,
                    ["monochrome"] = settings.Monochrome,
                    ["enhance"] = settings.SharpnessEnhancement
                }
            };

            return SetRequest(requestJson);
        }

        //! Combine and set leds settings to NetCameraDevice
        private bool SetLeds(int up, int left, int right, int down)
        {
            // The four arguments map in order to led0 through led3; this sends all four levels at
            // once and leaves the LedPartVec cache untouched.
            var requestJson = new JObject
            {
                ["cmd"] = "set_leds",
                ["set_leds"] = new JObject
                {
                    ["chnn"] = m_chnn,
                    ["led0"] = up,
                    ["led1"] = left,
                    ["led2"] = right,
                    ["led3"] = down
                }
            };
            return SetRequest(requestJson);
        }

        //! Set scene mode setting to NetCameraDevice and update class cache
        public override bool SetScene(int mode)
        {
            // The mode integer is cached and sent as is, with no check against a list of valid
            // modes.
            m_cameraInfo.SceneMode = mode;

            var requestJson = new JObject
            {
                ["cmd"] = "set_scene_mode", 
                ["set_scene_mode"] = new JObject
                {
                    ["chnn"] = m_chnn, 
                    ["mode"] = mode
                }
            };

            return SetRequest(requestJson);
        }

        //! Set sharpness enhancement setting to NetCameraDevice and update class cache
        public override bool SetSharpnessEnhancement(bool enable)
        {
            // Resends all six image flags from the cache along with the new enhancement flag.
            m_cameraInfo.SharpnessEnhancement = enable;
            return SetImageBool(CollectImageBoolSettings());
        }

        //! Set contrast enhancement setting to NetCameraDevice and update class cache
        public override bool SetContrastEnhancementValue(int value)
        {
            // Resends the whole image value group with the new contrast_enhance value.
            m_cameraInfo.ContrastEnhancement.Cur = value;
            return SetImageValue(CollectImageValueSettings());
        }

        //! Set white balance temperature setting to NetCameraDevice and update class cache
        public override bool SetWbTemperature(int temperature)
        {
            // Only the temperature changes in the cache; mode and red, green and blue come from
            // what the cache already holds.
            m_cameraInfo.WhiteBalance.Temperature.Cur = temperature;

            int netWbMode = LorraRia.NetCamera.ConvertNetWhiteBalanceModeToInt(m_cameraInfo.WhiteBalance.Mode);

            // use_temperature is always true here, and both green channels get Green.Cur as in
            // SetWb.
            var requestJson = new JObject
            {
                ["cmd"] = "set_white_balance",
                ["set_white_balance"] = new JObject
                {
                    ["chnn"] = m_chnn,
                    ["awb"] = netWbMode,
                    ["b"] = m_cameraInfo.WhiteBalance.Blue.Cur,
                    ["gb"] = m_cameraInfo.WhiteBalance.Green.Cur,
                    ["gr"] = m_cameraInfo.WhiteBalance.Green.Cur,
                    ["r"] = m_cameraInfo.WhiteBalance.Red.Cur,
                    ["use_temperature"] = true,
                    ["color_temperature"] = m_cameraInfo.WhiteBalance.Temperature.Cur
                }
            };

            return SetRequest(requestJson);
        }

        //! Get image value info from class
        private void GetImageValueInfo()
        {
            // A null reply leaves every cached Cur value as it was.
            JObject imgRecJson = GetImageValueInfoJson();
            if (imgRecJson == null)
            {
                return;
            }
			try
			{
			    // The raw reply is logged before parsing, so it appears even when a field below
			    // fails to parse.
			    LOG("imgRecJson: " + imgRecJson.ToString());

			    // Fields are assigned in order and a missing key throws; for example, without
			    // "hue", contrast and saturation are updated while hue, sharpness, gamma and drc
			    // keep their old values.
			    m_cameraInfo.Contrast.Cur = imgRecJson["get_image_value"]["contrast"].ToObject<int>();
			    m_cameraInfo.Saturation.Cur = imgRecJson["get_image_value"]["saturation"].ToObject<int>();
			    m_cameraInfo.Hue.Cur = imgRecJson["get_image_value"]["hue"].ToObject<int>();
			    m_cameraInfo.Sharpness.Cur = imgRecJson["get_image_value"]["sharpness"].ToObject<int>();
			    m_cameraInfo.Gamma.Value.Cur = imgRecJson["get_image_value"]["gamma"].ToObject<int>();
			    m_cameraInfo.Drc.Cur = imgRecJson["get_image_value"]["drc"].ToObject<int>();

			    // contrast_enhance is optional and read only when present; otherwise
			    // ContrastEnhancement.Cur keeps its earlier value.
			    if (imgRecJson["get_image_value"]["contrast_enhance"] != null)
			    {
			        m_cameraInfo.ContrastEnhancement.Cur = (int)imgRecJson["get_image_value"]["contrast_enhance"];
			    }
			} catch(Exception e) {
			    LOG("json throw an error:" + e.Message);
			}
        }

        //! Get image bool info from class
        private void GetImageBoolInfo()
        {
            JObject imgRecJson = GetImageBoolInfoJson();
            if (imgRecJson == null)
            {
                return;
            }

			try
			{
                LOG("imgRecJson: " + imgRecJson.ToString());

			    // As in GetImageValueInfo, a missing key stops the assignments at that point and
			    // the later flags keep their old values.
			    m_cameraInfo.Mirror = imgRecJson["get_image_bool"]["mirror"].ToObject<bool>();
			    m_cameraInfo.Flip = imgRecJson["get_image_bool"]["flip"].ToObject<bool>();
			    m_cameraInfo.PowerlineFrequency = imgRecJson["get_image_bool"]["flick"].ToObject<bool>();
			    m_cameraInfo.Cac = imgRecJson["get_image_bool"]["cac"].ToObject<bool>();
			    m_cameraInfo.Monochrome = imgRecJson["get_image_bool"]["monochrome"].ToObject<bool>();
			    // enhance is optional; when absent, SharpnessEnhancement keeps its previous value.
			    if (imgRecJson["get_image_bool"]["enhance"] != null)
			    {
			        m_cameraInfo.SharpnessEnhancement = (bool)imgRecJson["get_image_bool"]["enhance"];
			    }

			} catch(Exception e) {
			    LOG("json throw an error:" + e.Message);
			}
        }

        //! Set camera image value settings to default by restoring class cached value
        public override bool SetImageDefault()
        {
            // Sends the cached Def values through the six-value overload, so contrast enhancement
            // is not touched. The Cur fields are not reset, so a later value setter resends the
            // old Cur values; the Def values are 0 until GetImageAbility has run.
            return SetImageValue(m_cameraInfo.Contrast.Def,
                                        m_cameraInfo.Saturation.Def,
                                        m_cameraInfo.Hue.Def,
                                        m_cameraInfo.Sharpness.Def,
                                        m_cameraInfo.Gamma.Value.Def,
                                        m_cameraInfo.Drc.Def);
        }

        //! Get exposure info from cached class
        public override void GetExposureInfo()
        {
            // A null reply leaves the exposure cache unchanged.
            JObject exposureRecJson = GetExposureInfoJson();
            if (exposureRecJson == null)
            {
                return;
            }
			
			try
			{
			    LOG("exposureRecJson: " + exposureRecJson.ToString());
			    // expo_type is cast straight to ExposureMode, so an integer outside the enum's
			    // named values is stored as it is.
			    m_cameraInfo.Exposure.Mode = (ExposureMode)exposureRecJson["get_exposure"]["expo_type"].ToObject<int>();
			    m_cameraInfo.Exposure.Bright.Cur = exposureRecJson["get_exposure"]["compensation"].ToObject<int>();
			    m_cameraInfo.Exposure.Time.Cur = exposureRecJson["get_exposure"]["shuttertime"].ToObject<int>();
			    m_cameraInfo.Exposure.Gain.Cur = exposureRecJson["get_exposure"]["a_gain"].ToObject<int>();
			} catch(Exception e) {
			    LOG("json throw an error:" + e.Message);
			}
        }

        //! Get white balance info from cached class
        public override void GetWbInfo()
        {
            // A null reply leaves the white balance cache unchanged.
            JObject wbRecJson = GetWbInfoJson();
            if (wbRecJson == null)
            {
                return;
            }

			try
			{
                LOG("wbInfoJson: " + wbRecJson.ToString());
			    m_cameraInfo.WhiteBalance.Mode = (WbMode)wbRecJson["get_white_balance"]["awb"].ToObject<int>();
			    m_cameraInfo.WhiteBalance.Red.Cur = wbRecJson["get_white_balance"]["r"].ToObject<int>();
			    // Green is read from gb only; gr in the reply is not used here.
			    m_cameraInfo.WhiteBalance.Green.Cur = wbRecJson["get_white_balance"]["gb"].ToObject<int>();
			    m_cameraInfo.WhiteBalance.Blue.Cur = wbRecJson["get_white_balance"]["b"].ToObject<int>();
			    // color_temperature is optional; when absent, Temperature.Cur keeps its earlier
			    // value.
			    if (wbRecJson["get_white_balance"] != null && wbRecJson["get_white_balance"]["color_temperature"] != null)
			    {
			        m_cameraInfo.WhiteBalance.Temperature.Cur = wbRecJson["get_white_balance"]["color_temperature"].ToObject<int>();
			    }

			} catch(Exception e) {
			    LOG("json throw an error:" + e.Message);
			}
        }

        //! Get Focus Info from cached class.
        internal override void GetFocusInfo()
        {
            // A null reply leaves Focus.Mode, Value.Cur and Speed.Cur unchanged.
            JObject focusRecJson = GetFocusInfoJson();
            if (focusRecJson == null)
            {
                return;
            }

			try
			{
			    LOG("focusJson: " + focusRecJson.ToString());
			    // focus_mode is cast straight to FocusMode, while SetFocus sends it through
			    // ConvertNetFocusMode.
			    m_cameraInfo.Focus.Mode = (FocusMode)focusRecJson["get_focus"]["focus_mode"].ToObject<int>();
			    m_cameraInfo.Focus.Value.Cur = focusRecJson["get_focus"]["focus_value"].ToObject<int>();
			    m_cameraInfo.Focus.Speed.Cur = focusRecJson["get_focus"]["focus_speed"].ToObject<int>();
			} catch(Exception e) {
			    LOG("json throw an error:" + e.Message);
			}
        }

        //! Get Roi zone info from cached class.
        public override void GetFocusRegionInfo()
        {
            // Reads the legacy region; its roi_mode decides which ranges GetMotorAbility later
            // loads.
            JObject focusRegionJson = GetFocusRegionInfoJson();
            if (focusRegionJson == null)
            {
                return;
            }
			
			try
			{
			    LOG("focusRegionJson: " + focusRegionJson.ToString());
			    m_cameraInfo.Focus.Region.Enable = (bool)focusRegionJson["get_roi"]["roi"];
			    // Mode is read before X and Y, so a missing roi_x still leaves the new mode
			    // cached.
			    m_cameraInfo.Focus.Region.Mode = (int)focusRegionJson["get_roi"]["roi_mode"];
			    m_cameraInfo.Focus.Region.X.Cur = focusRegionJson["get_roi"]["roi_x"].ToObject<int>();
			    m_cameraInfo.Focus.Region.Y.Cur = focusRegionJson["get_roi"]["roi_y"].ToObject<int>();
			} catch(Exception e) {
			    LOG("json throw an error:" + e.Message);
			}
        }

        //! Get zoom info from cached class.
        public override void GetZoomInfo()
        {
            // GetNetCameraAllInfo does not call this, so Zoom.Cur, Dzoom.Cur and ZoomSpeed.Cur
            // change only through SetZoom or a direct call here.
            JObject zoomJson = GetZoomInfoJson();
            if (zoomJson == null)
            {
                return;
            }
			
			try
			{
			    LOG("zoomJson: " + zoomJson.ToString());
			    // Direct casts throw on a missing key; earlier assignments stay in place.
			    m_cameraInfo.Zoom.Cur = (int)zoomJson["get_zoom"]["ezoom_value"];
			    m_cameraInfo.Dzoom.Cur = (int)zoomJson["get_zoom"]["dzoom_value"];
			    m_cameraInfo.ZoomSpeed.Cur = (int)zoomJson["get_zoom"]["ezoom_speed"];
			} catch(Exception e) {
			    LOG("json throw an error:" + e.Message);
			}
        }

        //! Get led info from cached class.
        public override bool GetLedInfo()
        {
            // Returns false both for a failed request and for a reply that cannot be parsed.
            JObject ledRecJson = GetLedInfoJson();
            if (ledRecJson == null)
            {
                return false;
            }
            
			try
			{
			    LOG("ledJson: " + ledRecJson.ToString());

			    // The cast throws when get_led or led_info is missing or not an array, which is
			    // caught and reported as false.
			    JArray ledArray = (JArray)ledRecJson["get_led"]["led_info"];
			    int count = ledArray.Count;
			    // The list is replaced before parsing, so an exception part way through leaves
			    // only the parts parsed so far; an empty led_info array leaves an empty list and
			    // returns true.
			    m_cameraInfo.Led.LedPartVec = new List<LedPartInfo>();
			    for (int i = 0; i < count; i++)
			    {
			        int index = (int)ledArray[i]["index"];
			        int enableInt = (int)ledArray[i]["enable"];
			        // Only the integer 1 counts as enabled; 0, 2 or any other value gives false.
			        bool enable = enableInt == 1;
			        int level = (int)ledArray[i]["level"];
			        LedPartInfo part = new LedPartInfo(index, enable, level);
			        m_cameraInfo.Led.LedPartVec.Add(part);
			    }
			} catch(Exception e) {
			    LOG("json throw an error:" + e.Message);
			    return false;
			}
            return true;
        }
        //! Get Ipv4 Info from cached class.
        public override void GetIpv4Info()
        {
            // A null reply returns before logging.
            JObject infoRecJson = GetIpv4InfoJson();
            if (infoRecJson == null)
            {
                return;
            }
            try
            {
                JToken recvIpJson = infoRecJson["get_ipv4"];
                // No null checks here: a missing get_ipv4 block or key throws, caught below, and
                // the fields before it keep their new values.
                m_cameraInfo.ipInfo.Dhcp = recvIpJson["dhcp"].ToObject<bool>();
                m_cameraInfo.ipInfo.Ip = recvIpJson["ip"].ToString();
                m_cameraInfo.ipInfo.Gateway = recvIpJson["gateway"].ToString();
                m_cameraInfo.ipInfo.Netmask = recvIpJson["netmask"].ToString();
                m_cameraInfo.ipInfo.Dns1 = recvIpJson["dns1"].ToString();
                m_cameraInfo.ipInfo.Dns2 = recvIpJson["dns2"].ToString();
            }
            catch (Exception e)
            {
                Console.WriteLine("GetIpv4Info failed, JSON threw an error: " + e.Message);
            }
            // Logged after a caught exception as well, but not after a null reply.
            LOG("getIpv4Info: " + infoRecJson.ToString());
        }

        //! Query and get stream ability from NetCameraDevice
        public override JObject GetStreamAbility()
        {
            // The reply is returned to the caller and logged, but nothing from it is stored in
            // m_cameraInfo.
            JObject streamRecJson = GetStreamAbilityJson();
            if(streamRecJson == null)
            {
                return null;
            }
			
            LOG("streamAbilityJson: " + streamRecJson.ToString());
            return streamRecJson;
        }

        //! Query and get pic ability from NetCameraDevice
        public void GetPicAbility()
        {
            // The reply is fetched and then dropped; a successful call leaves no trace in the
            // cache.
            JObject picRecJson = GetPicAbilityJson();
            if(picRecJson == null)
            {
                return;
            }
        }

        //! Query and get image ability from NetCameraDevice
        public void GetImageAbility()
        {
            try{
				JObject imgRecJson = GetImageAbilityJson();
				if(imgRecJson == null){
					return;
				}
				
                // The first reply serves only as the null check; the fields are read from a second
                // get_image_ability request. If that second request fails, GetRequest returns null
                // and the indexing throws, which the catch below logs.
                imgRecJson = GetImageAbilityJson()["get_image_ability"].ToObject<JObject>();

                // Each range is read as min, max and def; a missing key stops the assignments
                // there, leaving later ranges at their previous values.
                m_cameraInfo.Exposure.Bright.Min = imgRecJson["compensation"]["min"].ToObject<int>();
                m_cameraInfo.Exposure.Bright.Max = imgRecJson["compensation"]["max"].ToObject<int>();
                m_cameraInfo.Exposure.Bright.Def = imgRecJson["compensation"]["def"].ToObject<int>();
                m_cameraInfo.Exposure.Gain.Min = imgRecJson["a_gain"]["min"].ToObject<int>();
                m_cameraInfo.Exposure.Gain.Max = imgRecJson["a_gain"]["max"].ToObject<int>();
                m_cameraInfo.Exposure.Gain.Def = imgRecJson["a_gain"]["def"].ToObject<int>();
                m_cameraInfo.Exposure.Time.Min = imgRecJson["shuttertime"]["min"].ToObject<int>();
                m_cameraInfo.Exposure.Time.Max = imgRecJson["shuttertime"]["max"].ToObject<int>();
                m_cameraInfo.Exposure.Time.Def = imgRecJson["shuttertime"]["def"].ToObject<int>();
                m_cameraInfo.Contrast.Min = imgRecJson["contrast"]["min"].ToObject<int>();
                m_cameraInfo.Contrast.Max = imgRecJson["contrast"]["max"].ToObject<int>();
                m_cameraInfo.Contrast.Def = imgRecJson["contrast"]["def"].ToObject<int>();
                m_cameraInfo.Saturation.Min = imgRecJson["saturation"]["min"].ToObject<int>();
                m_cameraInfo.Saturation.Max = imgRecJson["saturation"]["max"].ToObject<int>();
                m_cameraInfo.Saturation.Def = imgRecJson["saturation"]["def"].ToObject<int>();
                m_cameraInfo.Hue.Min = imgRecJson["hue"]["min"].ToObject<int>();
                m_cameraInfo.Hue.Max = imgRecJson["hue"]["max"].ToObject<int>();
                m_cameraInfo.Hue.Def = imgRecJson["hue"]["def"].ToObject<int>();
                m_cameraInfo.Sharpness.Min = imgRecJson["sharpness"]["min"].ToObject<int>();
                m_cameraInfo.Sharpness.Max = imgRecJson["sharpness"]["max"].ToObject<int>();
                m_cameraInfo.Sharpness.Def = imgRecJson["sharpness"]["def"].ToObject<int>();
                m_cameraInfo.Gamma.Value.Min = imgRecJson["gamma"]["min"].ToObject<int>();
                m_cameraInfo.Gamma.Value.Max = imgRecJson["gamma"]["max"].ToObject<int>();
                m_cameraInfo.Gamma.Value.Def = imgRecJson["gamma"]["def"].ToObject<int>();

                m_cameraInfo.WhiteBalance.Red.Min = imgRecJson["r"]["min"].ToObject<int>();
                m_cameraInfo.WhiteBalance.Red.Max = imgRecJson["r"]["max"].ToObject<int>();
                m_cameraInfo.WhiteBalance.Red.Def = imgRecJson["r"]["def"].ToObject<int>();
                // The green range comes from gr, while GetWbInfo reads the current green from gb.
                m_cameraInfo.WhiteBalance.Green.Min = imgRecJson["gr"]["min"].ToObject<int>();
                m_cameraInfo.WhiteBalance.Green.Max = imgRecJson["gr"]["max"].ToObject<int>();
                m_cameraInfo.WhiteBalance.Green.Def = imgRecJson["gr"]["def"].ToObject<int>();
                m_cameraInfo.WhiteBalance.Blue.Min = imgRecJson["b"]["min"].ToObject<int>();
                m_cameraInfo.WhiteBalance.Blue.Max = imgRecJson["b"]["max"].ToObject<int>();
                m_cameraInfo.WhiteBalance.Blue.Def = imgRecJson["b"]["def"].ToObject<int>();

                m_cameraInfo.Drc.Min = imgRecJson["drc"]["min"].ToObject<int>();
                m_cameraInfo.Drc.Max = imgRecJson["drc"]["max"].ToObject<int>();
                m_cameraInfo.Drc.Def = imgRecJson["drc"]["def"].ToObject<int>();

                // contrast_enhance is optional; when absent the ContrastEnhancement range keeps
                // its previous values.
                if (imgRecJson.ContainsKey("contrast_enhance"))
                {
                    JToken contrastEnhanceJson = imgRecJson["contrast_enhance"];
                    m_cameraInfo.ContrastEnhancement.Min = (int)contrastEnhanceJson["min"];
                    m_cameraInfo.ContrastEnhancement.Max = (int)contrastEnhanceJson["max"];
                    m_cameraInfo.ContrastEnhancement.Def = (int)contrastEnhanceJson["def"];
                }

                if (imgRecJson.ContainsKey("color_temperature"))
                {
                    JToken colorTemperatureJson = imgRecJson["color_temperature"];

                    if (colorTemperatureJson != null)
                    {
                        // Value<int> returns 0 for a missing min, max or def key instead of
                        // throwing, unlike the casts above.
                        m_cameraInfo.WhiteBalance.Temperature.Min = colorTemperatureJson.Value<int>("min");
                        m_cameraInfo.WhiteBalance.Temperature.Max = colorTemperatureJson.Value<int>("max");
                        m_cameraInfo.WhiteBalance.Temperature.Def = colorTemperatureJson.Value<int>("def");
                    }
                }

                // Logged only after all required ranges parsed, so a failed read leaves only the
                // error message in the log.
                LOG("imageAbilityJson: " + imgRecJson.ToString());
            } catch(Exception e) {
                LOG("json throw an error:" + e.Message);
            }
        }

        //! Query and get motor ability from NetCameraDevice
        public void GetMotorAbility()
        {
            try{
				JObject motorRecJson = GetMotorAbilityJson();
				if(motorRecJson == null){
					return;
				}
				// As in GetImageAbility, the first reply is only the null check and the fields
				// come from a second request.
				motorRecJson = GetMotorAbilityJson()["get_motor_ability"].ToObject<JObject>();

                m_cameraInfo.Focus.Value.Min = motorRecJson["focus_value"]["min"].ToObject<int>();
                m_cameraInfo.Focus.Value.Max = motorRecJson["focus_value"]["max"].ToObject<int>();
                m_cameraInfo.Focus.Value.Def = motorRecJson["focus_value"]["def"].ToObject<int>();
                m_cameraInfo.Focus.Speed.Min = motorRecJson["focus_speed"]["min"].ToObject<int>();
                m_cameraInfo.Focus.Speed.Max = motorRecJson["focus_speed"]["max"].ToObject<int>();
                m_cameraInfo.Focus.Speed.Def = motorRecJson["focus_speed"]["def"].ToObject<int>();

                // Mode 0 selects the roi_small_* ranges and any other mode the roi_large_* ranges;
                // the mode comes from the last GetFocusRegionInfo or SetFocusRegion.
                if(m_cameraInfo.Focus.Region.Mode == 0) {
                    m_cameraInfo.Focus.Region.X.Min = motorRecJson["roi_small_x"]["min"].ToObject<int>();
                    m_cameraInfo.Focus.Region.X.Max = motorRecJson["roi_small_x"]["max"].ToObject<int>();
                    m_cameraInfo.Focus.Region.X.Def = motorRecJson["roi_small_x"]["def"].ToObject<int>();
                    m_cameraInfo.Focus.Region.Y.Min = motorRecJson["roi_small_y"]["min"].ToObject<int>();
                    m_cameraInfo.Focus.Region.Y.Max = motorRecJson["roi_small_y"]["max"].ToObject<int>();
                    m_cameraInfo.Focus.Region.Y.Def = motorRecJson["roi_small_y"]["def"].ToObject<int>();
                } else {
                    m_cameraInfo.Focus.Region.X.Min = motorRecJson["roi_large_x"]["min"].ToObject<int>();
                    m_cameraInfo.Focus.Region.X.Max = motorRecJson["roi_large_x"]["max"].ToObject<int>();
                    m_cameraInfo.Focus.Region.X.Def = motorRecJson["roi_large_x"]["def"].ToObject<int>();
                    m_cameraInfo.Focus.Region.Y.Min = motorRecJson["roi_large_y"]["min"].ToObject<int>();
                    m_cameraInfo.Focus.Region.Y.Max = motorRecJson["roi_large_y"]["max"].ToObject<int>();
                    m_cameraInfo.Focus.Region.Y.Def = motorRecJson["roi_large_y"]["def"].ToObject<int>();
                }

                // These maxima are what SetZoom clamps against.
                m_cameraInfo.Zoom.Min = motorRecJson["ezoom_value"]["min"].ToObject<int>();
                m_cameraInfo.Zoom.Max = motorRecJson["ezoom_value"]["max"].ToObject<int>();
                m_cameraInfo.Zoom.Def = motorRecJson["ezoom_value"]["def"].ToObject<int>();
                
                m_cameraInfo.Dzoom.Min = motorRecJson["dzoom_value"]["min"].ToObject<int>();
                m_cameraInfo.Dzoom.Max = motorRecJson["dzoom_value"]["max"].ToObject<int>();
                m_cameraInfo.Dzoom.Def = motorRecJson["dzoom_value"]["def"].ToObject<int>();
                
                m_cameraInfo.ZoomSpeed.Min = motorRecJson["ezoom_speed"]["min"].ToObject<int>();
                m_cameraInfo.ZoomSpeed.Max = motorRecJson["ezoom_speed"]["max"].ToObject<int>();
                m_cameraInfo.ZoomSpeed.Def = motorRecJson["ezoom_speed"]["def"].ToObject<int>();

                LOG("motorAbilityJson: " + motorRecJson.ToString());
            } catch(Exception e) {
                LOG("json throw an error:" + e.Message);
            }
        }

        //! Query and get led ability from NetCameraDevice
        public void GetLedAbility()
        {
            try{
				JObject ledRecJson = GetLedAbilityJson();
				if(ledRecJson == null){
					return;
				}
				
				// The fields come from a second get_led_ability request, as in the other ability
				// readers.
				ledRecJson = GetLedAbilityJson()["get_led_ability"].ToObject<JObject>();
                // PartNumber is stored but not compared with the number of entries GetLedInfo
                // loads into LedPartVec.
                m_cameraInfo.Led.PartNumber = ledRecJson["part_number"].ToObject<int>();
                m_cameraInfo.Led.LevelRange.Min = ledRecJson["level"]["min"].ToObject<int>();
                m_cameraInfo.Led.LevelRange.Max = ledRecJson["level"]["max"].ToObject<int>();
                m_cameraInfo.Led.LevelRange.Def = ledRecJson["level"]["def"].ToObject<int>();
            } catch(Exception e) {
                LOG("json throw an error:" + e.Message);
            }
        }

        //! Query and get product ability from NetCameraDevice
        public void GetProductAbility()
        {
            // The reply is only logged; nothing from it is stored in m_cameraInfo.
            JObject productRecJson = GetProductAbilityJson();
            if(productRecJson == null)
            {
                return;
            }
			
            LOG("productAbilityJson: " + productRecJson.ToString());
        }

        //! Query and get scene mode information from NetCameraDevice
        public override void GetSceneInfo()
        {
            // There is no null check: a null reply makes the indexing inside the try throw, so the
            // catch prints a message and SceneMode keeps its value.
            JObject sceneModeJson = GetSceneInfoJson();

            try{
                m_cameraInfo.SceneMode = (int)sceneModeJson["get_scene_mode"]["mode"];
            } catch(Exception e) {
                Console.WriteLine("GetDefogStatus threw an error: " + e.Message);
            }

            return;
        }

        public override void getTofDistanceInfo()
        {
            // A null reply leaves TofModule.Cur unchanged.
            JObject distanceJson = GetTofDistanceInfoJson();
            if (distanceJson == null)
            {
                return;
            }
            try
            {
                // A missing block or distance key sets the distance to 0 rather than keeping the
                // old value.
                m_cameraInfo.TofModule.Cur = distanceJson["get_tof_distance"]?["distance"]?.ToObject<int>() ?? 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("GetTofDistanceInfo throw an error: " + e.Message);
            }
        }

        // ========== Focus State API ==========

        public override bool GetFocusState(out bool focusing)
        {
            // The out value is set first so every return path leaves it defined; false is returned
            // on failure, so callers must check the result before trusting it.
            focusing = false;
            var requestJson = new JObject
            {
                { "cmd", "get_focus_state" },
                { "get_focus_state", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_idx },
                    }
                }
            };

            JObject recvJson = GetRequest(requestJson);
            if (recvJson == null)
                return false;

            try
            {
                // A missing key or a value that cannot be cast to bool throws, giving false with
                // focusing still false.
                focusing = (bool)recvJson["get_focus_state"]["focusing"];
                return true;
            }
            catch (Exception e)
            {
                LOG("GetFocusState throw an error:" + e.Message);
                return false;
            }
        }

        // ========== Focus Interface Methods ==========

        public override bool SetFocusRelative(int relative)
        {
            // The relative step is sent as given; this method does not update Focus.Value.Cur, so
            // the cache can drift from the camera's actual position.
            var requestJson = new JObject
            {
                { "cmd", "set_focus_relative" },
                { "set_focus_relative", new JObject
                    {
                        { "chnn", m_chnn },
                        { "relative", relative },
                    }
                }
            };

            return SetRequest(requestJson);
        }

        public override bool FocusAdd()
        {
            // One step forward; the size of a step is up to the camera.
            return SetFocusRelative(1);
        }

        public override bool FocusSub()
        {
            // One step back, the counterpart of FocusAdd.
            return SetFocusRelative(-1);
        }

        // ========== Additional Image Info Methods ==========

        //! Get gamma info from camera - parses points array
        private void GetGammaInfo()
        {
            // Reads mode and curve points back into m_cameraInfo.Gamma; the value part of gamma
            // comes from GetImageValueInfo instead.
            var requestJson = new JObject
            {
                { "cmd", "get_gamma" },
                { "get_gamma", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_idx },
                    }
                }
            };

            JObject recvJson = GetRequest(requestJson);
            if (recvJson == null)
                return;

            try
            {
                // The mode integer is cast to GammaMode without checking it against the enum's
                // named values.
                m_cameraInfo.Gamma.Mode = (GammaMode)(int)recvJson["get_gamma"]["mode"];

                // When the reply has no points array, the cached point list is left as it was
                // rather than cleared.
                if (recvJson["get_gamma"]["points"] != null)
                {
                    JArray pointsArray = (JArray)recvJson["get_gamma"]["points"];
                    // A fresh list replaces the old one, so a failure part way through leaves only
                    // the points read so far.
                    m_cameraInfo.Gamma.Points = new List<PointF>();

                    foreach (var pt in pointsArray)
                    {
                        m_cameraInfo.Gamma.Points.Add(new PointF 
                        { 
                            X = (double)pt["x"], 
                            Y = (double)pt["y"] 
                        });
                    }
                }
            }
            catch (Exception e)
            {
                LOG("GetGammaInfo failed, JSON threw an error: " + e.Message);
            }
        }

        //! Get exposure region info from camera
        private void GetExposureRegionInfo()
        {
            // Fills Exposure.Region; a missing key throws and the fields assigned before it keep
            // their new values.
            var requestJson = new JObject
            {
                { "cmd", "get_exposure_region" },
                { "get_exposure_region", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_idx },
                    }
                }
            };

            JObject recvJson = GetRequest(requestJson);
            if (recvJson == null)
                return;

            try
            {
                m_cameraInfo.Exposure.Region.Enable = (bool)recvJson["get_exposure_region"]["enable"];
                m_cameraInfo.Exposure.Region.X = (int)recvJson["get_exposure_region"]["x"];
                m_cameraInfo.Exposure.Region.Y = (int)recvJson["get_exposure_region"]["y"];
                m_cameraInfo.Exposure.Region.Width = (int)recvJson["get_exposure_region"]["width"];
                m_cameraInfo.Exposure.Region.Height = (int)recvJson["get_exposure_region"]["height"];
            }
            catch (Exception e)
            {
                LOG("GetExposureRegionInfo failed, JSON threw an error: " + e.Message);
            }
        }

        //! Get white balance region info from camera
        private void GetWhiteBalanceRegionInfo()
        {
            // Same shape as GetExposureRegionInfo, filling WhiteBalance.Region instead.
            var requestJson = new JObject
            {
                { "cmd", "get_white_balance_region" },
                { "get_white_balance_region", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_idx },
                    }
                }
            };

            JObject recvJson = GetRequest(requestJson);
            if (recvJson == null)
                return;

            try
            {
                m_cameraInfo.WhiteBalance.Region.Enable = (bool)recvJson["get_white_balance_region"]["enable"];
                m_cameraInfo.WhiteBalance.Region.X = (int)recvJson["get_white_balance_region"]["x"];
                m_cameraInfo.WhiteBalance.Region.Y = (int)recvJson["get_white_balance_region"]["y"];
                m_cameraInfo.WhiteBalance.Region.Width = (int)recvJson["get_white_balance_region"]["width"];
                m_cameraInfo.WhiteBalance.Region.Height = (int)recvJson["get_white_balance_region"]["height"];
            }
            catch (Exception e)
            {
                LOG("GetWhiteBalanceRegionInfo failed, JSON threw an error: " + e.Message);
            }
        }

        // ========== Private JSON Fetch Methods ==========

        //! Query and get image value info JSON
        private JObject GetImageValueInfoJson()
        {
            // Each fetch method below builds a get_* command whose body key equals the cmd name,
            // as GetRequest expects when reading the reply code.
            JObject requestJson = new JObject
            {
                { "cmd", "get_image_value" },
                { "get_image_value", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_idx },
                    }
                }
            };

            return GetRequest(requestJson);
        }

        //! Query and get image bool info JSON
        private JObject GetImageBoolInfoJson()
        {
            JObject requestJson = new JObject
            {
                { "cmd", "get_image_bool" },
                { "get_image_bool", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_idx },
                    }
                }
            };

            return GetRequest(requestJson);
        }

        //! Query and get exposure info JSON
        public override JObject GetExposureInfoJson()
        {
            // This request sends only the channel, without the idx that most other queries
            // include.
            JObject requestJson = new JObject
            {
                { "cmd", "get_exposure" },
                { "get_exposure", new JObject
                    {
                        { "chnn", m_chnn }
                    }
                }
            };

            return GetRequest(requestJson);
        }

        //! Query and get white balance info JSON
        public override JObject GetWbInfoJson()
        {
            // Also channel only, like GetExposureInfoJson.
            JObject requestJson = new JObject
            {
                { "cmd", "get_white_balance" },
                { "get_white_balance", new JObject
                    {
                        { "chnn", m_chnn },
                    }
                }
            };

            return GetRequest(requestJson);
        }

        //! Query and get focus info JSON
        private JObject GetFocusInfoJson()
        {
            JObject requestJson = new JObject
            {
                { "cmd", "get_focus" },
                { "get_focus", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_idx },
                    }
                }
            };

            return GetRequest(requestJson);
        }

        //! Query and get focus ROI info json from NetCameraDevice
        private JObject GetFocusRegionInfoJson()
        {
            JObject requestJson = new JObject
            {
                { "cmd", "get_roi" },
                { "get_roi", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_idx },
                    }
                }
            };

            return GetRequest(requestJson);
        }

        //! Query and get zoom info request json from NetCameraDevice
        private JObject GetZoomInfoJson()
        {
            JObject requestJson = new JObject
            {
                { "cmd", "get_zoom" },
                { "get_zoom", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_idx },
                    }
                }
            };

            return GetRequest(requestJson);
        }

        //! Query and get led info request json from NetCameraDevice
        private JObject GetLedInfoJson()
        {
            JObject requestJson = new JObject
            {
                { "cmd", "get_led" },
                { "get_led", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_idx },
                    }
                }
            };

            return GetRequest(requestJson);
        }

        //! Query and get product ability request json from NetCameraDevice
        private JObject GetProductAbilityJson()
        {
            JObject requestJson = new JObject
            {
                { "cmd", "get_product_ability" },
                { "get_product_ability", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_idx },
                    }
                }
            };

            return GetRequest(requestJson);
        }

        //! Query and get ip setting info request json from NetCameraDevice
        public override JObject GetIpv4InfoJson()
        {
            // No body object is sent; the reply is expected under get_ipv4.
            JObject requestJson = new JObject
            {
                { "cmd", "get_ipv4" }
            };

            return GetRequest(requestJson);
        }

        //! Query and get stream ability info request json from NetCameraDevice
        private JObject GetStreamAbilityJson()
        {
            JObject requestJson = new JObject
            {
                { "cmd", "get_stream_ability" },
                { "get_stream_ability", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_idx },
                    }
                }
            };

            return GetRequest(requestJson);
        }

        //! Query and get pic ability info request json from NetCameraDevice
        private JObject GetPicAbilityJson()
        {
            JObject requestJson = new JObject
            {
                { "cmd", "get_pic_ability" },
                { "get_pic_ability", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_idx },
                    }
                }
            };

            return GetRequest(requestJson);
        }

        //! Query and get imaging ability info request json from NetCameraDevice
        private JObject GetImageAbilityJson()
        {
            // GetImageAbility sends this request twice per call.
            JObject requestJson = new JObject
            {
                { "cmd", "get_image_ability" },
                { "get_image_ability", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_idx },
                    }
                }
            };

            return GetRequest(requestJson);
        }

        //! Query and get motor ability info request json from NetCameraDevice
        private JObject GetMotorAbilityJson()
        {
            JObject requestJson = new JObject
            {
                { "cmd", "get_motor_ability" },
                { "get_motor_ability", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_idx },
                    }
                }
            };

            return GetRequest(requestJson);
        }

        //! Query and get led ability info request json from NetCameraDevice
        private JObject GetLedAbilityJson()
        {
            JObject requestJson = new JObject
            {
                { "cmd", "get_led_ability" },
                { "get_led_ability", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_idx },
                    }
                }
            };

            return GetRequest(requestJson);
        }
    
        //! Query and get scene info request json from NetCameraDevice
        public JObject GetSceneInfoJson()
        {
            // Built with indexer syntax rather than collection initializers; the JSON sent has the
            // same shape as the other queries.
            var requestJson = new JObject
            {
                ["cmd"] = "get_scene_mode", 
                ["get_scene_mode"] = new JObject
                {
                    ["chnn"] = m_chnn, 
                    ["idx"] = m_idx
                }
            };

            return GetRequest(requestJson);
        }

        private JObject GetTofDistanceInfoJson()
        {
            JObject requestJson = new JObject
            {
                { "cmd", "get_tof_distance" },
                { "get_tof_distance", new JObject
                    {
                        { "chnn", m_chnn },
                        { "idx", m_idx },
                    }
                }
            };

            return GetRequest(requestJson);
        }

        //! Collect class-cached image value to structure
        private ImageValueSettings CollectImageValueSettings()
        {
            // Snapshot of the cached image values; the value setters change one field in the cache
            // first and then send this whole snapshot.
            return new ImageValueSettings
            {
                Contrast = m_cameraInfo.Contrast.Cur,
                Saturation = m_cameraInfo.Saturation.Cur,
                Hue = m_cameraInfo.Hue.Cur,
                Sharpness = m_cameraInfo.Sharpness.Cur,
                Gamma = m_cameraInfo.Gamma.Value.Cur,
                Drc = m_cameraInfo.Drc.Cur,
                ContrastEnhancement = m_cameraInfo.ContrastEnhancement.Cur
            };
        }

        //! Collect class-cached image bool to structure
        private ImageBoolSettings CollectImageBoolSettings()
        {
            // PowerlineFrequency is copied into Flick, which SetImageBool sends under the "flick"
            // key.
            return new ImageBoolSettings
            {
                Flip = m_cameraInfo.Flip,
                Mirror = m_cameraInfo.Mirror,
                Cac = m_cameraInfo.Cac,
                Flick = m_cameraInfo.PowerlineFrequency,
                Monochrome = m_cameraInfo.Monochrome,
                SharpnessEnhancement = m_cameraInfo.SharpnessEnhancement
            };
        }

        //! Set json to remote camera
        public bool SetRequest(JObject requestJson)
        {
            string str = requestJson.ToString(Newtonsoft.Json.Formatting.None);

            // Unlike GetRequest, the native return value is kept and must be 0 for success.
            int ret = LorraRia.l_sdk_request(m_id, str, out IntPtr result);
            if (result == IntPtr.Zero)
            {
                // A null result pointer is a failure even when the return value is 0.
                LOG("Set request failed");
                return false;
            }

            string resultStr = Marshal.PtrToStringAnsi(result);
            LorraRia.l_sdk_free(result);

            // As in GetRequest, parse errors and a reply without the block named by cmd throw out
            // of this method rather than returning false.
            JObject resultJson = JObject.Parse(resultStr);
            int errorCode = (int)resultJson[requestJson["cmd"].ToString()]["code"];

            // Both conditions must hold. Example: ret 0 with code 5 gives false, and ret 1 with
            // code 0 also gives false.
            return ret == 0 && errorCode == 0;
        }
    }
}
