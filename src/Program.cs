/*
 * Uninstalls older installs of a product found through WMI's Win32_Product class, then removes its
 * desktop shortcut. Main asks FindPrograms for matches below a fixed version. Only when that list
 * is non-null does RemovePrograms call each match's Uninstall method, after which DeleteShortcut
 * runs. Search failures are rethrown, while per-product uninstall errors and shortcut errors are
 * swallowed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Threading;

namespace InfantryOnlineUninstaller
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("Searching for previous versions...");
            List<ManagementObject> programs = FindPrograms();
            // Null rather than an empty list means nothing was found; FindPrograms creates the
            // list only on its first match, so a non-null list holds at least one product.
            if (programs != null)
            {
                Console.WriteLine("Found previous versions... uninstalling.");
                RemovePrograms(programs);
                DeleteShortcut();
                Console.WriteLine("Uninstallation complete. Exiting...");
                // The five-second pause keeps the output on screen before the process ends.
                Thread.Sleep(5000);
            }
            else
            {
                Console.WriteLine("No previous versions.. exiting.");
                Thread.Sleep(5000);
            }

        }
        static List<ManagementObject> FindPrograms()
        {
            List<ManagementObject> programs = null;
            try
            {
                Version ourVersion = Version.Parse("2.0.0.1");
                Version foundVersion = null;
                // With no wildcard in the pattern, LIKE matches only this exact name.
                ManagementObjectSearcher search = new ManagementObjectSearcher("SELECT * FROM Win32_Product where Name LIKE 'Infantry Online'");
                foreach (ManagementObject oQueryObj in search.Get())
                {
                    try
                    {
                        // A missing or unparsable Version throws here, and the empty catch below
                        // skips just that product.
                        foundVersion = Version.Parse(oQueryObj["Version"].ToString());
                        if (foundVersion < ourVersion)
                        {
                            if (programs == null)
                                programs = new List<ManagementObject>();
                            programs.Add(oQueryObj);
                            Console.WriteLine(oQueryObj["Version"].ToString());
                        }
                    }
                    catch { }
                }
            }
            catch (Exception e)
            {
                // A failed search is not "no previous versions": report it and fail.
                Console.WriteLine("Searching for previous versions failed: " + e.Message);
                throw;
            }
            return programs;
        }
        static void RemovePrograms(List<ManagementObject> programs)
        {
            try
            {
                foreach (ManagementObject m in programs)
                {
                    try
                    {
                        Console.WriteLine(m.ToString());
                        // The return value of Uninstall is not checked, and an exception for one
                        // product is swallowed so the remaining products are still tried.
                        m.InvokeMethod("Uninstall", null);
                    }
                    catch { }
                }
            }
            catch { }
        }
        static void DeleteShortcut()
        {
            string allUsers = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
            string currentUser = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            string file2delete = "Infantry Online.lnk";
            string shortcut = string.Empty;

            // At most one shortcut is deleted: the all-users desktop is checked first, and the
            // current user's desktop only if none is there.
            if (File.Exists(Path.Combine(allUsers, file2delete)))
            {
                shortcut = Path.Combine(allUsers, file2delete);
            }
            else if (File.Exists(Path.Combine(currentUser, file2delete)))
            {
                shortcut = Path.Combine(currentUser, file2delete);
            }

            if (!String.IsNullOrEmpty(shortcut))
            {
                try
                {
                    // Resetting attributes first lets a read-only shortcut be deleted, since
                    // File.Delete rejects read-only files.
                    File.SetAttributes(shortcut, FileAttributes.Normal);
                    File.Delete(shortcut);
                }
                catch
                { }
            }
        }
    }
}
