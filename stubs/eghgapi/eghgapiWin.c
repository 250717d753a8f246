/*
 * STAND-IN for the native edge runtime (eghgapiWin.dll). The real runtime is the host that loads
 * the services and owns the library; it can't be had here, so this plain replacement builds to
 * libeghgapiWin.so and exports the entry points that RTedge calls.
 *
 *   EGHG_SYSDEF   path of the plain-text system definition (see README.md)
 *   EGHG_SERVICE  the service of the calling process (set by whoever starts it)
 *   EGHG_STORE    folder of the shared tag and mailbox store, by default $TMPDIR/eghgapi-store
 *
 * Tag values live in one file a tag under EGHG_STORE/tags, and messages in one file a message
 * under EGHG_STORE/mbox/<mailbox>, so every process that loads the library sees the same tags.
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define MAX_TAG 1024        /* EGFW_MAX_TAGREFENTRY */
#define MAX_CLCT 16         /* EGFW_MAX_CLCTENTRY */
#define MAX_MBOX 64         /* EG_MAX_MAILBOXENTRY */
#define NAME_LEN 48         /* EG_MAX_TAGNAME, EG_MAX_TAGADDRESS, EG_MAX_TAGCOMMENT */
#define MESS_DATA 2048
#define EM_DEBUG_WRITE_SERVICEOBJ 9000
#define ERR_NOT_FOUND (-2)
#define ERR_PARAM (-3)

/* Layouts as RTedge's EGTAGREF, EGCOLLECTORREF and EGMAILBOX are marshalled. */
typedef struct { char Name[48]; uint8_t nil00; char Address[48]; uint8_t nil01; uint16_t Type; uint16_t Size; } EGTAGREF;
typedef struct { char CollectorName[8]; uint8_t nil00; char DatasetName[32]; uint8_t nil01; uint32_t dwColSize; uint32_t dwRowSize; } EGCOLLECTORREF;
typedef struct { void *pMemAddress; uint32_t dwMemSize; } RTCDMEMINFO;
typedef struct { char MailBoxName[8]; uint8_t nil00; uint32_t dwColSize; uint32_t dwRowSize; RTCDMEMINFO MemInfo; } EGMAILBOX;
typedef struct { int32_t bReadXmlF; } EDGECONFIG;

typedef void (*InitEndFunc)(void);
typedef void (*DebugFunc)(void);
typedef int (*MessageFunc)(const char *sender, int no, void *data);

typedef struct { char name[NAME_LEN + 1]; uint16_t type; uint16_t size; char address[NAME_LEN + 1]; char comment[NAME_LEN + 1]; } TAGDEF;
typedef struct { char name[9]; char dataset[33]; uint32_t col; uint32_t row; } CLCTDEF;
typedef struct { char name[9]; uint32_t col; uint32_t row; int mine; } MBOXDEF;

typedef struct {
    TAGDEF tags[MAX_TAG]; int nTag;
    int in[MAX_TAG], nIn, out[MAX_TAG], nOut, ref[MAX_TAG], nRef;
    CLCTDEF clct[MAX_CLCT]; int nClct;
    MBOXDEF mbox[MAX_MBOX]; int nMbox;     /* every service's mailboxes; mine marks the caller's */
    int found;
} SYSDEF;

/* One tag file: this header, then size bytes of value. */
typedef struct { uint16_t type; uint16_t size; char address[NAME_LEN + 1]; char comment[NAME_LEN + 1]; } TAGFILE;

static SYSDEF *g_def;
static InitEndFunc g_initEnd;
static DebugFunc g_debug;
static MessageFunc g_mess;
static pthread_t g_thread;
static volatile int g_running;
static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static unsigned g_seq;

static void write_log(const char *service, const char *mode, const char *text)
{
    char stamp[32];
    time_t now = time(NULL);
    strftime(stamp, sizeof stamp, "%Y-%m-%d %H:%M:%S", localtime(&now));
    fprintf(stderr, "%s %s %s %s\n", stamp, service ? service : "", mode ? mode : "", text ? text : "");
    fflush(stderr);
}

