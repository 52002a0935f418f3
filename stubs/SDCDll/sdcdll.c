/*
 * Stand-in for SDCDll.dll, the native HART DD engine that SDCModule (038) drives. The real
 * engine reads and runs device descriptions; this small library serves one built-in device
 * description (a root menu with a float, an enum, a string, a bit enum, two methods and a page)
 * made only of HART universal and common-practice commands, so it fits any device. The range
 * setup method runs on a thread of its own and asks the user through the method callbacks
 * (a message, a choice from a list, a value to edit) before it writes the range. Values
 * are read from and written to the device through the SendCommand callback that the managed
 * side registers, so they are whatever the device (or its stand-in) answers. Only the entry
 * points that the managed code calls are here. Built by stubs/SDCDll/SDCDll.csproj with gcc.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

/* managed enums: SDCModuleOperatingState, menuItemDrawingStyles, variableType, RETURNCODE */
enum { ST_STARTINGUP = 1 };
enum { MDS_VAR = 1, MDS_ENUM = 3, MDS_BITENUM = 4, MDS_METHOD = 7, MDS_PAGE = 17, MDS_MENU = 19 };
enum { VT_UNSIGNED = 2, VT_FLOAT = 3, VT_ENUM = 5, VT_BITENUM = 6, VT_ASCII = 7 };
enum { IDS_INITIAL, IDS_VALID, IDS_STALE, IDS_INVALID };
enum { RC_SUCCESS = 0, RC_FAILURE = 1 };
enum { EDIT_OFFLINE = 1 }; /* DeviceEditMode.Offline */
enum { ERR_NONE = 0, ERR_FAILURE = 1, ERR_INVALID_ITEM = 2, ERR_INVALID_VALUE = 3 };
#define START_SDCDLL_ERROR 4096u
#define SDCDLL_GENERATE_DEVICE_ERROR 2048u
#define USER_CANCEL 2147483648u
#define MSG_DDUPDATE 2u /* MessageList.DDUpdate */
/* DD classes of a variable (hCVarGetClass) */
#define CLASS_DIAGNOSTIC 0x1
#define CLASS_LOOP_WARNING 0x2
#define CLASS_DYNAMIC 0x4

typedef int (*SendCommandFn)(uint8_t cmd, uint8_t *send, uint8_t sendCount, uint8_t *recv, uint8_t *recvCount, uint8_t *commStatus);
typedef void (*OperatingInfoFn)(uint32_t result, uint32_t warning, uint32_t progress, int *cancel, int state);
typedef void (*NotifyUIFn)(uint32_t messageID, uint32_t changedItem);
typedef void (*HostNoResponseFn)(int statusCode);
typedef void (*ErrorResponseFn)(const uint16_t *description);
typedef int (*GeneralLogFn)(int channel, const uint16_t *general, const uint16_t *special);
typedef void (*UploadProgressFn)(float progress, int *cancel);
typedef void (*MethodExecutingFn)(int isExecuting);
typedef void (*MethodDialogFn)(void *methodCall);
typedef void (*MethodDataFn)(void *methodCall, void *showData, void *userInputData);

typedef struct { uint32_t value; const char *label; } EnumVal;

typedef struct Item {
    uint32_t id;
    int style, type;
    const char *label, *help, *unit;
    const struct Item *unitVar;       /* enum whose current entry names this variable's unit */
    uint8_t readCmd, offset, size, writeCmd;
    const EnumVal *enums;
    int enumCount;
    const char *defaultValue;
    struct Item *children[8];
    int childCount;
    int classes;
    /* instance data */
    int state, changed, edited;
    double f;
    uint32_t u;
    char s[33];
    double editF;
    uint32_t editU;
    char editS[33];
} Item;

static const EnumVal unitCodes[] = { {6, "psi"}, {7, "bar"}, {12, "kPa"} };
static const EnumVal statusBits[] = { {0x01, "Maintenance required"}, {0x02, "Device variable alert"}, {0x04, "Critical power failure"} };

