/*
 * Stand-in for the native compression engine (PDF_CompApi_64.dll / PDF_CompApi_32.dll), which
 * cannot be had. It is built by 003_EvviriaPdfCompressor's project into libPDF_CompApi_64.so and
 * exports only the entry points that PdfCeJobEngine calls. A job does not compress: it copies each
 * input file to NAME.pdf in the output folder and reports the progress messages of the engine,
 * counting a PDF's pages from its page objects.
 */
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

enum { Success = 0, InvalidArgument = 1, FileNotFound = 2, JobFailed = 4 };

typedef void (*ProgressCallback)(int core, const uint16_t *message);

typedef struct Config {
    int count;
    char **keys, **values;
} Config;

typedef struct Job {
    uint32_t id;
    Config *config;
    uint16_t error[1024];
    struct Job *next;
} Job;

static Job *jobs;
static uint32_t lastJobId;

/* UTF-16 to UTF-8, into a new string. */
static char *to_utf8(const uint16_t *s)
{
    size_t n = 0, o = 0;
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1);
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) out[o++] = (char)c;
        else if (c < 0x800) { out[o++] = 0xC0 | (c >> 6); out[o++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[o++] = 0xE0 | (c >> 12); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
        else { out[o++] = 0xF0 | (c >> 18); out[o++] = 0x80 | ((c >> 12) & 0x3F); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
    }
    out[o] = 0;
    return out;
}

/* UTF-8 to UTF-16, into a buffer of size units. */
static void to_utf16(const char *s, uint16_t *out, size_t size)
{
    const unsigned char *p = (const unsigned char *)s;
    size_t o = 0;
    while (*p && o + 2 < size) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more == 3 ? 0x07 : more == 2 ? 0x0F : more == 1 ? 0x1F : 0x7F;
        while (more-- && (*p & 0xC0) == 0x80) c = (c << 6) | (*p++ & 0x3F);
        if (c >= 0x10000) { c -= 0x10000; out[o++] = 0xD800 + (c >> 10); out[o++] = 0xDC00 + (c & 0x3FF); }
        else out[o++] = (uint16_t)c;
    }
    out[o] = 0;
}

static const char *get_value(Config *config, const char *key)
{
    for (int i = 0; i < config->count; i++)
        if (strcmp(config->keys[i], key) == 0) return config->values[i];
    return "";
}

static void set_value(Config *config, const char *key, const char *value)
{
    for (int i = 0; i < config->count; i++) {
        if (strcmp(config->keys[i], key) == 0) {
            free(config->values[i]);
            config->values[i] = strdup(value);
            return;
        }
    }
    config->keys = realloc(config->keys, sizeof(char *) * (config->count + 1));
    config->values = realloc(config->values, sizeof(char *) * (config->count + 1));
    config->keys[config->count] = strdup(key);
    config->values[config->count++] = strdup(value);
}

static Job *find_job(uint32_t id)
{
    for (Job *job = jobs; job; job = job->next)
        if (job->id == id) return job;
    return NULL;
}

int InitializeLibrary(void)
{
    return Success;
}

/* Reads the first entry of a settings file: a header line, then "key value" lines. */
int LoadJobConfig(Config **jobConfig, const uint16_t *path)
{
    char *file = to_utf8(path);
    FILE *f = fopen(file, "r");
    free(file);
    *jobConfig = NULL;
    if (!f) return FileNotFound;
    Config *config = calloc(1, sizeof(Config));
    char line[8192];
    int header = 0;
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (strncmp(line, "EVVIRIA_PDF_COMPRESSOR_ENTRY_START", 34) == 0) {
            if (header++) break;
            continue;
        }
        char *value = strchr(line, ' ');
        if (!value) continue;
        *value++ = 0;
        size_t len = strlen(value);
        if (len >= 2 && value[0] == '"' && value[len - 1] == '"') {
            value[len - 1] = 0;
            value++;
        }
        set_value(config, line, value);
    }
    fclose(f);
    *jobConfig = config;
    return Success;
}

int SetIntProperty(Config *jobConfig, const uint16_t *key, int val)
{
    if (!jobConfig) return InvalidArgument;
    char *k = to_utf8(key), v[16];
    snprintf(v, sizeof v, "%d", val);
    set_value(jobConfig, k, v);
    free(k);
    return Success;
}

int CreateJob(Config *jobConfig, uint32_t *pJobID)
{
    if (!jobConfig) return InvalidArgument;
    Job *job = calloc(1, sizeof(Job));
    job->id = ++lastJobId;
    job->config = jobConfig;
    job->next = jobs;
    jobs = job;
    *pJobID = job->id;
    return Success;
}

static int fail(Job *job, const char *reason, const char *path)
{
    char text[4200];
    snprintf(text, sizeof text, "%s: %s", reason, path);
    to_utf16(text, job->error, sizeof job->error / sizeof job->error[0]);
    return JobFailed;
}

static void report(ProgressCallback callback, Job *job, int core, int type, int pages, int count, const char *file)
{
    char text[8192];
    uint16_t message[8192];
    if (type < 0)
        text[0] = 0;
    else
        snprintf(text, sizeof text, "%u\x01%d\x01%d\x01%d\x01%s\x01%s", job->id, type, pages, count, get_value(job->config, "name"), file);
    to_utf16(text, message, sizeof message / sizeof message[0]);
    callback(core, message);
}

