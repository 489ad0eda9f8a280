/*
 * Substituto do spooler de impressão do Windows (winspool.drv) para rodar o coletor no Linux.
 * Não é o spooler real: tem só as funções que o programa e o System.Drawing.Common chamam.
 * As impressoras instaladas são as subpastas da pasta em WINSPOOL_DIR; cada documento vai,
 * byte a byte, para um arquivo novo (1.prn, 2.prn, ...) na pasta da sua impressora.
 * Strings em UTF-16, como o .NET passa com CharSet.Unicode.
 * Build: gcc -shared -fPIC -o libwinspool.drv.so winspool.c
 */
#include <dirent.h>
#include <errno.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

typedef int BOOL;
typedef uint32_t DWORD;
typedef uint16_t WCHAR;

#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INVALID_PRINTER_NAME 1801
#define ERROR_INVALID_HANDLE 6
#define PRINTER_ATTRIBUTE_LOCAL 0x40

typedef struct { WCHAR *pPrinterName; WCHAR *pServerName; DWORD Attributes; } PRINTER_INFO_4W;

typedef struct { char pasta[PATH_MAX]; FILE *documento; } Impressora;

/* UTF-16 -> UTF-8 (nome pedido pelo programa) */
static void para_utf8(const WCHAR *origem, char *destino, size_t tamanho)
{
    size_t n = 0;
    for (; *origem && n + 4 < tamanho; origem++) {
        uint32_t c = *origem;
        if (c >= 0xD800 && c < 0xDC00 && origem[1] >= 0xDC00 && origem[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++origem - 0xDC00);
        if (c < 0x80) destino[n++] = (char)c;
        else if (c < 0x800) { destino[n++] = (char)(0xC0 | c >> 6); destino[n++] = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { destino[n++] = (char)(0xE0 | c >> 12); destino[n++] = (char)(0x80 | (c >> 6 & 0x3F)); destino[n++] = (char)(0x80 | (c & 0x3F)); }
        else { destino[n++] = (char)(0xF0 | c >> 18); destino[n++] = (char)(0x80 | (c >> 12 & 0x3F)); destino[n++] = (char)(0x80 | (c >> 6 & 0x3F)); destino[n++] = (char)(0x80 | (c & 0x3F)); }
    }
    destino[n] = 0;
}

/* UTF-8 -> UTF-16 (nome da pasta); com destino NULL só conta as unidades, sem o zero final */
static size_t para_utf16(const char *origem, WCHAR *destino)
{
    size_t n = 0;
    const unsigned char *s = (const unsigned char *)origem;
    while (*s) {
        uint32_t c = *s++;
        int resto = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (resto) c &= 0x3F >> resto;
        while (resto-- && *s) c = c << 6 | (*s++ & 0x3F);
        if (c >= 0x10000) {
            if (destino) { destino[n] = (WCHAR)(0xD800 + ((c - 0x10000) >> 10)); destino[n + 1] = (WCHAR)(0xDC00 + (c & 0x3FF)); }
            n += 2;
        } else {
            if (destino) destino[n] = (WCHAR)c;
            n++;
        }
    }
    if (destino) destino[n] = 0;
    return n;
}

/* Chama o callback para cada subpasta de WINSPOOL_DIR; para quando ele devolve 1 */
static int percorrer_impressoras(int (*callback)(const char *pasta, const char *nome, void *estado), void *estado)
{
    const char *raiz = getenv("WINSPOOL_DIR");
    DIR *dir = raiz ? opendir(raiz) : NULL;
    struct dirent *entrada;
    int achou = 0;
    if (!dir) return 0;
    while (!achou && (entrada = readdir(dir)) != NULL) {
        char caminho[PATH_MAX];
        struct stat info;
        if (entrada->d_name[0] == '.') continue;
        snprintf(caminho, sizeof caminho, "%s/%s", raiz, entrada->d_name);
        if (stat(caminho, &info) == 0 && S_ISDIR(info.st_mode))
            achou = callback(caminho, entrada->d_name, estado);
    }
    closedir(dir);
    return achou;
}

typedef struct { size_t quantidade, unidades; PRINTER_INFO_4W *lista; WCHAR *nomes; } Enumeracao;

static int contar(const char *pasta, const char *nome, void *estado)
{
    Enumeracao *e = estado;
    (void)pasta;
    e->quantidade++;
    e->unidades += para_utf16(nome, NULL) + 1;
    return 0;
}

static int preencher(const char *pasta, const char *nome, void *estado)
{
    Enumeracao *e = estado;
    (void)pasta;
    e->lista[e->quantidade].pPrinterName = e->nomes;
    e->lista[e->quantidade].pServerName = NULL;
    e->lista[e->quantidade].Attributes = PRINTER_ATTRIBUTE_LOCAL;
    e->quantidade++;
    e->nomes += para_utf16(nome, e->nomes) + 1;
    return 0;
}

/* Só o nível 4: o vetor de PRINTER_INFO_4W e, depois dele, os nomes */
BOOL EnumPrintersW(DWORD flags, WCHAR *nome, DWORD nivel, unsigned char *buffer, DWORD tamanho, DWORD *necessario, DWORD *retornados)
{
    Enumeracao e = { 0 };
    size_t total;
    (void)flags; (void)nome; (void)nivel;
    percorrer_impressoras(contar, &e);
    total = e.quantidade * sizeof(PRINTER_INFO_4W) + e.unidades * sizeof(WCHAR);
    *necessario = (DWORD)total;
    *retornados = 0;
    if (tamanho < total || (total > 0 && buffer == NULL)) {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    e.lista = (PRINTER_INFO_4W *)buffer;
    e.nomes = (WCHAR *)(buffer + e.quantidade * sizeof(PRINTER_INFO_4W));
    e.quantidade = 0;
    percorrer_impressoras(preencher, &e);
    *retornados = (DWORD)e.quantidade;
    return 1;
}

typedef struct { const char *procurado; char *pasta; } Procura;

static int comparar(const char *pasta, const char *nome, void *estado)
{
    Procura *p = estado;
    if (strcasecmp(nome, p->procurado) != 0) return 0;
    snprintf(p->pasta, PATH_MAX, "%s", pasta);
    return 1;
}

BOOL OpenPrinterW(WCHAR *nome, void **handle, void *padrao)
{
    char procurado[PATH_MAX];
    Impressora *impressora;
    Procura p;
    (void)padrao;
    *handle = NULL;
    if (!nome) { errno = ERROR_INVALID_PRINTER_NAME; return 0; }
    para_utf8(nome, procurado, sizeof procurado);
    impressora = calloc(1, sizeof *impressora);
    p.procurado = procurado;
    p.pasta = impressora->pasta;
    if (!percorrer_impressoras(comparar, &p)) {
        free(impressora);
        errno = ERROR_INVALID_PRINTER_NAME;
        return 0;
    }
    *handle = impressora;
    return 1;
}

BOOL ClosePrinter(void *handle)
{
    Impressora *impressora = handle;
    if (!impressora) { errno = ERROR_INVALID_HANDLE; return 0; }
    if (impressora->documento) fclose(impressora->documento);
    free(impressora);
    return 1;
}

/* Devolve o número do trabalho (o do arquivo), ou 0 na falha */
DWORD StartDocPrinterW(void *handle, DWORD nivel, void *docInfo)
{
    Impressora *impressora = handle;
    char caminho[PATH_MAX + 16];
    DWORD trabalho;
    (void)nivel; (void)docInfo;
    if (!impressora || impressora->documento) { errno = ERROR_INVALID_HANDLE; return 0; }
    for (trabalho = 1; trabalho < 100000; trabalho++) {
        snprintf(caminho, sizeof caminho, "%s/%u.prn", impressora->pasta, trabalho);
        impressora->documento = fopen(caminho, "wbx");
        if (impressora->documento) return trabalho;
        if (errno != EEXIST) return 0;
    }
    return 0;
}

BOOL StartPagePrinter(void *handle)
{
    Impressora *impressora = handle;
    return impressora && impressora->documento;
}

BOOL EndPagePrinter(void *handle)
{
    return StartPagePrinter(handle);
}

BOOL WritePrinter(void *handle, const void *bytes, DWORD quantidade, DWORD *escritos)
{
    Impressora *impressora = handle;
    *escritos = 0;
    if (!impressora || !impressora->documento) { errno = ERROR_INVALID_HANDLE; return 0; }
    *escritos = (DWORD)fwrite(bytes, 1, quantidade, impressora->documento);
    return *escritos == quantidade;
}

BOOL EndDocPrinter(void *handle)
{
    Impressora *impressora = handle;
    int ok;
    if (!impressora || !impressora->documento) { errno = ERROR_INVALID_HANDLE; return 0; }
    ok = fclose(impressora->documento) == 0;
    impressora->documento = NULL;
    return ok;
}
