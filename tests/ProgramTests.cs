/*
 * Runs the Uninstaller assembly's Main against a fresh temporary folder and checks its console
 * output and the files it leaves. RunMain writes Name<TAB>Version product lines, adds an empty
 * read-only shortcut and points both environment variables at the folder. InvokeMain then captures
 * the console into the shared StringWriter.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

// The tests set WIN32_PRODUCTS and XDG_DESKTOP_DIR, so they stay in one class and never run in parallel.
public class ProgramTests
{
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;
    private string Products => Path.Combine(folder, "products.txt");
    private string Shortcut => Path.Combine(folder, "Infantry Online.lnk");
    private readonly StringWriter output = new StringWriter();

    private string RunMain(params string[] products)
    {
        File.WriteAllLines(Products, products);
        File.WriteAllText(Shortcut, "");
        // Read-only, so the deletion test also shows that Main can remove a read-only file, while
        // DoesNothingWhenNoneIsOlder checks that it survives.
        File.SetAttributes(Shortcut, FileAttributes.ReadOnly);
        Environment.SetEnvironmentVariable("WIN32_PRODUCTS", Products);
        Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", folder);
        InvokeMain();
        return output.ToString();
    }

    private void InvokeMain()
    {
        Console.SetOut(output);
        // Invoke wraps anything Main throws in TargetInvocationException, which
        // ReportsASearchThatFails expects; the empty array is passed as Main's args.
        Assembly.Load("Uninstaller").EntryPoint.Invoke(null, new object[] { new string[0] });
    }

    [Fact]
    public void ListsOnlyTheGamesOlderVersionsAndSkipsABadVersion()
    {
        string output = RunMain("Infantry Online\tbeta", "Infantry Online\t1.5", "Infantry Online\t2.0.0.1", "Other Game\t1.0");
        Assert.StartsWith("Searching for previous versions...\n1.5\nFound previous versions...", output);
    }

    [Fact]
    public void ReportsASearchThatFails()
    {
        // RunMain is skipped, so the product file is missing and the search throws before any
        // nothing-found message.
        Environment.SetEnvironmentVariable("WIN32_PRODUCTS", Path.Combine(folder, "missing.txt"));
        Assert.Throws<TargetInvocationException>(InvokeMain);
        Assert.DoesNotContain("No previous versions", output.ToString());
    }

    [Fact]
    public void UninstallsEachOlderVersion()
    {
        RunMain("Infantry Online\t1.0", "Infantry Online\t2.0.0.1", "Other Game\t1.0", "Infantry Online\t2.0.0.0");
        Assert.Equal(new[] { "Infantry Online\t2.0.0.1", "Other Game\t1.0" }, File.ReadAllLines(Products));
    }

    [Fact]
    public void DeletesTheReadOnlyShortcutFromTheDesktop()
    {
        RunMain("Infantry Online\t1.0");
        Assert.False(File.Exists(Shortcut));
    }

    [Fact]
    public void DoesNothingWhenNoneIsOlder()
    {
        string output = RunMain("Infantry Online\t2.0.0.1");
        Assert.Contains("No previous versions.. exiting.", output);
        Assert.True(File.Exists(Shortcut));
    }
}
