/*
 * These tests start a local Python SOAP server on the port named in src/App.config, then call
 * ./run once for each case with a lookup type and a key. They parse the ADClassListShim.ini file
 * that it writes into its own temp folder. The Service fixture is created once and shared by every
 * test in LookupTests. One test stops and restarts it, so its running state is shared state. Each
 * check reads the INI section named after the lookup key.
 */
using System.Diagnostics;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

namespace ADClassListShim.Tests;

/// <summary>The stand-in class-list service, started once for the tests.</summary>
public sealed class Service : IDisposable
{
    public static readonly string Root = FindRoot(AppContext.BaseDirectory);
    static readonly int Port = int.Parse(Regex.Match(File.ReadAllText(Path.Combine(Root, "src", "App.config")), @"http://[^:/<]+:(\d+)/").Groups[1].Value);
    Process server = null!;

    public Service() => Start();

    /// <summary>
    /// FindRoot walks upward from the test binaries until a folder contains "run". TrimEnd stops
    /// GetDirectoryName from merely removing a trailing slash, so "/r/bin/" goes up to "/r". If no
    /// ancestor has the file, the directory eventually becomes null and Path.Combine throws.
    /// </summary>
    static string FindRoot(string dir) => File.Exists(Path.Combine(dir, "run")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/'))!);

    public void Start()
    {
        server = Process.Start(new ProcessStartInfo("python3", "stubs/clws/server.py") { WorkingDirectory = Root })!;
        // The loop polls up to 100 times at 100 ms intervals, about 10 seconds in all, until a TCP
        // connect succeeds. If no connect ever succeeds, Start returns anyway and the tests fail
        // later.
        for (int i = 0; i < 100; i++)
        {
            try { using var client = new TcpClient("127.0.0.1", Port); return; }
            catch (SocketException) { Thread.Sleep(100); }
        }
    }

    public void Stop()
    {
        // WaitForExit makes sure the server is gone before the next Run or Start.
        server.Kill();
        server.WaitForExit();
    }

    public void Dispose() => Stop();
}

public class LookupTests(Service service) : IClassFixture<Service>
{
    /// <summary>Runs ./run with its own temp folder and returns the INI file's sections.</summary>
    static Dictionary<string, Dictionary<string, string>> Run(string type, string key)
    {
        // Each run gets a fresh folder, so an INI file from an earlier run cannot be read.
        // LC_ALL=C fixes the culture, so dates and numbers are formatted predictably.
        string temp = Directory.CreateTempSubdirectory().FullName;
        var start = new ProcessStartInfo(Path.Combine(Service.Root, "run")) { ArgumentList = { type, key } };
        start.Environment["TMPDIR"] = temp + "/";
        start.Environment["LC_ALL"] = "C";
        using (var run = Process.Start(start)!)
        {
            run.WaitForExit();
            // Error cases are also expected to exit with 0 and to report the problem as an Error
            // key.
            Assert.Equal(0, run.ExitCode);
        }
        // Section names are case-insensitive, but keys are not. Lines before the first header go
        // into a dictionary that is never stored. A repeated header replaces the earlier section.
        var ini = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        var section = new Dictionary<string, string>();
        foreach (string line in File.ReadLines(Path.Combine(temp, "ADClassListShim.ini")))
        {
            // Header detection comes first, so a section name such as "CN=..." containing '=' is
            // still read as a header.
            if (line.StartsWith('['))
                ini[line[1..^1]] = section = new Dictionary<string, string>();
            else if (line.Split('=', 2) is [var name, var value])
                section[name] = value;
        }
        return ini;
    }

    /// <summary>
    /// Numbered("Student", ["a","b"]) gives {Student_0=a, Student_1=b}.
    /// </summary>
    static Dictionary<string, string> Numbered(string prefix, string[] values) =>
        values.Select((value, i) => (value, i)).ToDictionary(v => $"{prefix}_{v.i}", v => v.value);

