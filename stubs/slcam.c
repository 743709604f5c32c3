/* Stand-in for the vendor's slcam.dll (USB camera SDK), so that SLcam runs where neither the SDK
 * nor a camera is at hand. It is not the SDK: it acts as two virtual USB cameras that keep their
 * settings, check them against their ranges, and compute a moving BGRA test pattern per frame.
 * Calls follow SLcam.cs's DllImports and the layouts of SLcamStructs.cs. */
#include <iconv.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define OK 0
#define FAIL ((int)0x80000000)

typedef struct { int width, height; } res_t;
typedef struct { res_t resolution; int max_fps, video_fmt, fps_list[32], fps_num; } cap_t;
typedef struct { cap_t caps[32]; int nb_caps; } caps_t;
typedef struct { char unique_name[128]; res_t resolution; int cap_fmt, read_fmt, fps; } ctx_t;
typedef struct { char name[128], unique_name[128]; uint16_t vendor_id, model; int speed; } devinfo_t;
typedef struct { devinfo_t cameras[16]; int nb_cameras; } devinfos_t;
typedef struct { uint8_t *data[4]; int fmt, width, height, linesize[4]; int64_t pts; } frame_t;
typedef struct { uint8_t x, y; } point_t;
typedef struct { int fmt, w, h, fps; } vmode_t;
typedef void (*log_cb)(int level, const char *msg);
typedef void (*progress_cb)(int percent, void *ctx);

enum { LOG_TRACE, LOG_DEBUG, LOG_INFO, LOG_WARNING, LOG_ERROR, LOG_CRITICAL, LOG_OFF };
enum { FMT_YUY2 = 10, FMT_MJPEG = 12, PIX_BGRA = 8 };
enum { R_FOCUS, R_AE, R_AWB, R_ROI, R_COUNT };
enum {
    P_FOCUS_MODE, P_FOCUS, P_FOCUS_SPEED, P_PLF, P_MIRROR, P_FLIP, P_HUE, P_SHARPNESS, P_SATURATION,
    P_CONTRAST, P_ZOOM, P_OZOOM, P_DZOOM, P_ZOOM_SPEED, P_EXP_MODE, P_EXP_COMP, P_EXP_TIME, P_LONG_EXP_TIME,
    P_EXP_GAIN, P_GAIN_UNIT, P_GAMMA, P_WB_MODE, P_WB_TEMP, P_WB_RED, P_WB_GREEN, P_WB_BLUE, P_SCENE, P_DRC,
    P_CAC, P_LDCI, P_BAYER_SHP, P_DEFOG, P_USER_ID, P_WIN_VER, P_GAMMA_MODE, P_SHARP_ENH, P_HIGH_PERF,
    P_TARGET_TEMP, P_DETECT_INTERVAL, P_EXT_EXP, P_EXT_EXP_STATUS, P_CONTRAST_ENH, P_LED_LEVEL, P_REGION,
    P_COUNT
};

