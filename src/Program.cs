using System.IO;

// ===== Program：程序入口 =====
//
// 【正常启动】：交给 Windows Forms 消息循环显示窗体（MainForm）。
// 【构建自检】（仅日志，不启动任何进程）： /dryrun --dryrun -dryrun
static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        foreach (var f in args)
        {
            var c = (f ?? "").Trim().ToLowerInvariant();
            // The first flag found wins, and dry-run is tested before UI test for each argument.
            // Matching ignores case, and null arguments are treated as empty.
            if (c == "/dryrun" || c == "--dryrun" || c == "-dryrun") return DryRun();
            if (c == "/uitest" || c == "--uitest" || c == "-uitest") return UiTest(args);
        }

        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new MainForm());
        return 0;
    }

    // -------- 界面实测：真 show → DoEvents 泵到真实绘制 → DrawToBitmap 截图 → 退出 --------
    // /uitest            用于常规界面截图（产物：<root>\\uitest.png）
    // /uitest --uitest-stop  额外强制「关闭服务端」态截图（产物：<root>\\uitest-stop.png）
    // 能抓出「构建/运行时异常」(比如控件重叠导致的抛错) 混入日志。
    static int UiTest(string[] args)
    {
        void Snap(Form form, string path)
        {
            var bmp = new Bitmap(form.ClientSize.Width, form.ClientSize.Height);
            try { form.DrawToBitmap(bmp, new Rectangle(0,0,bmp.Width,bmp.Height)); bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png); }
            finally { bmp.Dispose(); }
        }
        bool stopTest = false;
        foreach (var f in args)
        {
            var c = (f ?? "").Trim().ToLowerInvariant();
            // The stop flag is searched across all arguments. Only the dash forms count, not a
            // slash form.
            if (c == "--uitest-stop" || c == "-uitest-stop") stopTest = true;
        }
        var root = AppContext.BaseDirectory.TrimEnd('\\', '/');
        var log  = Path.Combine(root, "tools", "launcher", "launcher.log");
        // Logging swallows every error, so an unwritable log never changes the exit code.
        void L(string s) { try { File.AppendAllText(log, DateTime.Now.ToString("HH:mm:ss") + "  " + s + Environment.NewLine); } catch { } }
        var shot = Path.Combine(root, "uitest.png");
        try
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            using var f = new MainForm();
            f.Opacity = 1; // UiTest 需抓到真实像素
            L("[UITEST] 1 构造完成");
            f.StartPosition = FormStartPosition.Manual;
            // The window is shown for real but placed far off-screen, so it paints without
            // appearing on the desktop.
            f.Location = new Point(-4000, -4000);   // 移到屏外再 show，避免 DrawToBitmap 片段
            f.Show();
            // Ten passes with 20 ms sleeps, about 200 ms, let handles and the first paint
            // complete.
            for (int i=0;i<10;i++){ Application.DoEvents(); Thread.Sleep(20); } // 泵到真实绘制状态
            f.PerformLayout();
            L("[UITEST] 2 已显示，Size=" + f.ClientSize.Width + "x" + f.ClientSize.Height);
            Application.DoEvents();
            // The normal-state shot is taken before the stop state is forced.
            Snap(f, shot);
            if (stopTest)
            {
                // 强制切到「关闭服务端」态再截一张（产物：uitest-stop.png）
                f.ForceServerButtonForTest(true);
                var shot2 = Path.Combine(root, "uitest-stop.png");
                Snap(f, shot2);
                L("[UITEST] 已强制「关闭服务端」态，截图 = " + shot2);
            }
            f.Close();
            L("[UITEST] 界面构造 + 布局 + 轮询 OK，截图 = " + shot);
            return 0;
        }
        catch (Exception ex) { L("[UITEST] 异常: " + ex); return 3; }
    }

    // 随包 Python，没有就用固定路径（DryRun 与 MainForm 的注入器共用）
    internal static string Python(string root)
    {
        var py    = Path.Combine(root, "tools", "python", "python.exe");
        if (!File.Exists(py)) py = @"C:\Users\Dev\.workbuddy\binaries\python\envs\default\Scripts\python.exe";
        return py;
    }

    // -------- 构建自检：只看资源，不启动进程，日志写到 launcher.log --------
    static int DryRun()
    {
        var root = AppContext.BaseDirectory.TrimEnd('\\','/');
        var log  = Path.Combine(root, "tools", "launcher", "launcher.log");
        void L(string s) { try { File.AppendAllText(log, DateTime.Now.ToString("HH:mm:ss") + "  " + s + Environment.NewLine); } catch { } }

        L("============ DRYRUN（界面版） ============");
        L("root = " + root);
        var start = Path.Combine(root, "START.cmd");
        var inj   = Path.Combine(root, "tools", "AnantaInjector", "unified_loader.py");
        var py    = Python(root);
        var cfg   = Path.Combine(root, "config", "private-server.json");
        L("START.cmd = " + start + "  exists=" + File.Exists(start));
        L("injector  = " + inj   + "  exists=" + File.Exists(inj));
        L("python    = " + py    + "  exists=" + File.Exists(py));
        L("serverCfg = " + cfg   + "  exists=" + File.Exists(cfg));
        L("[DRYRUN] 路径自检完成，未启动任何进程。");
        // The server config is only logged. Exit 2 means the start script, injector or Python is
        // missing.
        return (File.Exists(start) && File.Exists(inj) && File.Exists(py)) ? 0 : 2;
    }
}
