/* Stand-in of the native video engine library (libVidyoClientDll.so), for runs and tests without the engine.
 * Exports the functions ServiceAccess.Vidyo32 imports, with the struct layouts and enum values declared there.
 * It keeps the engine's settings and states, answers requests from them, and calls the out-event callback
 * synchronously, as the engine would: LOGIC_STARTED after start, LOGIN/SIGN_IN/SIGNED_IN/SUBSCRIBING after
 * a login, SIGNED_OUT after a logout or exit, MUTED_* with the new state after a mute event.
 * Build: gcc -shared -fPIC -o libVidyoClientDll.so VidyoClient.c */
#include <stdlib.h>
#include <string.h>

#define URI_LEN 256
typedef void (*OutEventCallback)(int event, void *param, unsigned size, void *data);

enum { IN_LOGIN = 1, IN_LOGOUT = 2, IN_APP_EXIT = 5, IN_GUEST_LOGOUT = 14, IN_MUTE_VIDEO = 16, IN_MUTE_AUDIO_IN = 17,
       IN_MUTE_AUDIO_OUT = 18, IN_LAYOUT = 19, IN_PREVIEW = 20, IN_PARTICIPANTS_LIMIT = 23 };
enum { OUT_LOGIC_STARTED = 1, OUT_LOGIN = 2, OUT_SIGN_IN = 3, OUT_SIGNED_IN = 4, OUT_SIGNED_OUT = 6, OUT_SUBSCRIBING = 10,
       OUT_MUTED_AUDIO_IN = 36, OUT_MUTED_AUDIO_OUT = 37, OUT_MUTED_VIDEO = 38 };
enum { RQ_GET_CONFIGURATION = 1, RQ_SET_CONFIGURATION = 2, RQ_GET_CURRENT_USER = 3, RQ_PARTICIPANT_AT_INDEX = 4,
       RQ_GET_PARTICIPANTS_LIMIT = 13, RQ_GET_MIC_VOLUME = 15, RQ_SET_MIC_VOLUME = 16, RQ_GET_SPEAKER_VOLUME = 17,
       RQ_SET_SPEAKER_VOLUME = 18, RQ_GET_MUTE_AUDIO_IN = 19, RQ_GET_MUTE_AUDIO_OUT = 20, RQ_GET_MUTE_VIDEO = 21,
       RQ_GET_LAYOUT = 43 };

typedef struct { char portalUri[URI_LEN], userName[URI_LEN], userPass[URI_LEN]; int clientType; } InEventLogIn;
typedef struct { char text[8][URI_LEN]; unsigned hasPin, hasModeratorPin; } RequestCurrentUser;
typedef struct { unsigned userLimit, manualLimit; } RequestParticipantsLimit;

static OutEventCallback callback;
static void *callbackData;
static InEventLogIn user;
static int signedIn, layout, lastEvent;
static unsigned muted[3], volume[2], participantLimit;
static void *config, *lastParam;
static int configSize, lastSize;

static void send(int event, void *param, unsigned size)
{
    if (callback) callback(event, param, size, callbackData);
}

unsigned char VidyoClientInitialize(OutEventCallback cb, void *data, void *logParams)
{
    callback = cb;
    callbackData = data;
    return 1;
}

int VidyoClientStart(OutEventCallback cb, void *data, void *logParams, void *window, void *rect, void *reserved,
                     void *profileParams, int hideVideo)
{
    VidyoClientInitialize(cb, data, logParams);
    send(OUT_LOGIC_STARTED, NULL, 0);
    return 1;
}

void VidyoClientStop(void)
{
    callback = NULL;
    signedIn = 0;
}

/* Test aid: the last in-event's id, its payload copied into buf (up to size bytes). */
int VidyoClientStubLastEvent(void *buf, int size)
{
    memcpy(buf, lastParam, size < lastSize ? size : lastSize);
    return lastEvent;
}

static unsigned char needs(void *param, int size, int wanted)
{
    return param != NULL && size >= wanted;
}

