/* Stand-in of the native video engine library (libVidyoClientDll.so), for runs and tests without the engine.
 * Exports the functions ServiceAccess.Vidyo32 imports, with the struct layouts and enum values declared there.
 * It keeps the engine's settings and states, answers requests from them, and calls the out-event callback
 * as the engine would: LOGIC_STARTED after start, MUTED_* with the new state after a mute event.
 * What a real engine learns from its portal it learns from the portal stand-in (stubs/Portal), over that
 * stand-in's plain-HTTP path /engine/ at the portal address of the login or room-link in-event: a login
 * signs in there (LOGIN / SIGN_IN / SIGNED_IN / SUBSCRIBING, or LOGIN with 401), a room link joins as a guest
 * (GUEST_LINK), and while signed in a thread polls it for the changes it raises: JOINING / JOIN_PROGRESS /
 * CONFERENCE_ACTIVE, PARTICIPANTS_CHANGED, CONFERENCE_ENDED, INCOMING_CALL, MUTED_SERVER_*, the others' chats
 * (GROUP_CHAT, PRIVATE_CHAT) and shares (ADD_SHARE, REMOVE_SHARE). Leave, answer, decline, cancel, chats, a share's
 * start and stop, and logout are told to the portal; SIGNED_OUT follows a logout or exit. It offers this
 * machine's one desktop to share and no application windows, plays DTMF tones 0-9, * and #, and answers a
 * request it doesn't serve with 1, as the engine does. Its statistics: the send and receive caps as set (the
 * available bandwidth follows them), the encode resolution and frame rate of the configured video preference, this
 * process's measured CPU use, and while statistics are on each participant's name and URI; the figures of media,
 * which it neither sends nor receives, are 0.
 * Build: gcc -shared -fPIC -pthread -o libVidyoClientDll.so VidyoClient.c */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <netdb.h>
#include <pthread.h>
#include <time.h>
#include <sys/socket.h>

#define URI_LEN 256
#define MAX_PARTICIPANTS 128
typedef void (*OutEventCallback)(int event, void *param, unsigned size, void *data);

enum { IN_LOGIN = 1, IN_LOGOUT = 2, IN_APP_EXIT = 5, IN_ANSWER = 7, IN_END_CALL = 8, IN_LEAVE = 9, IN_CANCEL_JOIN = 10,
       IN_ROOM_LINK = 11, IN_GUEST_LOGOUT = 14, IN_MUTE_VIDEO = 16, IN_MUTE_AUDIO_IN = 17, IN_MUTE_AUDIO_OUT = 18,
       IN_LAYOUT = 19, IN_PREVIEW = 20, IN_PARTICIPANTS_LIMIT = 23, IN_SHARE = 24, IN_SHARE_STOP = 25, IN_DIAL_TONE = 26,
       IN_PRIVATE_CHAT = 27, IN_GROUP_CHAT = 28 };
enum { OUT_LOGIC_STARTED = 1, OUT_LOGIN = 2, OUT_SIGN_IN = 3, OUT_SIGNED_IN = 4, OUT_SIGNED_OUT = 6, OUT_GUEST_LINK = 9,
       OUT_SUBSCRIBING = 10, OUT_INCOMING_CALL = 13, OUT_END_INCOMING_CALL = 14, OUT_JOINING = 22, OUT_JOIN_PROGRESS = 23,
       OUT_CONFERENCE_ACTIVE = 27, OUT_CONFERENCE_ENDED = 28, OUT_PARTICIPANTS_CHANGED = 29, OUT_MUTED_AUDIO_IN = 36,
       OUT_MUTED_AUDIO_OUT = 37, OUT_MUTED_VIDEO = 38, OUT_MUTED_SERVER_AUDIO_IN = 39, OUT_MUTED_SERVER_VIDEO = 40,
       OUT_PRIVATE_CHAT = 41, OUT_GROUP_CHAT = 42, OUT_ADD_SHARE = 43, OUT_REMOVE_SHARE = 44 };
