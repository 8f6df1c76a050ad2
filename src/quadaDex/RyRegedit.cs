using Microsoft.Win32;

namespace quadaDex
{
    public static class RyRegedit
    {
        /// <summary>
        /// Whether the key exists in the given hive and registry view; a key that cannot be
        /// opened counts as absent.
        /// </summary>
        public static bool ExistKey(RegistryHive hive, RegistryView view, string path)
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (RegistryKey key = baseKey.OpenSubKey(path))
                {
                    return key != null;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
