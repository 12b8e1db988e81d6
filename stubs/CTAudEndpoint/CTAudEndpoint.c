/*
 * Stand-in for the driver's CTAudEndpoint library (the sound card driver's native audio-endpoint API),
 * which cannot be had here. It models one adapter (hardware id USB\VID_FFFF&PID_0001, "Meltazo USB Audio")
 * with three 2-channel endpoints: a playback endpoint, a microphone and a line-in recording endpoint.
 * It keeps master volume (percent) and mute per endpoint, mic boost on the microphone, two monitoring
 * controls (mic 1 and mic 2, level 0.0-1.0) on the playback endpoint, which playback endpoint is the OS
 * default, and a white-noise speaker test per endpoint. Every stored change calls the callbacks registered
 * for it, synchronously. Strings are UTF-16 as on Windows. Calls are expected from one thread at a time.
 * Built by tests/Meltazo.Tests (cc -shared -fPIC) into libCTAudEndpoint.so beside the test assembly.
 */
#ifndef _WIN32
#define _POSIX_C_SOURCE 200809L
#endif
#include <stdint.h>
#include <string.h>
#ifdef _WIN32
#include <windows.h>
#define CTAPI __declspec(dllexport)
#define CTCALL __cdecl
#else
#include <time.h>
#define CTAPI __attribute__((visibility("default")))
#define CTCALL
#endif

/* CTAUDENDPOINTRESULT */
#define CTAUDENDPOINTRESULT_Success 0
#define CTAUDENDPOINTRESULT_Failure 1
#define CTAUDENDPOINTRESULT_InvalidParameter 2
#define CTAUDENDPOINTRESULT_NotFound 3
#define CTAUDENDPOINTRESULT_NotSupported 4

/* CTPARTSUBTYPE */
#define CTPARTSUBTYPE_VolumeOfAudioEndpoint 1
#define CTPARTSUBTYPE_MonitoringVolume 2

/* CTENDPOINTKIND */
#define CTENDPOINTKIND_Playback 0
#define CTENDPOINTKIND_Microphone 1
#define CTENDPOINTKIND_LineIn 2

/* stSpeakerWhiteNoiseTestControls.bControl */
#define CTSPEAKERTEST_Stop 0
#define CTSPEAKERTEST_Start 1
#define CTSPEAKERTEST_Query 2

#define CHANNELS 2
#define ID_CHARS 64
#define MAX_REGISTRATIONS 32

typedef struct { uint32_t dwCount; void **pHandleArray; } CTHANDLECOLLECTION;

typedef struct
{
    const uint16_t *lpcwszAudEndpointID;
    uint32_t uiChannels;
    float *pflChannelVolumesArray;
    float flMasterVolume;
    int32_t fMuted;
} CTREGISTERVOLUMEPROC_DATA;

typedef struct
{
    const uint16_t *lpcwszAudEndpointID;
    int32_t subtypePart;
} CTREGISTERCONTROLCHANGEPROC_DATA;

typedef struct
{
    uint8_t bControl;
    uint32_t dwChannelMask;
    uint16_t usDurationInSeconds;
} stSpeakerWhiteNoiseTestControls;

typedef struct { uint32_t Data1; uint16_t Data2; uint16_t Data3; uint8_t Data4[8]; } CTGUID;

typedef int32_t (CTCALL *PFNCTREGISTERVOLUMEPROC)(CTREGISTERVOLUMEPROC_DATA *pData, int32_t lparamUserData);
typedef int32_t (CTCALL *PFNCTREGISTERCONTROLCHANGEPROC)(CTREGISTERCONTROLCHANGEPROC_DATA *pData, void *lparamUserData);
typedef int32_t (CTCALL *PFNCTDEFAULTPLAYBACKENDPOINTCHANGEPROC)(const uint16_t *lpcwszAudEndpointID, void *lparamUserData);