static int compare_names(const void *a, const void *b)
{
    return strcmp(*(char *const *)a, *(char *const *)b);
}

/* The input files: a folder's files, a ';'-separated list, or one file. */
static int list_inputs(Job *job, char ***files)
{
    const char *in = get_value(job->config, "pathIn");
    int count = 0;
    *files = NULL;
    if (strcmp(get_value(job->config, "isFileList"), "1") == 0) {
        char *list = strdup(in), *save = NULL;
        for (char *p = strtok_r(list, ";", &save); p; p = strtok_r(NULL, ";", &save)) {
            *files = realloc(*files, sizeof(char *) * (count + 1));
            (*files)[count++] = strdup(p);
        }
        free(list);
    } else if (strcmp(get_value(job->config, "isDir"), "1") == 0) {
        DIR *dir = opendir(in);
        if (!dir) return -1;
        for (struct dirent *e; (e = readdir(dir));) {
            char path[4096];
            struct stat st;
            snprintf(path, sizeof path, "%s/%s", in, e->d_name);
            if (stat(path, &st) != 0 || !S_ISREG(st.st_mode)) continue;
            *files = realloc(*files, sizeof(char *) * (count + 1));
            (*files)[count++] = strdup(path);
        }
        closedir(dir);
        qsort(*files, count, sizeof(char *), compare_names);
    } else {
        *files = malloc(sizeof(char *));
        (*files)[count++] = strdup(in);
    }
    return count;
}

/* A PDF's pages are its "/Type /Page" objects; any other file is one page. */
static int count_pages(const char *path, const char *data, size_t size)
{
    const char *ext = strrchr(path, '.');
    if (!ext || strcasecmp(ext, ".pdf") != 0) return 1;
    int pages = 0;
    for (size_t i = 0; i + 5 <= size; i++) {
        if (memcmp(data + i, "/Type", 5) != 0) continue;
        size_t j = i + 5;
        while (j < size && (data[j] == ' ' || data[j] == '\r' || data[j] == '\n')) j++;
        if (j + 5 <= size && memcmp(data + j, "/Page", 5) == 0 && (j + 5 == size || data[j + 5] != 's')) pages++;
    }
    return pages > 0 ? pages : 1;
}

static int run_file(Job *job, ProgressCallback callback, int core, const char *path)
{
    FILE *f = fopen(path, "rb");
    if (!f) return fail(job, "Input file not found", path);
    report(callback, job, core, 0, 0, 0, path);
    fseek(f, 0, SEEK_END);
    size_t size = (size_t)ftell(f);
    fseek(f, 0, SEEK_SET);
    char *data = malloc(size + 1);
    size_t got = fread(data, 1, size, f);
    fclose(f);

    int pages = count_pages(path, data, got);
    for (int page = 1; page <= pages; page++)
        report(callback, job, core, 1, pages, page, path);

    char dir[4096], out[4096];
    if (strcmp(get_value(job->config, "outNext"), "1") == 0) {
        snprintf(dir, sizeof dir, "%s", path);
        char *slash = strrchr(dir, '/');
        if (slash) *slash = 0; else strcpy(dir, ".");
    } else {
        snprintf(dir, sizeof dir, "%s", get_value(job->config, "pathOut"));
    }
    const char *base = strrchr(path, '/');
    base = base ? base + 1 : path;
    const char *dot = strrchr(base, '.');
    snprintf(out, sizeof out, "%s/%.*s.pdf", dir, (int)(dot ? dot - base : (long)strlen(base)), base);
    FILE *o = fopen(out, "wb");
    int written = o && fwrite(data, 1, got, o) == got;
    if (o && fclose(o) != 0) written = 0;
    free(data);
    if (!written) return fail(job, "Cannot write output file", out);
    report(callback, job, core, 2, pages, 100, path);
    return Success;
}

int RunJob(uint32_t pJobID, ProgressCallback callback)
{
    Job *job = find_job(pJobID);
    if (!job || !callback) return InvalidArgument;
    int useCpu = atoi(get_value(job->config, "useCpu"));
    if (useCpu < 1) useCpu = 1;
    char **files;
    int count = list_inputs(job, &files);
    if (count < 0) return fail(job, "Input folder not found", get_value(job->config, "pathIn"));

    int status = Success;
    for (int i = 0; i < count && status == Success; i++)
        status = run_file(job, callback, i % useCpu, files[i]);
    for (int core = 0; core < useCpu && core < count; core++)
        report(callback, job, core, -1, 0, 0, NULL);
    for (int i = 0; i < count; i++) free(files[i]);
    free(files);
    return status;
}

int GetJobErrorMessage(uint32_t pJobID, const uint16_t **errorMessagePtr)
{
    Job *job = find_job(pJobID);
    if (!job) return InvalidArgument;
    *errorMessagePtr = job->error;
    return Success;
}

int ReleaseJob(uint32_t pJobID)
{
    for (Job **p = &jobs; *p; p = &(*p)->next) {
        if ((*p)->id == pJobID) {
            Job *job = *p;
            *p = job->next;
            free(job);
            return Success;
        }
    }
    return InvalidArgument;
}

int DeleteJobConfig(Config *jobConfig)
{
    if (!jobConfig) return InvalidArgument;
    for (int i = 0; i < jobConfig->count; i++) {
        free(jobConfig->keys[i]);
        free(jobConfig->values[i]);
    }
    free(jobConfig->keys);
    free(jobConfig->values);
    free(jobConfig);
    return Success;
}