enum { RQ_GET_CONFIGURATION = 1, RQ_SET_CONFIGURATION = 2, RQ_GET_CURRENT_USER = 3, RQ_PARTICIPANT_AT_INDEX = 4, RQ_BANDWIDTH_INFO = 6,
       RQ_SHARE_LOCAL_PREVIEW = 7, RQ_WINDOW_SHARES = 8, RQ_SET_WINDOW_SHARES = 9, RQ_WINDOWS_AND_DESKTOPS = 10,
       RQ_SESSION_DISPLAY_INFO = 11, RQ_SET_LABEL = 12, RQ_GET_PARTICIPANTS_LIMIT = 13, RQ_GET_MIC_VOLUME = 15, RQ_SET_MIC_VOLUME = 16,
       RQ_GET_SPEAKER_VOLUME = 17, RQ_SET_SPEAKER_VOLUME = 18, RQ_GET_MUTE_AUDIO_IN = 19, RQ_GET_MUTE_AUDIO_OUT = 20,
       RQ_GET_MUTE_VIDEO = 21, RQ_GET_MUTE_SERVER_AUDIO_IN = 22, RQ_GET_MUTE_SERVER_VIDEO = 23, RQ_CALL_STATE = 24,
       RQ_ENABLE_APP_SHARE = 25, RQ_FECC_LIST = 26, RQ_GET_NUM_PARTICIPANTS = 27, RQ_GET_PARTICIPANTS = 28, RQ_RATESHAPER_INFO = 31,
       RQ_GET_RECV_KBPS_MAX = 32, RQ_SET_RECV_KBPS_MAX = 33, RQ_GET_SEND_KBPS_MAX = 34, RQ_SET_SEND_KBPS_MAX = 35,
       RQ_VIDEO_ENCODE_RESOLUTION = 36, RQ_MEDIA_INFO = 37, RQ_FRAME_RATE_INFO = 38, RQ_PARTICIPANT_STATISTICS_AT = 39,
       RQ_STATISTICS_ENABLE = 41, RQ_STATISTICS_DISABLE = 42, RQ_GET_LAYOUT = 43, RQ_CURRENT_CPU = 44 };
enum { SHARE_LIST = 0, SHARE_OPEN = 1, SHARE_APP_UPDATE = 2, SHARE_DECOMPRESS_FEED = 3, SHARE_SINGLE_MODE = 4, SHARE_UNSHARE = 5,
       MAX_SHARES = 8, MAX_APPS = 16, MAX_DESKTOPS = 4, SHARE_DESKTOP = 1, MAX_DEVICES = 8 };
enum { LINK_OK = 0, LINK_REFUSED = 2, LINK_STATE_NONE = 0, LINK_STATE_VALIDATED = 1 };

typedef struct { char portalUri[URI_LEN], userName[URI_LEN], userPass[URI_LEN]; int clientType; } InEventLogIn;
typedef struct { char portalUri[URI_LEN], roomKey[URI_LEN], displayName[URI_LEN], pin[URI_LEN]; int clientType; } InEventRoomLink;
typedef struct { char text[8][URI_LEN]; unsigned hasPin, hasModeratorPin; } RequestCurrentUser;
typedef struct { unsigned userLimit, manualLimit; } RequestParticipantsLimit;
typedef struct { char name[URI_LEN], uri[URI_LEN], participantID[URI_LEN], entityID[URI_LEN]; } ParticipantDetails;
typedef struct { unsigned index; ParticipantDetails details; } RequestParticipantDetailsAt;
typedef struct { int context; char currentConference[URI_LEN]; } RequestSessionDisplayInfo;
typedef struct { char invitingUser[URI_LEN]; unsigned onCallFlag; } OutEventIncomingCall;
typedef struct { char uri[URI_LEN], displayName[URI_LEN], message[URI_LEN]; } OutEventChat;
typedef struct { char uri[URI_LEN], message[URI_LEN]; } InEventPrivateChat;
typedef struct { int shareType; void *window; char desktopId[URI_LEN]; int rect[4]; } InEventShare;
typedef struct { unsigned duration; unsigned char tone; } InEventDialTone;
typedef struct { int x, y; unsigned width, height; } Rect;
typedef struct { int shareReqType; unsigned numApp; int newApp; char remoteAppUri[MAX_SHARES][URI_LEN],
                 remoteAppName[MAX_SHARES][URI_LEN], remoteUserUri[MAX_SHARES][URI_LEN]; } RequestWindowShares;