/* min, max, default, step of each property; a switch is 0..1, a mode its enum's values */
static const int range[P_COUNT][4] = {
    [P_FOCUS_MODE] = {0, 2, 1, 1}, [P_FOCUS] = {0, 1000, 500, 10}, [P_FOCUS_SPEED] = {1, 7, 4, 1},
    [P_PLF] = {0, 1, 1, 1}, [P_MIRROR] = {0, 1, 0, 1}, [P_FLIP] = {0, 1, 0, 1},
    [P_HUE] = {-180, 180, 0, 1}, [P_SHARPNESS] = {0, 100, 50, 1}, [P_SATURATION] = {0, 100, 64, 1},
    [P_CONTRAST] = {0, 100, 50, 1}, [P_ZOOM] = {0, 400, 0, 1}, /* optical 0..100, then digital */
    [P_OZOOM] = {0, 100, 0, 1}, [P_DZOOM] = {0, 300, 0, 1}, [P_ZOOM_SPEED] = {1, 7, 3, 1},
    [P_EXP_MODE] = {0, 1, 1, 1}, [P_EXP_COMP] = {-64, 64, 0, 1}, [P_EXP_TIME] = {1, 10000, 156, 1},
    [P_LONG_EXP_TIME] = {1, 30000, 1000, 1}, [P_EXP_GAIN] = {0, 100, 0, 1}, [P_GAIN_UNIT] = {0, 1, 0, 1},
    [P_GAMMA] = {72, 500, 100, 1}, [P_WB_MODE] = {0, 1, 1, 1}, [P_WB_TEMP] = {2800, 6500, 4600, 10},
    [P_WB_RED] = {0, 255, 128, 1}, [P_WB_GREEN] = {0, 255, 128, 1}, [P_WB_BLUE] = {0, 255, 128, 1},
    [P_SCENE] = {0, 3, 0, 1}, [P_DRC] = {0, 100, 50, 1}, [P_CAC] = {0, 1, 0, 1}, [P_LDCI] = {0, 1, 0, 1},
    [P_BAYER_SHP] = {0, 1, 0, 1}, [P_DEFOG] = {0, 1, 0, 1}, [P_USER_ID] = {0, 0x7fffffff, 0, 1},
    [P_WIN_VER] = {0, 100, 10, 1}, [P_GAMMA_MODE] = {0, 1, 0, 1}, [P_SHARP_ENH] = {0, 1, 0, 1},
    [P_HIGH_PERF] = {0, 1, 0, 1}, [P_TARGET_TEMP] = {-20, 60, 25, 1}, [P_DETECT_INTERVAL] = {1, 60, 5, 1},
    [P_EXT_EXP] = {0, 1, 0, 1}, [P_EXT_EXP_STATUS] = {0, 1, 0, 1}, [P_CONTRAST_ENH] = {0, 100, 50, 1},
    [P_LED_LEVEL] = {0, 100, 50, 1}, [P_REGION] = {0, 100, 50, 1},
};

/* capture modes of each camera: format, width, height, max fps */
static const vmode_t modes[2][8] = {
    {{FMT_MJPEG, 1920, 1080, 30}, {FMT_MJPEG, 1280, 720, 60}, {FMT_MJPEG, 640, 480, 60},
     {FMT_YUY2, 1280, 720, 10}, {FMT_YUY2, 640, 480, 30}},
    {{FMT_MJPEG, 1280, 720, 30}, {FMT_MJPEG, 640, 480, 30}, {FMT_YUY2, 640, 480, 30}},
};
static const int nb_modes[2] = {5, 3};

typedef struct {
    devinfo_t info;
    int version;
    const char *suffix;
    uint8_t support[7]; /* one bit per SLcamFeature */
    int open, has_ctx, cur_temp;
    ctx_t ctx;
    int64_t frames;
    int val[P_COUNT], auto_focus[2], focus_region_mode, region[R_COUNT][5]; /* enable, x, y, w, h */
    int led[2][4], a3xx_enable[4], gpio[5], bezier_n;
    point_t bezier[16];
    int8_t zoom_rel;
    uint8_t zoom_digital, zoom_speed;
} cam_t;

static cam_t cams[2];
static int api_ready;
static int log_level = LOG_INFO;
static char log_pattern[128] = "%v";
static log_cb log_fn;

static void slog(int level, const char *fmt, ...)
{
    static const char *names[] = {"trace", "debug", "info", "warning", "error", "critical"};
    char msg[256], out[512];
    size_t o = 0;
    va_list ap;
    if (!log_fn || level < log_level) return;
    va_start(ap, fmt);
    vsnprintf(msg, sizeof msg, fmt, ap);
    va_end(ap);
    for (const char *p = log_pattern; *p && o < sizeof out - 1; p++) { /* %v: message, %l: level */
        const char *s = p[0] == '%' && p[1] == 'v' ? msg : p[0] == '%' && p[1] == 'l' ? names[level] : NULL;
        if (s) o += snprintf(out + o, sizeof out - o, "%s", s), p++;
        else out[o++] = *p;
    }
    out[o < sizeof out ? o : sizeof out - 1] = 0;
    log_fn(level, out);
}