static Item pvUnit = { 1002, MDS_ENUM, VT_ENUM, "PV Unit", "Unit of the primary variable", NULL, NULL, 1, 0, 1, 44, unitCodes, 3, "12", {0}, 0, CLASS_LOOP_WARNING };
static Item pv = { 1001, MDS_VAR, VT_FLOAT, "PV", "Primary variable", NULL, &pvUnit, 1, 1, 4, 0, NULL, 0, "0", {0}, 0, CLASS_DYNAMIC };
static Item tag = { 1003, MDS_VAR, VT_ASCII, "Long Tag", "Long tag of the device", NULL, NULL, 20, 0, 32, 22, NULL, 0, "" };
static Item damping = { 1004, MDS_VAR, VT_FLOAT, "Damping", "PV damping value", "s", NULL, 15, 11, 4, 34, NULL, 0, "0.5" };
static Item status48 = { 1005, MDS_BITENUM, VT_BITENUM, "Device Status", "Extended device status", NULL, NULL, 48, 0, 1, 0, statusBits, 3, "0", {0}, 0, CLASS_DIAGNOSTIC | CLASS_DYNAMIC };
static Item selfTest = { 1006, MDS_METHOD, 0, "Self test", "Runs the device self test", NULL, NULL, 41, 0, 0, 0, NULL, 0, NULL };
static Item deviceId = { 1008, MDS_VAR, VT_UNSIGNED, "Device ID", "Unique device identifier", NULL, NULL, 0, 9, 3, 0, NULL, 0, "0" };
static Item rangeSetup = { 1009, MDS_METHOD, 0, "Range setup", "Sets the range unit and the upper range value of the PV", NULL, NULL, 15, 0, 0, 35, NULL, 0, NULL };
static Item info = { 1007, MDS_PAGE, 0, "Device info", "", NULL, NULL, 0, 0, 0, 0, NULL, 0, NULL, { &deviceId }, 1 };
static Item root = { 1000, MDS_MENU, 0, "Online", "", NULL, NULL, 0, 0, 0, 0, NULL, 0, NULL,
                     { &pv, &pvUnit, &tag, &damping, &status48, &selfTest, &rangeSetup, &info }, 8 };
static Item upload = { 1100, MDS_MENU, 0, "Upload variables", "", NULL, NULL, 0, 0, 0, 0, NULL, 0, NULL,
                       { &pvUnit, &tag, &damping }, 3 };
static Item *const allItems[] = { &root, &pv, &pvUnit, &tag, &damping, &status48, &selfTest, &rangeSetup, &info, &deviceId, &upload };
#define ITEM_COUNT ((int)(sizeof(allItems) / sizeof(allItems[0])))

typedef struct {
    int loaded, online;
    uint8_t commStatus[2];
    char name[33];
    Item *active[ITEM_COUNT];
    int activeCount;
} Device;

static Device device;
static int supportEnabled, paused, editMode, methodExecuting, updatePeriod = 500;
static uint32_t logFlags, loadedIdentity[2];
static char text[64];
static uint16_t wide[128];

static SendCommandFn sendCommand;
static OperatingInfoFn operatingInfo;
static NotifyUIFn notifyUI;
static HostNoResponseFn hostNoResponse;
static ErrorResponseFn errorResponse;
static GeneralLogFn generalLog;
static MethodExecutingFn methodExecutingFn;
static MethodDialogFn constructMethodDialog, closeMethodDialog;
static MethodDataFn showMethodsData;

/* the managed DeviceIdentity struct, passed by value */
typedef struct {
    uint16_t wManufacturer, wDeviceType;
    uint8_t cUniversalRev, cDeviceRev, cSoftwareRev, cHardwareRev, cZeroFlags, PollAddr;
    uint8_t cRespPreambles, cReqPreambles, cMaxDevVars, cExtDevStatus, cInternalFlags;
    uint16_t wCfgChngCnt;
    uint32_t dwDeviceId;
} DeviceIdentity;

static const uint16_t *toWide(const char *s)
{
    int i = 0;
    for (; s[i] && i < 127; i++) wide[i] = (unsigned char)s[i];
    wide[i] = 0;
    return wide;
}

static void logLine(int channel, const char *s)
{
    if (generalLog && logFlags) generalLog(channel, toWide(s), NULL);
}

static Item *findItem(const void *p)
{
    for (int i = 0; i < ITEM_COUNT; i++)
        if (allItems[i] == p) return allItems[i];
    return NULL;
}

static int isVariable(const Item *it) { return it && it->type != 0; }

static const char *enumLabel(const Item *it, uint32_t v)
{
    for (int i = 0; i < it->enumCount; i++)
        if (it->enums[i].value == v) return it->enums[i].label;
    return "";
}

/* one HART transaction through the managed SendCommand callback; 0 on success */
static int transact(uint8_t cmd, uint8_t *send, uint8_t sendCount, uint8_t *recv, uint8_t *recvCount)
{
    if (!sendCommand || !supportEnabled) return -1;
    *recvCount = 255;
    int rc = sendCommand(cmd, send, sendCount, recv, recvCount, device.commStatus);
    if (rc != 0) {
        if (hostNoResponse) hostNoResponse(rc);
        return rc;
    }
    /* response codes 1..7 and 9..15 are errors, 8 and above 15 warnings or success */
    uint8_t code = device.commStatus[0];
    if (code != 0 && code < 16 && code != 8) {
        snprintf(text, sizeof text, "Command %d: response code %d", cmd, code);
        if (errorResponse) errorResponse(toWide(text));
        return code;
    }
    return 0;
}

static float getFloat(const uint8_t *p)
{
    uint32_t v = (uint32_t)p[0] << 24 | (uint32_t)p[1] << 16 | (uint32_t)p[2] << 8 | p[3];
    float f;
    memcpy(&f, &v, 4);
    return f;
}

