/*
 * Stand-in for kernel32 on Linux: the one Windows call that HelperApp makes,
 * WritePrivateProfileString. Mono loads it as libkernel32.so from beside HelperApp.exe.
 * The INI work is handed to GLib's GKeyFile.
 */
#include <glib.h>

/* Sets key=value in [section] of the INI file, creating the file or section when missing.
   Returns non-zero on success, 0 on failure. */
int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    GKeyFile *ini = g_key_file_new();
    GError *error = NULL;
    int result = 0;

    if (g_key_file_load_from_file(ini, file, G_KEY_FILE_KEEP_COMMENTS, &error)
        || g_error_matches(error, G_FILE_ERROR, G_FILE_ERROR_NOENT))
    {
        g_key_file_set_value(ini, section, key, value);
        result = g_key_file_save_to_file(ini, file, NULL);
    }

    g_clear_error(&error);
    g_key_file_free(ini);
    return result;
}