typedef struct { unsigned numApplicationWindows; char appWindowName[MAX_APPS][URI_LEN], appWindowAppName[MAX_APPS][URI_LEN];
                 unsigned appWindowId[MAX_APPS]; Rect appWindowRect[MAX_APPS]; unsigned numSystemDesktops;
                 char sysDesktopName[MAX_DESKTOPS][URI_LEN], sysDesktopId[MAX_DESKTOPS][URI_LEN]; Rect sysDesktopRect[MAX_DESKTOPS];
                 int sysDesktopIsPrimary[MAX_DESKTOPS]; } RequestWindowsAndDesktops;
typedef struct { int labelID; char label[URI_LEN]; } RequestSetLabel;
typedef struct { int error, state; } OutEventRoomLink;
/* the configuration up to its video preference: cameras, microphones, speakers, user, router, ports, proxy */
typedef struct { struct { unsigned number, current; char names[MAX_DEVICES][URI_LEN]; } devices[3];
                 char userID[URI_LEN], vidyoRouter[URI_LEN]; unsigned mediaLowPort, mediaHighPort, proxySettings;
                 int videoPreferences; } Configuration;
typedef struct { unsigned index; char uri[URI_LEN], name[URI_LEN]; Rect videoResolution;
                 unsigned figures[7]; } RequestParticipantStatisticsAt; /* the figures: kbps, FIRs, NACKs, frame rates */
/* width, height and frame rate encoded for each video preference: high quality, high frame rate, high resolution,
 * limited bandwidth, customized (not known here), then 180p 15/30, 270p 15/30, 360p 15/30, 450p 30, 720p 15/30, 1080p 30 */
static const unsigned qualities[][3] = { { 1280, 720, 30 }, { 640, 360, 30 }, { 1920, 1080, 15 }, { 320, 180, 15 }, { 0, 0, 0 },
    { 320, 180, 15 }, { 320, 180, 30 }, { 480, 270, 15 }, { 480, 270, 30 }, { 640, 360, 15 }, { 640, 360, 30 }, { 800, 450, 30 },
    { 1280, 720, 15 }, { 1280, 720, 30 }, { 1920, 1080, 30 } };

static OutEventCallback callback;
static void *callbackData;
static InEventLogIn user;
static int signedIn, layout, lastEvent;
static unsigned muted[3], mutedServer[2], volume[2], participantLimit;
static void *config, *lastParam;
static int configSize, lastSize;
/* the portal session: address, token, and what the portal last told of the conference */
static char host[URI_LEN], port[16] = "80", session[64], conference[URI_LEN];
static int inConference, polling;
static unsigned participantCount;
static ParticipantDetails participants[MAX_PARTICIPANTS];
/* the others' shares, as (user URI, shared window's name), and the one shown (1-based, 0 none) */
static unsigned shareCount;
static int shareShown;
static char shareUser[MAX_SHARES][URI_LEN], shareName[MAX_SHARES][URI_LEN];
static int localPreview, appShareEnabled, statistics;
static unsigned kbpsMax[2]; /* the receive and send caps */
static char label[URI_LEN];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static void raiseEvent(int event, void *param, unsigned size)
{
    if (callback) callback(event, param, size, callbackData);
}

static void copy(char *to, const char *from)
{
    strncpy(to, from ? from : "", URI_LEN - 1);
    to[URI_LEN - 1] = 0;
}

/* "http://host:port/path" or "host:port" of an in-event: the portal to talk to. */
static void setPortal(const char *uri)
{
    const char *start = strstr(uri, "://") ? strstr(uri, "://") + 3 : uri;
    size_t n = strcspn(start, "/");
    char *colon;
    snprintf(host, sizeof host, "%.*s", (int)n, start);
    strcpy(port, "80");
    if ((colon = strchr(host, ':')) != NULL) {
        *colon = 0;
        snprintf(port, sizeof port, "%s", colon + 1);
    }
}