static void putFloat(uint8_t *p, float f)
{
    uint32_t v;
    memcpy(&v, &f, 4);
    p[0] = v >> 24; p[1] = v >> 16; p[2] = v >> 8; p[3] = v;
}

static void setDefault(Item *it)
{
    if (it->type == VT_FLOAT) it->f = atof(it->defaultValue);
    else if (it->type == VT_ASCII) snprintf(it->s, sizeof it->s, "%s", it->defaultValue);
    else it->u = (uint32_t)strtoul(it->defaultValue, NULL, 10);
}

static int readItem(Item *it, int retries, int offline)
{
    if (!isVariable(it)) return RC_FAILURE;
    if (offline || !device.online) {
        setDefault(it);
        it->state = IDS_VALID;
        return RC_SUCCESS;
    }
    uint8_t recv[256], count;
    int rc;
    do {
        rc = transact(it->readCmd, NULL, 0, recv, &count);
    } while (rc != 0 && --retries > 0);
    if (rc != 0 || count < it->offset + it->size) {
        it->state = IDS_INVALID;
        return RC_FAILURE;
    }
    const uint8_t *p = recv + it->offset;
    double oldF = it->f; uint32_t oldU = it->u; char oldS[33];
    memcpy(oldS, it->s, sizeof oldS);
    if (it->type == VT_FLOAT) it->f = getFloat(p);
    else if (it->type == VT_ASCII) {
        memcpy(it->s, p, it->size);
        it->s[it->size] = 0;
        for (int i = it->size - 1; i >= 0 && (it->s[i] == ' ' || it->s[i] == 0); i--) it->s[i] = 0;
    } else {
        it->u = 0;
        for (int i = 0; i < it->size; i++) it->u = it->u << 8 | p[i];
    }
    if (it->state != IDS_VALID || oldF != it->f || oldU != it->u || strcmp(oldS, it->s)) it->changed = 1;
    it->state = IDS_VALID;
    return RC_SUCCESS;
}

static int writeItem(Item *it)
{
    if (!isVariable(it) || !it->writeCmd) return RC_FAILURE;
    double f = it->edited ? it->editF : it->f;
    uint32_t u = it->edited ? it->editU : it->u;
    const char *s = it->edited ? it->editS : it->s;
    uint8_t send[32], recv[256], count, n;
    if (it->type == VT_FLOAT) { putFloat(send, (float)f); n = 4; }
    else if (it->type == VT_ASCII) { memset(send, ' ', 32); memcpy(send, s, strlen(s)); n = 32; }
    else { send[0] = (uint8_t)u; n = 1; }
    if (device.online && transact(it->writeCmd, send, n, recv, &count) != 0) return RC_FAILURE;
    if (it->type == VT_FLOAT) it->f = f;
    else if (it->type == VT_ASCII) snprintf(it->s, sizeof it->s, "%s", s);
    else it->u = u;
    it->edited = 0;
    it->changed = 1;
    it->state = IDS_VALID;
    if (notifyUI) notifyUI(MSG_DDUPDATE, it->id);
    return RC_SUCCESS;
}

static const char *valueText(const Item *it, int edit)
{
    double f = edit && it->edited ? it->editF : it->f;
    uint32_t u = edit && it->edited ? it->editU : it->u;
    const char *s = edit && it->edited ? it->editS : it->s;
    if (it->type == VT_FLOAT) snprintf(text, sizeof text, "%.2f", f);
    else if (it->type == VT_ASCII) snprintf(text, sizeof text, "%s", s);
    else if (it->type == VT_ENUM) snprintf(text, sizeof text, "%s", enumLabel(it, u));
    else if (it->type == VT_BITENUM) {
        text[0] = 0;
        for (int i = 0; i < it->enumCount; i++)
            if (u & it->enums[i].value) {
                if (text[0]) strncat(text, "|", sizeof text - strlen(text) - 1);
                strncat(text, it->enums[i].label, sizeof text - strlen(text) - 1);
            }
    } else snprintf(text, sizeof text, "%u", u);
    return text;
}

/* ---- engine life cycle ---- */

EXPORT uint32_t StartSDCDLL(void **sdcDll, const uint16_t *language, const uint16_t *libraryPath, DeviceIdentity id)
{
    int cancel = 0;
    (void)language; (void)libraryPath;
    if (!supportEnabled || !sendCommand) return START_SDCDLL_ERROR;
    if (operatingInfo) operatingInfo(0, 0, 10, &cancel, ST_STARTINGUP);
    if (cancel) return USER_CANCEL;
    memset(&device, 0, sizeof device);
    for (int i = 0; i < ITEM_COUNT; i++) {
        allItems[i]->state = IDS_INITIAL;
        allItems[i]->edited = allItems[i]->changed = 0;
        if (isVariable(allItems[i])) setDefault(allItems[i]);
    }
    device.online = editMode != EDIT_OFFLINE;
    if (device.online) {
        /* identify the device: command 0 must answer */
        if (readItem(&deviceId, 3, 0) != RC_SUCCESS) return SDCDLL_GENERATE_DEVICE_ERROR;
        if (operatingInfo) operatingInfo(0, 0, 84, &cancel, ST_STARTINGUP);
        if (cancel) return USER_CANCEL;
        readItem(&tag, 1, 0);
    }
    snprintf(device.name, sizeof device.name, "HART device %04X/%04X", id.wManufacturer, id.wDeviceType);
    device.loaded = 1;
    loadedIdentity[0] = id.wManufacturer;
    loadedIdentity[1] = id.wDeviceType;
    logLine(0x100, "Device description loaded"); /* CONST_LOG_INFO */
    *sdcDll = &device;
    return 0;
}