static cam_t *cam(void *h)
{
    for (int i = 0; i < 2; i++)
        if (h == &cams[i] && cams[i].open) return &cams[i];
    return NULL;
}

static int inr(int v, int p) { return v >= range[p][0] && v <= range[p][1]; }

static int setp(void *h, int p, int v)
{
    cam_t *c = cam(h);
    if (!c || !inr(v, p)) return FAIL;
    c->val[p] = v;
    return OK;
}

static int getp(void *h, int p, int *v)
{
    cam_t *c = cam(h);
    if (!c) return FAIL;
    *v = c->val[p];
    return OK;
}

static int rangep(void *h, int p, int *mn, int *mx, int *df, int *st)
{
    if (!cam(h)) return FAIL;
    *mn = range[p][0], *mx = range[p][1], *df = range[p][2], *st = range[p][3];
    return OK;
}

static int region_set(void *h, int r, int en, int x, int y, int w, int ht)
{
    cam_t *c = cam(h);
    if (!c || en < 0 || en > 1 || !inr(x, P_REGION) || !inr(y, P_REGION) || !inr(w, P_REGION) || !inr(ht, P_REGION))
        return FAIL;
    int *reg = c->region[r];
    reg[0] = en, reg[1] = x, reg[2] = y, reg[3] = w, reg[4] = ht;
    return OK;
}

static int region_get(void *h, int r, int *en, int *x, int *y, int *w, int *ht)
{
    cam_t *c = cam(h);
    if (!c) return FAIL;
    int *reg = c->region[r];
    if (en) *en = reg[0];
    *x = reg[1], *y = reg[2];
    if (w) *w = reg[3], *ht = reg[4];
    return OK;
}

#define PAIR(fn, p) \
    int slcam_set_##fn(void *h, int v) { return setp(h, p, v); } \
    int slcam_get_##fn(void *h, int *v) { return getp(h, p, v); }
#define RANGE(fn, p) \
    int slcam_get_##fn##_range(void *h, int *mn, int *mx, int *df, int *st) { return rangep(h, p, mn, mx, df, st); }

PAIR(focus_mode, P_FOCUS_MODE)
PAIR(focus, P_FOCUS) RANGE(focus, P_FOCUS)
PAIR(focus_speed, P_FOCUS_SPEED) RANGE(focus_speed, P_FOCUS_SPEED)
PAIR(power_line_frequency, P_PLF)
PAIR(mirror, P_MIRROR)
PAIR(flip, P_FLIP)
PAIR(hue, P_HUE) RANGE(hue, P_HUE)
PAIR(sharpness, P_SHARPNESS) RANGE(sharpness, P_SHARPNESS)
PAIR(saturation, P_SATURATION) RANGE(saturation, P_SATURATION)
PAIR(contrast, P_CONTRAST) RANGE(contrast, P_CONTRAST)
PAIR(zoom, P_ZOOM) RANGE(ozoom, P_OZOOM) RANGE(dzoom, P_DZOOM)
PAIR(zoom_speed, P_ZOOM_SPEED)
PAIR(exposure_mode, P_EXP_MODE)
PAIR(exposure_compensation, P_EXP_COMP) RANGE(exposure_compensation, P_EXP_COMP)
PAIR(exposure_time, P_EXP_TIME) RANGE(exposure_time, P_EXP_TIME)
PAIR(long_exposure_time, P_LONG_EXP_TIME) RANGE(long_exposure_time, P_LONG_EXP_TIME)
PAIR(exposure_gain, P_EXP_GAIN) RANGE(exposure_gain, P_EXP_GAIN)
PAIR(exposure_gain_unit, P_GAIN_UNIT)
PAIR(gamma, P_GAMMA) RANGE(gamma, P_GAMMA)
PAIR(white_balance_mode, P_WB_MODE)
PAIR(white_balance_temperature, P_WB_TEMP) RANGE(white_balance_temperature, P_WB_TEMP)
PAIR(white_balance_component_red, P_WB_RED) RANGE(white_balance_component_red, P_WB_RED)
PAIR(white_balance_component_green, P_WB_GREEN) RANGE(white_balance_component_green, P_WB_GREEN)
PAIR(white_balance_component_blue, P_WB_BLUE) RANGE(white_balance_component_blue, P_WB_BLUE)
PAIR(scene, P_SCENE)
PAIR(drc, P_DRC)
PAIR(cac, P_CAC)
PAIR(ldci, P_LDCI)
PAIR(bayer_shp, P_BAYER_SHP)
PAIR(defog, P_DEFOG)
PAIR(user_id, P_USER_ID)
PAIR(gamma_mode, P_GAMMA_MODE)
PAIR(sharpness_enhancement, P_SHARP_ENH)
PAIR(high_performance_mode, P_HIGH_PERF)
PAIR(target_temperature, P_TARGET_TEMP) RANGE(target_temperature, P_TARGET_TEMP)
PAIR(detect_temperature_interval, P_DETECT_INTERVAL) RANGE(detect_temperature_interval, P_DETECT_INTERVAL)
PAIR(external_exposure, P_EXT_EXP)
PAIR(external_exposure_status, P_EXT_EXP_STATUS)
PAIR(contrast_enhancement, P_CONTRAST_ENH) RANGE(contrast_enhancement, P_CONTRAST_ENH)