typedef struct
{
    const char *pszID; /* ASCII here, handed out as UTF-16 */
    int32_t kind;
    float flMasterVolume; /* percent, all channels alike */
    int32_t fMuted;
    int32_t bTestRunning;
    uint32_t dwTestChannelMask;
    uint64_t ullTestEndMs;
} ENDPOINT;

typedef struct
{
    ENDPOINT *pEndpoint;
    int32_t subtypePart; /* VolumeOfAudioEndpoint: mic boost (dB); MonitoringVolume: level (scalar) */
    float flValue, flMin, flMax, flStep;
} CONTROL;

enum { REG_FREE, REG_VOLUME, REG_CONTROL, REG_DEFAULTPLAYBACK };

typedef struct
{
    int32_t kind;
    const void *pTarget; /* ENDPOINT for REG_VOLUME, CONTROL for REG_CONTROL */
    PFNCTREGISTERVOLUMEPROC pfnVolume;
    PFNCTREGISTERCONTROLCHANGEPROC pfnControl;
    PFNCTDEFAULTPLAYBACKENDPOINTCHANGEPROC pfnDefault;
    intptr_t lparamUserData;
} REGISTRATION;

static const char g_szHardwareID[] = "USB\\VID_FFFF&PID_0001";
static const char g_szAdapterName[] = "Meltazo USB Audio";

static ENDPOINT g_aEndpoint[] =
{
    { "{0.0.0.00000000}.{6a1f0c2e-8b3d-4e57-9c41-2f7a5d0b8e13}", CTENDPOINTKIND_Playback, 75.0f, 0, 0, 0, 0 },
    { "{0.0.1.00000000}.{b4e2d7a1-3c69-4f08-a5d2-71e9c0f36b84}", CTENDPOINTKIND_Microphone, 75.0f, 0, 0, 0, 0 },
    { "{0.0.1.00000000}.{e92c5b07-d41a-4a3e-8f6b-0c58a7d1e2f9}", CTENDPOINTKIND_LineIn, 75.0f, 0, 0, 0, 0 },
};
#define ENDPOINT_COUNT (sizeof(g_aEndpoint) / sizeof(g_aEndpoint[0]))

static CONTROL g_aControl[] =
{
    { &g_aEndpoint[1], CTPARTSUBTYPE_VolumeOfAudioEndpoint, 10.0f, 0.0f, 30.0f, 10.0f }, /* mic boost */
    { &g_aEndpoint[0], CTPARTSUBTYPE_MonitoringVolume, 0.5f, 0.0f, 1.0f, 0.0f },         /* monitoring mic 1 */
    { &g_aEndpoint[0], CTPARTSUBTYPE_MonitoringVolume, 0.5f, 0.0f, 1.0f, 0.0f },         /* monitoring mic 2 */
};
#define CONTROL_COUNT (sizeof(g_aControl) / sizeof(g_aControl[0]))

static void *g_ahMonitoring[] = { &g_aControl[1], &g_aControl[2] };
static ENDPOINT *g_pDefaultPlayback = &g_aEndpoint[0]; /* NULL: another sound device is the default */
static REGISTRATION g_aRegistration[MAX_REGISTRATIONS];

static uint64_t NowMs(void)
{
#ifdef _WIN32
    return GetTickCount64();
#else
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (uint64_t)ts.tv_sec * 1000u + (uint64_t)ts.tv_nsec / 1000000u;
#endif
}

static int IsEqual(const uint16_t *pwsz, const char *psz)
{
    if (pwsz == NULL)
        return 0;
    while (*psz != '\0' && *pwsz == (uint8_t)*psz)
    {
        pwsz++;
        psz++;
    }
    return *pwsz == 0 && *psz == '\0';
}

static void Widen(const char *psz, uint16_t *pwsz)
{
    while ((*pwsz++ = (uint8_t)*psz++) != 0)
        ;
}

static int32_t CopyOut(const char *psz, uint16_t *pwsz, uint32_t cch)
{
    if (pwsz == NULL || cch <= strlen(psz))
        return CTAUDENDPOINTRESULT_InvalidParameter;
    Widen(psz, pwsz);
    return CTAUDENDPOINTRESULT_Success;
}

