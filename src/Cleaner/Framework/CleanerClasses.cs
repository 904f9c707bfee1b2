/*
 * Defines the enums for file visibility, sort order and per-file warnings, plus the delegate
 * signature for file-processed notifications.
 */
namespace Cleaner.Framework
{
    using System.Windows.Forms;
    using Microsoft.Win32;
    using System.CodeDom.Compiler;

    public enum FileStatus
    {
        Visible = 1,
        Hidden = 2,
        Public = 3
    }

    public enum CleanerSortType
    {
        CategoryId = 1,
        FolderPath = 2
    }

    /// <summary>
    /// Numbering starts at 1, so zero is not a defined warning.
    /// </summary>
    public enum CleanerFileWarning
    {
        NoErrors = 1,
        FileMissing = 2,
        FileInUse = 3
    }

    public delegate void FileProcessedEventHandler(object source, int incrementValue, string fileName);
}