EXPORT int CloseSDCDLL(void) { device.loaded = 0; device.online = 0; return 1; }
EXPORT void SetDeviceEditMode(int mode) { editMode = mode; }
EXPORT int IsDeviceExist(DeviceIdentity id) { return loadedIdentity[0] == id.wManufacturer && loadedIdentity[1] == id.wDeviceType && (id.wManufacturer || id.wDeviceType); }
EXPORT int ReadCriticalParams(void) { return device.loaded && readItem(&pvUnit, 1, 0) == RC_SUCCESS; }
EXPORT int ReadCriticalParamsOnline(void) { return ReadCriticalParams(); }
EXPORT int GetCriticalParamsStatus(void) { return pvUnit.state == IDS_VALID; }
EXPORT int SDCLanguageChangeProc(void) { return 1; }
EXPORT void SetUpdatePeriodStatic(int period) { updatePeriod = period; }
EXPORT void PauseSDCMainThreads(void) { paused = 1; }
EXPORT void ContinueSDCMainThreads(void) { paused = 0; }
EXPORT void EnableSupportModules(int enable) { supportEnabled = enable; }
EXPORT void PermitLog(uint32_t flags) { logFlags = flags; }
EXPORT void SetSDCUIThreadID(uint32_t threadId) { (void)threadId; }
EXPORT void *GetLogBuffPtr(void) { return NULL; }
EXPORT void RegisterUpdateLogEvent(void *fn) { (void)fn; }

/* ---- callback registration: the engine keeps the function pointers ---- */

EXPORT int RegisterSendCommandSyncEventHandler(SendCommandFn fn) { sendCommand = fn; return 1; }
EXPORT int RegisterSDCModuleOperatingInfoEventHandler(OperatingInfoFn fn) { operatingInfo = fn; return 1; }
EXPORT int RegisterNotifyUIUpdateAsyncEventHandler(NotifyUIFn fn) { notifyUI = fn; return 1; }
EXPORT int RegisterNotifyHostNoResponseSyncEventHandler(HostNoResponseFn fn) { hostNoResponse = fn; return 1; }
EXPORT int RegisterNotifyErrorResponseCodeSyncEventHandler(ErrorResponseFn fn) { errorResponse = fn; return 1; }
EXPORT int RegisterGeneralLogEventHandler(GeneralLogFn fn) { generalLog = fn; return 1; }
EXPORT int RegisterNotifyMethodExecutingEventHandler(MethodExecutingFn fn) { methodExecutingFn = fn; return 1; }
/* callbacks the stand-in never needs to call */
#define KEEP(name) EXPORT int name(void *fn) { (void)fn; return 1; }
KEEP(RegisterIsAppCommunicationEnabledSyncEventHandler)
KEEP(RegisterDisableAppCommunicationRequestSyncEventHandler)
KEEP(RegisterEnableAppCommunicationRequestSyncEventHandler)
KEEP(RegisterHandleCommRetrySyncEventHandler)
KEEP(RegisterNotifyCommErrorResponseCodeSyncEventHandler)
KEEP(RegisterNotifyUIAbnormalDeviceStatusSyncEventHandler)
KEEP(RegisterNotifyUIDeviceStatusUpdateExtendTabAsyncEventHandler)
KEEP(RegisterUpdateUICommStatusAsyncEventHandler)
KEEP(RegisterUpdateUIDeviceStatusAsyncEventHandler)
KEEP(RegisterSystemSleepEventHandler)
EXPORT int RegisterConstructMethodDialogSyncEventHandler(MethodDialogFn fn) { constructMethodDialog = fn; return 1; }
EXPORT int RegisterShowMethodsDataSyncEventHandler(MethodDataFn fn) { showMethodsData = fn; return 1; }
EXPORT int RegisterCloseMethodDialogSyncEventHandler(MethodDialogFn fn) { closeMethodDialog = fn; return 1; }
KEEP(RegisterVariableChangeWarningSyncEventHandler)
KEEP(RegisterConstructMethodMenuSyncEventHandler)
KEEP(RegisterGetUIImageSizeSyncEventHandler)
KEEP(RegisterGetUIStringSizeSyncEventHandler)