static ENDPOINT *FindEndpoint(const uint16_t *pwszID)
{
    size_t i;
    for (i = 0; i < ENDPOINT_COUNT; i++)
        if (IsEqual(pwszID, g_aEndpoint[i].pszID))
            return &g_aEndpoint[i];
    return NULL;
}

static CONTROL *FindControl(void *hControl, int32_t subtypePart)
{
    size_t i;
    for (i = 0; i < CONTROL_COUNT; i++)
        if (hControl == &g_aControl[i] && g_aControl[i].subtypePart == subtypePart)
            return &g_aControl[i];
    return NULL;
}

static REGISTRATION *NewRegistration(int32_t kind, const void *pTarget, intptr_t lparamUserData, void **phCallback)
{
    size_t i;
    if (phCallback == NULL)
        return NULL;
    for (i = 0; i < MAX_REGISTRATIONS; i++)
    {
        if (g_aRegistration[i].kind == REG_FREE)
        {
            memset(&g_aRegistration[i], 0, sizeof(REGISTRATION));
            g_aRegistration[i].kind = kind;
            g_aRegistration[i].pTarget = pTarget;
            g_aRegistration[i].lparamUserData = lparamUserData;
            *phCallback = &g_aRegistration[i];
            return &g_aRegistration[i];
        }
    }
    return NULL;
}

static int32_t Unregister(void *hCallback, int32_t kind, int32_t subtypePart)
{
    size_t i;
    for (i = 0; i < MAX_REGISTRATIONS; i++)
    {
        REGISTRATION *pReg = &g_aRegistration[i];
        if (hCallback == pReg && pReg->kind == kind &&
            (kind != REG_CONTROL || ((const CONTROL *)pReg->pTarget)->subtypePart == subtypePart))
        {
            pReg->kind = REG_FREE;
            return CTAUDENDPOINTRESULT_Success;
        }
    }
    return CTAUDENDPOINTRESULT_NotFound;
}

static void NotifyVolume(const ENDPOINT *pEndpoint)
{
    uint16_t wszID[ID_CHARS];
    float aflChannelVolumes[CHANNELS];
    CTREGISTERVOLUMEPROC_DATA data;
    size_t i;

    Widen(pEndpoint->pszID, wszID);
    for (i = 0; i < CHANNELS; i++)
        aflChannelVolumes[i] = pEndpoint->flMasterVolume;
    for (i = 0; i < MAX_REGISTRATIONS; i++)
    {
        if (g_aRegistration[i].kind == REG_VOLUME && g_aRegistration[i].pTarget == pEndpoint)
        {
            data.lpcwszAudEndpointID = wszID;
            data.uiChannels = CHANNELS;
            data.pflChannelVolumesArray = aflChannelVolumes;
            data.flMasterVolume = pEndpoint->flMasterVolume;
            data.fMuted = pEndpoint->fMuted;
            g_aRegistration[i].pfnVolume(&data, (int32_t)g_aRegistration[i].lparamUserData);
        }
    }
}

static void NotifyControl(const CONTROL *pControl)
{
    uint16_t wszID[ID_CHARS];
    CTREGISTERCONTROLCHANGEPROC_DATA data;
    size_t i;

    Widen(pControl->pEndpoint->pszID, wszID);
    for (i = 0; i < MAX_REGISTRATIONS; i++)
    {
        if (g_aRegistration[i].kind == REG_CONTROL && g_aRegistration[i].pTarget == pControl)
        {
            data.lpcwszAudEndpointID = wszID;
            data.subtypePart = pControl->subtypePart;
            g_aRegistration[i].pfnControl(&data, (void *)g_aRegistration[i].lparamUserData);
        }
    }
}

static int32_t SetControlValue(CONTROL *pControl, float flValue)
{
    if (pControl == NULL)
        return CTAUDENDPOINTRESULT_NotFound;
    if (!(flValue >= pControl->flMin && flValue <= pControl->flMax))
        return CTAUDENDPOINTRESULT_InvalidParameter;
    pControl->flValue = flValue;
    NotifyControl(pControl);
    return CTAUDENDPOINTRESULT_Success;
}