int slcam_set_windows_version(void *h, int v) { return setp(h, P_WIN_VER, v); }

int slcam_api_init(void)
{
    static const char *names[2][2] = {{"T-SK313 USB", "usb-1-1-a313"}, {"U306 USB", "usb-1-2-u306"}};
    memset(cams, 0, sizeof cams);
    for (int i = 0; i < 2; i++) {
        cam_t *c = &cams[i];
        strcpy(c->info.name, names[i][0]);
        strcpy(c->info.unique_name, names[i][1]);
        c->info.vendor_id = 0x2e7e;
        c->info.model = i ? 0x1306 : 0xA313;
        c->info.speed = i ? 2 : 3;
        c->version = i ? 0x0105 : 0x0210;
        c->suffix = i ? "" : "S";
        memset(c->support, 0xff, sizeof c->support);
        if (i) c->support[1] &= ~(0x20 | 0x40 | 0x80), c->support[2] &= ~0x01; /* no zoom */
        for (int p = 0; p < P_COUNT; p++) c->val[p] = range[p][2];
        c->auto_focus[0] = range[P_FOCUS][0], c->auto_focus[1] = range[P_FOCUS][1];
        for (int r = 0; r < R_COUNT; r++) c->region[r][1] = c->region[r][2] = c->region[r][3] = c->region[r][4] = 50;
        for (int l = 0; l < 8; l++) c->led[l / 4][l % 4] = range[P_LED_LEVEL][2];
        c->cur_temp = 35;
    }
    api_ready = 1;
    slog(LOG_INFO, "api init");
    return OK;
}

int slcam_api_destroy(void)
{
    slog(LOG_INFO, "api destroy");
    memset(cams, 0, sizeof cams);
    api_ready = 0;
    return OK;
}

int slcam_log_set_level(int level)
{
    if (level < LOG_TRACE || level > LOG_OFF) return FAIL;
    log_level = level;
    return OK;
}

int slcam_log_set_pattern(const char *pattern)
{
    if (!pattern || strlen(pattern) >= sizeof log_pattern) return FAIL;
    strcpy(log_pattern, pattern);
    return OK;
}

int slcam_log_set_callback(log_cb cb)
{
    log_fn = cb;
    return OK;
}

int slcam_enum_devices(devinfos_t *infos)
{
    if (!api_ready) return FAIL;
    memset(infos, 0, sizeof *infos);
    for (int i = 0; i < 2; i++) infos->cameras[i] = cams[i].info;
    infos->nb_cameras = 2;
    return OK;
}

