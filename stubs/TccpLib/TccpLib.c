/*
 * TccpLib.c - a plain stand-in for the vendor's native TCCP library (the phone link, the video
 * renderer and the device), built by the test command as libTccpLib.so:
 *     gcc -shared -fPIC -o libTccpLib.so TccpLib.c
 * On Windows build it as TccpLib.dll with
 *     cl /LD TccpLib.c              or    x86_64-w64-mingw32-gcc -shared -o TccpLib.dll TccpLib.c
 * (a 32-bit MinGW build needs -Wl,--kill-at so that the __stdcall names stay undecorated).
 * In a real install the vendor's library takes its place.
 *
 * It exports every call that src/VelroRen/Module/TccpLib.cs imports. A simulated phone answers on
 * the caller's thread through the callbacks that have been set: Connect announces its video and
 * audio streams, files are copied to and from a local folder that plays the phone's storage
 * (TCCP_PHONE_DIR, default <temp>/TccpPhone), the hotspot is a flag. Nothing is drawn.
 */
#ifdef _WIN32
#define _CRT_SECURE_NO_WARNINGS
#include <windows.h>
#include <direct.h>
typedef wchar_t tchar_t;
#define TSTR(s) L##s
#define TCCP_API __declspec(dllexport)
#define TCCP_CALL __stdcall
#define tstrlen wcslen
#define tgetenv _wgetenv
#define tfopen _wfopen
#define tmkdir(dir) _wmkdir(dir)
#define tfseek _fseeki64
#define tftell _ftelli64
#else
#include <sys/stat.h>
#include <sys/statvfs.h>
typedef char tchar_t;
#define TSTR(s) s
#define TCCP_API __attribute__((visibility("default")))
#define TCCP_CALL
#define tstrlen strlen
#define tgetenv getenv
#define tfopen fopen
#define tmkdir(dir) mkdir((dir), 0755)
#define tfseek fseeko
#define tftell ftello
#endif

#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* The simulated phone. */
enum {
    PHONE_WIDTH = 1080,
    PHONE_HEIGHT = 2400,
    STREAM_TYPE = 0,
    STREAM_ROTATION = 0,
    NAV_MODE = 0,
    VIDEO_PORT_OFFSET = 1,      /* video stream port = Connect port + 1 */
    AUDIO_PORT_OFFSET = 2,      /* audio stream port = Connect port + 2 */
    ROTATION_WINDOW = 1,
    AP_STATUS_OPEN = 1,
    AP_STATUS_CLOSED = 2,
    FAIL_NO_SOURCE = 2,         /* reason given to the send / receive fail callbacks */
    FAIL_NO_DESTINATION = 3,
    CHUNK_SIZE = 64 * 1024,
    PATH_LEN = 4096,
    BSSID_LEN = 256
};
#define AP_SSID TSTR("TCCP-STUB")
#define AP_PASSWORD TSTR("12345678")
#define PHONE_DIR_VARIABLE TSTR("TCCP_PHONE_DIR")
#define PHONE_DIR_NAME TSTR("TccpPhone")

