/*
 * Loads and saves ConfigModel as XML files.
 */
using System.Xml.Serialization;
using System.IO;

namespace GALRILIAAutoUpdater
{
    /// <summary>
    /// 获取或保存配置
    /// </summary>
    public class ConfigSetting
    {
        //获取一个ConfigModel类。文件传入，自动判断
        public static ConfigModel GetConfigModel(string path)
        {
            ConfigModel retModel;
            //初始化我们需要反序列化的对象
            XmlSerializer serializer = new XmlSerializer(typeof(ConfigModel));

            // A missing file yields an empty model rather than an error; malformed XML makes
            // Deserialize throw InvalidOperationException.
            if (File.Exists(path))
            {
                using (FileStream fs = new FileStream(path, FileMode.Open))
                {
                    retModel = (ConfigModel)serializer.Deserialize(fs);
                }
            }
            else
            {
                retModel = new ConfigModel();
            }
            return retModel;
        }

        public static void SaveConfigModel(ConfigModel model, string path)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ConfigModel));
            // FileMode.Create truncates an existing file, so the whole file is replaced by the
            // serialized model.
            FileStream fs = new FileStream(path, FileMode.Create);
            serializer.Serialize(fs, model);
            fs.Close();
        }
    }
}