int slcam_open(const char *unique_name, void **h)
{
    *h = NULL;
    for (int i = 0; api_ready && unique_name && i < 2; i++)
        if (!strcmp(unique_name, cams[i].info.unique_name)) {
            cams[i].open = 1;
            *h = &cams[i];
            slog(LOG_INFO, "open %s", unique_name);
            return OK;
        }
    slog(LOG_WARNING, "open %s: no such device", unique_name ? unique_name : "(null)");
    return FAIL;
}

int slcam_close(void *h)
{
    cam_t *c = cam(h);
    if (!c) return FAIL;
    c->open = c->has_ctx = 0;
    slog(LOG_INFO, "close %s", c->info.unique_name);
    return OK;
}

int slcam_get_capture_capabilities(void *h, caps_t *caps)
{
    cam_t *c = cam(h);
    if (!c) return FAIL;
    int i = (int)(c - cams);
    memset(caps, 0, sizeof *caps);
    for (int m = 0; m < nb_modes[i]; m++) {
        cap_t *cap = &caps->caps[m];
        cap->resolution.width = modes[i][m].w;
        cap->resolution.height = modes[i][m].h;
        cap->max_fps = modes[i][m].fps;
        cap->video_fmt = modes[i][m].fmt;
        for (int fps = cap->max_fps; fps >= 5; fps /= 2) cap->fps_list[cap->fps_num++] = fps;
    }
    caps->nb_caps = nb_modes[i];
    return OK;
}

int slcam_set_capture_context(void *h, const ctx_t *ctx)
{
    cam_t *c = cam(h);
    if (!c) return FAIL;
    int i = (int)(c - cams);
    for (int m = 0; m < nb_modes[i]; m++) {
        const vmode_t *v = &modes[i][m];
        if (v->fmt == ctx->cap_fmt && v->w == ctx->resolution.width && v->h == ctx->resolution.height &&
            ctx->fps > 0 && ctx->fps <= v->fps) {
            c->ctx = *ctx;
            c->has_ctx = 1;
            c->frames = 0;
            slog(LOG_INFO, "capture context %dx%d format %d at %d fps", v->w, v->h, v->fmt, ctx->fps);
            return OK;
        }
    }
    slog(LOG_ERROR, "capture context %dx%d format %d at %d fps: not offered", ctx->resolution.width,
         ctx->resolution.height, ctx->cap_fmt, ctx->fps);
    return FAIL;
}

int slcam_read_frame(void *h, frame_t *frame)
{
    cam_t *c = cam(h);
    if (!c || !c->has_ctx) return FAIL;
    int w = c->ctx.resolution.width, ht = c->ctx.resolution.height, n = (int)c->frames;
    uint8_t *px = malloc((size_t)w * ht * 4);
    if (!px) return FAIL;
    for (int y = 0; y < ht; y++)
        for (int x = 0; x < w; x++) {
            uint8_t *p = px + ((size_t)y * w + x) * 4;
            p[0] = (uint8_t)(x + 4 * n), p[1] = (uint8_t)(y + 2 * n), p[2] = (uint8_t)((x + y) / 4 + n), p[3] = 255;
        }
    memset(frame, 0, sizeof *frame);
    frame->data[0] = px;
    frame->fmt = PIX_BGRA;
    frame->width = w;
    frame->height = ht;
    frame->linesize[0] = w * 4;
    frame->pts = c->frames++ * 1000000 / c->ctx.fps;
    return OK;
}

int slcam_free_frame(frame_t *frame)
{
    if (!frame) return FAIL;
    free(frame->data[0]);
    frame->data[0] = NULL;
    return OK;
}

int slcam_get_focus_state(void *h, int *state)
{
    cam_t *c = cam(h);
    if (!c) return FAIL;
    *state = c->val[P_FOCUS_MODE] == 1; /* focusing while in auto mode */
    return OK;
}