EXPORT int DeregisterCommSupport(void) { sendCommand = NULL; hostNoResponse = NULL; errorResponse = NULL; return 1; }
EXPORT int DeregisterModuleSupport(void) { notifyUI = NULL; operatingInfo = NULL; return 1; }
EXPORT int DeregisterLogSupport(void) { generalLog = NULL; return 1; }
EXPORT int DeregisterMethodSupport(void)
{
    methodExecutingFn = NULL; constructMethodDialog = closeMethodDialog = NULL; showMethodsData = NULL;
    return 1;
}
EXPORT int DeregisterThreadSupport(void) { return 1; }
EXPORT int DeregisterFileSupport(void) { return 1; }

/* ---- device ---- */

EXPORT int SDChCddbDeviceGetDeviceStatus(Device *d) { return d && d->loaded && d->online ? 1 : 0; }
EXPORT const char *SDChCddbDeviceGetDeviceName(Device *d) { return d ? d->name : ""; }
EXPORT int SDChCddbDeviceGetStandardCommStatus(Device *d) { return d ? d->commStatus[0] : -1; }
EXPORT int SDChCddbDeviceGetStandardDeviceStatus(Device *d) { return d ? d->commStatus[1] : -1; }
/* the engine's idle work: reads the stale active variables and tells the UI which of them
   changed their value */
EXPORT void SDChCddbDeviceDoIdle(Device *d)
{
    if (!d || paused || methodExecuting) return;
    for (int i = 0; i < d->activeCount; i++) {
        Item *it = d->active[i];
        if (it->state == IDS_VALID) continue;
        int wasValid = it->state != IDS_INITIAL; double f = it->f; uint32_t u = it->u; char s[33];
        memcpy(s, it->s, sizeof s);
        if (readItem(it, 1, !d->online) == RC_SUCCESS && notifyUI
            && (!wasValid || f != it->f || u != it->u || strcmp(s, it->s)))
            notifyUI(MSG_DDUPDATE, it->id);
    }
}

EXPORT void SDChCddbDeviceAbortUIChanges(Device *d)
{
    (void)d;
    for (int i = 0; i < ITEM_COUNT; i++) allItems[i]->edited = 0;
}

/* commits an edit into the instance value without sending it to the device */
EXPORT void SDChCddbDeviceCommitUIOneChange(Device *d, Item *it)
{
    (void)d;
    if (!findItem(it) || !it->edited) return;
    it->f = it->editF; it->u = it->editU;
    memcpy(it->s, it->editS, sizeof it->s);
    it->edited = 0;
    it->changed = 1;
}

/* the screens' Send: writes every edited variable to the device */
EXPORT void SDChCddbDeviceCommitUIChanges(Device *d)
{
    (void)d;
    for (int i = 0; i < ITEM_COUNT; i++)
        if (allItems[i]->edited) writeItem(allItems[i]);
}

/* edits not yet sent: what Send would write, and what leaving the screens asks about */
EXPORT int SDChCddbDeviceIsVariablesChanged(Device *d)
{
    (void)d;
    for (int i = 0; i < ITEM_COUNT; i++)
        if (allItems[i]->edited) return 1;
    return 0;
}

EXPORT int SDChCddbDeviceReadVariables(Device *d, Item **items, int count)
{
    int rc = RC_SUCCESS;
    for (int i = 0; i < count; i++)
        if (!findItem(items[i]) || readItem(items[i], 1, !d->online) != RC_SUCCESS) rc = RC_FAILURE;
    return rc;
}

EXPORT int SDChCddbDeviceRefreshActiveVariableList(Device *d, Item **items, int count)
{
    d->activeCount = 0;
    for (int i = 0; i < count && d->activeCount < ITEM_COUNT; i++)
        if (isVariable(findItem(items[i]))) d->active[d->activeCount++] = items[i];
    return RC_SUCCESS;
}

/* only the dynamic ones: the others keep the value read until they are written */
EXPORT int SDChCddbDeviceStaleActiveVariables(Device *d)
{
    for (int i = 0; i < d->activeCount; i++)
        if (d->active[i]->classes & CLASS_DYNAMIC) d->active[i]->state = IDS_STALE;
    return RC_SUCCESS;
}

EXPORT int SDChCddbDeviceStaleCmd48Status(Device *d)
{
    (void)d;
    status48.state = IDS_STALE;
    return RC_SUCCESS;
}

/* reads the stale and not yet read variables of the active list */
EXPORT int SDChCddbDeviceServiceReads(Device *d)
{
    int any = 0;
    if (paused || methodExecuting) return 0;
    for (int i = 0; i < d->activeCount; i++)
        if (d->active[i]->state != IDS_VALID) {
            readItem(d->active[i], 1, !d->online);
            any = 1;
        }
    return any;
}

