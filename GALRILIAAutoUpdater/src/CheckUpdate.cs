/*
 * Shows the update-check window. The constructor reads the local UpdateConfig.config next to the
 * executable, shows its version, then starts DownNewConfigFileMethod on a thread-pool thread. That
 * thread tests the network with IsNetLinked, downloads the server config named by NewConfigUrl
 * into updateTemp, and hands it to Analyze, which compares the two Ver values. Label and list
 * changes from that thread go through Control.Invoke with the delegate fields. A higher server
 * version sets _allowUpdate and enables btnUpdate, whose click opens the Down dialog; closing or
 * cancelling deletes updateTemp.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;
using TALRONIX;

namespace GALRILIAAutoUpdater
{
    public class CheckUpdate : MainForm
    {
        //基本软件配置文件。同source目录下
        private static string oldUpdatePath = Application.StartupPath+"\\UpdateConfig.config";
    
        //配置文件中读出的新版本号更新地址
        private string _newConfigFileUrl;
        //旧版本的配置文件对象
        private ConfigModel _oldModel;
        //新的配置文件对象。
        private ConfigModel _newModel;

        //用于获取基础临时目录和源程序目录
        private string baseTempFloder = Application.StartupPath + "\\updateTemp";  
        /// <summary>
        /// Set only by Analyze when the server version is higher; btnUpdate_Click refuses to open
        /// the download dialog while it is false.
        /// </summary>
        private bool _allowUpdate;

        //用于跨线程访问主工作面的委托
        private UpdateLabelTextDelegate updateLabelTextHandle;
        /// <summary>
        /// Each delegate type wraps one UI change, so the background thread can marshal it through
        /// Control.Invoke instead of touching controls directly.
        /// </summary>
        private delegate void UpdateLabelTextDelegate(Label label,string text);
        private AddListboxItemDelegate addListBoxItemHandle;
        private delegate void AddListboxItemDelegate(string item);
        private EnableButtonDelegate enableButtonHandle;
        private delegate void EnableButtonDelegate();
        private delegate void DownNewConfigFileDelegate();

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblOldVer;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblNewVer;
        private System.Windows.Forms.ListBox lsbDescription;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnUpdate;

        public CheckUpdate()
        {      
            _allowUpdate = false;
            #region 计算屏幕位置。保持窗口屏幕居中
            base.BorderWidth = 500;
            base.BorderHeight = 350;
            //计算主窗口程序居中位置
            this.XLocation = (Screen.PrimaryScreen.WorkingArea.Width - this.BorderWidth) / 2;
            this.YLocation = (Screen.PrimaryScreen.WorkingArea.Height - this.BorderHeight) / 2;
            #endregion

            //自动生成的窗体初始化事件
            InitializeComponent();            

            #region new全局委托
            updateLabelTextHandle = new UpdateLabelTextDelegate(updateLabelTextMethod);
            addListBoxItemHandle = new AddListboxItemDelegate(addListBoxItemMethod);
            enableButtonHandle = new EnableButtonDelegate(enableButtonHandleMethod);
            #endregion

            #region 读取配置数据
            _oldModel = ConfigSetting.GetConfigModel(oldUpdatePath);
            _newConfigFileUrl = _oldModel.NewConfigUrl;
            lblOldVer.Text = _oldModel.Ver.ToString();
            #endregion

            //开始异步执行下载服务器配置文件
            this.CreateHandle(); //先创建窗口句柄，后台线程才能Invoke到界面
            DownNewConfigFileDelegate myDelegate = new DownNewConfigFileDelegate(DownNewConfigFileMethod);
            // Keeps the socket test and the download off the UI thread; it must run after the
            // delegate fields are assigned, because the thread invokes them.
            myDelegate.BeginInvoke(null,null);
        }

        #region 打开新的服务器配置文件并分析其更新状态函数         
        /// <summary>
        /// Runs on the background thread and ends either with Analyze filling the form, or with a
        /// failure text in lblNewVer plus the reason in the list box.
        /// </summary>
        private void DownNewConfigFileMethod()
        {
            //检查网络是否可用。可用才执行            
            if (IsNetLinked())
            {
                //如果不存在临时目录就创建
                if (!System.IO.Directory.Exists(this.baseTempFloder))
                {
                    System.IO.Directory.CreateDirectory(this.baseTempFloder);
                }

                try
                {
                    //下载新的配置文件到临时目录
                    DownFile.DownFileMethod(_newConfigFileUrl,this.baseTempFloder+"\\UpdateConfig.config");
                    //分析下载的文件
                    Analyze();
                }
                catch (Exception ex)
                {
                    //下载或分析失败时显示原因，不再停在“检查中...”
                    lblNewVer.Invoke(updateLabelTextHandle,
                                    new object[] { lblNewVer, "获取新版本号失败!" });
                    lsbDescription.Invoke(addListBoxItemHandle,
                                          new object[] { ex.Message });
                }
            }
            else
            {
                lblNewVer.Invoke(updateLabelTextHandle,
                                new object[] { lblNewVer, "获取新版本号失败!" });
                lsbDescription.Invoke(addListBoxItemHandle,
                                      new object[] { "网络不可用，请先连接网络！" });               
            }
        }


        #region 分析下载后的配置文件
        /// <summary>
        /// 用于分析现在的状态。是否有新文件更新，有几个新文件等状态信息
        /// </summary>
        private void Analyze()
        {
            //获取新配置信息并设置
            _newModel = ConfigSetting.GetConfigModel(baseTempFloder+"\\UpdateConfig.config");
            // Versions compare as doubles, so 1.10 and 1.1 are equal, and 1.9 counts as newer than
            // 1.10.
            double newVer = _newModel.Ver;
            double oldVer = _oldModel.Ver;
            lblNewVer.Invoke(updateLabelTextHandle,
                                new object[] { lblNewVer, newVer.ToString() });
            
            //如果软件有更新            
            if (newVer > oldVer)
            {
                //获取更新主题
                List<string> desList = _newModel.NewVerDescription;
                for (int i = 0; i < desList.Count; ++i)
                {                    
                    lsbDescription.Invoke(addListBoxItemHandle,new object[]{desList[i]});
                }
                _allowUpdate = true;
                // Goes through Invoke because this still runs on the background thread.
                this.btnUpdate.Invoke(enableButtonHandle);
            }
            else
            {
                lsbDescription.Invoke(addListBoxItemHandle, new object[] { "无可用更新" });
            }
        }
        #endregion

        #region 让线程可以访问主工作面的方法
        private void updateLabelTextMethod(Label label ,string text)
        {
            label.Text = text;
        }
        #endregion
        #endregion

        #region 在主工作面ListBox中添加更新说明Item的方法
        private void addListBoxItemMethod(string item)
        {
            lsbDescription.Items.Add(item);
        }
        #endregion
#region button启动事件
        private void enableButtonHandleMethod()
        {
            btnUpdate.Enabled = true;
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            if (_allowUpdate)
            {
                // FileNameList and FileUrlList are paired by index; ShowDialog blocks this window
                // until the download dialog closes.
                Down d = new Down(_newModel.FileNameList,_newModel.FileUrlList,_newModel.NeedOpenExe,this);
            d.ShowDialog();
            }
            else
            {
                MessageBox.Show("您的程序不需要升级", "消息", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        #endregion

        #region 检查网络连接情况函数
        /// <summary>
        /// 能连接上配置中的主机（默认百度），就说明连接正常，否则就不正常
        /// </summary>
        /// <returns></returns>
        public static bool IsNetLinked()
        {
            // Any failure, including a missing NetLinkHost or NetLinkPort setting that makes
            // int.Parse throw, is reported as no network.
            try
            {
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    // A successful TCP connect is the whole test; the using block closes the
                    // socket right away.
                    socket.Connect(ConfigurationManager.AppSettings["NetLinkHost"], int.Parse(ConfigurationManager.AppSettings["NetLinkPort"]));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region 关闭按钮处理
       
        private void btnCancel_Click(object sender, EventArgs e)
        {
            //退出操作。删除下载的临时文件
            if (System.IO.Directory.Exists(this.baseTempFloder))
            {
                System.IO.Directory.Delete(this.baseTempFloder, true);
            }
            this.Close();
        }

        /// <summary>
        /// Also covers the title-bar close and the Close call from Down, so the temp folder is
        /// removed when leaving by those paths too.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            //若用户直接关闭窗口（未点取消）退出操作。删除下载的临时文件//
            if (System.IO.Directory.Exists(this.baseTempFloder))
            {
                System.IO.Directory.Delete(this.baseTempFloder,true);
            }
            base.OnFormClosed(e);
        }
        #endregion

        #region 构造函数析构函数：自动生成的
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; panelm, panelt and panelb come from the MainForm base. btnUpdate starts
        /// disabled, and both version labels show a placeholder until the constructor and Analyze
        /// overwrite them.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.lblOldVer = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lblNewVer = new System.Windows.Forms.Label();
            this.lsbDescription = new System.Windows.Forms.ListBox();
            this.label3 = new System.Windows.Forms.Label();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.panelm.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelt
            // 
            this.panelt.Size = new System.Drawing.Size(480, 30);
            // 
            // panelb
            // 
            this.panelb.Location = new System.Drawing.Point(10, 313);
            this.panelb.Size = new System.Drawing.Size(480, 35);
            // 
            // panelm
            // 
            this.panelm.Controls.Add(this.btnCancel);
            this.panelm.Controls.Add(this.btnUpdate);
            this.panelm.Controls.Add(this.label3);
            this.panelm.Controls.Add(this.lsbDescription);
            this.panelm.Controls.Add(this.lblNewVer);
            this.panelm.Controls.Add(this.label2);
            this.panelm.Controls.Add(this.lblOldVer);
            this.panelm.Controls.Add(this.label1);
            this.panelm.Size = new System.Drawing.Size(493, 282);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.ForeColor = System.Drawing.Color.FromArgb(21, 66, 139);
            this.label1.Location = new System.Drawing.Point(26, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "本地版本：";
            // 
            // lblOldVer
            // 
            this.lblOldVer.AutoSize = true;
            this.lblOldVer.BackColor = System.Drawing.Color.Transparent;
            this.lblOldVer.ForeColor = System.Drawing.Color.FromArgb(21, 66, 139);
            this.lblOldVer.Location = new System.Drawing.Point(97, 13);
            this.lblOldVer.Name = "lblOldVer";
            this.lblOldVer.Size = new System.Drawing.Size(59, 12);
            this.lblOldVer.TabIndex = 1;
            this.lblOldVer.Text = "检查中...";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.ForeColor = System.Drawing.Color.FromArgb(21, 66, 139);
            this.label2.Location = new System.Drawing.Point(26, 38);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "新版本：";
            // 
            // lblNewVer
            // 
            this.lblNewVer.AutoSize = true;
            this.lblNewVer.BackColor = System.Drawing.Color.Transparent;
            this.lblNewVer.ForeColor = System.Drawing.Color.FromArgb(21, 66, 139);
            this.lblNewVer.Location = new System.Drawing.Point(97, 38);
            this.lblNewVer.Name = "lblNewVer";
            this.lblNewVer.Size = new System.Drawing.Size(59, 12);
            this.lblNewVer.TabIndex = 3;
            this.lblNewVer.Text = "检查中...";
            // 
            // lsbDescription
            // 
            this.lsbDescription.FormattingEnabled = true;
            this.lsbDescription.ItemHeight = 12;
            this.lsbDescription.Location = new System.Drawing.Point(28, 91);
            this.lsbDescription.Name = "lsbDescription";
            this.lsbDescription.Size = new System.Drawing.Size(437, 136);
            this.lsbDescription.TabIndex = 4;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.ForeColor = System.Drawing.Color.FromArgb(21, 66, 139);
            this.label3.Location = new System.Drawing.Point(26, 66);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 12);
            this.label3.TabIndex = 5;
            this.label3.Text = "更新说明：";
            // 
            // btnUpdate
            // 
            this.btnUpdate.Enabled = false;
            this.btnUpdate.Location = new System.Drawing.Point(320, 248);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(75, 23);
            this.btnUpdate.TabIndex = 6;
            this.btnUpdate.Text = "立即更新";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(99, 248);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "取消更新";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // CheckUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderHeight = 350;
            this.BorderWidth = 500;
            this.ClientSize = new System.Drawing.Size(500, 350);
            this.FormTitle = "更新";
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "CheckUpdate";
            this.NeedMax = false;
            this.SizeAble = false;
            this.Text = "Check";
            this.panelm.ResumeLayout(false);
            this.panelm.PerformLayout();
            this.ResumeLayout(false);
        }
      #endregion

    }
}