static int move_focus(void *h, int dir)
{
    cam_t *c = cam(h);
    return c ? setp(h, P_FOCUS, c->val[P_FOCUS] + dir * range[P_FOCUS][3]) : FAIL;
}

int slcam_increase_focus(void *h) { return move_focus(h, 1); }
int slcam_decrease_focus(void *h) { return move_focus(h, -1); }

int slcam_set_auto_focus_range(void *h, int mn, int mx)
{
    cam_t *c = cam(h);
    if (!c || !inr(mn, P_FOCUS) || !inr(mx, P_FOCUS) || mn > mx) return FAIL;
    c->auto_focus[0] = mn, c->auto_focus[1] = mx;
    return OK;
}

int slcam_get_auto_focus_range(void *h, int *mn, int *mx)
{
    cam_t *c = cam(h);
    if (!c) return FAIL;
    *mn = c->auto_focus[0], *mx = c->auto_focus[1];
    return OK;
}

int slcam_set_focus_region_v1(void *h, int x, int y)
{
    cam_t *c = cam(h);
    return c ? region_set(h, R_FOCUS, 1, x, y, c->region[R_FOCUS][3], c->region[R_FOCUS][4]) : FAIL;
}

int slcam_get_focus_region_v1(void *h, int *x, int *y) { return region_get(h, R_FOCUS, NULL, x, y, NULL, NULL); }

int slcam_set_focus_region_v2(void *h, int en, int mode, int x, int y)
{
    cam_t *c = cam(h);
    if (!c || mode < 0 || mode > 1) return FAIL;
    int ret = region_set(h, R_FOCUS, en, x, y, c->region[R_FOCUS][3], c->region[R_FOCUS][4]);
    if (ret == OK) c->focus_region_mode = mode;
    return ret;
}

int slcam_get_focus_region_v2(void *h, int *en, int *mode, int *x, int *y)
{
    cam_t *c = cam(h);
    if (!c) return FAIL;
    *mode = c->focus_region_mode;
    return region_get(h, R_FOCUS, en, x, y, NULL, NULL);
}

int slcam_get_focus_region_range(void *h, int *min_x, int *min_y, int *max_x, int *max_y, int *def_x, int *def_y,
                                 int *step_x, int *step_y)
{
    int ret = rangep(h, P_REGION, min_x, max_x, def_x, step_x);
    if (ret == OK) rangep(h, P_REGION, min_y, max_y, def_y, step_y);
    return ret;
}

int slcam_set_focus_region_v3(void *h, int en, int x, int y, int w, int ht) { return region_set(h, R_FOCUS, en, x, y, w, ht); }
int slcam_get_focus_region_v3(void *h, int *en, int *x, int *y, int *w, int *ht) { return region_get(h, R_FOCUS, en, x, y, w, ht); }
int slcam_set_auto_exposure_region(void *h, int x, int y, int w, int ht) { return region_set(h, R_AE, 1, x, y, w, ht); }
int slcam_get_auto_exposure_region(void *h, int *x, int *y, int *w, int *ht) { return region_get(h, R_AE, NULL, x, y, w, ht); }
int slcam_set_auto_exposure_region_v2(void *h, int en, int x, int y, int w, int ht) { return region_set(h, R_AE, en, x, y, w, ht); }
int slcam_get_auto_exposure_region_v2(void *h, int *en, int *x, int *y, int *w, int *ht) { return region_get(h, R_AE, en, x, y, w, ht); }
int slcam_set_auto_whitebalance_region(void *h, int x, int y, int w, int ht) { return region_set(h, R_AWB, 1, x, y, w, ht); }
int slcam_get_auto_whitebalance_region(void *h, int *x, int *y, int *w, int *ht) { return region_get(h, R_AWB, NULL, x, y, w, ht); }
int slcam_set_auto_whitebalance_region_v2(void *h, int en, int x, int y, int w, int ht) { return region_set(h, R_AWB, en, x, y, w, ht); }
int slcam_get_auto_whitebalance_region_v2(void *h, int *en, int *x, int *y, int *w, int *ht) { return region_get(h, R_AWB, en, x, y, w, ht); }
int slcam_set_roi_region(void *h, int en, int x, int y, int w, int ht) { return region_set(h, R_ROI, en, x, y, w, ht); }
int slcam_get_roi_region(void *h, int *en, int *x, int *y, int *w, int *ht) { return region_get(h, R_ROI, en, x, y, w, ht); }

