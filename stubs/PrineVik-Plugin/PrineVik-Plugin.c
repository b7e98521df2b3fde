/* Stand-in for the AR SDK's native library (camera, tracker, cloud, video player, recorder). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdarg.h>
#include <math.h>
#include <ifaddrs.h>
#include <net/if.h>

#define CAM_W 800
#define CAM_H 480
#define MAX_TARGETS 10
#define NAME_LEN 512
#define POSE_STEP 1.0
#define POSE_DEPTH 1.0
#define DESC_MAGIC "PVDESC 1"

static void (*debug_log)(const char*);
static void (*java_cb)(int, const char*);
static int cam_open, capturing, landscape = 1, marker_type, last_tracked;
static char targets[MAX_TARGETS][NAME_LEN];
static int n_targets;
static int use_cloud;
static char access_key[256];
static char video_url[1024];
static int video_status;
static FILE* rec_file;
static char rec_path[1024];
static int rec_w, rec_h, rec_rate, rec_frames;

static void plugin_log(const char* fmt, ...)
{
    char line[1024];
    va_list ap;
    va_start(ap, fmt);
    vsnprintf(line, sizeof line, fmt, ap);
    va_end(ap);
    if (debug_log) debug_log(line);
    if (java_cb) java_cb(100, line);
}

static void copy_str(char* dst, size_t cap, const char* src)
{
    snprintf(dst, cap, "%s", src ? src : "");
}

static void add_target(const char* name)
{
    if (n_targets >= MAX_TARGETS)
    {
        plugin_log("target limit reached, %s not added", name);
        return;
    }
    copy_str(targets[n_targets++], NAME_LEN, name);
    plugin_log("target added: %s", name);
}

static void fill_grey(unsigned char* p, int n)
{
    memset(p, 128, (size_t)n * 4);
    for (int i = 0; i < n; i++) p[i * 4 + 3] = 255;
}

/* Video player */
void _videoSetVideoURL(const char* path)
{
    copy_str(video_url, sizeof video_url, path);
    video_status = 1;
    plugin_log("video url: %s", video_url);
}

void _videoPlay(void) { if (video_status >= 1) video_status = 2; }
void _videoPause(void) { if (video_status == 2) video_status = 1; }
void _videoOnExit(void) { video_status = 0; video_url[0] = 0; }
void _vedioSeekTo(float pos) { plugin_log("video seek to %.3f", pos); }
int _videoGetVideoHeight(void) { return video_status >= 1 ? 480 : 0; }
int _videoGetVideoWidth(void) { return video_status >= 1 ? 640 : 0; }
int _videoUpdateVideoTexture(int nativeTextureID) { return video_status == 2; }
int _videoGetStatus(void) { return video_status; }

/* Recorder */
void _initCapturing(int width, int height, int rate, int textureId)
{
    rec_w = width;
    rec_h = height;
    rec_rate = rate;
    plugin_log("capture init %dx%d at %d fps, texture %d", width, height, rate, textureId);
}

void _startCapturing(const char* name)
{
    if (rec_file) fclose(rec_file);
    copy_str(rec_path, sizeof rec_path, name);
    rec_frames = 0;
    rec_file = fopen(rec_path, "w");
    if (!rec_file) plugin_log("cannot open %s for recording", rec_path);
    else plugin_log("recording to %s", rec_path);
}

void _captureFrame(int textureID) { if (rec_file) rec_frames++; }

void _stopCapturing(void)
{
    if (!rec_file)
    {
        plugin_log("not recording");
        return;
    }
    fprintf(rec_file, "recording: %d frames, %dx%d at %d fps\nno encoder in the stand-in\n",
            rec_frames, rec_w, rec_h, rec_rate);
    fclose(rec_file);
    rec_file = NULL;
    plugin_log("recording stopped: %s (%d frames)", rec_path, rec_frames);
    if (java_cb) java_cb(310, rec_path);
}

/* Licence */
void _startMarkerlessTracking(int* errorCode)
{
    *errorCode = 1;
    plugin_log("markerless tracking needs an accepted app key");
}

void _resetMarkerless(int* errorCode)
{
    *errorCode = 1;
    plugin_log("markerless reset needs an accepted app key");
}

void _setAPPKey(const char* appkey, int* result)
{
    *result = 0;
    plugin_log("app key refused");
}

/* Engine */
void _setDebugLog(void (*fn)(const char*)) { debug_log = fn; }
void _setCallBack(void (*fn)(int, const char*)) { java_cb = fn; }

void _setShapeMatchLevel(int level)
{
    plugin_log("shape match level %d", level);
}

void _initEngine(int markerType, int extensionTracking, int trackMax)
{
    marker_type = markerType;
    plugin_log("init: marker type %d, extension tracking %d, track max %d", markerType, extensionTracking, trackMax);
}

void _getFOV(int screenWidth, int screenHeight, float* fov, float* fovX, float* fovY)
{
    float f = 0.8f;
    *fov = f;
    *fovY = tanf(f / 2);
    *fovX = *fovY * screenWidth / screenHeight;
    landscape = screenWidth > screenHeight;
}

int _openCamera(int index, int width, int height, int format)
{
    cam_open = 1;
    plugin_log("camera %d opened at %dx%d", index, CAM_W, CAM_H);
    return 1;
}

void _closeCamera(void) { cam_open = capturing = 0; }
void _startCapture(void) { capturing = cam_open; }
void _stopCapture(void) { capturing = 0; }