/* Adapter */

CTAPI int32_t CTCALL CTGetAdapterInfo(uint16_t *pwszHardwareID, uint32_t cchHardwareID,
    uint16_t *pwszAdapterName, uint32_t cchAdapterName)
{
    int32_t result = CopyOut(g_szHardwareID, pwszHardwareID, cchHardwareID);
    return (result != CTAUDENDPOINTRESULT_Success) ? result : CopyOut(g_szAdapterName, pwszAdapterName, cchAdapterName);
}

CTAPI int32_t CTCALL CTGetAdapterEndpointID(const uint16_t *pwszAdapterName, int32_t kind,
    uint16_t *pwszEndpointID, uint32_t cchEndpointID)
{
    size_t i;
    if (!IsEqual(pwszAdapterName, g_szAdapterName))
        return CTAUDENDPOINTRESULT_NotFound;
    for (i = 0; i < ENDPOINT_COUNT; i++)
        if (g_aEndpoint[i].kind == kind)
            return CopyOut(g_aEndpoint[i].pszID, pwszEndpointID, cchEndpointID);
    return CTAUDENDPOINTRESULT_NotFound;
}

/* Default playback endpoint of the OS */

CTAPI int32_t CTCALL CTGetDefaultPlaybackEndpointID(uint16_t *pwszEndpointID, uint32_t cchEndpointID)
{
    return CopyOut((g_pDefaultPlayback != NULL) ? g_pDefaultPlayback->pszID : "", pwszEndpointID, cchEndpointID);
}

/* Models the user choosing the Windows default device; "" means another sound device */
CTAPI int32_t CTCALL CTSetDefaultPlaybackEndpointID(const uint16_t *pwszEndpointID)
{
    uint16_t wszID[ID_CHARS];
    ENDPOINT *pEndpoint = NULL;
    size_t i;

    if (pwszEndpointID != NULL && pwszEndpointID[0] != 0)
    {
        pEndpoint = FindEndpoint(pwszEndpointID);
        if (pEndpoint == NULL || pEndpoint->kind != CTENDPOINTKIND_Playback)
            return CTAUDENDPOINTRESULT_NotFound;
    }
    g_pDefaultPlayback = pEndpoint;
    Widen((pEndpoint != NULL) ? pEndpoint->pszID : "", wszID);
    for (i = 0; i < MAX_REGISTRATIONS; i++)
        if (g_aRegistration[i].kind == REG_DEFAULTPLAYBACK)
            g_aRegistration[i].pfnDefault(wszID, (void *)g_aRegistration[i].lparamUserData);
    return CTAUDENDPOINTRESULT_Success;
}

CTAPI int32_t CTCALL CTRegisterDefaultPlaybackEndpointChangeCallback(PFNCTDEFAULTPLAYBACKENDPOINTCHANGEPROC pfnProc,
    void *lparamUserData, void **phCallback)
{
    REGISTRATION *pReg;
    if (pfnProc == NULL)
        return CTAUDENDPOINTRESULT_InvalidParameter;
    pReg = NewRegistration(REG_DEFAULTPLAYBACK, NULL, (intptr_t)lparamUserData, phCallback);
    if (pReg == NULL)
        return CTAUDENDPOINTRESULT_Failure;
    pReg->pfnDefault = pfnProc;
    return CTAUDENDPOINTRESULT_Success;
}

/* Master volume (percent) and mute */

CTAPI int32_t CTCALL CTGetMasterVolumeLevel(const uint16_t *pwszEndpointID, float *pflLevel)
{
    ENDPOINT *pEndpoint = FindEndpoint(pwszEndpointID);
    if (pEndpoint == NULL)
        return CTAUDENDPOINTRESULT_NotFound;
    *pflLevel = pEndpoint->flMasterVolume;
    return CTAUDENDPOINTRESULT_Success;
}

