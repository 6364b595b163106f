/* Stand-in for Windows' kernel32 profile call GetPrivateProfileString, which the program's IniFile classes
   reach through [DllImport("kernel32")]; Linux has no kernel32. run.sh builds it into site/bin/libkernel32.so,
   where Mono finds it for that name. Reads Key=Value under [Section] of an INI file: section and key match
   without regard to case, spaces around them and the value are dropped, and so are quotes around the value.
   A missing file, section or key gives the default. At most size-1 characters are copied; the count is returned. */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = '\0';
    return s;
}

static int copy_out(const char *v, char *ret, int size)
{
    int n = (int)strlen(v);
    if (size <= 0) return 0;
    if (n > size - 1) n = size - 1;
    memcpy(ret, v, n);
    ret[n] = '\0';
    return n;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *path)
{
    char line[4096], file[4096], defv[4096], *s, *eq, *v, *p;
    int in_section = 0;
    FILE *f;
    snprintf(defv, sizeof defv, "%s", def ? def : "");
    p = defv + strlen(defv);
    while (p > defv && p[-1] == ' ') *--p = '\0';
    if (!section || !key || !path) return copy_out(defv, ret, size);
    snprintf(file, sizeof file, "%s", path);
    for (p = file; *p; p++) if (*p == '\\') *p = '/';  /* the program builds its paths with backslashes */
    if (!(f = fopen(file, "r"))) return copy_out(defv, ret, size);
    while (fgets(line, sizeof line, f)) {
        s = line;
        if ((unsigned char)s[0] == 0xEF && (unsigned char)s[1] == 0xBB && (unsigned char)s[2] == 0xBF) s += 3;
        s = trim(s);
        if (*s == '[') {
            if ((p = strchr(s, ']'))) *p = '\0';
            in_section = strcasecmp(trim(s + 1), section) == 0;
        } else if (in_section && (eq = strchr(s, '='))) {
            *eq = '\0';
            if (strcasecmp(trim(s), key) != 0) continue;
            v = trim(eq + 1);
            p = v + strlen(v);
            if (p - v >= 2 && (*v == '"' || *v == '\'') && p[-1] == *v) { p[-1] = '\0'; v++; }
            fclose(f);
            return copy_out(v, ret, size);
        }
    }
    fclose(f);
    return copy_out(defv, ret, size);
}
