/*
 * Wraps the Win32 profile functions to read and write string values in one INI file whose path is
 * fixed at construction; Selsalix80APIClass reads its UploadPath.ini settings through it.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace JalbeRen
{
    class IniFile
    {
        public string path;


        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        /// Writes Value under Key in the Section of the file at path.
        /// </summary>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, path);
        }

        public string IniReadValue(string Section, string Key)
        {
            StringBuilder buffer = new StringBuilder(255);
            // The 255-character buffer includes the terminator, so at most 254 characters come
            // back. The empty default makes a missing section or key return "".
            int i = GetPrivateProfileString(Section, Key, "", buffer,
                                            255, path);
            return buffer.ToString();

        }
    }
}