CTAPI int32_t CTCALL CTSetMasterVolumeLevel(const uint16_t *pwszEndpointID, float flLevel)
{
    ENDPOINT *pEndpoint = FindEndpoint(pwszEndpointID);
    if (pEndpoint == NULL)
        return CTAUDENDPOINTRESULT_NotFound;
    if (!(flLevel >= 0.0f && flLevel <= 100.0f))
        return CTAUDENDPOINTRESULT_InvalidParameter;
    pEndpoint->flMasterVolume = flLevel;
    NotifyVolume(pEndpoint);
    return CTAUDENDPOINTRESULT_Success;
}

CTAPI int32_t CTCALL CTGetMasterVolumeMute(const uint16_t *pwszEndpointID, int32_t *pfMuted)
{
    ENDPOINT *pEndpoint = FindEndpoint(pwszEndpointID);
    if (pEndpoint == NULL)
        return CTAUDENDPOINTRESULT_NotFound;
    *pfMuted = pEndpoint->fMuted;
    return CTAUDENDPOINTRESULT_Success;
}

CTAPI int32_t CTCALL CTSetMasterVolumeMute(const uint16_t *pwszEndpointID, int32_t fMuted)
{
    ENDPOINT *pEndpoint = FindEndpoint(pwszEndpointID);
    if (pEndpoint == NULL)
        return CTAUDENDPOINTRESULT_NotFound;
    pEndpoint->fMuted = (fMuted != 0);
    NotifyVolume(pEndpoint);
    return CTAUDENDPOINTRESULT_Success;
}

CTAPI int32_t CTCALL CTRegisterVolumeCallback(const uint16_t *pwszEndpointID, PFNCTREGISTERVOLUMEPROC pfnProc,
    int32_t lparamUserData, void **phCallback)
{
    ENDPOINT *pEndpoint = FindEndpoint(pwszEndpointID);
    REGISTRATION *pReg;
    if (pEndpoint == NULL)
        return CTAUDENDPOINTRESULT_NotFound;
    if (pfnProc == NULL)
        return CTAUDENDPOINTRESULT_InvalidParameter;
    pReg = NewRegistration(REG_VOLUME, pEndpoint, lparamUserData, phCallback);
    if (pReg == NULL)
        return CTAUDENDPOINTRESULT_Failure;
    pReg->pfnVolume = pfnProc;
    return CTAUDENDPOINTRESULT_Success;
}

CTAPI int32_t CTCALL CTUnregisterVolumeCallback(void *hCallback)
{
    return Unregister(hCallback, REG_VOLUME, 0);
}

/* Mic boost (dB) */

CTAPI int32_t CTCALL CTOpenMicBoostControl(const uint16_t *pwszEndpointID, void **phMicBoost)
{
    ENDPOINT *pEndpoint = FindEndpoint(pwszEndpointID);
    size_t i;
    if (pEndpoint == NULL)
        return CTAUDENDPOINTRESULT_NotFound;
    if (phMicBoost == NULL)
        return CTAUDENDPOINTRESULT_InvalidParameter;
    for (i = 0; i < CONTROL_COUNT; i++)
    {
        if (g_aControl[i].pEndpoint == pEndpoint && g_aControl[i].subtypePart == CTPARTSUBTYPE_VolumeOfAudioEndpoint)
        {
            *phMicBoost = &g_aControl[i];
            return CTAUDENDPOINTRESULT_Success;
        }
    }
    return CTAUDENDPOINTRESULT_NotSupported;
}

CTAPI int32_t CTCALL CTGetMicBoostInfo(void *hMicBoost, float *pflMin, float *pflMax, float *pflStep)
{
    CONTROL *pControl = FindControl(hMicBoost, CTPARTSUBTYPE_VolumeOfAudioEndpoint);
    if (pControl == NULL)
        return CTAUDENDPOINTRESULT_NotFound;
    *pflMin = pControl->flMin;
    *pflMax = pControl->flMax;
    *pflStep = pControl->flStep;
    return CTAUDENDPOINTRESULT_Success;
}

