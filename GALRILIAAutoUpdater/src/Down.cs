/*
 * Downloads the update files one at a time and installs them over the program folder. The
 * constructor starts DownFileMethod on a thread-pool thread. Each call starts one WebClient async
 * download into updateTemp and advances _curDownIndex, and client_DownloadFileCompleted calls
 * DownFileMethod again until the index reaches the list count. After the last file, the completion
 * handler kills the processes named in the downloaded config, moves each top-level file in
 * updateTemp into the startup folder, and enables the button that launches _openExe. Closing the
 * window cancels the current download, so nothing is moved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Net;
using System.IO;
using TALRONIX;

namespace GALRILIAAutoUpdater
{
    public class Down : MainForm
    {
        //用于获取基础临时目录和源程序目录
        private string baseTempFloder = Application.StartupPath + "\\updateTemp";  

        private List<string> _nameList;
        private List<string> _urlList;
        private string _openExe;
        
        private WebClient client;
        /// <summary>
        /// Index of the next file to download; DownFileMethod increments it before starting the
        /// transfer, so it equals the number of downloads already started.
        /// </summary>
        private int _curDownIndex;
        /// <summary>
        /// The check window, which button1_Click closes before the application exits.
        /// </summary>
        private CheckUpdate _cu;

        //用于跨线程访问主工作面的委托
        private UpdateLabelTextDelegate updateLabelTextHandle;
        private delegate void UpdateLabelTextDelegate(Label l,string text);
        private DownFileDelegate downFileHandle;
        private delegate void DownFileDelegate();        
        private SetProgressValueDelegate setProgressValueHandle;
        private delegate void SetProgressValueDelegate(int value);        
        private EnableButtonDelegate enableButtonHandle;
        private delegate void EnableButtonDelegate();

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblStatus;
        private TALRONIX.ProgressBarEx progressBarEx1;
        private System.Windows.Forms.Button button1;

        public Down(List<string> namelist, List<string> urllist,string needOpen,CheckUpdate cu)
        {

            _cu = cu;
            _nameList = namelist;
            _urlList = urllist;
            _openExe = needOpen;

            this.BorderWidth = 400;
            this.BorderHeight = 250;
            //计算主窗口程序居中位置
            this.XLocation = (Screen.PrimaryScreen.WorkingArea.Width - this.BorderWidth) / 2;
            this.YLocation = (Screen.PrimaryScreen.WorkingArea.Height - this.BorderHeight) / 2;

            //Form的自动构造函数
            InitializeComponent();

            #region new 出下载控件并添加事件
            client = new WebClient();            
            // The completed event drives the chain of downloads; the progress event drives
            // progressBarEx1.
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
            client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);
            //使用默认的代理。不然离不开代理的网网，是不能下载文件的
            client.Proxy = WebRequest.DefaultWebProxy;
            #endregion

            #region new代理方法,使后台线程可以访问主工作面的控件
            
            //用于跨线程访问主工作面的委托
            updateLabelTextHandle = new UpdateLabelTextDelegate(UpdateLabelTextMethod);
            downFileHandle = new DownFileDelegate(this.DownFileMethod);    
            setProgressValueHandle = new SetProgressValueDelegate(this.SetProgressValueMethod);
            enableButtonHandle = new EnableButtonDelegate(enableButtonMethod);
                        
            #endregion

            //开始异步文件下载
            this.CreateHandle(); //先创建窗口句柄，后台线程才能Invoke到界面
            downFileHandle.BeginInvoke(null,null);
        }

        #region 文件下载完成事件处理
        void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            //关闭窗口取消了下载，或者下载出错：不再继续，也不替换文件
            if (e.Cancelled)
            {
                return;
            }
            if (e.Error != null)
            {
                lblStatus.Invoke(updateLabelTextHandle, new object[] { lblStatus, "状态：更新失败：" + e.Error.Message });
                return;
            }
            // The index was advanced as each download started, so equality means the last file is
            // done, e.g. with 3 files the third download starts at index 2 and leaves it at 3, and
            // 3 == 3 here.
            if (_curDownIndex == _nameList.Count)
            {
                //所有文件更新完毕
                lblStatus.Invoke(
                                        updateLabelTextHandle,
                                        new object[] { lblStatus, "状态：更新完成!" }
                                       );
                
                //文件都下载完成了以后，关闭需要关闭的进程，并移动目录替换文件
                ConfigModel model = ConfigSetting.GetConfigModel(this.baseTempFloder+"\\UpdateConfig.config");
                // The process list is taken once; for each name, only the first matching process
                // is killed.
                Process[] procs = System.Diagnostics.Process.GetProcesses();
                for (int i = 0; i < model.NeedCloseExe.Count; ++i)
                {
                    //使用NeedColseExe的名字循环关闭进程
                    string exeName = model.NeedCloseExe[i];
                    for (int j = 0; j < procs.Length; ++j)
                    {
                        if (procs[j].ProcessName == exeName)
                        {
                            procs[j].Kill();
                            break;
                        }
                    }
                }

                //移动文件到目的目录
                string[] fileNames = System.IO.Directory.GetFiles(baseTempFloder);
                // The downloaded UpdateConfig.config is among these files, so it replaces the
                // local config, and the new version becomes the local one.
                for (int i = 0; i < fileNames.Length; ++i)
                {
                    // str keeps the leading separator, e.g. updateTemp\a.dll gives \a.dll.
                    string str = fileNames[i].Substring(fileNames[i].LastIndexOf(Path.DirectorySeparatorChar));
                    string destPath = Application.StartupPath + "\\" + str;
                    // An existing destination is deleted first because File.Move does not
                    // overwrite.
                    if (System.IO.File.Exists(destPath))
                    {
                        System.IO.File.Delete(destPath);
                    }
                    System.IO.File.Move(fileNames[i], destPath);
                }

                //删除临时目录
                if (System.IO.Directory.Exists(this.baseTempFloder))
                {
                    System.IO.Directory.Delete(this.baseTempFloder);
                }

                //文件下载完后，修改按钮显示
                button1.Invoke(enableButtonHandle);
                
            }
            else
            {
                //刚完成一个文件，还没有更新完所有文件，继续下载其他文件
                DownFileMethod();
                
            }
        }
        #endregion

        //下载进度改变事件处理，主要是控制进度条进度
        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {            
            // ProgressPercentage runs from 0 to 100, matching the bar's Minimum and Maximum.
            progressBarEx1.Value = e.ProgressPercentage;
        }

        #region 三个让线程访问主工作面的方法
        private void UpdateLabelTextMethod(Label l,string text)
        {
            l.Text = text;
        }

        private void SetProgressValueMethod(int value)
        {
            progressBarEx1.Value = value;
        }

        private void enableButtonMethod()
        {
            button1.Enabled = true;
        }
        #endregion

        #region 下载文件函数
        /// <summary>
        /// 异步下载要更新的文件。会下载所有要更新的文件
        ///在下载完成处理中会进行判断是否还有下载的内容。
        ///如果还有下载的内容会继续，没有才结束
        /// </summary>
        private void DownFileMethod()
        {
            #region 更新主界面状态栏，显示下载第几个文件

            // Shows a 1-based position, e.g. the first call reports file 1 of the URL count.
            lblStatus.Invoke(
                                    updateLabelTextHandle,
                                    new object[] { lblStatus, "状态：共有" + _urlList.Count + "个文件需要更新，现在更新第" + (_curDownIndex + 1) + "个文件..." } 
                                  );
            #endregion

            #region 开启异步下载
            // tempRoot ends with a separator, so a sibling folder such as updateTemp2 cannot pass
            // the prefix test.
            string tempRoot = Path.GetFullPath(this.baseTempFloder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string localURL = Path.GetFullPath(Path.Combine(this.baseTempFloder, _nameList[_curDownIndex]));
            // A name such as ..\x.exe or an absolute path resolves outside updateTemp; the chain
            // stops here with the name shown, and no further files are downloaded.
            if (!localURL.StartsWith(tempRoot, StringComparison.OrdinalIgnoreCase))
            {
                lblStatus.Invoke(
                                        updateLabelTextHandle,
                                        new object[] { lblStatus, "状态：文件名无效：" + _nameList[_curDownIndex] }
                                       );
                return;
            }
            string downUrl = _urlList[_curDownIndex];
            _curDownIndex++;

            #endregion

            //将进度条置0
            progressBarEx1.Invoke(setProgressValueHandle,new object[]{0});
            //序号加1、进度条置0之后才开始下载，下载完成事件可能在另一个线程上马上发生
            client.DownloadFileAsync(new Uri(downUrl), localURL);

        }
        #endregion

        #region 窗口处理程序
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Cancelling makes the pending transfer raise DownloadFileCompleted with Cancelled
            // set.
            client.CancelAsync();
            base.OnFormClosing(e);
        }

        #region button点击事件
        /// <summary>
        /// Starts the program named by NeedOpenExe from the startup folder, closes both windows and
        /// exits; if Process.Start throws, the windows stay open and the full path is shown.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(Application.StartupPath + "\\" + _openExe);
                this.Close();
                this._cu.Close();
                Application.Exit();
            }
            catch (Exception ex)                
            {
                MessageBox.Show("打开主程序失败:"+ex.Message+"\n"+Application.StartupPath+"\\"+_openExe);
            }
            
        }
        #endregion

        #region 废构造函数的Dispose()
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region 窗体设计器生成的代码
        /// <summary>
        /// Designer layout; button1 starts disabled and is enabled only after the last file has
        /// been moved.
        /// </summary>
        private void InitializeComponent()
        {
            this.progressBarEx1 = new TALRONIX.ProgressBarEx();
            this.lblStatus = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.panelm.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelt
            // 
            this.panelt.Size = new System.Drawing.Size(380, 30);
            // 
            // panelb
            // 
            this.panelb.Location = new System.Drawing.Point(10, 213);
            this.panelb.Size = new System.Drawing.Size(380, 35);
            // 
            // panelm
            // 
            this.panelm.Controls.Add(this.button1);
            this.panelm.Controls.Add(this.lblStatus);
            this.panelm.Controls.Add(this.progressBarEx1);
            this.panelm.Size = new System.Drawing.Size(393, 182);
            // 
            // progressBarEx1
            // 
            this.progressBarEx1.Animate = true;
            this.progressBarEx1.AnimateGlowColor = System.Drawing.Color.FromArgb(100, 255, 255, 255);
            this.progressBarEx1.BackColor = System.Drawing.Color.Transparent;
            this.progressBarEx1.BackgroundColor = System.Drawing.Color.FromArgb(201, 201, 201);
            this.progressBarEx1.BorderColor = System.Drawing.Color.Gray;
            this.progressBarEx1.BottomHighlightColor = System.Drawing.Color.White;
            this.progressBarEx1.EndColor = System.Drawing.Color.FromArgb(0, 211, 40);
            this.progressBarEx1.Location = new System.Drawing.Point(12, 57);
            this.progressBarEx1.Maximum = 100;
            this.progressBarEx1.Minimum = 0;
            this.progressBarEx1.Name = "progressBarEx1";
            this.progressBarEx1.Radius = 5;
            this.progressBarEx1.ShowString = true;
            this.progressBarEx1.Size = new System.Drawing.Size(375, 23);
            this.progressBarEx1.StartColor = System.Drawing.Color.FromArgb(0, 211, 40);
            this.progressBarEx1.StringColor = System.Drawing.Color.Black;
            this.progressBarEx1.TabIndex = 0;
            this.progressBarEx1.TopHighlightColor = System.Drawing.Color.White;
            this.progressBarEx1.Value = 0;
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.BackColor = System.Drawing.Color.Transparent;
            this.lblStatus.ForeColor = System.Drawing.Color.FromArgb(21, 66, 139);
            this.lblStatus.Location = new System.Drawing.Point(10, 25);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(41, 12);
            this.lblStatus.TabIndex = 1;
            this.lblStatus.Text = "状态：";
            // 
            // button1
            // 
            this.button1.Enabled = false;
            this.button1.Location = new System.Drawing.Point(150, 123);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(97, 41);
            this.button1.TabIndex = 2;
            this.button1.Text = "打开主程序";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // Down
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderHeight = 250;
            this.BorderWidth = 400;
            this.ClientSize = new System.Drawing.Size(400, 250);
            this.FormTitle = "下载更新";
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "Down";
            this.NeedMax = false;
            this.SizeAble = false;
            this.Text = "Down";
            this.panelm.ResumeLayout(false);
            this.panelm.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        #endregion
    }
}
