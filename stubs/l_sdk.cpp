/* Stand-in for the vendor's l_sdk.dll (network camera SDK), so that PeltaLor runs where neither the
 * SDK nor a camera is at hand. It is not the SDK and sends no traffic: it acts as three virtual
 * cameras on loopback addresses, each keeping its state as named JSON objects that the requests
 * read and set, and it computes a moving BGRA test pattern for each decoded frame. */
#include <cstdint>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <map>
#include <nlohmann/json.hpp>
#include <string>
#include <vector>

using json = nlohmann::json;

namespace {

struct Camera {
    std::string ip;
    int port;
    json discover, state;
    bool streaming;
    int64_t frames;
};

struct Record {
    FILE *file;
    int width, height;
};

// state of the older firmware (get_image, set_img_awb...)
const char *kOlderState = R"({
  "image": {"bright": 50, "contrast": 50, "saturation": 50, "hue": 50, "sharpness": 50,
            "focus_mode": 0, "focus_value": 500, "ezoom_value": 0},
  "default_image": {"bright": 128, "contrast": 128, "saturation": 128, "hue": 128, "sharpness": 128, "focus_value": 500,
    "range": {"bright": {"min": 0, "max": 255}, "contrast": {"min": 0, "max": 255}, "saturation": {"min": 0, "max": 255},
              "hue": {"min": 0, "max": 255}, "sharpness": {"min": 0, "max": 255}, "focus_value": {"min": 0, "max": 1000}}},
  "img_meexposure": {"expo_type": 0, "shuttertime": 10000, "a_gain": 0},
  "default_img_meexposure": {"a_gain": 0, "shuttertime": 10000,
    "range": {"a_gain": {"min": 0, "max": 200}, "shuttertime": {"min": 100, "max": 40000}}},
  "img_awb": {"awb": "auto", "r": 128, "gr": 128, "gb": 128, "b": 128},
  "default_img_awb": {"r": 120, "gr": 128, "b": 136,
    "range": {"r": {"min": 0, "max": 255}, "gr": {"min": 0, "max": 255}, "b": {"min": 0, "max": 255}}},
  "img_mirror_flip": {"mirror": false, "flip": false},
  "img_flick_hz": {"flick": false},
  "img_hdr_gamma": {"level": 50},
  "default_img_hdr_gamma": {"level": 50, "range": {"level": {"min": 0, "max": 100}}},
  "img_drc": {"drc": 0},
  "default_img_drc": {"drc": 0, "range": {"drc": {"min": 0, "max": 100}}},
  "img_cac": {"cac": false},
  "img_mode": {"mode": 0},
  "img_roi": {"roi": false, "roi_x": 50, "roi_y": 50, "roi_mode": 0},
  "default_img_roi": {"roi_x": 50, "roi_y": 50, "range": {"roi_x": {"min": 0, "max": 100}, "roi_y": {"min": 0, "max": 100}}},
  "motor_demist": {"demist": false},
  "support": {"focus": true, "zoom": true, "wireless": false},
  "system": {"wifi": false}
})";

// state of the newer firmware (get_/set_ pairs)
const char *kNewerState = R"({
  "image_value": {"contrast": 50, "saturation": 50, "hue": 50, "sharpness": 50, "gamma": 50, "drc": 0},
  "image_bool": {"flip": false, "mirror": false, "cac": false, "flick": false, "monochrome": false, "enhance": false},
  "focus": {"focus_mode": 0, "focus_value": 500, "focus_speed": 4},
  "roi": {"roi": false, "roi_mode": 0, "roi_x": 50, "roi_y": 50},
  "focus_region": {"roi": false, "roi_x": 40, "roi_y": 40, "roi_width": 20, "roi_height": 20},
  "exposure": {"expo_type": 0, "compensation": 50, "shuttertime": 10000, "a_gain": 0},
  "white_balance": {"awb": 0, "r": 128, "gr": 128, "gb": 128, "b": 128, "color_temperature": 5000},
  "zoom": {"ezoom_value": 0, "dzoom_value": 0, "ezoom_speed": 3},
  "led": {"led_info": [{"index": 0, "enable": 1, "level": 50}, {"index": 1, "enable": 0, "level": 0}]},
  "stream_ability": {"fmt": ["mjpeg", "h264"], "wh": ["3840*2160", "1920*1080", "640*480"], "frame_rate": {"min": 1, "max": 60}},
  "image_ability": {"compensation": {"min": 0, "max": 100, "def": 50}, "a_gain": {"min": 0, "max": 100, "def": 0},
    "shuttertime": {"min": 100, "max": 40000, "def": 10000}, "contrast": {"min": 0, "max": 100, "def": 50},
    "saturation": {"min": 0, "max": 100, "def": 50}, "hue": {"min": 0, "max": 100, "def": 50},
    "sharpness": {"min": 0, "max": 100, "def": 50}, "gamma": {"min": 0, "max": 100, "def": 50},
    "r": {"min": 0, "max": 255, "def": 120}, "gr": {"min": 0, "max": 255, "def": 128}, "b": {"min": 0, "max": 255, "def": 136},
    "drc": {"min": 0, "max": 100, "def": 0}, "color_temperature": {"min": 2800, "max": 6500, "def": 5000}},
  "motor_ability": {"focus_value": {"min": 0, "max": 1000, "def": 500}, "focus_speed": {"min": 1, "max": 7, "def": 4},
    "roi_small_x": {"min": 0, "max": 100, "def": 50}, "roi_small_y": {"min": 0, "max": 100, "def": 50},
    "roi_large_x": {"min": 0, "max": 50, "def": 25}, "roi_large_y": {"min": 0, "max": 50, "def": 25},
    "ezoom_value": {"min": 0, "max": 100, "def": 0}, "dzoom_value": {"min": 0, "max": 300, "def": 0},
    "ezoom_speed": {"min": 1, "max": 7, "def": 3}},
  "led_ability": {"part_number": 2, "level": {"min": 0, "max": 100, "def": 50}},
  "product_ability": {"wireless": true, "led": true},
  "scene_mode": {"mode": 0},
  "motor_demist": {"demist": false},
  "gamma": {"mode": 0, "points": [{"x": 0, "y": 0}, {"x": 255, "y": 255}]},
  "exposure_region": {"enable": false, "x": 0, "y": 0, "width": 100, "height": 100},
  "white_balance_region": {"enable": false, "x": 0, "y": 0, "width": 100, "height": 100},
  "system": {"wifi": true}
})";