CTAPI int32_t CTCALL CTGetMicBoostValue(void *hMicBoost, float *pflValue)
{
    CONTROL *pControl = FindControl(hMicBoost, CTPARTSUBTYPE_VolumeOfAudioEndpoint);
    if (pControl == NULL)
        return CTAUDENDPOINTRESULT_NotFound;
    *pflValue = pControl->flValue;
    return CTAUDENDPOINTRESULT_Success;
}

CTAPI int32_t CTCALL CTSetMicBoostValue(void *hMicBoost, float flValue)
{
    return SetControlValue(FindControl(hMicBoost, CTPARTSUBTYPE_VolumeOfAudioEndpoint), flValue);
}

CTAPI int32_t CTCALL CTRegisterMicBoostControlChangeCallback(void *hMicBoost, PFNCTREGISTERCONTROLCHANGEPROC pfnProc,
    void *lparamUserData, void **phCallback)
{
    CONTROL *pControl = FindControl(hMicBoost, CTPARTSUBTYPE_VolumeOfAudioEndpoint);
    REGISTRATION *pReg;
    if (pControl == NULL)
        return CTAUDENDPOINTRESULT_NotFound;
    if (pfnProc == NULL)
        return CTAUDENDPOINTRESULT_InvalidParameter;
    pReg = NewRegistration(REG_CONTROL, pControl, (intptr_t)lparamUserData, phCallback);
    if (pReg == NULL)
        return CTAUDENDPOINTRESULT_Failure;
    pReg->pfnControl = pfnProc;
    return CTAUDENDPOINTRESULT_Success;
}

CTAPI int32_t CTCALL CTUnregisterMicBoostControlChangeCallback(void *hCallback)
{
    return Unregister(hCallback, REG_CONTROL, CTPARTSUBTYPE_VolumeOfAudioEndpoint);
}

/* Monitoring controls of the playback endpoint (level 0.0-1.0) */

CTAPI int32_t CTCALL CTOpenMonitoringControl(const uint16_t *pwszEndpointID, uint32_t dwFlags, CTHANDLECOLLECTION *pCollection)
{
    ENDPOINT *pEndpoint = FindEndpoint(pwszEndpointID);
    if (pEndpoint == NULL)
        return CTAUDENDPOINTRESULT_NotFound;
    if (dwFlags != 0 || pCollection == NULL) /* no flags are defined */
        return CTAUDENDPOINTRESULT_InvalidParameter;
    if (pEndpoint->kind != CTENDPOINTKIND_Playback)
        return CTAUDENDPOINTRESULT_NotSupported;
    pCollection->dwCount = sizeof(g_ahMonitoring) / sizeof(g_ahMonitoring[0]);
    pCollection->pHandleArray = g_ahMonitoring;
    return CTAUDENDPOINTRESULT_Success;
}

/* Closes a monitoring control handle (the controls themselves stay) */
CTAPI int32_t CTCALL CTCloseMasterVolumeForTheOutputVolumeOfAudioInputEndpoint(void *hMonitoring)
{
    return (FindControl(hMonitoring, CTPARTSUBTYPE_MonitoringVolume) != NULL)
        ? CTAUDENDPOINTRESULT_Success : CTAUDENDPOINTRESULT_NotFound;
}

/* Only the scalar form of the level (fScalar true) is modelled */
CTAPI int32_t CTCALL CTGetHighestVolumeLevelOfMonitoringControl(void *hMonitoring, int32_t fScalar, float *pflLevel)
{
    CONTROL *pControl = FindControl(hMonitoring, CTPARTSUBTYPE_MonitoringVolume);
    if (pControl == NULL)
        return CTAUDENDPOINTRESULT_NotFound;
    if (!fScalar)
        return CTAUDENDPOINTRESULT_NotSupported;
    *pflLevel = pControl->flValue;
    return CTAUDENDPOINTRESULT_Success;
}

