/*
 * Enumeration of three shortcut kinds, numbered zero through two by default.
 */
using Microsoft.Win32;

namespace Setup
{
    enum ShortcutType { DesktopShortcut, ProgramsShortcut, ProgramsUnInstall }
}