/* POST /engine/<op> to the portal stand-in; the answer's body into reply. Returns the HTTP status, 0 if unreachable. */
static int portal(const char *op, const char *body, char *reply, int size)
{
    struct addrinfo hints = { 0 }, *found;
    char request[4096], answer[65536];
    int fd, got = 0, n, status = 0;
    char *text;
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(host, port, &hints, &found) != 0) return 0;
    fd = socket(found->ai_family, SOCK_STREAM, 0);
    if (fd < 0 || connect(fd, found->ai_addr, found->ai_addrlen) != 0) {
        if (fd >= 0) close(fd);
        freeaddrinfo(found);
        return 0;
    }
    freeaddrinfo(found);
    n = snprintf(request, sizeof request, "POST /engine/%s?session=%s HTTP/1.0\r\nHost: %s:%s\r\nContent-Length: %d\r\n\r\n%s",
                 op, session, host, port, (int)strlen(body), body);
    if (write(fd, request, n) != n) n = 0;
    while (n && got < (int)sizeof answer - 1 && (n = read(fd, answer + got, sizeof answer - 1 - got)) > 0) got += n;
    close(fd);
    answer[got] = 0;
    sscanf(answer, "HTTP/%*s %d", &status);
    text = strstr(answer, "\r\n\r\n");
    if (reply) snprintf(reply, size, "%s", text ? text + 4 : "");
    return status;
}

/* Splits line at each tab in place; returns the count of fields. */
static int fields(char *line, char **field, int most)
{
    int n = 0;
    field[n++] = line;
    while (n < most && (line = strchr(line, '\t')) != NULL) {
        *line++ = 0;
        field[n++] = line;
    }
    return n;
}

/* A text field of the portal's line: its escaped backslash, new line and tab back, in place. */
static char *unescape(char *text)
{
    char *from = text, *to = text;
    for (; *from; from++)
        *to++ = *from != '\\' || !from[1] ? *from : *++from == 'n' ? '\n' : *from == 't' ? '\t' : *from;
    *to = 0;
    return text;
}

/* One change the portal told: raised as the out-events a real engine raises for it. */
static void portalEvent(char *line)
{
    char *field[1 + 4 * MAX_PARTICIPANTS];
    int n = fields(line, field, 1 + 4 * MAX_PARTICIPANTS);
    unsigned value = n > 1 ? (unsigned)atoi(field[1]) : 0;
    if (!strcmp(field[0], "JOINED")) {
        pthread_mutex_lock(&lock);
        copy(conference, n > 1 ? field[1] : "");
        inConference = 1;
        pthread_mutex_unlock(&lock);
        raiseEvent(OUT_JOINING, NULL, 0);
        raiseEvent(OUT_JOIN_PROGRESS, NULL, 0);
        raiseEvent(OUT_CONFERENCE_ACTIVE, NULL, 0);
    } else if (!strcmp(field[0], "ENDED")) {
        pthread_mutex_lock(&lock);
        inConference = 0;
        participantCount = mutedServer[0] = mutedServer[1] = shareCount = shareShown = 0;
        conference[0] = 0;
        pthread_mutex_unlock(&lock);
        raiseEvent(OUT_CONFERENCE_ENDED, NULL, 0);
    } else if (!strcmp(field[0], "PARTICIPANTS")) {
        unsigned i;
        pthread_mutex_lock(&lock);
        participantCount = (n - 1) / 4;
        for (i = 0; i < participantCount; i++) {
            copy(participants[i].name, field[1 + 4 * i]);
            copy(participants[i].uri, field[2 + 4 * i]);
            copy(participants[i].participantID, field[3 + 4 * i]);
            copy(participants[i].entityID, field[4 + 4 * i]);
        }
        value = participantCount;
        pthread_mutex_unlock(&lock);
        raiseEvent(OUT_PARTICIPANTS_CHANGED, &value, sizeof value);
    } else if (!strcmp(field[0], "MUTED_SERVER_AUDIO_IN") || !strcmp(field[0], "MUTED_SERVER_VIDEO")) {
        int video = !strcmp(field[0], "MUTED_SERVER_VIDEO");
        mutedServer[video] = value;
        raiseEvent(video ? OUT_MUTED_SERVER_VIDEO : OUT_MUTED_SERVER_AUDIO_IN, &value, sizeof value);
    } else if ((!strcmp(field[0], "GROUP_CHAT") || !strcmp(field[0], "PRIVATE_CHAT")) && n == 4) {
        OutEventChat chat;
        copy(chat.uri, field[1]);
        copy(chat.displayName, field[2]);
        copy(chat.message, unescape(field[3]));
        raiseEvent(field[0][0] == 'G' ? OUT_GROUP_CHAT : OUT_PRIVATE_CHAT, &chat, sizeof chat);
    } else if ((!strcmp(field[0], "ADD_SHARE") || !strcmp(field[0], "REMOVE_SHARE")) && n == 3) {
        char uri[URI_LEN];
        unsigned i;
        pthread_mutex_lock(&lock);
        for (i = 0; i < shareCount && strcmp(shareUser[i], field[1]); i++);
        if (field[0][0] == 'A' && i == shareCount && shareCount < MAX_SHARES) shareCount++;
        if (field[0][0] == 'A' && i < shareCount) {
            copy(shareUser[i], field[1]);
            copy(shareName[i], unescape(field[2]));
        } else if (field[0][0] == 'R' && i < shareCount) {
            shareShown = shareShown == (int)i + 1 ? 0 : shareShown > (int)i + 1 ? shareShown - 1 : shareShown;
            memmove(shareUser[i], shareUser[i + 1], (shareCount - i - 1) * URI_LEN);
            memmove(shareName[i], shareName[i + 1], (shareCount - i - 1) * URI_LEN);
            shareCount--;
        }
        pthread_mutex_unlock(&lock);
        copy(uri, field[1]);
        raiseEvent(field[0][0] == 'A' ? OUT_ADD_SHARE : OUT_REMOVE_SHARE, uri, sizeof uri);
    } else if (!strcmp(field[0], "INCOMING")) {
        OutEventIncomingCall call = { { 0 }, inConference };
        copy(call.invitingUser, n > 1 ? field[1] : "");
        raiseEvent(OUT_INCOMING_CALL, &call, sizeof call);
    }
}

