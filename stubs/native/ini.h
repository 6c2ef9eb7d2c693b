/* The files of the C stand-ins: INI files as the Windows profile calls keep them, sections in
   brackets, key=value lines, keys matched without regard to case (a '\' in a path is a folder
   separator); journals searched by line, counters and receipts. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static void ini_path(const char *in, char *out, size_t size)
{
    snprintf(out, size, "%s", in);
    for (char *c = out; *c; c++)
        if (*c == '\\') *c = '/';
}

/* The whole file, NUL-terminated, or an empty text when it does not exist. */
static char *ini_load(const char *path)
{
    FILE *f = fopen(path, "rb");
    long size = 0;
    if (f) { fseek(f, 0, SEEK_END); size = ftell(f); rewind(f); }
    char *text = calloc(size + 1, 1);
    if (f) { size = fread(text, 1, size, f); text[size] = 0; fclose(f); }
    return text;
}

/* How many lines of the file start with what and hold key. */
__attribute__((unused)) static int lines_with(const char *file, const char *what, const char *key)
{
    FILE *f = fopen(file, "r");
    char line[512];
    int n = 0;
    while (f && fgets(line, sizeof line, f))
        n += !strncmp(line, what, strlen(what)) && strstr(line, key);
    if (f) fclose(f);
    return n;
}

/* The next number of the counter kept in the file, which it writes back. */
__attribute__((unused)) static long next_number(const char *path)
{
    FILE *f = fopen(path, "r+");
    long number = 0;
    if (!f) f = fopen(path, "w+");
    if (fscanf(f, "%ld", &number) != 1) number = 0;
    rewind(f);
    fprintf(f, "%06ld\n", ++number);
    fclose(f);
    return number;
}

/* A receipt's two copies, kept in one file apart by a form feed. */
__attribute__((unused)) static void receipt_save(const char *path, const char *first, const char *second)
{
    FILE *f = fopen(path, "w");
    if (f) { fprintf(f, "%s\f%s", first, second); fclose(f); }
}

/* The first copy of the receipt kept in the file, for the caller to free, and the second in
   *second; NULL when there is none. */
__attribute__((unused)) static char *receipt_load(const char *path, char **second)
{
    char *kept = ini_load(path);
    if ((*second = strchr(kept, '\f'))) { *(*second)++ = 0; return kept; }
    free(kept);
    return NULL;
}

/* Whether line (up to its end) is "[section]" or "key=...". */
static int ini_is_section(const char *line, const char *section)
{
    size_t n = strlen(section);
    return line[0] == '[' && strncasecmp(line + 1, section, n) == 0 && line[n + 1] == ']';
}

static int ini_is_key(const char *line, const char *key)
{
    size_t n = strlen(key);
    return strncasecmp(line, key, n) == 0 && line[n] == '=';
}

/* Copies the value of section/key into value; 0 when absent. */
__attribute__((unused)) static int ini_get(const char *file, const char *section, const char *key, char *value, size_t size)
{
    char path[4096];
    ini_path(file, path, sizeof path);
    char *text = ini_load(path);
    int in_section = 0, found = 0;
    for (char *line = strtok(text, "\r\n"); line && !found; line = strtok(NULL, "\r\n"))
    {
        if (line[0] == '[') in_section = ini_is_section(line, section);
        else if (in_section && ini_is_key(line, key))
        {
            snprintf(value, size, "%s", line + strlen(key) + 1);
            found = 1;
        }
    }
    free(text);
    return found;
}

/* Writes section/key=value, replacing the key, adding it at the end of its section, or adding the
   section at the end of the file; 0 when the file cannot be written. */
__attribute__((unused)) static int ini_set(const char *file, const char *section, const char *key, const char *value)
{
    char path[4096];
    ini_path(file, path, sizeof path);
    char *text = ini_load(path);
    FILE *out = fopen(path, "wb");
    if (!out) { free(text); return 0; }
    int in_section = 0, written = 0;
    for (char *line = strtok(text, "\r\n"); line; line = strtok(NULL, "\r\n"))
    {
        if (line[0] == '[')
        {
            if (in_section && !written) { fprintf(out, "%s=%s\n", key, value); written = 1; }
            in_section = ini_is_section(line, section);
        }
        else if (in_section && !written && ini_is_key(line, key))
        {
            fprintf(out, "%s=%s\n", key, value);
            written = 1;
            continue;
        }
        fprintf(out, "%s\n", line);
    }
    if (!written)
        in_section ? fprintf(out, "%s=%s\n", key, value) : fprintf(out, "[%s]\n%s=%s\n", section, key, value);
    free(text);
    return fclose(out) == 0;
}