/* Callback types, as declared by the delegates in TccpLib.cs and TccpLibCallbackHelper.cs. */
typedef void (TCCP_CALL *VideoPreviewCb)(int16_t port, int16_t eventPort, int16_t width, int16_t height, int16_t type, int16_t rotation, const tchar_t *extra, int16_t currentNavMode);
typedef void (TCCP_CALL *VideoConfigChangeCb)(int32_t wPort, int32_t width, int32_t height);
typedef void (TCCP_CALL *AudioPlayCb)(int16_t port);
typedef void (TCCP_CALL *RotateScreenCb)(int32_t id, int32_t orientation, int32_t rotationWindow);
typedef void (TCCP_CALL *ToggleDisplayStatusCb)(int32_t reason, int32_t displayId, int32_t isPause);
typedef void (TCCP_CALL *MsgNotifyCb)(int64_t id, const tchar_t *msgTitle, const tchar_t *msgContent, int64_t time);
typedef void (TCCP_CALL *TearDownCb)(void);
typedef void (TCCP_CALL *TccpConnectSuccessCb)(void);
typedef void (TCCP_CALL *TccpConnectFailCb)(void);
typedef void (TCCP_CALL *DragEventCb)(const tchar_t *dragInfo, const tchar_t *packageName);
typedef void (TCCP_CALL *InitFileTransferCb)(void);
typedef void (TCCP_CALL *StopPlayCb)(int32_t port);
typedef void (TCCP_CALL *RunningContentChangedCb)(int32_t port, const tchar_t *appName, const tchar_t *packageName, const tchar_t *iconBase64, int32_t canReparent, int32_t appType);
typedef void (TCCP_CALL *SendFileProgressCb)(const tchar_t *name, int32_t progress, int32_t type);
typedef void (TCCP_CALL *ReceiveProgressCb)(const tchar_t *fileId, const tchar_t *sendPath, const tchar_t *name, int32_t progress, int32_t type);
typedef void (TCCP_CALL *ReceiveSingleSuccessCb)(const tchar_t *path, int32_t type);
typedef void (TCCP_CALL *SendSingleSuccessCb)(const tchar_t *path, int32_t type);
typedef void (TCCP_CALL *SendFileFinishCb)(void);
typedef void (TCCP_CALL *ReceiveFileFinishCb)(void);
typedef void (TCCP_CALL *ReceiveFileCb)(int32_t transportMode, const tchar_t *path, int64_t fileSize, const tchar_t *packageName, const tchar_t *id);
typedef void (TCCP_CALL *SendFailCb)(const tchar_t *path, int32_t reason);
typedef void (TCCP_CALL *ReceiveFailCb)(const tchar_t *path, int32_t reason);
typedef void (TCCP_CALL *AdClipboardContentEventCb)(const tchar_t *content);
typedef void (TCCP_CALL *NavModeChangeCb)(int32_t navMode);
typedef void (TCCP_CALL *GetStorageSizeCb)(int64_t usedSize, int64_t totalSize);
typedef void (TCCP_CALL *GetCastWindowCountCb)(int32_t count);
typedef void (TCCP_CALL *FileTransferCancelCb)(int32_t type);
typedef void (TCCP_CALL *OpenApResultCb)(const tchar_t *ssid, const tchar_t *password, const tchar_t *bssid, int32_t status);
typedef void (TCCP_CALL *CloseApRequestCb)(void);
typedef void (TCCP_CALL *QueryApInfoResponseCb)(const tchar_t *ssid, const tchar_t *password, const tchar_t *bssid, int32_t status);

/* The callbacks that have been set. */
static VideoPreviewCb onVideoPreview;
static VideoConfigChangeCb onVideoConfigChange;
static AudioPlayCb onAudioPlay;
static RotateScreenCb onRotateScreen;
static ToggleDisplayStatusCb onToggleDisplayStatus;
static MsgNotifyCb onMsgNotify;
static TearDownCb onTearDown;
static TccpConnectSuccessCb onTccpConnectSuccess;
static TccpConnectFailCb onTccpConnectFail;
static DragEventCb onDragEvent;
static InitFileTransferCb onInitFileTransfer;
static StopPlayCb onStopPlay;
static RunningContentChangedCb onRunningContentChanged;
static SendFileProgressCb onSendFileProgress;
static ReceiveProgressCb onReceiveProgress;
static ReceiveSingleSuccessCb onReceiveSingleSuccess;
static SendSingleSuccessCb onSendSingleSuccess;
static SendFileFinishCb onSendFileFinish;
static ReceiveFileFinishCb onReceiveFileFinish;
static ReceiveFileCb onReceiveFile;
static SendFailCb onSendFail;
static ReceiveFailCb onReceiveFail;
static AdClipboardContentEventCb onAdClipboardContentEvent;
static NavModeChangeCb onNavModeChange;
static GetStorageSizeCb onGetStorageSize;
static GetCastWindowCountCb onGetCastWindowCount;
static FileTransferCancelCb onFileTransferCancel;
static OpenApResultCb onOpenApResult;
static CloseApRequestCb onCloseApRequest;
static QueryApInfoResponseCb onQueryApInfoResponse;

/* The state of the link. */
static int connected;
static int16_t videoPort, audioPort;
static int apOpen;
static tchar_t apBssid[BSSID_LEN];
static uintptr_t previewCount;

/* ---- Helpers ---------------------------------------------------------------------------------- */

static const tchar_t *or_empty(const tchar_t *s)
{
    return s ? s : TSTR("");
}

