/*
 * Stand-in for the accounting product's native SDK that BackupFE calls (KERNEL32 SetCurrentDirectory,
 * CAC600.dll fRespaldarCarpeta, MGW_SDK.dll fSetNombrePAQ and fError). One library, linked under each
 * of those names by ProductSdk.targets (a program's build may copy it under each name instead), so the
 * product name it keeps lives in the process's environment, shared by every copy.
 */
#include <dirent.h>
#include <errno.h>
#include <libgen.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define ERR_SOURCE 2
#define ERR_DESTINATION 3
#define ERR_COPY 4
#define ERR_EXISTS 5

#define PRODUCT_NAME "PRODUCT_SDK_NAME"

int SetCurrentDirectory(const char *directory)
{
    return chdir(directory) == 0 ? 1 : 0;
}

int fSetNombrePAQ(const char *name)
{
    setenv(PRODUCT_NAME, name ? name : "", 1);
    return 0;
}

static int copyFile(const char *from, const char *to, int replace)
{
    if (!replace && access(to, F_OK) == 0) return ERR_EXISTS;
    FILE *in = fopen(from, "rb");
    if (!in) return ERR_SOURCE;
    FILE *out = fopen(to, "wb");
    if (!out) { fclose(in); return ERR_DESTINATION; }
    char buffer[65536];
    size_t n;
    int result = 0;
    while ((n = fread(buffer, 1, sizeof buffer, in)) > 0)
        if (fwrite(buffer, 1, n, out) != n) { result = ERR_COPY; break; }
    if (ferror(in)) result = ERR_COPY;
    fclose(in);
    if (fclose(out) != 0) result = ERR_COPY;
    return result;
}

static int copyTree(const char *from, const char *to, int replace)
{
    struct stat st;
    if (stat(from, &st) != 0 || !S_ISDIR(st.st_mode)) return ERR_SOURCE;
    if (mkdir(to, 0755) != 0 && errno != EEXIST) return ERR_DESTINATION;
    DIR *dir = opendir(from);
    if (!dir) return ERR_SOURCE;
    struct dirent *entry;
    int result = 0;
    while (result == 0 && (entry = readdir(dir)) != NULL) {
        if (strcmp(entry->d_name, ".") == 0 || strcmp(entry->d_name, "..") == 0) continue;
        char source[4096], target[4096];
        snprintf(source, sizeof source, "%s/%s", from, entry->d_name);
        snprintf(target, sizeof target, "%s/%s", to, entry->d_name);
        if (stat(source, &st) != 0) result = ERR_SOURCE;
        else if (S_ISDIR(st.st_mode)) result = copyTree(source, target, replace);
        else result = copyFile(source, target, replace);
    }
    closedir(dir);
    return result;
}

/* Copies the company folder into the destination folder; 0 when done, an error code otherwise. */
int fRespaldarCarpeta(int systemId, const char *companyDirectory, const char *destinationDirectory, int replace)
{
    (void)systemId;
    struct stat st;
    if (!destinationDirectory || stat(destinationDirectory, &st) != 0 || !S_ISDIR(st.st_mode)) return ERR_DESTINATION;
    if (!companyDirectory) return ERR_SOURCE;
    char company[4096], target[4096];
    snprintf(company, sizeof company, "%s", companyDirectory);
    size_t length = strlen(company);
    while (length > 1 && company[length - 1] == '/') company[--length] = '\0';
    snprintf(target, sizeof target, "%s/%s", destinationDirectory, basename(company));
    return copyTree(company, target, replace);
}

void fError(int code, char *message, int length)
{
    const char *text;
    switch (code) {
    case 0: text = "Sin error"; break;
    case ERR_SOURCE: text = "No se pudo leer la carpeta de la empresa"; break;
    case ERR_DESTINATION: text = "No se pudo escribir en la carpeta destino"; break;
    case ERR_COPY: text = "Error al copiar los archivos"; break;
    case ERR_EXISTS: text = "El respaldo ya existe en la carpeta destino"; break;
    default: text = "Error desconocido"; break;
    }
    if (message && length > 0) {
        const char *product = getenv(PRODUCT_NAME);
        snprintf(message, (size_t)length, "%s: %s", product ? product : "", text);
    }
}