// what both firmwares keep alike
const char *kCommonState = R"({
  "stream": {"fmt": "mjpeg", "rc_mode": "cbr", "wh": "1920*1080", "quality": "high", "frame_rate": 25,
             "bitrate": 8000, "i_interval": 90},
  "ipv4": {"dhcp": false, "gateway": "127.0.0.1", "netmask": "255.0.0.0", "dns1": "127.0.0.1", "dns2": "", "mac": ""},
  "wireless": {"type": "STA", "net": "2.4G", "ap_ssid": "", "ap_passwd": "", "sta_ssid": "", "sta_passwd": "", "enc": "wpa2"},
  "wireless_ipv4": {"dhcp": true, "ip": "", "gateway": "", "netmask": "", "dns1": "", "dns2": "", "mac": ""}
})";

std::vector<Camera> cameras;
std::map<int, size_t> logins;      // login id -> camera
std::map<int, int> decoders;       // decoder id -> bound login id, 0 when unbound
std::map<int, Record> records;
int next_login = 1;
bool discover_open, discovering;

Camera make_camera(const char *ip, const char *model, const char *sw_ver, const char *state)
{
    Camera cam{ip, 80, {{"model", model}, {"sw_ver", sw_ver}, {"hw_ver", "V1.0"}, {"port", 80}},
               json::parse(kCommonState), false, 0};
    cam.state.update(json::parse(state));
    cam.state["system"]["model"] = model;
    cam.state["ipv4"]["ip"] = ip;
    return cam;
}

char *dup(const json &j) { return strdup(j.dump().c_str()); }

Camera *camera_of(int login)
{
    auto it = logins.find(login);
    return it == logins.end() ? nullptr : &cameras[it->second];
}

// the frame size the stream is set to
bool stream_size(const Camera &cam, int &w, int &h)
{
    return sscanf(cam.state["stream"].value("wh", "").c_str(), "%d*%d", &w, &h) == 2 && w > 0 && h > 0;
}

// layout of PeltaLor.l_md_data_t: type 0, time 4, w 12, h 16, pixels 20
const size_t kHeader = 64;

}  // namespace

