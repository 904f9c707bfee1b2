/*
 * Creates and saves a user from the command line, then hides one file with that user's name and
 * password and prints its state. It then unhides the file and prints the state again. The
 * arguments are the file path, the user name and the password, in that order. Each printout lists
 * the file's folder, so the name change shows on screen.
 */
using System;
using System.IO;
using Cleaner.Framework;

namespace HideDemo
{
    //Usage: HideDemo.exe <file path> <user name> <password>
    class Program
    {
        static void Main(string[] args)
        {
            Entity user = new Entity();
            // With fewer than three arguments this indexing throws IndexOutOfRangeException before
            // anything is saved.
            user.UserName = args[1];
            user.Password = args[2];
            user.Save();

            CleanerFile file = new CleanerFile();
            file.FileName = args[0];
            file.OwnerUserName = user.UserName;
            // With both flags set, the tests expect hiding to rename the file to its ID plus the
            // hidden ending and to encrypt its contents.
            file.EncryptFileName = true;
            file.EncryptFile = true;

            // The tests build the key from the password followed by the user name, so unhiding
            // needs the same pair.
            file.HideFile(user.UserName, user.Password);
            PrintState("Hidden", file);
            file.UnHideFile(user.UserName, user.Password);
            PrintState("Unhidden", file);
        }

        static void PrintState(string title, CleanerFile file)
        {
            Console.WriteLine(title + ": " + file.FileName);
            Console.WriteLine("  status " + file.Status + ", attributes " + file.AttributesCurrent + ", " + file.PhysicalFileMissing + ", " + file.FileSize + " KB");
            Console.WriteLine("  current name " + file.GetCurrentFileName + ", name encrypted " + file.GetFileNameEncryptionStatus + ", contents encrypted " + file.GetFileEncryptionStatus);
            Console.WriteLine("  " + file.FilePath + " holds:");
            foreach (string name in Directory.GetFiles(file.FilePath))
            {
                Console.WriteLine("    " + Path.GetFileName(name));
            }
        }
    }
}