EXPORT int SDChCddbDevicePublish(Device *d, uint32_t period)
{
    (void)period;
    SDChCddbDeviceStaleActiveVariables(d);
    SDChCddbDeviceServiceReads(d);
    return RC_SUCCESS;
}

EXPORT int SDChCddbDeviceReadVariableValueByPtr(Device *d, int retries, Item *it, int offline)
{
    if (!d || !findItem(it)) return RC_FAILURE;
    return readItem(it, retries, offline || !d->online);
}

EXPORT Item *SDChCddbDeviceReadVariableValueByID(Device *d, int retries, uint32_t id, int offline)
{
    for (int i = 0; i < ITEM_COUNT; i++)
        if (allItems[i]->id == id)
            return SDChCddbDeviceReadVariableValueByPtr(d, retries, allItems[i], offline) == RC_SUCCESS ? allItems[i] : NULL;
    return NULL;
}

EXPORT int SDChCddbDeviceWriteVariableValueByPtr(Device *d, int retries, Item *it)
{
    (void)retries;
    if (!d || !findItem(it)) return RC_FAILURE;
    return writeItem(it);
}

EXPORT int SDChCddbDeviceGetReadVariableCmd(Device *d, Item *it, int *cmd, int *transaction)
{
    if (!d || !isVariable(findItem(it))) return RC_FAILURE;
    *cmd = it->readCmd; *transaction = 0;
    return RC_SUCCESS;
}

EXPORT int SDChCddbDeviceGetWriteVariableCmd(Device *d, Item *it, int *cmd, int *transaction)
{
    if (!d || !isVariable(findItem(it)) || !it->writeCmd) return RC_FAILURE;
    *cmd = it->writeCmd; *transaction = 0;
    return RC_SUCCESS;
}

/* reads every variable of the description, reporting progress up to 95 percent */
EXPORT int SDChCddbDeviceUpload(Device *d, int retries, UploadProgressFn progress)
{
    int cancel = 0, n = 0, total = 0;
    for (int i = 0; i < ITEM_COUNT; i++) total += isVariable(allItems[i]);
    for (int i = 0; i < ITEM_COUNT; i++) {
        if (!isVariable(allItems[i])) continue;
        if (readItem(allItems[i], retries, !d->online) != RC_SUCCESS) return RC_FAILURE;
        if (progress) progress((float)(++n * 95 / total), &cancel);
        if (cancel) return RC_FAILURE;
    }
    return RC_SUCCESS;
}

EXPORT int SDChCddbDeviceIsMethodExecuting(Device *d) { (void)d; return methodExecuting; }
EXPORT int SDChCddbDeviceIsMethodReadyToClose(Device *d) { (void)d; return !methodExecuting; }

/* extended device status: bit labels of the command 48 status byte */
EXPORT int SDChCddbDeviceGetExtendDeviceStatus(Device *d, int index, const char **label, int *value)
{
    if (!d || !d->loaded) return -1;
    if (index >= 0 && index < status48.enumCount) {
        *label = status48.enums[index].label;
        *value = (status48.u & status48.enums[index].value) != 0;
    }
    return status48.enumCount;
}

/* ---- menu items ---- */

EXPORT Item *SDCDeviceGetRootMenu(Device *d) { return d && d->loaded ? &root : NULL; }
EXPORT Item *SDCDeviceGetUploadMenu(Device *d) { return d && d->loaded ? &upload : NULL; }
EXPORT int SDCItemGetStyle(Item *it) { return findItem(it) ? it->style : 0; }
EXPORT uint32_t SDCItemGetSymbolID(Item *it) { return findItem(it) ? it->id : 0; }
EXPORT const char *SDCItemGetLabel(Item *it) { return findItem(it) ? it->label : ""; }
EXPORT const char *SDCItemGetHelp(Item *it) { return findItem(it) ? it->help : ""; }
EXPORT int SDCItemGetChildCount(Item *it) { return findItem(it) ? it->childCount : 0; }
EXPORT Item *SDCItemGetChild(Item *it, int i) { return findItem(it) && i >= 0 && i < it->childCount ? it->children[i] : NULL; }
EXPORT int SDCItemIsVariable(Item *it) { return isVariable(findItem(it)); }

/* refresh actions after a write: the variable and the ones that take their unit from it */
EXPORT int SDCItemDoRefreshActions(Item *it)
{
    if (!isVariable(findItem(it))) return RC_FAILURE;
    for (int i = 0; i < ITEM_COUNT; i++)
        if (allItems[i]->unitVar == it) allItems[i]->changed = 1;
    return RC_SUCCESS;
}

/* ---- methods ---- */

/* what the method callbacks get: the method call, the step shown (showData) and the user's
   answer (userInputData), read by SDCModule's SDCMethodDialogData */
