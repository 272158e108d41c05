/* Stand-in for KERNEL32's ANSI INI functions, GetPrivateProfileStringA and
   WritePrivateProfileStringA, which Mono on Linux lacks. Loaded with LD_PRELOAD (see ./run).
   Lines are "[section]" and "key=value"; section and key names are compared without case. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Reads the whole file, or NULL when it is missing. */
static char *slurp(const char *file)
{
    FILE *f = fopen(file, "rb");
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    long n = ftell(f);
    rewind(f);
    char *text = malloc(n + 1);
    text[fread(text, 1, n, f)] = 0;
    fclose(f);
    return text;
}

/* Returns the section name of a "[section]" line, cut at ']', or NULL for any other line. */
static char *section_of(char *line)
{
    char *end;
    if (line[0] != '[' || !(end = strchr(line, ']'))) return NULL;
    *end = 0;
    return line + 1;
}

/* Returns the value of a "key=value" line when its key is the one given, else NULL. */
static char *value_of(char *line, const char *key)
{
    char *eq = strchr(line, '=');
    if (!eq || (size_t)(eq - line) != strlen(key) || strncasecmp(line, key, eq - line)) return NULL;
    return eq + 1;
}

int GetPrivateProfileStringA(const char *section, const char *key, const char *def,
                             char *buf, int size, const char *file)
{
    char *text = slurp(file), *found = NULL, *line, *rest = text, *name;
    int inside = 0;
    while (text && !found && (line = strsep(&rest, "\n"))) {
        line[strcspn(line, "\r")] = 0;
        if ((name = section_of(line))) inside = !strcasecmp(name, section);
        else if (inside) found = value_of(line, key);
    }
    int n = snprintf(buf, size, "%s", found ? found : def);
    free(text);
    return n < size ? n : size - 1;
}

int WritePrivateProfileStringA(const char *section, const char *key, const char *value, const char *file)
{
    char *text = slurp(file), *line, *rest = text, *name, copy[4096];
    int inside = 0, done = 0;
    FILE *out = fopen(file, "wb");
    if (!out) { free(text); return 0; }
    while (text && (line = strsep(&rest, "\n"))) {
        if (!rest && !*line) break;
        line[strcspn(line, "\r")] = 0;
        snprintf(copy, sizeof copy, "%s", line);
        if ((name = section_of(copy))) {
            if (inside && !done) done = fprintf(out, "%s=%s\n", key, value);
            inside = !strcasecmp(name, section);
        } else if (inside && !done && value_of(line, key)) {
            done = fprintf(out, "%s=%s\n", key, value);
            continue;
        }
        fprintf(out, "%s\n", line);
    }
    if (!done && !inside) fprintf(out, "[%s]\n", section);
    if (!done) fprintf(out, "%s=%s\n", key, value);
    fclose(out);
    free(text);
    return 1;
}