    [Theory]
    [InlineData("ClassesByLoginName", "mhuber")]
    [InlineData("ClassesByMachineName", "T-PC01")]
    [InlineData("ClassesByADName", "CN=Maria Huber,OU=Teachers")]
    public void ClassesGiveNamesAndIdsInServiceOrder(string type, string teacher) =>
        Assert.Equal(new Dictionary<string, string> { ["Class_0"] = "7a Mathematics", ["Class_0_Id"] = "C-101", ["Class_1"] = "8b Physics", ["Class_1_Id"] = "C-102" },
            Run(type, teacher)[teacher]);

    [Theory]
    [InlineData("StudentLoginNamesForClassId", "C-101", "akoch", "bwolf", "cberg", "dlang")]
    [InlineData("StudentMachineNamesForClassId", "C-102", "S-PC05", "S-PC06", "S-PC07")]
    [InlineData("StudentADNamesForClassId", "C-202", "CN=Lena Maier,OU=Students", "CN=Hanna Fuchs,OU=Students")]
    [InlineData("StudentLoginNamesForClass", "9c English", "hfuchs", "ihahn", "jkraus")]
    [InlineData("StudentMachineNamesForClass", "Drama club", "S-PC01", "S-PC11")]
    [InlineData("StudentADNamesForClass", "8b Physics", "CN=Eva Roth,OU=Students", "CN=Felix Vogt,OU=Students", "CN=Greta Sauer,OU=Students")]
    [InlineData("Students", "10a History", "lmaier", "hfuchs")]
    public void StudentLookupsNumberTheStudents(string type, string @class, params string[] students) =>
        Assert.Equal(Numbered("Student", students), Run(type, @class)[@class]);

    [Theory]
    [InlineData("StudentInfoByADName", "CN=Anna Koch,OU=Students")]
    [InlineData("StudentInfoByMachineName", "S-PC01")]
    [InlineData("StudentInfoByLoginName", "akoch")]
    public void StudentInfoGivesAddressChannelPortAndLoadTime(string type, string student) =>
        Assert.Equal(new Dictionary<string, string> { ["StudentInfo_IPAddress"] = "127.0.1.1", ["StudentInfo_Channel"] = "3", ["StudentInfo_Port"] = "5001", ["StudentInfo_LastLoadTime"] = "12/01/2026 08:15:00" },
            Run(type, student)[student]);

    [Fact]
    public void ChannelForTeacherWritesChannel() =>
        Assert.Equal("7", Run("ChannelForTeacher", "jkeller")["jkeller"]["Channel"]);

    [Fact]
    public void HomeFolderForStudentWritesFolder() =>
        Assert.Equal(@"\\files\home\bwolf", Run("HomeFolderForStudent", "bwolf")["bwolf"]["Folder"]);

    [Theory]
    [InlineData("ClassesByLoginName", "jkeller")]
    [InlineData("ClassesByMachineName", "T-PC02")]
    [InlineData("ClassesByADName", "CN=Jonas Keller,OU=Teachers")]
    public void FailedExCallFallsBackToNameOnlyCall(string type, string teacher) =>
        Assert.Equal(new Dictionary<string, string> { ["Class_0"] = "9c English", ["Class_0_Id"] = "C-201", ["Class_1"] = "Drama club", ["Class_2"] = "10a History" },
            Run(type, teacher)[teacher]);

    /// <summary>
    /// Only the LS_ADClassListShim section is written, and no section is written for the empty key.
    /// </summary>
    [Fact]
    public void EmptyLookupKeyWritesNothingBack() =>
        Assert.Equal(["LS_ADClassListShim"], Run("ChannelForTeacher", "").Keys);

    [Fact]
    public void ServiceNotAnsweringWritesError4()
    {
        // xUnit runs this class's tests one after another, and the finally block restarts the
        // server, so later tests still find it running.
        service.Stop();
        try { Assert.Equal("4", Run("ChannelForTeacher", "mhuber")["mhuber"]["Error"]); }
        finally { service.Start(); }
    }

    /// <summary>
    /// The fault's message text becomes the Error value.
    /// </summary>
    [Fact]
    public void SoapFaultIsWrittenAsError() =>
        Assert.Equal("Student nobody not found", Run("StudentInfoByLoginName", "nobody")["nobody"]["Error"]);
}