typedef struct { Item *method; const char *name; } MethodCall;
typedef struct {
    int32_t type, dynamic, readOnly, password, abortEnabled, nextEnabled;
    const char *message, *help;
    int32_t editType, maxChars, decimals;
    const char *editValue;
    int32_t comboType, comboCount, comboSelection;
    const char *const *comboLabels;
    const int32_t *comboValues;
    Item *dialog;
} MethodShow;
typedef struct { volatile int32_t button; int32_t selection; char text[64]; } MethodInput;
/* UI_DATA_TYPE, EDIT_BOX_TYPE, COMBO_BOX_TYPE and the buttons */
enum { UIT_EDIT = 1, UIT_COMBOBOX = 3, YES_NO_TYPE = 6 };
enum { EBT_DEC_IND = 1 };
enum { CBT_INDEXED = 2 };
enum { BUTTON_NONE, BUTTON_NEXT, BUTTON_ABORT };

static MethodCall methodCall;
static MethodShow methodShow;
static MethodInput methodInput;

/* shows one step of the method and waits for the user's answer; none when the session closes */
static int askUser(void)
{
    if (!device.loaded || !showMethodsData) return BUTTON_NONE;
    memset(&methodInput, 0, sizeof methodInput);
    showMethodsData(&methodCall, &methodShow, &methodInput);
    while (methodInput.button == BUTTON_NONE && device.loaded) usleep(20000);
    return methodInput.button;
}

static void showStep(int type, const char *message, int abortEnabled)
{
    memset(&methodShow, 0, sizeof methodShow);
    methodShow.type = type;
    methodShow.message = message;
    methodShow.help = methodCall.method->help;
    methodShow.abortEnabled = abortEnabled;
    methodShow.nextEnabled = 1;
}

/* range setup: reads the range (command 15), asks to go on, for the unit and for the upper
   range value, then writes unit, upper and the kept lower range value (command 35); an abort
   writes nothing */
static void *runRangeSetup(void *arg)
{
    static const char *const unitLabels[] = { "psi", "bar", "kPa" };
    static const int32_t unitValues[] = { 6, 7, 12 };
    static char message[96], value[16];
    Item *it = arg;
    uint8_t recv[256], count, send[9];
    int unit = 0;

    if (transact(it->readCmd, NULL, 0, recv, &count) == 0 && count >= 11) {
        float upper = getFloat(recv + 3), lower = getFloat(recv + 7);
        for (int i = 0; i < 3; i++) if (unitValues[i] == recv[2]) unit = i;
        methodCall.method = it;
        methodCall.name = it->label;
        constructMethodDialog(&methodCall);

        showStep(YES_NO_TYPE, "This method writes a new range to the device. Set the loop to manual before you go on.", 1);
        int button = askUser();
        if (button == BUTTON_NEXT) {
            showStep(UIT_COMBOBOX, "Select the range unit.", 1);
            methodShow.comboType = CBT_INDEXED;
            methodShow.comboCount = 3;
            methodShow.comboLabels = unitLabels;
            methodShow.comboValues = unitValues;
            methodShow.comboSelection = unit;
            button = askUser();
            unit = methodInput.selection;
        }
        if (button == BUTTON_NEXT) {
            snprintf(message, sizeof message, "Enter the upper range value in %s.", unitLabels[unit]);
            snprintf(value, sizeof value, "%.2f", upper);
            showStep(UIT_EDIT, message, 1);
            methodShow.editType = EBT_DEC_IND;
            methodShow.maxChars = 10;
            methodShow.decimals = 2;
            methodShow.editValue = value;
            button = askUser();
            upper = (float)strtod(methodInput.text, NULL);
        }
        if (button == BUTTON_NEXT) {
            send[0] = (uint8_t)unitValues[unit];
            putFloat(send + 1, upper);
            putFloat(send + 5, lower);
            transact(it->writeCmd, send, sizeof send, recv, &count);
        } else if (button == BUTTON_ABORT) {
            showStep(YES_NO_TYPE, "The method was aborted; the range was not written.", 0);
            askUser();
        }
        if (closeMethodDialog) closeMethodDialog(&methodCall);
    }
    methodExecuting = 0;
    if (methodExecutingFn) methodExecutingFn(0);
    return NULL;
}

/* runs a method and reports it as executing meanwhile: the self test sends its command, the
   range setup runs on a thread of its own, asking the user through the method callbacks */
EXPORT int SDCMethodExecute(Device *d, Item *it)
{
    uint8_t recv[256], count;
    pthread_t thread;
    if (!d || !findItem(it) || it->style != MDS_METHOD || methodExecuting) return RC_FAILURE;
    methodExecuting = 1;
    if (methodExecutingFn) methodExecutingFn(1);
    if (it == &rangeSetup) {
        if (d->online && constructMethodDialog && showMethodsData && closeMethodDialog
            && pthread_create(&thread, NULL, runRangeSetup, it) == 0) {
            pthread_detach(thread);
            return RC_SUCCESS;
        }
        methodExecuting = 0;
        if (methodExecutingFn) methodExecutingFn(0);
        return RC_FAILURE;
    }
    int rc = d->online ? transact(it->readCmd, NULL, 0, recv, &count) : 0;
    methodExecuting = 0;
    if (methodExecutingFn) methodExecutingFn(0);
    return rc == 0 ? RC_SUCCESS : RC_FAILURE;
}