extern "C" {

struct l_record_info_t {
    const char *savePath;
    int width, height, fps;
};

void l_sdk_init(const char *)
{
    cameras = {make_camera("127.0.0.2", "M112_IPC", "V1.5.2", kOlderState),
               make_camera("127.0.0.3", "L116_IPC", "V1.8.0", kNewerState),
               make_camera("127.0.0.4", "F801W_IPC", "V1.2.0", kOlderState)};
    logins.clear();
    decoders.clear();
}

void l_sdk_quit()
{
    for (auto &r : records) fclose(r.second.file);
    records.clear();
    cameras.clear();
    logins.clear();
    decoders.clear();
    discover_open = discovering = false;
}

void l_sdk_discover_open(const char *) { discover_open = true; }
void l_sdk_discover_run(bool start) { discovering = discover_open && start; }
void l_sdk_discover_close() { discover_open = discovering = false; }

void l_sdk_discover_get_devs(char **devs)
{
    json list = json::array();
    for (auto &cam : cameras)
        if (discovering) list.push_back({{"ip", cam.ip}, {"discover", cam.discover}});
    *devs = dup(list);
}

void l_sdk_free(void *p) { free(p); }

int l_sdk_login(int *id, const char *config)
{
    json req = json::parse(config ? config : "", nullptr, false);
    if (!req.is_object() || !req.contains("login")) return -1;
    for (size_t i = 0; i < cameras.size(); i++)
        if (req.value("ip", "") == cameras[i].ip && req.value("port", 0) == cameras[i].port &&
            req["login"].value("username", "") == "admin" && req["login"].value("passwd", "") == "123456") {
            *id = next_login++;
            logins[*id] = i;
            return 0;
        }
    return -1;
}

int l_sdk_logout(int id) { return logins.erase(id) ? 0 : -1; }

int l_sdk_request(int id, const char *request, char **response)
{
    json req = json::parse(request ? request : "", nullptr, false);
    std::string cmd = req.is_object() ? req.value("cmd", "") : "";
    json body = req.is_object() && req.contains(cmd) ? req[cmd] : json::object();
    Camera *cam = camera_of(id);
    int code = -1;
    json answer = json::object();
    if (!cam || cmd.empty()) {
        code = -2;
    } else if (cmd == "open_stream" || cmd == "close_stream") {
        cam->streaming = cmd == "open_stream";
        code = 0;
    } else if (cmd == "set_focus_relative" && cam->state.contains("focus")) {
        cam->state["focus"]["focus_value"] = cam->state["focus"].value("focus_value", 0) + body.value("relative", 0);
        code = 0;
    } else if (cmd.rfind("set_", 0) == 0) {
        std::string name = cmd.substr(4);
        if (cam->state.contains(name) && body.is_object()) {
            cam->state[name].update(body);
            code = 0;
        }
    } else {
        std::string name = cmd == "info_img_awb" ? "img_awb" : cmd.rfind("get_", 0) == 0 ? cmd.substr(4) : cmd;
        if (cam->state.contains(name)) {
            answer = cam->state[name];
            code = 0;
        }
    }
    answer["code"] = code;
    *response = dup({{cmd, answer}});
    return code == 0 ? 0 : -1;
}

int l_sdk_dec_open(int dec, const char *) { return decoders.emplace(dec, 0).second ? 0 : -1; }
int l_sdk_dec_close(int dec) { return decoders.erase(dec) ? 0 : -1; }

int l_sdk_dec_bind(int dec, int id, int, int, int)
{
    if (!decoders.count(dec) || !camera_of(id)) return -1;
    decoders[dec] = id;
    return 0;
}

int l_sdk_dec_unbind(int dec)
{
    if (!decoders.count(dec)) return -1;
    decoders[dec] = 0;
    return 0;
}

int l_sdk_dec_get_md_data(int dec, void **data)
{
    auto it = decoders.find(dec);
    Camera *cam = it == decoders.end() ? nullptr : camera_of(it->second);
    int w, h;
    if (!cam || !cam->streaming || !stream_size(*cam, w, h)) return -1;
    int fps = cam->state["stream"].value("frame_rate", 25), n = (int)cam->frames++;
    int64_t time = (int64_t)n * 1000 / (fps > 0 ? fps : 25);
    auto *block = (uint8_t *)calloc(1, kHeader + (size_t)w * h * 4);
    if (!block) return -1;
    uint8_t *px = block + kHeader;
    memcpy(block + 4, &time, 8);
    memcpy(block + 12, &w, 4);
    memcpy(block + 16, &h, 4);
    memcpy(block + 20, &px, sizeof px);
    for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++) {
            uint8_t *p = px + ((size_t)y * w + x) * 4;
            p[0] = (uint8_t)(x + 4 * n), p[1] = (uint8_t)(y + 2 * n), p[2] = (uint8_t)((x + y) / 4 + n), p[3] = 255;
        }
    *data = block;
    return 0;
}

void l_sdk_dec_free_md_data(void *data) { free(data); }

int l_sdk_video_record_start(int rec, l_record_info_t info)
{
    if (records.count(rec) || !info.savePath || info.width <= 0 || info.height <= 0) return -1;
    FILE *file = fopen(info.savePath, "wb");
    if (!file) return -1;
    records[rec] = {file, info.width, info.height};
    return 0;
}

// writes the frame's raw BGRA pixels
int l_sdk_video_record_append_frame(int rec, void *data)
{
    auto it = records.find(rec);
    int w, h;
    uint8_t *px;
    if (it == records.end() || !data) return -1;
    memcpy(&w, (uint8_t *)data + 12, 4);
    memcpy(&h, (uint8_t *)data + 16, 4);
    memcpy(&px, (uint8_t *)data + 20, sizeof px);
    if (w != it->second.width || h != it->second.height) return -1;
    return fwrite(px, 4, (size_t)w * h, it->second.file) == (size_t)w * h ? 0 : -1;
}

int l_sdk_video_record_stop(int rec)
{
    auto it = records.find(rec);
    if (it == records.end()) return -1;
    fclose(it->second.file);
    records.erase(it);
    return 0;
}

}  // extern "C"