/* Copies src into dst (size characters), cut short if need be; returns 0 if it was cut. */
static int copy_str(tchar_t *dst, size_t size, const tchar_t *src)
{
    size_t n = tstrlen(src);
    int fits = n < size;

    if (!fits)
        n = size - 1;
    memcpy(dst, src, n * sizeof(tchar_t));
    dst[n] = 0;
    return fits;
}

/* dst = dir/name, dst holding PATH_LEN characters; returns 0 if it does not fit. */
static int join(tchar_t *dst, const tchar_t *dir, const tchar_t *name)
{
    size_t n = tstrlen(dir);

    if (n + 1 >= PATH_LEN || !copy_str(dst, PATH_LEN, dir))
        return 0;
    dst[n] = '/';
    return copy_str(dst + n + 1, PATH_LEN - n - 1, name);
}

/* The part of path after its last / or \. */
static const tchar_t *base_name(const tchar_t *path)
{
    const tchar_t *name = path;

    for (; *path; path++)
        if (*path == '/' || *path == '\\')
            name = path + 1;
    return name;
}

static const tchar_t *temp_dir(void)
{
    const tchar_t *dir = tgetenv(TSTR("TMPDIR"));

    if (!dir || !*dir)
        dir = tgetenv(TSTR("TEMP"));
    return dir && *dir ? dir : TSTR("/tmp");
}

/* Fills dir (PATH_LEN characters) with the phone folder and creates it; returns 0 on failure. */
static int phone_dir(tchar_t *dir)
{
    const tchar_t *set = tgetenv(PHONE_DIR_VARIABLE);

    if (set && *set) {
        if (!copy_str(dir, PATH_LEN, set))
            return 0;
    } else if (!join(dir, temp_dir(), PHONE_DIR_NAME)) {
        return 0;
    }
    tmkdir(dir);
    return 1;
}

/* One file copy: from where, to where, and whom to tell how far it got. */
typedef struct Transfer {
    const tchar_t *from, *to, *id;
    int32_t type;
    void (*progress)(const struct Transfer *t, int32_t percent);
} Transfer;

/* Copies t->from to t->to in chunks, reporting each whole percent gained and ending with 100.
   Returns 0, FAIL_NO_SOURCE or FAIL_NO_DESTINATION. */
static int copy_file(const Transfer *t)
{
    unsigned char chunk[CHUNK_SIZE];
    FILE *in, *out;
    int64_t size, done = 0;
    int32_t percent, last = 0;
    size_t n;
    int result = 0;

    in = tfopen(t->from, TSTR("rb"));
    if (!in)
        return FAIL_NO_SOURCE;
    out = tfopen(t->to, TSTR("wb"));
    if (!out) {
        fclose(in);
        return FAIL_NO_DESTINATION;
    }
    size = tfseek(in, 0, SEEK_END) == 0 ? (int64_t)tftell(in) : 0;
    tfseek(in, 0, SEEK_SET);
    while ((n = fread(chunk, 1, sizeof chunk, in)) > 0) {
        if (fwrite(chunk, 1, n, out) != n) {
            result = FAIL_NO_DESTINATION;
            break;
        }
        done += (int64_t)n;
        percent = size > 0 ? (int32_t)(done * 100 / size) : 100;
        if (percent > last && percent < 100) {
            last = percent;
            t->progress(t, percent);
        }
    }
    if (result == 0 && ferror(in))
        result = FAIL_NO_SOURCE;
    fclose(in);
    if (fclose(out) != 0 && result == 0)
        result = FAIL_NO_DESTINATION;
    if (result == 0)
        t->progress(t, 100);
    return result;
}

static void receive_progress(const Transfer *t, int32_t percent)
{
    if (onReceiveProgress)
        onReceiveProgress(t->id, t->from, t->to, percent, t->type);
}

static void send_progress(const Transfer *t, int32_t percent)
{
    if (onSendFileProgress)
        onSendFileProgress(t->from, percent, t->type);
}

static void announce_video(void)
{
    if (onVideoPreview)
        onVideoPreview(videoPort, videoPort, PHONE_WIDTH, PHONE_HEIGHT, STREAM_TYPE, STREAM_ROTATION, TSTR(""), NAV_MODE);
}

/* ---- The link ----------------------------------------------------------------------------------- */

TCCP_API void TCCP_CALL Connect(const tchar_t *ip, uint16_t port)
{
    (void)ip;
    connected = 1;
    videoPort = (int16_t)(port + VIDEO_PORT_OFFSET);
    audioPort = (int16_t)(port + AUDIO_PORT_OFFSET);
    if (onTccpConnectSuccess)
        onTccpConnectSuccess();
    announce_video();
    if (onAudioPlay)
        onAudioPlay(audioPort);
}

