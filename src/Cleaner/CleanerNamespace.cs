/*
 * Defines the registration states and application identifiers used across the Cleaner namespace.
 */
namespace Cleaner
{
    using System.Windows.Forms;
    using System.CodeDom.Compiler;
    using Microsoft.Win32;
    using System.Timers;
    using System.Xml.XPath;
    using Cleaner.Framework;
    
    /// <summary>
    /// Numbering starts at 1, so a zero value matches no member.
    /// </summary>
    public enum AppRegStatus
    {
        Demo = 1,
        DemoExpired = 2,
        Registered = 3
    }

    public enum ApplicationsList
    {
        FilePhantom = 1,
        PornFilePhantom = 2,
    }
}
