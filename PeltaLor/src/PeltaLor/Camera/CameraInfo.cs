/*
 * Turns a JSON camera capability list into CameraInfo objects. ParseAllCameras finds the array,
 * which is either the root itself or the first array-valued property of a root object. It hands
 * each element to Parse and drops any element for which Parse returns null. Parse builds a fresh
 * CameraInfo and runs the section parsers in a fixed order; each reads keys from the same JObject
 * and writes into its own part of the camera, and the first exception abandons only that camera.
 * Resolution strings feed MaxFpsResolutionConfig, which keeps the highest frame rate seen for each
 * resolution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PeltaLor
{
    /// <summary>
    /// CameraInfoParser.Parse replaces every nested object these initializers create; Hue and the
    /// other CommonAttribute fields stay null when a CameraInfo is built any other way.
    /// </summary>
    public class CameraInfo
    {
        public string Model;
        public string ModelSuffix;
        public StreamFormat[] StreamFormats;
        public FocusInfo Focus = new FocusInfo();
        public ExposureInfo Exposure = new ExposureInfo(); 
        public WhiteBalanceInfo WhiteBalance = new WhiteBalanceInfo();
        public LedInfo Led = new LedInfo();
        public IpInfo ipInfo = new IpInfo();
        public bool Defog = false;
        public bool PowerlineFrequency = false;
        public bool Monochrome = false;
        public bool Flip = false;
        public bool Mirror = false;
        public bool Cac = false;
        // # 相机画质提升
        public CommonAttribute Hue;
        public CommonAttribute Saturation;
        public CommonAttribute Contrast;
        public CommonAttribute Sharpness;
        public bool SharpnessEnhancement = false;
        public GammaInfo Gamma = new GammaInfo();
        // HDR 动态范围校正 数值
        public CommonAttribute Drc;
        public int SceneMode = 0;

        public CommonAttribute ZoomSpeed;
        public CommonAttribute Zoom;
        public CommonAttribute Dzoom;

        public CommonAttribute ContrastEnhancement;
        public CommonAttribute TofModule;

        /// <summary>
        /// Only the parser writes here; each resolution maps to the highest frame rate found among
        /// the camera's resolution strings.
        /// </summary>
        internal MaxFpsResolutionConfig ResolutionConfig = new MaxFpsResolutionConfig();
    }
    // 分辨率配置类（内部实现）
    internal class MaxFpsResolutionConfig
    {
        // 存储最大帧率映射表
        private readonly Dictionary<CameraResolution, int> _maxFpsMap = new Dictionary<CameraResolution, int>();

        // 添加或更新分辨率对应的最大帧率
        public void AddOrUpdate(CameraResolution resolution, int fps)
        {
            // Keeps the maximum: adding 30 and then 60 stores 60, and a later 25 leaves 60 in
            // place.
            if (_maxFpsMap.TryGetValue(resolution, out int currentMaxFps))
            {
                if (fps > currentMaxFps)
                {
                    _maxFpsMap[resolution] = fps;
                }
            }
            else
            {
                _maxFpsMap[resolution] = fps;
            }
        }

        // 获取指定分辨率的最大帧率
        public int GetMaxFps(CameraResolution resolution)
        {
            // Returns -1 for a resolution the camera never listed; frame rates parsed from digit
            // runs are never negative.
            return _maxFpsMap.TryGetValue(resolution, out int fps) ? fps : -1;
        }

        // 获取所有支持的分辨率列表
        public IEnumerable<CameraResolution> GetAllResolutions() => _maxFpsMap.Keys;
    }
    internal class CameraInfoParser
    {
        // 正则表达式缓存（性能优化）
        private static readonly Regex ModelRegex = new Regex(@"^([A-Za-z]+\d+)([A-Za-z])?.*$");
        /// <summary>
        /// Takes the first three digit runs, separated by non-digits, as fps, width and height; for
        /// example "30fps 1920x1080" gives 30, 1920 and 1080.
        /// </summary>
        private static readonly Regex ResolutionRegex = new Regex(@"(\d+)\D+(\d+)\D+(\d+)");
        /// <summary>
        /// For example "0~100" yields 0 and 100.
        /// </summary>
        private static readonly Regex RangeRegex = new Regex(@"(\d+)~(\d+)");

        // 自定义异常类
        private class JsonParseException : Exception
        {
            /// <summary>
            /// Because this class is private, callers outside the parser can only catch it as
            /// Exception; the underlying error stays in InnerException.
            /// </summary>
            public JsonParseException(string message, Exception inner) : base(message, inner) { }
        }

        // 全量解析所有相机（核心方法）
        public List<CameraInfo> ParseAllCameras(string jsonContent)
        {
            try
            {
                var root = JToken.Parse(jsonContent);

                // 获取 JSON 数组：要么直接是数组，要么是对象中的第一个数组属性
                JArray array = null;

                if (root is JArray jsonArray)
                {
                    array = jsonArray;
                }
                else if (root is JObject obj)
                {
                    // Picks the first property in document order whose value is an array; any
                    // later arrays are ignored.
                    var firstArrayProp = obj.Properties().FirstOrDefault(p => p.Value is JArray);
                    array = firstArrayProp?.Value as JArray;
                    if (array == null)
                        throw new Exception("JSON 不是数组格式，解析失败！");
                }
                else
                {
                    throw new Exception("未知的 JSON 结构");
                }

                Console.WriteLine($"成功解析出 JSON 数组，包含 {array.Count} 个元素");

                // Elements that are not objects reach Parse as null, fail on the first key lookup,
                // and are filtered out like any other failed camera.
                return array
                    .Select(j => Parse(j as JObject))
                    .Where(c => c != null)
                    .ToList();
            }
            catch (Exception ex)
            {
                // Both the structural errors thrown above and JSON syntax errors from JToken.Parse
                // end up wrapped here.
                throw new JsonParseException("解析相机列表失败", ex);
            }
        }


        // 查找指定型号的相机配置（工具方法）
        public static CameraInfo FindCameraByModel(List<CameraInfo> cameras, string model)
        {
            // Matches against the base model, since ParseModelInfo strips the suffix. Returns null
            // when nothing matches, and the first match wins when there are duplicates.
            return cameras.FirstOrDefault(c =>
                string.Equals(c.Model, model, StringComparison.OrdinalIgnoreCase));
        }

        // 解析单个相机配置（带异常处理）
        public CameraInfo Parse(JObject json)
        {
            var camera = new CameraInfo()
            {
                // 初始化所有系统配置
                Focus = new FocusInfo(),
                Exposure = new ExposureInfo(),
                WhiteBalance = new WhiteBalanceInfo(),
                Led = new LedInfo(),
                ipInfo = new IpInfo(),
                Hue = new CommonAttribute(),
                Saturation = new CommonAttribute(),
                Contrast = new CommonAttribute(),
                Sharpness = new CommonAttribute(),
                Gamma = new GammaInfo(),
                Drc = new CommonAttribute(),
                ZoomSpeed = new CommonAttribute(),
                Zoom = new CommonAttribute(),
                Dzoom = new CommonAttribute(),
                ContrastEnhancement = new CommonAttribute(),
                TofModule = new CommonAttribute(),
            };
            // A failure in any step stops the remaining steps. Apart from that, each step writes
            // separate fields.
            try
            {
                // 解析所有模块
                ParseModelInfo(json, camera);
                ParseStreamFormats(json, camera);
                ParseResolutionConfig(json, camera);
                ParseFocusSystem(json, camera);
                ParseExposureSystem(json, camera);
                ParseWhiteBalanceSystem(json, camera);
                ParseLedSystem(json, camera);
                ParseImageProcessingAttributes(json, camera);
                ParseSwitchAttributes(json, camera);

                return camera;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"解析相机配置失败: {ex.Message}");
                // Null marks a skipped camera; ParseAllCameras removes it instead of aborting the
                // whole list.
                return null;
            }
        }

        #region 私有解析方法
        private void ParseModelInfo(JObject json, CameraInfo camera)
        {
            string modelStr = json["camera_model"]?.ToString();
            if (!string.IsNullOrEmpty(modelStr))
            {
                var match = ModelRegex.Match(modelStr);
                // "AB12C-X" gives Model "AB12" and ModelSuffix "C". A string starting with a digit
                // does not match and is kept whole with an empty suffix. A missing key leaves both
                // fields null.
                camera.Model = match.Success ? match.Groups[1].Value.Trim() : modelStr;
                camera.ModelSuffix = match.Success ? match.Groups[2].Value.Trim() : "";
            }
        }

        private void ParseStreamFormats(JObject json, CameraInfo camera)
        {
            var formats = new HashSet<StreamFormat>();
            var resolutions = json["resolutions"];
            // A missing key yields no formats. An entry naming both codecs adds both, and the set
            // removes duplicates.
            foreach (var res in resolutions ?? Enumerable.Empty<JToken>())
            {
                string format = res.ToString();
                if (format.IndexOf("MJPEG", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    formats.Add(StreamFormat.MJPEG);
                }
                if (format.IndexOf("H264", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    formats.Add(StreamFormat.H264);
                }
            }
            camera.StreamFormats = formats.ToArray();
        }

        private void ParseResolutionConfig(JObject json, CameraInfo camera)
        {
            var resolutions = json["resolutions"]?.ToArray();
            if (resolutions == null) return;

            foreach (var resStr in resolutions)
            {
                string resString = resStr.ToString().Trim();
                var match = ResolutionRegex.Match(resString);
                if (!match.Success) continue;

                // int.Parse throws on a digit run too large for int, which makes Parse drop the
                // whole camera.
                int fps = int.Parse(match.Groups[1].Value);
                int width = int.Parse(match.Groups[2].Value);
                int height = int.Parse(match.Groups[3].Value);

                var resolution = new CameraResolution(width, height);
                camera.ResolutionConfig.AddOrUpdate(resolution, fps);
            }
        }

        private void ParseFocusSystem(JObject json, CameraInfo camera)
        {
            // Value<T> on an absent key returns the type's default, so a missing flag reads as
            // false and a missing version as 0.
            camera.Focus.Enable = json.Value<bool>("focus_enable");
            camera.Focus.Value = ParseCommonAttribute(json, "focus_value_range", "focus_default");
            // Cur is set to 1 after parsing, replacing the value read from focus_default, while
            // Def keeps the JSON value.
            camera.Focus.Value.Cur = 1;
            camera.Focus.RegionVersion = json.Value<int>("region_version");
            // Any version other than 1, including the 0 from a missing key, takes the V2 path.
            if (camera.Focus.RegionVersion == 1)
            {
                camera.Focus.Region = ParseFocusRegion(json["focus_region"]);
            }
            else
            {
                camera.Focus.RegionV2 = ParseFocusRegionV2(json["focus_region"]);
            }
        }
        private FocusRegion ParseFocusRegion(JToken token)
        {
            return new FocusRegion
            {
            };
        }

        private FocusRegionV2 ParseFocusRegionV2(JToken token)
        {
            return new FocusRegionV2
            {
            };
        }
        
        private void ParseExposureSystem(JObject json, CameraInfo camera)
        {
            camera.Exposure.Bright = ParseCommonAttribute(json, "brightness", "brightness_default");
            camera.Exposure.Gain = ParseCommonAttribute(json, "gain_range", "gain_default");
            camera.Exposure.Time = ParseCommonAttribute(json, "shutter_range", "shutter_default");
        }

        private void ParseWhiteBalanceSystem(JObject json, CameraInfo camera)
        {
            // All three channels share one range string and one comma list, and the index picks
            // the channel; for example "128,120,200" gives green 120.
            camera.WhiteBalance.Red = ParseRGBAttributes(json, "rgb_range", "rgb_default", 0, 0);
            camera.WhiteBalance.Green = ParseRGBAttributes(json, "rgb_range", "rgb_default", 1, 0);
            camera.WhiteBalance.Blue = ParseRGBAttributes(json, "rgb_range", "rgb_default", 2, 0);
        }

        private void ParseLedSystem(JObject json, CameraInfo camera)
        {
            camera.Led.PartNumber = json.Value<int>("led_parts");
            camera.Led.LevelRange = ParseCommonAttribute(json, "led_level_range", "led_level");
            // A missing config list gives an empty list, and missing fields inside an entry read
            // as 0 or false.
            camera.Led.LedPartVec = json["led_parts_config"]
                ?.Select(part => new LedPartInfo(
                    index: part.Value<int>("index"),
                    enable: part.Value<bool>("enable"),
                    level: part.Value<int>("level")
                )).ToList() ?? new List<LedPartInfo>();
        }

        private void ParseImageProcessingAttributes(JObject json, CameraInfo camera)
        {
            camera.Hue = ParseCommonAttribute(json, "hue_range", "hue_default");
            camera.Saturation = ParseCommonAttribute(json, "saturation_range", "saturation_default");
            camera.Contrast = ParseCommonAttribute(json, "contrast_range", "contrast_default");
            camera.Sharpness = ParseCommonAttribute(json, "sharpness_range", "sharpness_default");
            camera.Gamma.Value = ParseCommonAttribute(json, "gamma_range", "gamma_default");
            camera.Drc = ParseCommonAttribute(json, "drc_range", "drc_default");
            camera.Zoom = ParseCommonAttribute(json, "zoom_range", "zoom_value");
            camera.Dzoom = ParseCommonAttribute(json, "dzoom_range", "dzoom_value");
        }
        /// <summary>
        /// Reads a "min~max" range string and a single integer value; for example "0~100" with a
        /// value of 50 gives Min 0, Max 100, and Cur and Def both 50.
        /// </summary>
        private CommonAttribute ParseCommonAttribute(JObject json, string rangeKey, string valueKey)
        {
            string rangeStr = json[rangeKey]?.ToString();
            // "~" contains no digits, so a missing range key fails the match and leaves min and
            // max at 0.
            var rangeMatch = RangeRegex.Match(rangeStr ?? "~");
            int min = 0, max = 0, cur = 0, def = 0;

            if (rangeMatch.Success)
            {
                int.TryParse(rangeMatch.Groups[1].Value, out min);
                int.TryParse(rangeMatch.Groups[2].Value, out max);
            }

            if (json.TryGetValue(valueKey, out JToken value))
            {
                // Throws if the value cannot convert to int, which makes Parse drop the camera.
                cur = value.Value<int>();
                def = cur;
            }

            return new CommonAttribute
            {
                Min = min,
                Max = max,
                Cur = cur,
                Def = def
            };
        }

        private CommonAttribute ParseRGBAttributes(JObject json, string rangeKey, string valueKey, int channelIndex, int defaultValue)
        {
            string rangeStr = json[rangeKey]?.ToString();
            string valueStr = json[valueKey]?.ToString();

            int min = defaultValue;
            int max = defaultValue;

            if (!string.IsNullOrEmpty(rangeStr))
            {
                var parts = rangeStr.Split('~');
                if (parts.Length == 2)
                {
                    // TryParse writes 0 on failure, so an unparsable bound becomes 0 rather than
                    // defaultValue.
                    int.TryParse(parts[0], out min);
                    int.TryParse(parts[1], out max);
                }
            }

            int cur = defaultValue;
            if (!string.IsNullOrEmpty(valueStr))
            {
                var parts = valueStr.Split(',');
                // Anything other than exactly three comma-separated values leaves cur at
                // defaultValue.
                if (parts.Length == 3)
                {
                    int.TryParse(parts[channelIndex].Trim(), out cur);
                }
            }

            return new CommonAttribute
            {
                Min = min,
                Max = max,
                Cur = cur,
                Def = cur
            };
        }

        private void ParseSwitchAttributes(JObject json, CameraInfo camera)
        {
            camera.Defog = json.Value<bool>("defog");
            camera.PowerlineFrequency = json.Value<bool>("hz_50_60");
            camera.Monochrome = json.Value<bool>("black_white");
            // Flip and Mirror are both read from the single flip_mirror key, so they always hold
            // the same value.
            camera.Flip = json.Value<bool>("flip_mirror");
            camera.Mirror = json.Value<bool>("flip_mirror");
            camera.Cac = json.Value<bool>("chromatic_aberration");
        }
        #endregion
    }

}