TCCP_API void TCCP_CALL DisConnect(void)
{
    connected = 0;
}

TCCP_API void TCCP_CALL TearDown(void)
{
    if (onTearDown)
        onTearDown();
}

TCCP_API void TCCP_CALL OpenMainScreen(void)
{
    if (connected)
        announce_video();
}

TCCP_API void TCCP_CALL NotifyStreamClosed(uint32_t dwPort)
{
    if (onStopPlay)
        onStopPlay((int32_t)dwPort);
}

TCCP_API void TCCP_CALL RotateScreen(uint16_t wId, int32_t nDir)
{
    if (onRotateScreen)
        onRotateScreen(wId, nDir, ROTATION_WINDOW);
}

/* ---- The hotspot -------------------------------------------------------------------------------- */

TCCP_API void TCCP_CALL OpenAP(const tchar_t *blueTooth)
{
    blueTooth = or_empty(blueTooth);
    copy_str(apBssid, BSSID_LEN, blueTooth);
    apOpen = 1;
    if (onOpenApResult)
        onOpenApResult(AP_SSID, AP_PASSWORD, blueTooth, AP_STATUS_OPEN);
}

TCCP_API void TCCP_CALL CloseAP(void)
{
    apOpen = 0;
}

TCCP_API void TCCP_CALL QueryApInfo(void)
{
    if (onQueryApInfoResponse)
        onQueryApInfoResponse(AP_SSID, AP_PASSWORD, apBssid, apOpen ? AP_STATUS_OPEN : AP_STATUS_CLOSED);
}

/* ---- The phone's storage -------------------------------------------------------------------------- */

TCCP_API void TCCP_CALL RequestStorageSize(void)
{
    tchar_t dir[PATH_LEN];
    int64_t used = 0, total = 0;

    if (phone_dir(dir)) {
#ifdef _WIN32
        ULARGE_INTEGER size, avail;
        if (GetDiskFreeSpaceExW(dir, NULL, &size, &avail)) {
            total = (int64_t)size.QuadPart;
            used = (int64_t)(size.QuadPart - avail.QuadPart);
        }
#else
        struct statvfs fs;
        if (statvfs(dir, &fs) == 0) {
            total = (int64_t)fs.f_blocks * (int64_t)fs.f_frsize;
            used = (int64_t)(fs.f_blocks - fs.f_bfree) * (int64_t)fs.f_frsize;
        }
#endif
    }
    if (onGetStorageSize)
        onGetStorageSize(used, total);
}

/* Receives the phone's file uri (a local path) into savePath. */
TCCP_API void TCCP_CALL DownloadFile(const tchar_t *uri, const tchar_t *name, const tchar_t *format, int32_t type,
                                     const tchar_t *packageName, const tchar_t *savePath, const tchar_t *id)
{
    Transfer t = { or_empty(uri), or_empty(savePath), or_empty(id), type, receive_progress };
    int failure;

    (void)name;
    (void)format;
    (void)packageName;
    failure = copy_file(&t);
    if (failure) {
        if (onReceiveFail)
            onReceiveFail(t.to, failure);
        return;
    }
    if (onReceiveSingleSuccess)
        onReceiveSingleSuccess(t.to, type);
    if (onReceiveFileFinish)
        onReceiveFileFinish();
}

/* Sends the local file path into the phone folder. */
TCCP_API void TCCP_CALL SendFile(const tchar_t *path, uint32_t videoPort, uint32_t type, const tchar_t *id)
{
    tchar_t dir[PATH_LEN], dest[PATH_LEN];
    Transfer t = { or_empty(path), dest, or_empty(id), (int32_t)type, send_progress };

    (void)videoPort;
    if (!phone_dir(dir) || !join(dest, dir, base_name(t.from)) || copy_file(&t) != 0) {
        if (onSendFail)
            onSendFail(t.from, FAIL_NO_SOURCE);
        return;
    }
    if (onSendSingleSuccess)
        onSendSingleSuccess(t.from, t.type);
}

/* ---- The renderer: handles only, nothing is drawn ------------------------------------------------- */