/* The event context is accepted as the driver does; the change data does not carry it */
CTAPI int32_t CTCALL CTSetVolumeLevelUniformOfMonitoringControl(void *hMonitoring, int32_t fScalar, float flLevel,
    const CTGUID *pguidEventContext)
{
    CONTROL *pControl = FindControl(hMonitoring, CTPARTSUBTYPE_MonitoringVolume);
    if (pControl == NULL)
        return CTAUDENDPOINTRESULT_NotFound;
    if (!fScalar)
        return CTAUDENDPOINTRESULT_NotSupported;
    if (pguidEventContext == NULL)
        return CTAUDENDPOINTRESULT_InvalidParameter;
    return SetControlValue(pControl, flLevel);
}

CTAPI int32_t CTCALL CTRegisterMonitoringControlChangeCallback(void *hMonitoring, int32_t subtypePart,
    PFNCTREGISTERCONTROLCHANGEPROC pfnProc, void *lparamUserData, void **phCallback)
{
    CONTROL *pControl = FindControl(hMonitoring, CTPARTSUBTYPE_MonitoringVolume);
    REGISTRATION *pReg;
    if (pControl == NULL)
        return CTAUDENDPOINTRESULT_NotFound;
    if (subtypePart != CTPARTSUBTYPE_MonitoringVolume)
        return CTAUDENDPOINTRESULT_NotSupported;
    if (pfnProc == NULL)
        return CTAUDENDPOINTRESULT_InvalidParameter;
    pReg = NewRegistration(REG_CONTROL, pControl, (intptr_t)lparamUserData, phCallback);
    if (pReg == NULL)
        return CTAUDENDPOINTRESULT_Failure;
    pReg->pfnControl = pfnProc;
    return CTAUDENDPOINTRESULT_Success;
}

CTAPI int32_t CTCALL CTUnregisterMonitoringControlChangeCallback(void *hCallback)
{
    return Unregister(hCallback, REG_CONTROL, CTPARTSUBTYPE_MonitoringVolume);
}

/* White-noise speaker test: runs on its channel mask for its duration, until stopped */

CTAPI int32_t CTCALL CTSpeakerWhiteNoiseTest(const uint16_t *pwszEndpointID, stSpeakerWhiteNoiseTestControls *pControls)
{
    ENDPOINT *pEndpoint = FindEndpoint(pwszEndpointID);
    uint64_t ullNow = NowMs();

    if (pEndpoint == NULL)
        return CTAUDENDPOINTRESULT_NotFound;
    if (pControls == NULL)
        return CTAUDENDPOINTRESULT_InvalidParameter;
    if (pEndpoint->bTestRunning && ullNow >= pEndpoint->ullTestEndMs)
        pEndpoint->bTestRunning = 0;

    switch (pControls->bControl)
    {
    case CTSPEAKERTEST_Stop:
        pEndpoint->bTestRunning = 0;
        return CTAUDENDPOINTRESULT_Success;
    case CTSPEAKERTEST_Start:
        if (pControls->dwChannelMask == 0 || pControls->usDurationInSeconds == 0)
            return CTAUDENDPOINTRESULT_InvalidParameter;
        pEndpoint->bTestRunning = 1;
        pEndpoint->dwTestChannelMask = pControls->dwChannelMask;
        pEndpoint->ullTestEndMs = ullNow + (uint64_t)pControls->usDurationInSeconds * 1000u;
        return CTAUDENDPOINTRESULT_Success;
    case CTSPEAKERTEST_Query:
        pControls->dwChannelMask = pEndpoint->bTestRunning ? pEndpoint->dwTestChannelMask : 0;
        pControls->usDurationInSeconds = pEndpoint->bTestRunning
            ? (uint16_t)((pEndpoint->ullTestEndMs - ullNow + 999u) / 1000u) : 0;
        return CTAUDENDPOINTRESULT_Success;
    default:
        return CTAUDENDPOINTRESULT_InvalidParameter;
    }
}