int slcam_get_version(void *h, int *version)
{
    cam_t *c = cam(h);
    if (!c) return FAIL;
    *version = c->version;
    return OK;
}

int slcam_set_zoom_relative(void *h, int8_t rel, uint8_t digital, uint8_t speed)
{
    cam_t *c = cam(h);
    if (!c || rel < -1 || rel > 1 || digital > 1 || speed > range[P_ZOOM_SPEED][1]) return FAIL;
    c->zoom_rel = rel, c->zoom_digital = digital, c->zoom_speed = speed;
    return OK;
}

int slcam_get_zoom_relative(void *h, int8_t *rel, uint8_t *digital, uint8_t *speed)
{
    cam_t *c = cam(h);
    if (!c) return FAIL;
    *rel = c->zoom_rel, *digital = c->zoom_digital, *speed = c->zoom_speed;
    return OK;
}

/* two LEDs of four parts each; the A3XX calls address the four parts of LED 0 */
int slcam_set_led(void *h, int led, int part, int level)
{
    cam_t *c = cam(h);
    if (!c || led < 0 || led > 1 || part < 0 || part > 3 || !inr(level, P_LED_LEVEL)) return FAIL;
    c->led[led][part] = level;
    return OK;
}

int slcam_get_led(void *h, int led, int part, int *level)
{
    cam_t *c = cam(h);
    if (!c || led < 0 || led > 1 || part < 0 || part > 3) return FAIL;
    *level = c->led[led][part];
    return OK;
}

int slcam_get_led_info(void *h, int *leds, int *parts, int *mn, int *mx, int *df, int *st)
{
    *leds = 2, *parts = 4;
    return rangep(h, P_LED_LEVEL, mn, mx, df, st);
}

int slcam_set_a3xx_all_led(void *h, int up, int left, int right, int down)
{
    cam_t *c = cam(h);
    if (!c || !inr(up, P_LED_LEVEL) || !inr(left, P_LED_LEVEL) || !inr(right, P_LED_LEVEL) || !inr(down, P_LED_LEVEL))
        return FAIL;
    c->led[0][0] = up, c->led[0][1] = left, c->led[0][2] = right, c->led[0][3] = down;
    return OK;
}

int slcam_get_a3xx_all_led(void *h, int *up, int *left, int *right, int *down)
{
    cam_t *c = cam(h);
    if (!c) return FAIL;
    *up = c->led[0][0], *left = c->led[0][1], *right = c->led[0][2], *down = c->led[0][3];
    return OK;
}

int slcam_set_a3xx_led(void *h, int part, int enable, int level)
{
    cam_t *c = cam(h);
    if (!c || enable < 0 || enable > 1 || slcam_set_led(h, 0, part, level) != OK) return FAIL;
    c->a3xx_enable[part] = enable;
    return OK;
}

int slcam_get_a3xx_led(void *h, int part, int *enable, int *level)
{
    cam_t *c = cam(h);
    if (!c || slcam_get_led(h, 0, part, level) != OK) return FAIL;
    *enable = c->a3xx_enable[part];
    return OK;
}

int slcam_get_model_suffix(void *h, char **suffix)
{
    cam_t *c = cam(h);
    if (!c) return FAIL;
    *suffix = strdup(c->suffix); /* the caller frees it */
    return OK;
}

int slcam_set_device_name(void *h, const char *name)
{
    cam_t *c = cam(h);
    if (!c || !name || strlen(name) >= sizeof c->info.name) return FAIL;
    strcpy(c->info.name, name);
    slog(LOG_INFO, "device name %s", name);
    return OK;
}