unsigned char VidyoClientSendEvent(int event, void *param, int size)
{
    unsigned value;
    lastEvent = event;
    lastParam = realloc(lastParam, size > 0 ? size : 1);
    lastSize = param ? size : 0;
    if (lastSize) memcpy(lastParam, param, size);
    switch (event) {
    case IN_LOGIN:
        if (!needs(param, size, sizeof(InEventLogIn))) return 0;
        memcpy(&user, param, sizeof user);
        user.userName[URI_LEN - 1] = user.userPass[URI_LEN - 1] = 0;
        value = user.userName[0] && user.userPass[0] ? 0 : 401;
        send(OUT_LOGIN, &value, sizeof value);
        if (value) return 1;
        signedIn = 1;
        value = 1;
        send(OUT_SIGN_IN, &value, sizeof value);
        send(OUT_SIGNED_IN, NULL, 0);
        value = 2;
        send(OUT_SUBSCRIBING, &value, sizeof value);
        return 1;
    case IN_LOGOUT: case IN_APP_EXIT: case IN_GUEST_LOGOUT:
        if (signedIn) {
            signedIn = 0;
            value = 0; /* signed out at the user's request */
            send(OUT_SIGNED_OUT, &value, sizeof value);
        }
        return 1;
    case IN_MUTE_VIDEO: case IN_MUTE_AUDIO_IN: case IN_MUTE_AUDIO_OUT:
        if (!needs(param, size, 4)) return 0;
        muted[event - IN_MUTE_VIDEO] = *(unsigned *)param != 0;
        send(event == IN_MUTE_VIDEO ? OUT_MUTED_VIDEO : event == IN_MUTE_AUDIO_IN ? OUT_MUTED_AUDIO_IN : OUT_MUTED_AUDIO_OUT,
             &muted[event - IN_MUTE_VIDEO], sizeof(unsigned));
        return 1;
    case IN_LAYOUT:
        if (!needs(param, size, 4)) return 0;
        layout = *(int *)param;
        return 1;
    case IN_PREVIEW: /* mode NONE, PIP, DOCK, FULL or the share preview */
        return needs(param, size, 8) && *(unsigned *)param <= 4;
    case IN_PARTICIPANTS_LIMIT:
        if (!needs(param, size, 4)) return 0;
        participantLimit = *(unsigned *)param;
        return 1;
    }
    return 1;
}

unsigned VidyoClientSendRequest(int request, void *param, int size)
{
    RequestCurrentUser *current = param;
    RequestParticipantsLimit *limit = param;
    if (param == NULL) return 1;
    if (size < 4) return 0; /* a flag such as the share session's local preview: accepted */
    switch (request) {
    case RQ_SET_CONFIGURATION:
        config = realloc(config, size);
        memcpy(config, param, size);
        configSize = size;
        return 0;
    case RQ_GET_CONFIGURATION:
        if (config) memcpy(param, config, size < configSize ? size : configSize);
        return 0;
    case RQ_GET_CURRENT_USER:
        if (!signedIn || size < (int)sizeof *current) return 1;
        memset(current, 0, sizeof *current);
        strcpy(current->text[0], user.userName);
        strcpy(current->text[1], user.userName);
        return 0;
    case RQ_PARTICIPANT_AT_INDEX:
        return 1; /* not in a conference: no participant at any index */
    case RQ_GET_PARTICIPANTS_LIMIT:
        if (size < (int)sizeof *limit) return 1;
        limit->userLimit = limit->manualLimit = participantLimit;
        return 0;
    case RQ_SET_MIC_VOLUME: case RQ_SET_SPEAKER_VOLUME:
        volume[request == RQ_SET_SPEAKER_VOLUME] = *(unsigned *)param;
        return 0;
    case RQ_GET_MIC_VOLUME: case RQ_GET_SPEAKER_VOLUME:
        *(unsigned *)param = volume[request == RQ_GET_SPEAKER_VOLUME];
        return 0;
    case RQ_GET_MUTE_AUDIO_IN: case RQ_GET_MUTE_AUDIO_OUT: case RQ_GET_MUTE_VIDEO:
        *(unsigned *)param = muted[request == RQ_GET_MUTE_VIDEO ? 0 : request == RQ_GET_MUTE_AUDIO_IN ? 1 : 2];
        return 0;
    case RQ_GET_LAYOUT:
        *(int *)param = layout;
        return 0;
    }
    return 0;
}
