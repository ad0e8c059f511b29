/*
 * Synchronously downloads one URL to a local path with WebClient; CheckUpdate uses it to fetch the
 * server config into updateTemp.
 */
using System.Net;
using System.IO;

namespace GALRILIAAutoUpdater
{
    public class DownFile
    {
        /// <summary>
        /// 下载文件。主要离不开WebClient，当然咯IIS要有响应才行
        /// </summary>
        /// <param name="url"></param>
        /// <param name="LocalPath"></param>
        /// <returns>成功与否的布林值</returns>
        public static bool DownFileMethod(string url,string LocalPath)
        {
            // DownloadFile overwrites LocalPath, and a network or HTTP failure throws WebException
            // instead of returning false, so the method only ever returns true.
            using (WebClient wc = new WebClient())
            {
                wc.DownloadFile(url, LocalPath);

                //读完后关闭响应流，释放连接
                using (Stream sreader = wc.OpenRead(url))
                {
                    byte[] b = new byte[1000 * 100];
                    int r = b.Length;
                    int offset = 0;
                    while (r > 0)
                    {
                        int len = sreader.Read(b, offset, r);
                        if (len == 0) break;
                        offset += len;
                        r -= len;                
                    }
                }
            }
            return true;
        }

    }
}
