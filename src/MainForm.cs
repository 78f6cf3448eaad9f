using System.Diagnostics;
using System.IO;

// ===== MainForm：启动器主窗体 =====
// 【服务端】启动/关闭 <root>\START.cmd，定时轮询其进程，自行退出后按钮复位。
// 【注入器】用随包 Python 运行 tools\AnantaInjector\unified_loader.py。
public class MainForm : Form
{
    readonly string root = AppContext.BaseDirectory.TrimEnd('\\', '/');
    readonly Button srv = new Button { Text = "启动服务端", Location = new Point(20, 20), Size = new Size(200, 40) };
    readonly Button inj = new Button { Text = "启动注入器", Location = new Point(20, 70), Size = new Size(200, 40) };
    readonly System.Windows.Forms.Timer poll = new System.Windows.Forms.Timer { Interval = 1000 };
    Process server;

    public MainForm()
    {
        Text = "启动器";
        ClientSize = new Size(240, 130);
        Controls.Add(srv);
        Controls.Add(inj);
        srv.Click += (s, e) => ToggleServer();
        inj.Click += (s, e) => RunInjector();
        // 轮询：服务端自行退出后按钮回到「启动服务端」
        poll.Tick += (s, e) => { if (server != null && server.HasExited) { server = null; ForceServerButtonForTest(false); } };
        poll.Start();
        Disposed += (s, e) => poll.Dispose();
    }

    // 只切换按钮外观，不启动也不结束任何进程
    public void ForceServerButtonForTest(bool running) => srv.Text = running ? "关闭服务端" : "启动服务端";

    Process Run(string exe, string args) =>
        Process.Start(new ProcessStartInfo(exe, args) { WorkingDirectory = root, UseShellExecute = false });

    void ToggleServer()
    {
        if (server != null)
        {
            if (!server.HasExited) { server.Kill(); server.WaitForExit(); }
            server = null;
            ForceServerButtonForTest(false);
            return;
        }
        var start = Path.Combine(root, "START.cmd");
        if (!File.Exists(start)) { MessageBox.Show("找不到服务端启动脚本：" + start, Text); return; }
        server = Run(start, "");
        ForceServerButtonForTest(true);
    }

    void RunInjector()
    {
        var loader = Path.Combine(root, "tools", "AnantaInjector", "unified_loader.py");
        var py = Program.Python(root);
        foreach (var p in new[] { loader, py })
            if (!File.Exists(p)) { MessageBox.Show("找不到：" + p, Text); return; }
        Run(py, "\"" + loader + "\"");
    }
}