/* While a session is open: asks the portal for its changes ten times a second. */
static void *pollPortal(void *unused)
{
    static char reply[65536];
    char *line, *next;
    while (session[0]) {
        if (portal("poll", "", reply, sizeof reply) == 200)
            for (line = reply; line && *line; line = next) {
                next = strchr(line, '\n');
                if (next) *next++ = 0;
                portalEvent(line);
            }
        usleep(100000);
    }
    polling = 0;
    return unused;
}

/* A session token from the portal's answer; starts the poll thread. */
static void openSession(const char *token)
{
    pthread_t thread;
    snprintf(session, sizeof session, "%s", token);
    if (!polling && pthread_create(&thread, NULL, pollPortal, NULL) == 0) {
        polling = 1;
        pthread_detach(thread);
    }
}

static void closeSession(void)
{
    if (session[0]) portal("signout", "", NULL, 0);
    session[0] = 0;
    inConference = 0;
    participantCount = shareCount = shareShown = 0;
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
    raiseEvent(OUT_LOGIC_STARTED, NULL, 0);
    return 1;
}

void VidyoClientStop(void)
{
    closeSession();
    callback = NULL;
    signedIn = 0;
}

/* Test aid: the last in-event's id, its payload copied into buf (up to size bytes). */
int VidyoClientStubLastEvent(void *buf, int size)
{
    memcpy(buf, lastParam, size < lastSize ? size : lastSize);
    return lastEvent;
}

/* Seconds of the clock: CLOCK_MONOTONIC, or CLOCK_PROCESS_CPUTIME_ID for this process's CPU time. */
static double seconds(clockid_t clock)
{
    struct timespec t;
    clock_gettime(clock, &t);
    return t.tv_sec + t.tv_nsec / 1e9;
}

static unsigned char needs(void *param, int size, int wanted)
{
    return param != NULL && size >= wanted;
}