TCCP_API void *TCCP_CALL SetupPreview(const tchar_t *streamNetAddr, int32_t nWidth, int32_t nHeight, int32_t nFrequency,
                                      int32_t nChannels, int32_t nBitsPerSample, void *pParent)
{
    (void)streamNetAddr;
    (void)nWidth;
    (void)nHeight;
    (void)nFrequency;
    (void)nChannels;
    (void)nBitsPerSample;
    (void)pParent;
    return (void *)++previewCount;
}

TCCP_API void TCCP_CALL SendPreviewMessage(void *lpHandle, uint32_t dwMsg, void *lpParam) { (void)lpHandle; (void)dwMsg; (void)lpParam; }
TCCP_API void TCCP_CALL ReparentPreviewContent(void *lpHandle, uint32_t mode, uint32_t toPort) { (void)lpHandle; (void)mode; (void)toPort; }
TCCP_API void TCCP_CALL SetPreviewFps(void *lpHandle, uint32_t fps) { (void)lpHandle; (void)fps; }
TCCP_API void TCCP_CALL SendPreviewUIBCMessage(void *lpHandle, uint32_t dwMsg, void *lpParam) { (void)lpHandle; (void)dwMsg; (void)lpParam; }
TCCP_API void TCCP_CALL SendHomeKeyEvent(void *lpHandle) { (void)lpHandle; }
TCCP_API void TCCP_CALL SendBackKeyEvent(void *lpHandle) { (void)lpHandle; }
TCCP_API void TCCP_CALL SendAppSwitchKeyEvent(void *lpHandle) { (void)lpHandle; }
TCCP_API void TCCP_CALL RotateScreenRotation0(void *lpHandle) { (void)lpHandle; }
TCCP_API void TCCP_CALL RotateScreenRotation90(void *lpHandle) { (void)lpHandle; }
TCCP_API void TCCP_CALL RotateScreenRotation180(void *lpHandle) { (void)lpHandle; }
TCCP_API void TCCP_CALL RotateScreenRotation270(void *lpHandle) { (void)lpHandle; }
TCCP_API void TCCP_CALL UpdateSziePreview(void *lpHandle) { (void)lpHandle; }
TCCP_API void TCCP_CALL RefreshPreview(void *lpHandle) { (void)lpHandle; }
TCCP_API void TCCP_CALL ClosePreview(void *lpHandle) { (void)lpHandle; }
TCCP_API void TCCP_CALL SetMouseMode(void *lpHandle, uint32_t mouseMode) { (void)lpHandle; (void)mouseMode; }

/* ---- Calls the stand-in accepts and ignores ------------------------------------------------------ */

TCCP_API void TCCP_CALL OpenMsgNotify(uint32_t dwId, uint32_t dwMode) { (void)dwId; (void)dwMode; }
TCCP_API void TCCP_CALL SetFps(uint32_t port, uint32_t fps) { (void)port; (void)fps; }
TCCP_API void TCCP_CALL SetLogPath(const tchar_t *lpLogPath) { (void)lpLogPath; }
TCCP_API void TCCP_CALL ReparentContent(uint32_t mode, uint32_t fromPort, uint32_t toPort) { (void)mode; (void)fromPort; (void)toPort; }
TCCP_API void TCCP_CALL CancelFileTransfer(void) {}
TCCP_API void TCCP_CALL SetFileTransferConfig(const tchar_t *keepFilePath, int32_t isCheck, int32_t algorithmType, int32_t delay) { (void)keepFilePath; (void)isCheck; (void)algorithmType; (void)delay; }
TCCP_API void TCCP_CALL ReceiveFile(int32_t isReceive, int32_t transportMode, const tchar_t *path, const tchar_t *keepPath, const tchar_t *packageName, const tchar_t *id) { (void)isReceive; (void)transportMode; (void)path; (void)keepPath; (void)packageName; (void)id; }
TCCP_API void TCCP_CALL SetClipboardContent(const tchar_t *content) { (void)content; }
TCCP_API void TCCP_CALL Test(void) {}
TCCP_API void TCCP_CALL ConfirmFileTask(const tchar_t *fileInfoJson, int32_t responseCode) { (void)fileInfoJson; (void)responseCode; }
TCCP_API void TCCP_CALL SendShortcutType(uint32_t type, uint32_t videoPort) { (void)type; (void)videoPort; }

/* ---- Callback registration ----------------------------------------------------------------------- */