static void copy_name(char *dst, const char *src, size_t n)
{
    memset(dst, 0, n);
    memcpy(dst, src ? src : "", src ? strnlen(src, n) : 0);
}

static void store_path(char *buf, size_t n, const char *sub, const char *name)
{
    const char *root = getenv("EGHG_STORE");
    char def[1024];
    if (root == NULL || *root == 0)
    {
        const char *tmp = getenv("TMPDIR");
        snprintf(def, sizeof def, "%s/eghgapi-store", tmp && *tmp ? tmp : "/tmp");
        root = def;
    }
    mkdir(root, 0777);
    snprintf(buf, n, "%s/%s", root, sub);
    mkdir(buf, 0777);
    if (name != NULL)
    {
        size_t len = strlen(buf);
        snprintf(buf + len, n - len, "/%s", name);
    }
}

static int type_size(int type)
{
    static const int sizes[] = { 0, 1, 1, 1, 2, 2, 4, 4, 8, 8, 4, 8, 0, 0 };
    return type >= 0 && type <= 13 ? sizes[type] : 0;
}

static int find_tag(const SYSDEF *def, const char *name)
{
    for (int i = 0; i < def->nTag; i++)
    {
        if (strcmp(def->tags[i].name, name) == 0) return i;
    }
    return -1;
}

static char *field(char **line)
{
    char *f = strsep(line, ",");
    return f ? f : "";
}

/* Reads the definition; service may be NULL when only the tags and mailboxes are wanted. */
static int load_definition(SYSDEF *def, const char *service)
{
    const char *path = getenv("EGHG_SYSDEF");
    char line[1024];
    int current = 0, rtn = 0;
    FILE *fp = path ? fopen(path, "r") : NULL;

    memset(def, 0, sizeof *def);
    if (fp == NULL)
    {
        write_log(service, "ERR", "EGHG_SYSDEF does not name a readable system definition");
        return -1;
    }
    while (fgets(line, sizeof line, fp) != NULL)
    {
        char *p = line, *kind;
        line[strcspn(line, "\r\n")] = 0;
        if (line[0] == '#' || line[0] == 0) continue;
        kind = field(&p);
        if (strcmp(kind, "service") == 0)
        {
            current = service != NULL && strcmp(field(&p), service) == 0;
            def->found |= current;
        }
        else if (strcmp(kind, "tag") == 0 && def->nTag < MAX_TAG)
        {
            TAGDEF *t = &def->tags[def->nTag++];
            copy_name(t->name, field(&p), NAME_LEN);
            t->type = (uint16_t)atoi(field(&p));
            t->size = (uint16_t)atoi(field(&p));
            copy_name(t->address, field(&p), NAME_LEN);
            copy_name(t->comment, p ? p : "", NAME_LEN);
        }
        else if (strcmp(kind, "mailbox") == 0 && def->nMbox < MAX_MBOX)
        {
            MBOXDEF *m = &def->mbox[def->nMbox++];
            copy_name(m->name, field(&p), 8);
            m->col = (uint32_t)atoi(field(&p));
            m->row = (uint32_t)atoi(field(&p));
            m->mine = current;
        }
        else if (!current)
        {
            continue;
        }
        else if (strcmp(kind, "collector") == 0 && def->nClct < MAX_CLCT)
        {
            CLCTDEF *c = &def->clct[def->nClct++];
            copy_name(c->name, field(&p), 8);
            copy_name(c->dataset, field(&p), 32);
            c->col = (uint32_t)atoi(field(&p));
            c->row = (uint32_t)atoi(field(&p));
        }
        else if (strcmp(kind, "in") == 0 || strcmp(kind, "out") == 0 || strcmp(kind, "ref") == 0)
        {
            char *name = field(&p);
            int idx = find_tag(def, name);
            if (idx < 0)
            {
                write_log(service, "ERR", name);
                rtn = -1;
            }
            else if (kind[0] == 'i') def->in[def->nIn++] = idx;
            else if (kind[0] == 'o') def->out[def->nOut++] = idx;
            else def->ref[def->nRef++] = idx;
        }
    }
    fclose(fp);
    return rtn;
}

