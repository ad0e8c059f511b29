using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GALRILIAAutoUpdater;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// 更新器的各项工作。应用目录就是测试的输出目录（Application.StartupPath）；
/// 更新服务器是测试在 127.0.0.1 上启动的 HttpListener，端口与 App.config 的 NetLinkPort 相同。
/// </summary>
public class UpdaterTests : IDisposable
{
    private const string Server = "http://127.0.0.1:18765/";
    private static readonly string App = Application.StartupPath;
    private readonly string serverDir = Path.Combine(Path.GetTempPath(), "galrilia-server");
    private readonly ManualResetEvent releaseSecondFile = new ManualResetEvent(true);
    private readonly ManualResetEvent secondFileAsked = new ManualResetEvent(false);
    private HttpListener listener;
    private Thread ui;

    public UpdaterTests()
    {
        Directory.CreateDirectory(serverDir);
        File.WriteAllText(Path.Combine(serverDir, "a.txt"), "new a");
        File.WriteAllText(Path.Combine(serverDir, "b.txt"), "new b");
        File.WriteAllText(Path.Combine(App, "a.txt"), "old a");
        ConfigSetting.SaveConfigModel(new ConfigModel { Ver = 1.0, NewConfigUrl = Server + "UpdateConfig.config" }, Path.Combine(App, "UpdateConfig.config"));
        ServerConfig(2.0, "a.txt", "b.txt");
    }

    public void Dispose()
    {
        releaseSecondFile.Set();
        // 先关最新的窗口（Down 或消息框），它的模态循环结束后再关下一个
        foreach (Form form in Application.OpenForms.Cast<Form>().Reverse().ToList())
        {
            form.Invoke(new MethodInvoker(form.Close));
            Thread.Sleep(300);
        }
        if (ui != null)
        {
            ui.Join(10000);
        }
        if (listener != null)
        {
            listener.Close();
        }
        foreach (string name in new[] { "UpdateConfig.config", "a.txt", "b.txt", "main.sh", "started", "GALRILIATestMain" })
        {
            File.Delete(Path.Combine(App, name));
        }
        Directory.Delete(serverDir, true);
    }

    #region 辅助方法
    private void ServerConfig(double ver, params string[] names)
    {
        ConfigSetting.SaveConfigModel(new ConfigModel
        {
            Ver = ver,
            NewVerDescription = new List<string> { "修正了下载", "新增了说明" },
            FileNameList = names.ToList(),
            FileUrlList = names.Select(n => Server + Path.GetFileName(n)).ToList(),
            NeedOpenExe = "main.sh",
            NeedCloseExe = new List<string> { "GALRILIATestMain" },
            NewConfigUrl = Server + "UpdateConfig.config"
        }, Path.Combine(serverDir, "UpdateConfig.config"));
    }

