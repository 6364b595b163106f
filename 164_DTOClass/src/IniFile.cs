/*
 * Reads and writes string values in an INI file at the given path through the Win32 profile-string
 * functions.
 */
using System;

using System.Runtime.InteropServices;


public class IniFile
{
    public string path;

    [DllImport("kernel32")]
    private static extern long WritePrivateProfileString(String section, String key, String val, String filePath);
    [DllImport("kernel32")]
    private static extern int GetPrivateProfileString(String section, String key, String def, System.Text.StringBuilder retVal, int size, String filePath);

    public IniFile(string INIPath)
    {
        path = INIPath;
    }
    public void IniWriteValue(string Section, string Key, string Value)
    {
        // Win32 creates the file, section and key if they are absent, and a null Value deletes the
        // key.
        WritePrivateProfileString(Section, Key, Value, this.path);
    }

    public string IniReadValue(string Section, string Key)
    {
        System.Text.StringBuilder valueBuilder = new System.Text.StringBuilder(255);
        // A missing key yields the empty default, and values longer than 254 characters are cut
        // off to fit the 255-character buffer.
        GetPrivateProfileString(Section, Key, "", valueBuilder, 255, this.path);
        return valueBuilder.ToString();
    }
}