static int read_tag(const char *name, TAGFILE *head, unsigned char *value, int n)
{
    char path[4096];
    FILE *fp;
    int got = -1;
    store_path(path, sizeof path, "tags", name);
    fp = fopen(path, "rb");
    if (fp == NULL) return ERR_NOT_FOUND;
    if (fread(head, sizeof *head, 1, fp) == 1)
    {
        memset(value, 0, n);
        fread(value, 1, head->size < n ? head->size : n, fp);
        got = 0;
    }
    fclose(fp);
    return got;
}

/* Written to a hidden temporary file and renamed, so a reader never sees half a file. */
static int write_file(const char *path, const void *head, size_t headLen, const void *data, size_t len)
{
    char tmp[4200];
    FILE *fp;
    int ok;
    const char *base = strrchr(path, '/') + 1;
    pthread_mutex_lock(&g_lock);
    snprintf(tmp, sizeof tmp, "%.*s.%s.%d.%u", (int)(base - path), path, base, (int)getpid(), g_seq++);
    pthread_mutex_unlock(&g_lock);
    fp = fopen(tmp, "wb");
    if (fp == NULL) return -1;
    ok = fwrite(head, 1, headLen, fp) == headLen && fwrite(data, 1, len, fp) == len;
    ok = fclose(fp) == 0 && ok && rename(tmp, path) == 0;
    if (!ok) unlink(tmp);
    return ok ? 0 : -1;
}

static int create_tag(const char *name, uint16_t type, uint16_t size, const char *address, const char *comment)
{
    char path[4096];
    TAGFILE head;
    unsigned char *zero;
    int rtn;
    if (name == NULL || *name == 0 || type < 1 || type > 13) return ERR_PARAM;
    store_path(path, sizeof path, "tags", name);
    if (access(path, F_OK) == 0) return -1;
    memset(&head, 0, sizeof head);
    head.type = type;
    head.size = size != 0 ? size : (uint16_t)type_size(type);
    copy_name(head.address, address, NAME_LEN);
    copy_name(head.comment, comment, NAME_LEN);
    zero = calloc(head.size + 1, 1);
    rtn = write_file(path, &head, sizeof head, zero, head.size);
    free(zero);
    return rtn;
}

static int scan_visible(const struct dirent *e)
{
    return e->d_name[0] != '.';
}

static void deliver_mailbox(const char *mailbox)
{
    char dir[4096], path[4400];
    struct dirent **list;
    int n;
    store_path(dir, sizeof dir, "mbox", mailbox);
    n = scandir(dir, &list, scan_visible, alphasort);
    for (int i = 0; i < n; i++)
    {
        char sender[65];
        int32_t no;
        unsigned char data[MESS_DATA];
        FILE *fp;
        snprintf(path, sizeof path, "%s/%s", dir, list[i]->d_name);
        free(list[i]);
        fp = fopen(path, "rb");
        if (fp == NULL) continue;
        int ok = fread(sender, 64, 1, fp) == 1 && fread(&no, sizeof no, 1, fp) == 1 && fread(data, MESS_DATA, 1, fp) == 1;
        fclose(fp);
        unlink(path);
        sender[64] = 0;
        if (!ok || !g_running) continue;
        if (no == EM_DEBUG_WRITE_SERVICEOBJ)
        {
            if (g_debug) g_debug();
        }
        else if (g_mess)
        {
            g_mess(sender, no, data);
        }
    }
    if (n > 0) free(list);
}

static void *delivery(void *arg)
{
    (void)arg;
    while (g_running)
    {
        for (int i = 0; i < g_def->nMbox && g_running; i++)
        {
            if (g_def->mbox[i].mine) deliver_mailbox(g_def->mbox[i].name);
        }
        usleep(20000);
    }
    return NULL;
}