TCCP_API void TCCP_CALL SetOnVideoPreviewCallback(VideoPreviewCb callback) { onVideoPreview = callback; }
TCCP_API void TCCP_CALL SetOnVideoConfigChangeCallback(VideoConfigChangeCb callback) { onVideoConfigChange = callback; }
TCCP_API void TCCP_CALL SetOnAudioPlayCallback(AudioPlayCb callback) { onAudioPlay = callback; }
TCCP_API void TCCP_CALL SetOnRotateScreenCallback(RotateScreenCb callback) { onRotateScreen = callback; }
TCCP_API void TCCP_CALL SetOnToggleDisplayStatusCallback(ToggleDisplayStatusCb callback) { onToggleDisplayStatus = callback; }
TCCP_API void TCCP_CALL SetOnMsgNotifyCallback(MsgNotifyCb callback) { onMsgNotify = callback; }
TCCP_API void TCCP_CALL SetOnTearDownCallback(TearDownCb callback) { onTearDown = callback; }
TCCP_API void TCCP_CALL SetOnTccpConnectSuccessCallback(TccpConnectSuccessCb callback) { onTccpConnectSuccess = callback; }
TCCP_API void TCCP_CALL SetOnTccpConnectFailCallback(TccpConnectFailCb callback) { onTccpConnectFail = callback; }
TCCP_API void TCCP_CALL SetOnDragEventCallback(DragEventCb callback) { onDragEvent = callback; }
TCCP_API void TCCP_CALL SetOnInitFileTransferCallback(InitFileTransferCb callback) { onInitFileTransfer = callback; }
TCCP_API void TCCP_CALL SetOnStopPlayCallback(StopPlayCb callback) { onStopPlay = callback; }
TCCP_API void TCCP_CALL SetOnRunningContentChangedCallback(RunningContentChangedCb callback) { onRunningContentChanged = callback; }
TCCP_API void TCCP_CALL SetOnSendFileProgressCallback(SendFileProgressCb callback) { onSendFileProgress = callback; }
TCCP_API void TCCP_CALL SetOnReceiveProgressCallback(ReceiveProgressCb callback) { onReceiveProgress = callback; }
TCCP_API void TCCP_CALL SetOnReceiveSingleSuccessCallback(ReceiveSingleSuccessCb callback) { onReceiveSingleSuccess = callback; }
TCCP_API void TCCP_CALL SetOnSendSingleSuccessCallback(SendSingleSuccessCb callback) { onSendSingleSuccess = callback; }
TCCP_API void TCCP_CALL SetOnSendFileFinishCallback(SendFileFinishCb callback) { onSendFileFinish = callback; }
TCCP_API void TCCP_CALL SetOnReceiveFileFinishCallback(ReceiveFileFinishCb callback) { onReceiveFileFinish = callback; }
TCCP_API void TCCP_CALL SetOnReceiveFileCallback(ReceiveFileCb callback) { onReceiveFile = callback; }
TCCP_API void TCCP_CALL SetOnSendFailCallback(SendFailCb callback) { onSendFail = callback; }
TCCP_API void TCCP_CALL SetOnReceiveFailCallback(ReceiveFailCb callback) { onReceiveFail = callback; }
TCCP_API void TCCP_CALL SetOnAdClipboardContentEventCallback(AdClipboardContentEventCb callback) { onAdClipboardContentEvent = callback; }
TCCP_API void TCCP_CALL SetOnNavModeChangeCallback(NavModeChangeCb callback) { onNavModeChange = callback; }
TCCP_API void TCCP_CALL SetOnGetStorageSizeCallback(GetStorageSizeCb callback) { onGetStorageSize = callback; }
TCCP_API void TCCP_CALL SetOnGetCastWindowCountCallback(GetCastWindowCountCb callback) { onGetCastWindowCount = callback; }
TCCP_API void TCCP_CALL SetOnFileTransferCancelCallback(FileTransferCancelCb callback) { onFileTransferCancel = callback; }
TCCP_API void TCCP_CALL SetOnOpenApResultCallback(OpenApResultCb callback) { onOpenApResult = callback; }
TCCP_API void TCCP_CALL SetOnCloseApRequestCallback(CloseApRequestCb callback) { onCloseApRequest = callback; }
TCCP_API void TCCP_CALL SetOnQueryApInfoResponseCallback(QueryApInfoResponseCb callback) { onQueryApInfoResponse = callback; }
