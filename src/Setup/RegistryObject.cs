/*
 * Enumeration of the five registry hives, and a plain struct naming a key by hive, parent path and
 * name.
 */
using System;
using Microsoft.Win32;

namespace Setup
{
    public enum RegistryType {HKEY_CLASSES_ROOT =0, HKEY_CURRENT_USER,HKEY_LOCAL_MACHINE,HKEY_USERS,HKEY_CURRENT_CONFIG }
    public struct RegistryKeyInfo
    {
        public RegistryType Type;
        public string ParentPath;
        public string Key;
    }
}
