/* Stand-in for Windows' print spooler (winspool.Drv) as the FGL ticket printers use it, which this
 * machine lacks; Mono finds it as libwinspool.Drv.so beside the exe.
 * A printer exists when the folder $WINSPOOL_DIR/NAME (default /tmp/winspool/NAME) does. Each document
 * is kept raw as job-N.fgl in that folder (N counting up from 1), every page written into it. The
 * printer's port, opened as "NAME, Port", reads back what a ticket printer answers: an ACK (0x06)
 * for each page and an XON (0x11) for each status request <S1>. GetPrinter and SetPrinter keep the
 * printer's attributes while the program runs; it starts local and online, not direct. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef struct {
    char *pServerName, *pPrinterName, *pShareName, *pPortName, *pDriverName, *pComment, *pLocation;
    void *pDevMode;
    char *pSepFile, *pPrintProcessor, *pDatatype, *pParameters;
    void *pSecurityDescriptor;
    int Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs, AveragePPM;
} PRINTER_INFO_2A;

typedef struct { char *pDocName, *pOutputFile, *pDatatype; } DOC_INFO_1A;

#define MAX_HANDLES 64
static struct { char name[256]; int port; int attributes; FILE *job; char answers[4096]; int answered; } printers[MAX_HANDLES];

static void folder_of(char *path, size_t size, const char *name)
{
    const char *dir = getenv("WINSPOOL_DIR");
    snprintf(path, size, "%s/%s", dir ? dir : "/tmp/winspool", name);
}

static int printer_of(void *handle)
{
    long index = (long)handle - 1;
    return index >= 0 && index < MAX_HANDLES && printers[index].name[0] ? (int)index : -1;
}

int OpenPrinterA(const char *name, void **handle, void *defaults)
{
    char path[4096], printer[256];
    struct stat folder;
    const char *port = strstr(name, ", Port");
    int i;
    snprintf(printer, sizeof printer, "%.*s", port ? (int)(port - name) : (int)strlen(name), name);
    folder_of(path, sizeof path, printer);
    if (stat(path, &folder) != 0 || !S_ISDIR(folder.st_mode)) return 0;
    for (i = 0; i < MAX_HANDLES && printers[i].name[0]; i++);
    if (i == MAX_HANDLES) return 0;
    memset(&printers[i], 0, sizeof printers[i]);
    snprintf(printers[i].name, sizeof printers[i].name, "%s", printer);
    printers[i].port = port != NULL;
    printers[i].attributes = 0x40;
    *handle = (void *)(long)(i + 1);
    return 1;
}

int ClosePrinter(void *handle)
{
    int p = printer_of(handle);
    if (p < 0) return 0;
    if (printers[p].job) fclose(printers[p].job);
    printers[p].name[0] = 0;
    return 1;
}

int GetPrinterA(void *handle, int level, unsigned char *buffer, int size, int *needed)
{
    int p = printer_of(handle), length;
    PRINTER_INFO_2A *info = (PRINTER_INFO_2A *)buffer;
    if (p < 0 || level != 2) return 0;
    length = (int)strlen(printers[p].name) + 1;
    *needed = (int)sizeof(PRINTER_INFO_2A) + length;
    if (size < *needed) return 0;
    memset(info, 0, sizeof *info);
    memcpy(buffer + sizeof *info, printers[p].name, length);
    info->pPrinterName = info->pPortName = (char *)(buffer + sizeof *info);
    info->Attributes = printers[p].attributes;
    return 1;
}

int SetPrinterA(void *handle, int level, unsigned char *buffer, int command)
{
    int p = printer_of(handle);
    if (p < 0 || level != 2) return 0;
    printers[p].attributes = ((PRINTER_INFO_2A *)buffer)->Attributes;
    return 1;
}

int StartDocPrinterA(void *handle, int level, DOC_INFO_1A *doc)
{
    char path[4096], folder[4096];
    int p = printer_of(handle), n;
    struct stat existing;
    if (p < 0 || printers[p].job) return 0;
    folder_of(folder, sizeof folder, printers[p].name);
    for (n = 1; snprintf(path, sizeof path, "%s/job-%d.fgl", folder, n), stat(path, &existing) == 0; n++);
    printers[p].job = fopen(path, "wb");
    return printers[p].job ? n : 0;
}

int StartPagePrinter(void *handle)
{
    int p = printer_of(handle);
    return p >= 0 && printers[p].job != NULL;
}

static void answer(const char *name, char byte)
{
    int i;
    for (i = 0; i < MAX_HANDLES; i++) {
        if (printers[i].port && strcmp(printers[i].name, name) == 0 && printers[i].answered < (int)sizeof printers[i].answers)
            printers[i].answers[printers[i].answered++] = byte;
    }
}

int WritePrinter(void *handle, const char *bytes, int count, int *written)
{
    int p = printer_of(handle), i;
    if (p < 0 || !printers[p].job) return 0;
    *written = (int)fwrite(bytes, 1, count, printers[p].job);
    fflush(printers[p].job);
    for (i = 0; i + 4 <= count; i++) if (memcmp(bytes + i, "<S1>", 4) == 0) answer(printers[p].name, 0x11);
    return *written == count;
}

int EndPagePrinter(void *handle)
{
    int p = printer_of(handle);
    if (p < 0) return 0;
    answer(printers[p].name, 0x06);
    return 1;
}

int EndDocPrinter(void *handle)
{
    int p = printer_of(handle);
    if (p < 0 || !printers[p].job) return 0;
    fclose(printers[p].job);
    printers[p].job = NULL;
    return 1;
}

int ReadPrinter(void *handle, char *buffer, int count, int *read)
{
    int p = printer_of(handle);
    if (p < 0 || !printers[p].port) return 0;
    *read = printers[p].answered < count ? printers[p].answered : count;
    memcpy(buffer, printers[p].answers, *read);
    memmove(printers[p].answers, printers[p].answers + *read, printers[p].answered - *read);
    printers[p].answered -= *read;
    return 1;
}