/* ---- variables ---- */

EXPORT int hCVarGetType(Item *it) { return findItem(it) ? it->type : 0; }
EXPORT int hCVarGetState(Item *it) { return findItem(it) ? it->state : IDS_INVALID; }
EXPORT int hCVarIsReadOnly(Item *it) { return !findItem(it) || !it->writeCmd; }
EXPORT int hCVarIsEdited(Item *it) { return findItem(it) && it->edited; }
EXPORT void hCVarCancelEdit(Item *it) { if (findItem(it)) it->edited = 0; }
EXPORT const char *hCVarGetUnit(Item *it)
{
    if (!isVariable(findItem(it))) return "";
    if (it->unitVar) return enumLabel(it->unitVar, it->unitVar->u);
    return it->unit ? it->unit : "";
}
EXPORT const char *hCVarGetValidDisplayValueString(Item *it) { return isVariable(findItem(it)) ? valueText(it, 0) : ""; }
EXPORT const char *hCVarGetEditValueString(Item *it) { return isVariable(findItem(it)) ? valueText(it, 1) : ""; }
EXPORT const char *hCVarGetDefaultDisplayValueString(Item *it)
{
    if (!isVariable(findItem(it))) return "";
    Item copy = *it;
    setDefault(&copy);
    return valueText(&copy, 0);
}
EXPORT int hCVarGetEnumCount(Item *it) { return findItem(it) ? it->enumCount : 0; }
EXPORT uint32_t hCVarGetEnumValue(Item *it, int i) { return findItem(it) && i >= 0 && i < it->enumCount ? it->enums[i].value : 0; }
EXPORT const char *hCVarGetEnumLabel(Item *it, int i) { return findItem(it) && i >= 0 && i < it->enumCount ? it->enums[i].label : ""; }
EXPORT uint32_t hCVarGetEnumSelection(Item *it) { return findItem(it) ? (it->edited ? it->editU : it->u) : 0; }

EXPORT int SDChCVarIsChanged(Item *it)
{
    if (!findItem(it)) return 0;
    int changed = it->changed;
    it->changed = 0;
    return changed;
}

/* sets the edit value from its text; enums and bit enums take their numeric value */
EXPORT int hCVarSetEditValueString(Item *it, const char *value)
{
    char *end;
    if (!isVariable(findItem(it)) || !it->writeCmd) return ERR_INVALID_ITEM;
    if (it->type == VT_FLOAT) {
        double f = strtod(value, &end);
        if (end == value || *end) return ERR_INVALID_VALUE;
        it->editF = f;
    } else if (it->type == VT_ASCII) {
        if (strlen(value) > it->size || strlen(value) >= sizeof it->editS) return ERR_INVALID_VALUE;
        snprintf(it->editS, sizeof it->editS, "%s", value);
    } else {
        unsigned long u = strtoul(value, &end, 10);
        if (end == value || *end) return ERR_INVALID_VALUE;
        if (it->type == VT_ENUM && !*enumLabel(it, (uint32_t)u)) return ERR_INVALID_VALUE;
        it->editU = (uint32_t)u;
    }
    it->edited = 1;
    return ERR_NONE;
}

EXPORT int hCVarGetClass(Item *it) { return findItem(it) ? it->classes : 0; }
EXPORT int hCVarGetSize(Item *it) { return isVariable(findItem(it)) ? it->size : 0; }
EXPORT int hCVarGetDecimalLimit(Item *it) { return findItem(it) && it->type == VT_FLOAT ? 2 : 0; }
EXPORT uint32_t hCVarGetUnitVariableID(Item *it) { return findItem(it) && it->unitVar ? it->unitVar->id : 0; }
/* the description has no write-as-one relations */
EXPORT uint32_t hCVarGetWAORelationID(Item *it) { (void)it; return 0; }
/* the description has no pre- and post-edit actions: they succeed for every variable */
EXPORT int SDCItemDoEditActions(Item *it, int isPreEdit) { (void)isPreEdit; return isVariable(findItem(it)) ? RC_SUCCESS : RC_FAILURE; }

/* members of a write-as-one relation; -1: the description has no such relation (it has none) */
EXPORT int SDCWAOGetMembers(uint32_t waoID, Item **members, int size) { (void)waoID; (void)members; (void)size; return -1; }

/* images, image links and grid handling: the description has no images or grids */
EXPORT int SDCImageGetData(Item *it, uint8_t *buffer, int size) { (void)it; (void)buffer; (void)size; return -1; }
EXPORT Item *SDCItemGetLink(Item *it) { (void)it; return NULL; }
EXPORT uint64_t SDCItemGetHandling(Item *it) { (void)it; return 0; }
