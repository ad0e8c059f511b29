/*
 * Holds one update configuration as read from or written to UpdateConfig.config by XmlSerializer;
 * the local copy and the server copy share this shape. Each property maps to an element of the
 * same name under a ConfigModel root, and each List property maps to a repeated element, one per
 * item.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;

namespace GALRILIAAutoUpdater
{
    public class ConfigModel
    {
        /// <summary>
        /// 版本号
        /// </summary>
        private double _ver;

        /// <summary>
        /// Read as an XML double, so "2.1" becomes 2.1; CheckUpdate treats a larger value as a
        /// newer release.
        /// </summary>
        [XmlElement()]
        public double Ver
        {
            get { return _ver; }
            set { _ver = value; }
        }

        /// <summary>
        /// 更新日期
        /// </summary>
        private string _publishDate;

        [XmlElement()]
        public string PublishDate
        {
            get { return _publishDate; }
            set { _publishDate = value; }
        }

        /// <summary>
        /// 是否重启
        /// </summary>
        private bool _needRestart;

        [XmlElement()]
        public bool NeedRestart
        {
            get { return _needRestart; }
            set { _needRestart = value; }
        }

        /// <summary>
        /// 说明
        /// </summary>
        private List<string> _newVerDescription;

        /// <summary>
        /// Each item becomes one entry in the CheckUpdate list box; it is null on a model created
        /// with new ConfigModel().
        /// </summary>
        [XmlElement()]
        public List<string> NewVerDescription
        {
            get { return _newVerDescription; }
            set { _newVerDescription = value; }
        }

        /// <summary>
        /// 文件名
        /// </summary>
        private List<string> _fileNameList;
        /// <summary>
        /// Item i is the local name saved under updateTemp for the URL at index i in FileUrlList;
        /// Down rejects a name that resolves outside that folder.
        /// </summary>
        [XmlElement()]
        public List<string> FileNameList
        {
            get { return _fileNameList; }
            set { _fileNameList = value; }
        }

        /// <summary>
        /// 下载地址
        /// </summary>
        private List<string> _fileUrlList;
        [XmlElement()]
        public List<string> FileUrlList
        {
            get { return _fileUrlList; }
            set { _fileUrlList = value; }
        }

        /// <summary>
        /// 要打开的exe名
        /// </summary>
        private string _needOpenExe;

        [XmlElement()]
        public string NeedOpenExe
        {
            get { return _needOpenExe; }
            set { _needOpenExe = value; }
        }


        /// <summary>
        /// 要关闭的exe名
        /// </summary>
        private List<string> _needCloseExe;
        /// <summary>
        /// Compared with Process.ProcessName, which has no .exe extension, once Down finishes
        /// downloading.
        /// </summary>
        [XmlElement()]
        public List<string> NeedCloseExe
        {
            get { return _needCloseExe; }
            set { _needCloseExe = value; }
        }


        /// <summary>
        /// 新的config下载地址
        /// </summary>
        private string _newConfigUrl;
        [XmlElement()]
        public string NewConfigUrl
        {
            get { return _newConfigUrl; }
            set { _newConfigUrl = value; }
        }
    }
}