unsigned char VidyoClientSendEvent(int event, void *param, int size)
{
    unsigned value;
    char body[4 * URI_LEN], reply[URI_LEN];
    int status;
    lastEvent = event;
    lastParam = realloc(lastParam, size > 0 ? size : 1);
    lastSize = param ? size : 0;
    if (lastSize) memcpy(lastParam, param, size);
    switch (event) {
    case IN_LOGIN:
        if (!needs(param, size, sizeof(InEventLogIn))) return 0;
        memcpy(&user, param, sizeof user);
        user.portalUri[URI_LEN - 1] = user.userName[URI_LEN - 1] = user.userPass[URI_LEN - 1] = 0;
        closeSession();
        setPortal(user.portalUri);
        snprintf(body, sizeof body, "%s\n%s", user.userName, user.userPass);
        status = portal("signin", body, reply, sizeof reply);
        value = status == 200 ? 0 : status ? (unsigned)status : 404;
        raiseEvent(OUT_LOGIN, &value, sizeof value);
        if (value) return 1;
        openSession(reply);
        signedIn = 1;
        value = 1;
        raiseEvent(OUT_SIGN_IN, &value, sizeof value);
        raiseEvent(OUT_SIGNED_IN, NULL, 0);
        value = 2;
        raiseEvent(OUT_SUBSCRIBING, &value, sizeof value);
        return 1;
    case IN_ROOM_LINK: {
        InEventRoomLink link;
        OutEventRoomLink linked = { LINK_OK, LINK_STATE_VALIDATED };
        if (!needs(param, size, sizeof link)) return 0;
        if (session[0]) return 1; /* already linked */
        memcpy(&link, param, sizeof link);
        link.portalUri[URI_LEN - 1] = link.roomKey[URI_LEN - 1] = link.displayName[URI_LEN - 1] = link.pin[URI_LEN - 1] = 0;
        setPortal(link.portalUri);
        snprintf(body, sizeof body, "%s\n%s\n%s", link.roomKey, link.displayName, link.pin);
        if (portal("guest", body, reply, sizeof reply) == 200) openSession(reply);
        else linked = (OutEventRoomLink){ LINK_REFUSED, LINK_STATE_NONE };
        raiseEvent(OUT_GUEST_LINK, &linked, sizeof linked);
        return 1;
    }
    case IN_ANSWER: case IN_END_CALL:
        if (portal(event == IN_ANSWER ? "answer" : "decline", "", NULL, 0) != 200) return 0;
        if (event == IN_END_CALL) raiseEvent(OUT_END_INCOMING_CALL, NULL, 0);
        return 1;
    case IN_LEAVE: case IN_CANCEL_JOIN:
        return portal("leave", "", NULL, 0) == 200;
    case IN_PRIVATE_CHAT: case IN_GROUP_CHAT: {
        InEventPrivateChat chat = { "", "" };
        if (!needs(param, size, event == IN_GROUP_CHAT ? URI_LEN : (int)sizeof chat)) return 0;
        if (event == IN_GROUP_CHAT) memcpy(chat.message, param, URI_LEN);
        else memcpy(&chat, param, sizeof chat);
        chat.uri[URI_LEN - 1] = chat.message[URI_LEN - 1] = 0;
        snprintf(body, sizeof body, "%s\n%s", chat.uri, chat.message);
        return portal("chat", body, NULL, 0) == 200;
    }
    case IN_SHARE: {
        InEventShare *share = param;
        if (!needs(param, size, sizeof *share) || share->shareType != SHARE_DESKTOP || strcmp(share->desktopId, "0")) return 0;
        return portal("share", "Desktop", NULL, 0) == 200;
    }
    case IN_SHARE_STOP:
        return portal("unshare", "", NULL, 0) == 200;
    case IN_DIAL_TONE: /* the DTMF keys: the character of the key pressed */
        return needs(param, size, sizeof(InEventDialTone)) && ((InEventDialTone *)param)->tone &&
               strchr("0123456789*#", ((InEventDialTone *)param)->tone) != NULL;
    case IN_LOGOUT: case IN_APP_EXIT: case IN_GUEST_LOGOUT:
        closeSession();
        if (signedIn) {
            signedIn = 0;
            value = 0; /* signed out at the user's request */
            raiseEvent(OUT_SIGNED_OUT, &value, sizeof value);
        }
        return 1;
    case IN_MUTE_VIDEO: case IN_MUTE_AUDIO_IN: case IN_MUTE_AUDIO_OUT:
        if (!needs(param, size, 4)) return 0;
        muted[event - IN_MUTE_VIDEO] = *(unsigned *)param != 0;
        raiseEvent(event == IN_MUTE_VIDEO ? OUT_MUTED_VIDEO : event == IN_MUTE_AUDIO_IN ? OUT_MUTED_AUDIO_IN : OUT_MUTED_AUDIO_OUT,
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
    RequestParticipantDetailsAt *at = param;
    RequestSessionDisplayInfo *display = param;
    unsigned served = 1;
    RequestWindowShares *shares = param;
    RequestWindowsAndDesktops *desktops = param;
    RequestParticipantStatisticsAt *stats = param;
    const unsigned *quality = qualities[0];
    unsigned i;
    if (request == RQ_STATISTICS_ENABLE || request == RQ_STATISTICS_DISABLE) { /* no payload */
        statistics = request == RQ_STATISTICS_ENABLE;
        return 0;
    }
    if (param == NULL || size < (request == RQ_SHARE_LOCAL_PREVIEW || request == RQ_ENABLE_APP_SHARE ? 1 : 4)) return 1;
    switch (request) {
    case RQ_SHARE_LOCAL_PREVIEW: case RQ_ENABLE_APP_SHARE: /* flags of one byte */
        *(request == RQ_SHARE_LOCAL_PREVIEW ? &localPreview : &appShareEnabled) = *(unsigned char *)param != 0;
        return 0;
    case RQ_WINDOW_SHARES: case RQ_SET_WINDOW_SHARES: /* the others' shares; a choice of the one shown is kept */
        if (size < (int)sizeof *shares) return 1;
        pthread_mutex_lock(&lock);
        if (shares->shareReqType == SHARE_APP_UPDATE || shares->shareReqType == SHARE_SINGLE_MODE)
            served = shares->newApp >= 0 && shares->newApp <= (int)shareCount ? (shareShown = shares->newApp, 0) : 1;
        else if (shares->shareReqType == SHARE_UNSHARE)
            served = shareShown = 0;
        else
            served = shares->shareReqType == SHARE_LIST || shares->shareReqType == SHARE_OPEN || shares->shareReqType == SHARE_DECOMPRESS_FEED ? 0 : 1;
        if (!served) {
            shares->numApp = shareCount;
            shares->newApp = shareShown;
            for (i = 0; i < MAX_SHARES; i++) {
                copy(shares->remoteUserUri[i], i < shareCount ? shareUser[i] : "");
                copy(shares->remoteAppName[i], i < shareCount ? shareName[i] : "");
                snprintf(shares->remoteAppUri[i], URI_LEN, "%s%s", i < shareCount ? shareUser[i] : "", i < shareCount ? "/share" : "");
            }
        }
        pthread_mutex_unlock(&lock);
        return served;
    case RQ_WINDOWS_AND_DESKTOPS: /* no application windows; this machine's desktop */
        if (size < (int)sizeof *desktops) return 1;
        memset(desktops, 0, sizeof *desktops);
        desktops->numSystemDesktops = 1;
        copy(desktops->sysDesktopName[0], "Desktop");
        copy(desktops->sysDesktopId[0], "0");
        desktops->sysDesktopRect[0] = (Rect){ 0, 0, 1920, 1080 };
        desktops->sysDesktopIsPrimary[0] = 1;
        return 0;
    case RQ_SET_LABEL:
        if (size < (int)sizeof(RequestSetLabel)) return 1;
        copy(label, ((RequestSetLabel *)param)->label);
        return 0;
    case RQ_FECC_LIST: /* no participant offers its camera to control */
        memset(param, 0, size);
        return 0;
    case RQ_SET_CONFIGURATION:
        config = realloc(config, size);
        memcpy(config, param, size);
        configSize = size;
        return 0;
    case RQ_GET_CONFIGURATION: /* no devices until a configuration is set */
        memset(param, 0, size);
        if (config) memcpy(param, config, size < configSize ? size : configSize);
        return 0;
    case RQ_GET_CURRENT_USER: {
        /* the portal's lines: name, display, entity id, extension, e-mail, room URL, PIN, moderator PIN, has PIN, has moderator PIN */
        char reply[16 * URI_LEN], *field[10], *line = reply;
        int i;
        if (!signedIn || size < (int)sizeof *current || portal("user", "", reply, sizeof reply) != 200) return 1;
        memset(current, 0, sizeof *current);
        for (i = 0; i < 10 && line; i++) {
            field[i] = line;
            if ((line = strchr(line, '\n')) != NULL) *line++ = 0;
        }
        for (; i < 10; i++) field[i] = "0";
        for (i = 0; i < 8; i++) copy(current->text[i], field[i]);
        current->hasPin = atoi(field[8]);
        current->hasModeratorPin = atoi(field[9]);
        return 0;
    }
    case RQ_PARTICIPANT_AT_INDEX:
        if (size < (int)sizeof *at) return 1;
        pthread_mutex_lock(&lock);
        if (at->index < participantCount) {
            at->details = participants[at->index];
            served = 0;
        }
        pthread_mutex_unlock(&lock);
        return served; /* no participant at that index */
    case RQ_GET_NUM_PARTICIPANTS: case RQ_GET_PARTICIPANTS:
        *(unsigned *)param = participantCount;
        return 0;
    case RQ_CALL_STATE: /* idle or connected */
        *(int *)param = inConference;
        return 0;
    case RQ_SESSION_DISPLAY_INFO:
        if (size < (int)sizeof *display) return 1;
        pthread_mutex_lock(&lock);
        copy(display->currentConference, conference);
        pthread_mutex_unlock(&lock);
        return 0;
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
    case RQ_GET_MUTE_SERVER_AUDIO_IN: case RQ_GET_MUTE_SERVER_VIDEO:
        *(unsigned *)param = mutedServer[request == RQ_GET_MUTE_SERVER_VIDEO];
        return 0;
    case RQ_GET_LAYOUT:
        *(int *)param = layout;
        return 0;
    case RQ_GET_RECV_KBPS_MAX: case RQ_GET_SEND_KBPS_MAX:
        *(unsigned *)param = kbpsMax[request == RQ_GET_SEND_KBPS_MAX];
        return 0;
    case RQ_SET_RECV_KBPS_MAX: case RQ_SET_SEND_KBPS_MAX:
        kbpsMax[request == RQ_SET_SEND_KBPS_MAX] = *(unsigned *)param;
        return 0;
    case RQ_BANDWIDTH_INFO: /* available: the send and receive caps; no media is sent or received */
        if (size < 16 * 4) return 1;
        memset(param, 0, 16 * 4);
        ((unsigned *)param)[3] = kbpsMax[1];
        ((unsigned *)param)[11] = kbpsMax[0];
        return 0;
    case RQ_RATESHAPER_INFO: case RQ_MEDIA_INFO: /* no media is sent or received */
        memset(param, 0, size);
        return 0;
    case RQ_VIDEO_ENCODE_RESOLUTION: case RQ_FRAME_RATE_INFO: /* of the configured video preference; nothing captured or sent */
        if (size < (request == RQ_FRAME_RATE_INFO ? 12 : (int)sizeof(Rect))) return 1;
        if (config && configSize >= (int)sizeof(Configuration) && ((Configuration *)config)->videoPreferences >= 0 &&
            ((Configuration *)config)->videoPreferences < (int)(sizeof qualities / sizeof *qualities))
            quality = qualities[((Configuration *)config)->videoPreferences];
        if (request == RQ_FRAME_RATE_INFO) {
            unsigned rates[3] = { 0, quality[2], 0 }; /* capture, encode, send */
            memcpy(param, rates, sizeof rates);
        } else
            *(Rect *)param = (Rect){ 0, 0, quality[0], quality[1] };
        return 0;
    case RQ_PARTICIPANT_STATISTICS_AT: /* while statistics are on: who the participant is; nothing received from it */
        if (size < (int)sizeof *stats) return 1;
        pthread_mutex_lock(&lock);
        if (statistics && stats->index < participantCount) {
            memset(stats->uri, 0, sizeof *stats - sizeof stats->index);
            copy(stats->uri, participants[stats->index].uri);
            copy(stats->name, participants[stats->index].name);
            served = 0;
        }
        pthread_mutex_unlock(&lock);
        return served;
    case RQ_CURRENT_CPU: { /* this process's CPU time over the time since the last request, in percent of all processors */
        static double wallBefore, cpuBefore;
        double wall = seconds(CLOCK_MONOTONIC), cpu = seconds(CLOCK_PROCESS_CPUTIME_ID);
        *(unsigned *)param = wallBefore > 0 && wall > wallBefore
            ? (unsigned)(100 * (cpu - cpuBefore) / (wall - wallBefore) / sysconf(_SC_NPROCESSORS_ONLN) + 0.5) : 0;
        wallBefore = wall;
        cpuBefore = cpu;
        return 0;
    }
    }
    return 1;
}