int _hasNetworkConnection(void)
{
    struct ifaddrs *list, *a;
    int up = 0;
    if (getifaddrs(&list) != 0) return 0;
    for (a = list; a; a = a->ifa_next)
        if ((a->ifa_flags & IFF_UP) && !(a->ifa_flags & IFF_LOOPBACK)) up = 1;
    freeifaddrs(list);
    return up;
}

void _unloadResource(void)
{
    n_targets = 0;
    capturing = cam_open = use_cloud = 0;
    plugin_log("resources unloaded");
}

void _match(void) { plugin_log("match"); }
void _reset(void) { plugin_log("reset"); }
int _getTrackingStatus(void) { return last_tracked; }

void _addShapeImageTarget(int* success, const unsigned char* name, int tracking)
{
    *success = capturing;
    plugin_log("shape target %s", capturing ? "added" : "not added: not capturing");
}

void _initBGTexture(int* tex1, int* tex2, int* width, int* height)
{
    *tex1 = 1;
    *tex2 = 2;
    *width = CAM_W;
    *height = CAM_H;
}

/* A target is in view when its name contains an entry of PRINEVIK_VIEW. */
static int in_view(const char* name)
{
    const char* v = getenv("PRINEVIK_VIEW");
    char buf[1024], *tok, *save;
    if (!v) return 0;
    copy_str(buf, sizeof buf, v);
    for (tok = strtok_r(buf, ",", &save); tok; tok = strtok_r(NULL, ",", &save))
        if (*tok && strstr(name, tok)) return 1;
    return 0;
}

void _getMatchResult(void* pixels, int* width, int* height, int* camMatIdx, double* matrix, unsigned char* names,
                     int* isMatched, int* matrixIndex)
{
    char* out = (char*)names;
    size_t len = 0;
    int slot = 0;
    out[0] = 0;
    *isMatched = 0;
    last_tracked = 0;
    if (!capturing)
    {
        *camMatIdx = -1;
        return;
    }
    *camMatIdx = landscape ? 1 : 0;
    *width = CAM_W;
    *height = CAM_H;
    if (pixels) fill_grey(pixels, CAM_W * CAM_H);
    if (marker_type != 1 && marker_type != 2) return;
    for (int t = 0; t < n_targets; t++)
    {
        if (!in_view(targets[t])) continue;
        double* m = matrix + slot * 16;
        memset(m, 0, 16 * sizeof(double));
        m[0] = m[5] = m[10] = m[15] = 1.0;
        m[12] = slot * POSE_STEP;
        m[14] = POSE_DEPTH;
        matrixIndex[slot] = slot;
        len += snprintf(out + len, 1024 - len, "%s%s", slot ? "," : "", targets[t]);
        if (len >= 1024) len = 1023;
        slot++;
    }
    *isMatched = last_tracked = slot > 0;
}

/* Cloud */
void _getNewCloudTarget(int* enable, unsigned char* url, unsigned char* name, unsigned char* meta)
{
    url[0] = name[0] = meta[0] = 0;
    *enable = use_cloud ? 401 : 1;
}

void _setUser(const char* accessKey, const char* secretKey, int useCloud)
{
    copy_str(access_key, sizeof access_key, accessKey);
    use_cloud = useCloud && access_key[0] && secretKey && secretKey[0];
    plugin_log("user: access key %s, cloud %s", access_key, use_cloud ? "on" : "off");
}

void _enabledExtensionTracking(int use) { plugin_log("extension tracking %d", use); }

void _addImageTarget(const char* url, const unsigned char* data, int width, int height)
{
    add_target(url);
}

void _addImageBinaryTarget(const char* url, const unsigned char* data, int size)
{
    size_t ml = strlen(DESC_MAGIC);
    const unsigned char *p = data + ml + 1, *end = data + size, *nl;
    int lines = 0;
    if (size <= (int)ml || memcmp(data, DESC_MAGIC, ml) != 0 || data[ml] != '\n')
    {
        plugin_log("%s is not a target descriptor", url);
        return;
    }
    for (; p < end; p = nl + 1)
    {
        nl = memchr(p, '\n', (size_t)(end - p));
        if (!nl) nl = end;
        lines += nl > p;
    }
    plugin_log("descriptor %s describes %d targets", url, lines);
    add_target(url);
}

void _finishAddImageTargets(void) { plugin_log("%d targets loaded", n_targets); }

void _saveImageTargetDescriptor(const char* path)
{
    FILE* f = fopen(path, "w");
    if (!f)
    {
        plugin_log("cannot write descriptor %s", path);
        return;
    }
    fprintf(f, "%s\n", DESC_MAGIC);
    for (int t = 0; t < n_targets; t++) fprintf(f, "%s\n", targets[t]);
    fclose(f);
    plugin_log("descriptor saved to %s", path);
}

void _removeImageTarget(const char* name)
{
    for (int t = 0; t < n_targets; t++)
        if (strcmp(targets[t], name) == 0)
        {
            memmove(targets[t], targets[t + 1], (size_t)(n_targets - t - 1) * NAME_LEN);
            n_targets--;
            plugin_log("target removed: %s", name);
            return;
        }
    plugin_log("no target named %s", name);
}

void _startProfile(void) { plugin_log("profile started"); }
void _stopProfile(void) { plugin_log("profile stopped"); }

void _getCameraImage(unsigned char* pixel, int* width, int* height, int* stride, int* pixelFormat)
{
    *width = CAM_W;
    *height = CAM_H;
    *stride = CAM_W * 4;
    *pixelFormat = 1;
    if (pixel) fill_grey(pixel, CAM_W * CAM_H);
}

void _saveScreenshot(const char* path) { plugin_log("screenshot saved to the album: %s", path); }