/* ---- framework entry points (edge_FW) ---- */

int EgFW_AddInitEndFunc(InitEndFunc callback) { g_initEnd = callback; return 0; }

int EgFW_AddDebugFunc(DebugFunc callback) { g_debug = callback; return 0; }

int EgFW_PrintLog(const char *service, const char *mode, const char *text) { write_log(service, mode, text); return 0; }

int _EgFW_PrintSysLog(const char *service, const char *mode, const char *text) { write_log(service, mode, text); return 0; }

int _EgFW_GetServiceName(char *name)
{
    const char *service = getenv("EGHG_SERVICE");
    if (service == NULL || *service == 0) return -1;
    snprintf(name, 9, "%s", service);
    return 0;
}

int _EgFW_GetEgTagRef_OUT_Count(void) { return g_def ? g_def->nOut : 0; }
int _EgFW_GetEgTagRef_IN_Count(void) { return g_def ? g_def->nIn : 0; }
int _EgFW_GetEgTagRef_Count(void) { return g_def ? g_def->nRef : 0; }
int _EgFW_GetCollectorRef_Count(void) { return g_def ? g_def->nClct : 0; }

int _EgFW_GetMailbox_Count(void)
{
    int n = 0;
    for (int i = 0; g_def && i < g_def->nMbox; i++) n += g_def->mbox[i].mine;
    return n;
}

static int get_tagref(EGTAGREF *p, const int *list, int count, int index)
{
    if (g_def == NULL || index < 0 || index >= count) return -1;
    const TAGDEF *t = &g_def->tags[list[index]];
    memset(p, 0, sizeof *p);
    copy_name(p->Name, t->name, sizeof p->Name);
    copy_name(p->Address, t->address, sizeof p->Address);
    p->Type = t->type;
    p->Size = t->size;
    return 0;
}

int _EgFW_GetTagRef_OUT(EGTAGREF *p, int index) { return get_tagref(p, g_def ? g_def->out : NULL, _EgFW_GetEgTagRef_OUT_Count(), index); }
int _EgFW_GetTagRef_IN(EGTAGREF *p, int index) { return get_tagref(p, g_def ? g_def->in : NULL, _EgFW_GetEgTagRef_IN_Count(), index); }
int _EgFW_GetTagRef(EGTAGREF *p, int index) { return get_tagref(p, g_def ? g_def->ref : NULL, _EgFW_GetEgTagRef_Count(), index); }

int _EgFW_GetCollectorRef(EGCOLLECTORREF *p, int index)
{
    if (index < 0 || index >= _EgFW_GetCollectorRef_Count()) return -1;
    memset(p, 0, sizeof *p);
    copy_name(p->CollectorName, g_def->clct[index].name, sizeof p->CollectorName);
    copy_name(p->DatasetName, g_def->clct[index].dataset, sizeof p->DatasetName);
    p->dwColSize = g_def->clct[index].col;
    p->dwRowSize = g_def->clct[index].row;
    return 0;
}

int _EgFW_GetMailBox(EGMAILBOX *p, int index)
{
    for (int i = 0; g_def && i < g_def->nMbox; i++)
    {
        if (g_def->mbox[i].mine && index-- == 0)
        {
            memset(p, 0, sizeof *p);
            copy_name(p->MailBoxName, g_def->mbox[i].name, sizeof p->MailBoxName);
            p->dwColSize = g_def->mbox[i].col;
            p->dwRowSize = g_def->mbox[i].row;
            return 0;
        }
    }
    return -1;
}

/* ---- API entry points (edge_API) ---- */

/* Creates the tags that a ref list names and the store lacks. */
static void create_refs(const SYSDEF *def, const int *list, int count)
{
    for (int i = 0; i < count; i++)
    {
        const TAGDEF *t = &def->tags[list[i]];
        create_tag(t->name, t->type, t->size, t->address, t->comment);
    }
}

