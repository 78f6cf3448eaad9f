using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// 一个类：共用输出目录（带 stubs 的 root），按顺序运行
public class LauncherTests
{
    static readonly string root = AppContext.BaseDirectory;
    static readonly string exe = Path.Combine(root, "Program.exe");

    static int Mono(string program, string args)
    {
        using var p = Process.Start(new ProcessStartInfo("mono", "\"" + program + "\" " + args) { UseShellExecute = false });
        p.WaitForExit();
        return p.ExitCode;
    }

    // 泵消息直到条件成立（最多约 5 秒）
    static bool Wait(Func<bool> ok)
    {
        for (int i = 0; i < 100 && !ok(); i++) { Application.DoEvents(); Thread.Sleep(50); }
        return ok();
    }

    static string Fresh(string name) { var f = Path.Combine(root, name); File.Delete(f); return f; }

    [Fact]
    public void DryRunChecksTheRoot()
    {
        var log = Fresh(Path.Combine("tools", "launcher", "launcher.log"));
        Assert.Equal(0, Mono(exe, "\" /DryRun \""));
        Assert.Contains("[DRYRUN]", File.ReadAllText(log));

        var bare = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(bare);
        File.Copy(exe, Path.Combine(bare, "Program.exe"));
        try
        {
            Assert.Equal(2, Mono(Path.Combine(bare, "Program.exe"), "--DRYRUN"));
            Assert.Equal(2, Mono(Path.Combine(bare, "Program.exe"), "x -dryrun /uitest"));
        }
        finally { Directory.Delete(bare, true); }
    }

    [Fact]
    public void UiTestSavesBothShots()
    {
        var shot = Fresh("uitest.png");
        var stop = Fresh("uitest-stop.png");
        Assert.Equal(0, Mono(exe, "/uitest --uitest-stop"));
        Assert.True(File.Exists(shot));
        Assert.True(File.Exists(stop));
    }

    [Fact]
    public void ServerButtonStartsStopsAndPolls()
    {
        var trace = Fresh("START.trace");
        using var f = new MainForm();
        f.Show();
        var srv = f.Controls.OfType<Button>().First(b => b.Text == "启动服务端");
        int Pid() => int.Parse(File.ReadAllLines(trace).Last());

        srv.PerformClick();
        Assert.True(Wait(() => File.Exists(trace) && File.ReadAllText(trace).Length > 0));
        Assert.Equal("关闭服务端", srv.Text);
        var pid = Pid();
        srv.PerformClick();
        Assert.Throws<ArgumentException>(() => Process.GetProcessById(pid));
        Assert.Equal("启动服务端", srv.Text);

        // 服务端在按钮之外结束：轮询把按钮复位
        srv.PerformClick();
        Assert.True(Wait(() => File.ReadAllLines(trace).Length == 2));
        Process.GetProcessById(Pid()).Kill();
        Assert.True(Wait(() => srv.Text == "启动服务端"));
    }

    [Fact]
    public void InjectorButtonRunsTheLoader()
    {
        var trace = Fresh(Path.Combine("tools", "AnantaInjector", "unified_loader.trace"));
        using var f = new MainForm();
        f.Show();
        f.Controls.OfType<Button>().First(b => b.Text == "启动注入器").PerformClick();
        Assert.True(Wait(() => File.Exists(trace)));
    }
}