    // 像普通的网页服务器一样（带 Content-Length）把 serverDir 里的文件按名字提供出去；b.txt 被请求时设置 secondFileAsked，等 releaseSecondFile 放行
    private void StartServer()
    {
        listener = new HttpListener();
        listener.Prefixes.Add(Server);
        listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    string path = Path.Combine(serverDir, context.Request.Url.AbsolutePath.TrimStart('/'));
                    if (path.EndsWith("b.txt"))
                    {
                        secondFileAsked.Set();
                        releaseSecondFile.WaitOne();
                    }
                    byte[] body = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
                    context.Response.StatusCode = File.Exists(path) ? 200 : 404;
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // 服务器已关闭
            }
        }) { IsBackground = true }.Start();
    }

    // 像 Program.Main 一样在自己的 STA 线程上运行 CheckUpdate
    private CheckUpdate Run()
    {
        CheckUpdate form = null;
        ManualResetEvent shown = new ManualResetEvent(false);
        ui = new Thread(() =>
        {
            form = new CheckUpdate();
            form.Shown += delegate { shown.Set(); };
            Application.Run(form);
        });
        ui.IsBackground = true;
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        Assert.True(shown.WaitOne(10000));
        return form;
    }

    private static T Find<T>(Form form, string name) where T : Control
    {
        return (T)form.Controls.Find(name, true)[0];
    }

    private static void Click(Form form, string button)
    {
        form.BeginInvoke(new MethodInvoker(Find<Button>(form, button).PerformClick));
    }

    private static void WaitFor(Func<bool> done)
    {
        for (int i = 0; i < 200 && !done(); i++)
        {
            Thread.Sleep(50);
        }
        Assert.True(done());
    }

    private static Down WaitForDown()
    {
        Down down = null;
        WaitFor(() => (down = Application.OpenForms.OfType<Down>().FirstOrDefault()) != null);
        return down;
    }

    // 检查到新版本后点“立即更新”，返回 Down 对话框
    private Down StartDownload()
    {
        StartServer();
        CheckUpdate form = Run();
        Button update = Find<Button>(form, "btnUpdate");
        WaitFor(() => update.Enabled);
        Click(form, "btnUpdate");
        return WaitForDown();
    }

    private static void WaitForInstall(Down down)
    {
        Label status = Find<Label>(down, "lblStatus");
        WaitFor(() => status.Text == "状态：更新完成!" && Find<Button>(down, "button1").Enabled);
    }
    #endregion

    [Fact]
    public void StartShowsTheLocalVersionInACentredWindow()
    {
        CheckUpdate form = Run();
        System.Drawing.Rectangle area = Screen.PrimaryScreen.WorkingArea;
        Assert.Equal(new System.Drawing.Point((area.Width - 500) / 2, (area.Height - 350) / 2), form.Location);
        Assert.Equal("更新", form.FormTitle);
        Assert.Equal("1", Find<Label>(form, "lblOldVer").Text);
    }

    [Fact]
    public void CheckListsANewerVersionAndEnablesTheUpdate()
    {
        StartServer();
        CheckUpdate form = Run();
        Button update = Find<Button>(form, "btnUpdate");
        WaitFor(() => update.Enabled);
        Assert.Equal("2", Find<Label>(form, "lblNewVer").Text);
        Assert.Equal(new[] { "修正了下载", "新增了说明" }, Find<ListBox>(form, "lsbDescription").Items.Cast<string>());
        Assert.True(File.Exists(Path.Combine(App, "updateTemp", "UpdateConfig.config")));
    }

    [Fact]
    public void CheckOfTheSameVersionSaysNoUpdate()
    {
        ServerConfig(1.0, "a.txt");
        StartServer();
        CheckUpdate form = Run();
        ListBox list = Find<ListBox>(form, "lsbDescription");
        WaitFor(() => list.Items.Count == 1);
        Assert.Equal("无可用更新", list.Items[0]);
        Assert.Equal("1", Find<Label>(form, "lblNewVer").Text);
        Assert.False(Find<Button>(form, "btnUpdate").Enabled);
    }

    [Fact]
    public void CheckWithoutNetworkOrNewConfigSaysSo()
    {
        CheckUpdate form = Run();
        ListBox list = Find<ListBox>(form, "lsbDescription");
        WaitFor(() => list.Items.Count == 1);
        Assert.Equal("网络不可用，请先连接网络！", list.Items[0]);
        Assert.Equal("获取新版本号失败!", Find<Label>(form, "lblNewVer").Text);
        Assert.False(Find<Button>(form, "btnUpdate").Enabled);

        // 服务器上没有新配置文件（404）
        form.Invoke(new MethodInvoker(form.Close));
        Assert.True(ui.Join(10000));
        File.Delete(Path.Combine(serverDir, "UpdateConfig.config"));
        StartServer();
        form = Run();
        list = Find<ListBox>(form, "lsbDescription");
        WaitFor(() => list.Items.Count == 1);
        Assert.Equal("获取新版本号失败!", Find<Label>(form, "lblNewVer").Text);
        Assert.Contains("404", (string)list.Items[0]);
        Assert.False(Find<Button>(form, "btnUpdate").Enabled);
    }

    [Fact]
    public void DownloadFetchesTheFilesOneAfterTheOther()
    {
        releaseSecondFile.Reset();
        Down down = StartDownload();
        Assert.Equal("下载更新", down.FormTitle);
        System.Drawing.Rectangle area = Screen.PrimaryScreen.WorkingArea;
        Assert.Equal(new System.Drawing.Point((area.Width - 400) / 2, (area.Height - 250) / 2), down.Location);
        Label status = Find<Label>(down, "lblStatus");
        WaitFor(() => status.Text == "状态：共有2个文件需要更新，现在更新第2个文件...");
        Assert.Equal("new a", File.ReadAllText(Path.Combine(App, "updateTemp", "a.txt")));
        releaseSecondFile.Set();
        WaitForInstall(down);
        Assert.Equal(100, Find<TALRONIX.ProgressBarEx>(down, "progressBarEx1").Value);
    }

    [Fact]
    public void DownloadRefusesANameOutsideTheTempFolder()
    {
        ServerConfig(2.0, "../b.txt");
        Down down = StartDownload();
        Label status = Find<Label>(down, "lblStatus");
        WaitFor(() => status.Text == "状态：文件名无效：../b.txt");
        Assert.False(File.Exists(Path.Combine(App, "b.txt")));
    }

    [Fact]
    public void DownloadThatIsClosedOrFailsInstallsNothing()
    {
        releaseSecondFile.Reset();
        Down down = StartDownload();
        Assert.True(secondFileAsked.WaitOne(10000));
        down.Invoke(new MethodInvoker(down.Close));
        releaseSecondFile.Set();
        Thread.Sleep(1000);
        Assert.Equal("old a", File.ReadAllText(Path.Combine(App, "a.txt")));

        // 第二个文件在服务器上不存在（404）；被中断的下载也让测试服务器停了，重新启动它
        File.Delete(Path.Combine(serverDir, "b.txt"));
        listener.Close();
        StartServer();
        CheckUpdate form = Application.OpenForms.OfType<CheckUpdate>().Single();
        Click(form, "btnUpdate");
        down = WaitForDown();
        Label status = Find<Label>(down, "lblStatus");
        WaitFor(() => status.Text.StartsWith("状态：更新失败："));
        Assert.False(Find<Button>(down, "button1").Enabled);
        Assert.Equal("old a", File.ReadAllText(Path.Combine(App, "a.txt")));
        Assert.Equal(1.0, ConfigSetting.GetConfigModel(Path.Combine(App, "UpdateConfig.config")).Ver);
    }

    [Fact]
    public void InstallEndsTheOldProgramAndReplacesTheFiles()
    {
        File.Copy("/bin/sleep", Path.Combine(App, "GALRILIATestMain"));
        Process old = Process.Start(Path.Combine(App, "GALRILIATestMain"), "60");
        WaitForInstall(StartDownload());
        Assert.True(old.WaitForExit(5000));
        Assert.Equal("new a", File.ReadAllText(Path.Combine(App, "a.txt")));
        Assert.Equal("new b", File.ReadAllText(Path.Combine(App, "b.txt")));
        Assert.Equal(2.0, ConfigSetting.GetConfigModel(Path.Combine(App, "UpdateConfig.config")).Ver);
        Assert.False(Directory.Exists(Path.Combine(App, "updateTemp")));
    }

    [Fact]
    public void OpenMainProgramStartsItAndEndsTheUpdater()
    {
        File.WriteAllText(Path.Combine(App, "main.sh"), "#!/bin/sh\ntouch \"$(dirname \"$0\")/started\"\n");
        Process.Start("chmod", "+x " + Path.Combine(App, "main.sh")).WaitForExit();
        Down down = StartDownload();
        WaitForInstall(down);
        // 用真实的鼠标点击，和用户一样：在 Mono 下，从 BeginInvoke 调用的 Application.Exit() 不会让 Application.Run 返回
        Button open = Find<Button>(down, "button1");
        System.Drawing.Point p = (System.Drawing.Point)down.Invoke(new Func<System.Drawing.Point>(() => open.PointToScreen(new System.Drawing.Point(open.Width / 2, open.Height / 2))));
        Process.Start("xdotool", "mousemove " + p.X + " " + p.Y + " click 1").WaitForExit();
        WaitFor(() => File.Exists(Path.Combine(App, "started")));
        Assert.True(ui.Join(10000));
        Assert.Empty(Application.OpenForms);
    }

    [Fact]
    public void OpenMainProgramThatFailsShowsWhy()
    {
        Down down = StartDownload();
        WaitForInstall(down);
        Click(down, "button1");
        Form box = null;
        WaitFor(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is TALRONIX.MainForm))) != null);
        string text = box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
            .Select(f => f.GetValue(box)).OfType<string>().First(t => t.StartsWith("打开主程序失败:"));
        Assert.EndsWith("\n" + App + "\\main.sh", text);
        Assert.Contains(down, Application.OpenForms.Cast<Form>());
    }

    [Fact]
    public void CancelRemovesTheTempFolderAndCloses()
    {
        StartServer();
        CheckUpdate form = Run();
        WaitFor(() => Find<Button>(form, "btnUpdate").Enabled);
        Click(form, "btnCancel");
        Assert.True(ui.Join(10000));
        Assert.False(Directory.Exists(Path.Combine(App, "updateTemp")));

        form = Run();
        WaitFor(() => Find<Button>(form, "btnUpdate").Enabled);
        form.BeginInvoke(new MethodInvoker(form.Close));
        Assert.True(ui.Join(10000));
        Assert.False(Directory.Exists(Path.Combine(App, "updateTemp")));
    }

    [Fact]
    public void ConfigIsSavedAndReadBackAndAMissingFileGivesAnEmptyOne()
    {
        string path = Path.Combine(serverDir, "saved.config");
        ConfigSetting.SaveConfigModel(new ConfigModel { Ver = 3.5, FileNameList = new List<string> { "x", "y" }, NeedOpenExe = "main.exe" }, path);
        ConfigModel read = ConfigSetting.GetConfigModel(path);
        Assert.Equal(3.5, read.Ver);
        Assert.Equal(new[] { "x", "y" }, read.FileNameList);
        Assert.Equal("main.exe", read.NeedOpenExe);

        ConfigModel missing = ConfigSetting.GetConfigModel(Path.Combine(serverDir, "missing.config"));
        Assert.Equal(0, missing.Ver);
        Assert.Null(missing.FileNameList);
    }

    [Fact]
    public void DownFileSavesTheUrlToTheLocalPath()
    {
        StartServer();
        string path = Path.Combine(serverDir, "copy.txt");
        Assert.True(DownFile.DownFileMethod(Server + "b.txt", path));
        Assert.Equal("new b", File.ReadAllText(path));
        // 每次都释放连接：否则每台主机两个连接用完后，下一次下载一直等待
        Assert.True(System.Threading.Tasks.Task.Run(() => DownFile.DownFileMethod(Server + "a.txt", path) && DownFile.DownFileMethod(Server + "a.txt", path)).Wait(10000));
    }
}