int EgAPI_Init(EDGECONFIG config, MessageFunc callback)
{
    char name[9];
    SYSDEF *def = calloc(1, sizeof *def);
    if (_EgFW_GetServiceName(name) != 0)
    {
        write_log("", "ERR", "EGHG_SERVICE does not name the service of this process");
        free(def);
        return -1;
    }
    if (config.bReadXmlF != 0)
    {
        if (load_definition(def, name) != 0 || !def->found)
        {
            write_log(name, "ERR", "the service is not in the system definition");
            free(def);
            return -1;
        }
        create_refs(def, def->in, def->nIn);
        create_refs(def, def->out, def->nOut);
        create_refs(def, def->ref, def->nRef);
    }
    if (!g_running) free(g_def);
    g_def = def;
    g_mess = callback;
    if (config.bReadXmlF != 0 && g_initEnd) g_initEnd();
    g_running = 1;
    if (pthread_create(&g_thread, NULL, delivery, NULL) != 0)
    {
        g_running = 0;
        return -1;
    }
    return 0;
}

/* Called from the message callback too (a STOP handler), so it never waits on its own thread. */
int EgAPI_Finalize(void)
{
    if (!g_running) return -1;
    g_running = 0;
    if (pthread_equal(pthread_self(), g_thread)) pthread_detach(g_thread);
    else pthread_join(g_thread, NULL);
    g_mess = NULL;
    return 0;
}

int EgAPI_TagRead(const char *name, unsigned char *value, int bufSize, uint16_t *type, uint16_t *size, int32_t flag)
{
    TAGFILE head;
    (void)flag;   /* passed on by RTedge; this stand-in keeps no per-reader state for it */
    int rtn = read_tag(name, &head, value, bufSize);
    if (rtn != 0) return rtn;
    *type = head.type;
    *size = head.size;
    return 0;
}

int EgAPI_TagWrite(const char *name, const unsigned char *value, int len)
{
    char path[4096];
    TAGFILE head;
    unsigned char *data = calloc(65536, 1);
    int rtn = read_tag(name, &head, data, 0);
    if (rtn == 0)
    {
        memcpy(data, value, len < head.size ? len : head.size);
        store_path(path, sizeof path, "tags", name);
        rtn = write_file(path, &head, sizeof head, data, head.size);
    }
    free(data);
    return rtn;
}

int EgAPI_TagCreate(const char *name, uint16_t type, uint16_t size, const char *address, const char *comment)
{
    return create_tag(name, type, size, address, comment);
}

int EgAPI_TagGetInfo(const char *name, uint16_t *type, char *comment)
{
    TAGFILE head;
    unsigned char value[1];
    int rtn = read_tag(name, &head, value, 0);
    if (rtn != 0) return rtn;
    *type = head.type;
    snprintf(comment, NAME_LEN + 1, "%s", head.comment);
    return 0;
}

int EgAPI_MailboxSend(const char *mailbox, const char *sender, int no, const unsigned char *data)
{
    char path[4096];
    char head[64 + sizeof(int32_t)];
    int32_t no32 = no;
    struct timespec ts;
    int known = 0;
    SYSDEF *def = calloc(1, sizeof *def);
    load_definition(def, NULL);
    for (int i = 0; i < def->nMbox; i++) known |= strcmp(def->mbox[i].name, mailbox) == 0;
    free(def);
    if (!known) return ERR_NOT_FOUND;

    copy_name(head, sender, 64);
    memcpy(head + 64, &no32, sizeof no32);
    clock_gettime(CLOCK_REALTIME, &ts);
    store_path(path, sizeof path, "mbox", mailbox);
    mkdir(path, 0777);
    pthread_mutex_lock(&g_lock);
    size_t len = strlen(path);
    snprintf(path + len, sizeof path - len, "/%016llx-%08x-%08x", (long long)ts.tv_sec * 1000000000LL + ts.tv_nsec, (unsigned)getpid(), g_seq++);
    pthread_mutex_unlock(&g_lock);
    return write_file(path, head, sizeof head, data, MESS_DATA);
}