int slcam_get_unique_id(void *h, uint8_t *id, int len, int *read_len)
{
    cam_t *c = cam(h);
    if (!c || len <= 0) return FAIL;
    uint64_t hash = 14695981039346656037ull; /* FNV-1a of the unique name */
    for (const char *p = c->info.unique_name; *p; p++) hash = (hash ^ (uint8_t)*p) * 1099511628211ull;
    *read_len = len < 8 ? len : 8;
    for (int i = 0; i < *read_len; i++) id[i] = (uint8_t)(hash >> (8 * i));
    return OK;
}

int slcam_set_gamma_bezier_curve(void *h, const point_t *points, int size)
{
    cam_t *c = cam(h);
    if (!c || !points || size < 2 || size > 16) return FAIL;
    memcpy(c->bezier, points, size * sizeof *points);
    c->bezier_n = size;
    return OK;
}

int slcam_get_gamma_bezier_curve(void *h, point_t *points, int size, int *real_size)
{
    cam_t *c = cam(h);
    if (!c || !points || size < 0) return FAIL;
    *real_size = c->bezier_n < size ? c->bezier_n : size;
    memcpy(points, c->bezier, *real_size * sizeof *points);
    return OK;
}

int slcam_set_gpio(void *h, int type, int enable)
{
    cam_t *c = cam(h);
    if (!c || type < 0 || type > 4 || enable < 0 || enable > 1) return FAIL;
    c->gpio[type] = enable;
    return OK;
}

int slcam_get_gpio(void *h, int type, int *enable)
{
    cam_t *c = cam(h);
    if (!c || type < 0 || type > 4) return FAIL;
    *enable = c->gpio[type];
    return OK;
}

int slcam_get_current_temperature(void *h, int *temp)
{
    cam_t *c = cam(h);
    if (!c) return FAIL;
    c->cur_temp += (c->cur_temp < c->val[P_TARGET_TEMP]) - (c->cur_temp > c->val[P_TARGET_TEMP]); /* one degree a reading towards the target */
    *temp = c->cur_temp;
    return OK;
}

int slcam_get_distance(void *h, int *distance)
{
    cam_t *c = cam(h);
    if (!c) return FAIL;
    *distance = 100 + (range[P_FOCUS][1] - c->val[P_FOCUS]) * 10; /* mm, from the focus position */
    return OK;
}

int slcam_get_support(void *h, int *len, uint8_t *bytes)
{
    cam_t *c = cam(h);
    if (!c) return FAIL;
    *len = sizeof c->support;
    memcpy(bytes, c->support, sizeof c->support);
    return OK;
}

int slcam_upgrade(void *h, const uint16_t *path, progress_cb cb, void *ctx)
{
    cam_t *c = cam(h);
    char file[1024] = {0}, buf[4096], *in = (char *)path, *out = file;
    size_t n = 0, outl = sizeof file - 1, r;
    if (!c || !path) return FAIL;
    while (path[n]) n++;
    n *= 2;
    iconv_t cd = iconv_open("UTF-8", "UTF-16LE"); /* the path comes as UTF-16 */
    iconv(cd, &in, &n, &out, &outl);
    iconv_close(cd);
    FILE *f = fopen(file, "rb");
    long size = f && fseek(f, 0, SEEK_END) == 0 ? ftell(f) : -1, done = 0;
    if (size <= 0) {
        if (f) fclose(f);
        slog(LOG_ERROR, "upgrade %s: no firmware", file);
        return FAIL;
    }
    rewind(f);
    slog(LOG_INFO, "upgrade %s with %s", c->info.unique_name, file);
    if (cb) cb(0, ctx);
    while ((r = fread(buf, 1, sizeof buf, f)) > 0)
        if (done += (long)r, cb) cb((int)(done * 100 / size), ctx);
    fclose(f);
    return done == size ? OK : FAIL;
}
