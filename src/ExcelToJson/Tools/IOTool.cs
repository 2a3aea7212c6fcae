/*
 * Static file helpers that write text as UTF-8, take names and extensions from paths, check for
 * and create directories, and list or delete files. The existence checks log an error when a path
 * is missing rather than throwing.
 */
using System;
using System.IO;
using System.Text;

namespace ExcelToJson.Tools
{
    public class IOTool
    {

        /// <summary>
        /// Any existing file is deleted first, and a failure there is outside the try. Errors while
        /// creating or writing are logged with the path and swallowed.
        /// </summary>
        public static void SaveFile(string content,string Path)
        {
            if (File.Exists(Path)) {
                File.Delete(Path);
            }

            // Encoding.GetBytes emits no byte-order mark, so the file starts directly with the
            // content.
            Byte[] bytes = new UTF8Encoding().GetBytes(content);
            try
            {
                using (FileStream fs = File.Create(Path))
                {
                    fs.Write(bytes, 0, bytes.Length);
                    fs.Flush();
                    fs.Dispose();
                    fs.Close();
                }
            
            }
            catch (Exception error) {
                MyConsloe.Error(error.Message + " Path "+ Path);
            }
        }

        /// <summary>
        /// Splits on '\' and '/' and keeps the text before the first dot, so
        /// "C:\data\item.cfg.xlsx" gives "item".
        /// </summary>
        public static string GetFileName(string path){
            var strs= path.Split('\\', '/');
            var tStr = strs[strs.Length-1];
            var retStr = tStr.Split('.')[0];
            return retStr;
        }

        /// <summary>
        /// Returns the text after the last dot: "item.cfg.xlsx" gives "xlsx". A path with no dot
        /// comes back whole.
        /// </summary>
        public static string GetFilePostfix(string path)
        {
            var strs = path.Split('.');
            var retStr = strs[strs.Length - 1];
            return retStr;
        }


        /// <summary>
        /// 创建路径
        /// </summary>
        /// <param name="_path"></param>
        public static void CreateDirectory(string _path)
        {
            // Directory.CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(_path))
                Directory.CreateDirectory(_path);
        }

        /// <summary>
        /// 该文件路径是否存在
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool ExistsFilePath(string path)
        {
            if(File.Exists(path))
            {
                return true;
            }
            else
            {
                MyConsloe.Error("文件路径错误: " + path);
                return false;
            }
        }

        /// <summary>
        /// 该文件夹路径是否存在
        /// </summary>
        /// <param name="_path"></param>
        /// <returns></returns>
        public static bool ExistsDirPath(string _path)
        {
            if (Directory.Exists(_path))
            {
                return true;
            }
            else
            {
                MyConsloe.Error("文件路径错误: " + _path);
                return false;
            }
        }

        /// <summary>
        /// 获取某文件夹下所有文件
        /// </summary>
        /// <param name="_path"></param>
        /// <param name="searchPattern">"*" 获所有文件 "*png "获取 png后缀文件</param>
        /// <returns></returns>
        public static string[] GetDirAllFile(string _path ,string searchPattern = "*")
        {
            // A missing folder is logged by ExistsDirPath, and the method returns an empty array.
            if (ExistsDirPath(_path))
            {
                return Directory.GetFiles(_path, searchPattern);
            }
            return new string[0];
        }


        public static FileStream OpenFile(string path)
        {
            // FileMode.Open throws if the file does not exist. The caller owns the returned stream
            // and must dispose it.
            return  File.Open(path,FileMode.Open,FileAccess.Read);
        }

        /// <summary>
        /// Deletes every file directly inside the folder regardless of extension. Subfolders and
        /// their contents are left alone, and a missing folder is ignored.
        /// </summary>
        public static void DeleteCsFile(string outPutPath)
        {
                   if (Directory.Exists(outPutPath))
                   {
                       var arr = Directory.GetFiles(outPutPath);
                       if (arr == null || arr.Length == 0) 
                           return;
                       for (int i = 0; i < arr.Length; i++)
                       {
                           File.Delete(arr[i]);
                       }
                   }
        }
    }

}
