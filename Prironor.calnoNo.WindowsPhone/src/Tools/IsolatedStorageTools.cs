/*
 * Saves image streams as files in the application's isolated storage, reads stored files back into
 * memory streams, and wraps the application settings dictionary. Saving and reading keep their
 * input lists in static fields. Each works from the head of its list: it handles item 0, removes
 * it from the shared list and recurses until the list is empty. As a result, the caller's lists
 * are consumed in place. DisposeStream clears the stream lists kept here.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;

namespace Prironor.calnoNo.WindowsPhone.Tools
{
    public class IsolatedStorageTools
    {
        /// <summary>
        /// _SaveFiles and _SaveFilesPath are parallel lists. Index 0 of each is the stream and the
        /// path that SaveFiles writes next.
        /// </summary>
        private static List<Stream> _SaveFiles;

        /// <summary>
        /// Collects one MemoryStream per file found, in path order. ReadResourceFiles returns this
        /// list.
        /// </summary>
        private static List<Stream> _ReadFiles;

        private static List<String> _SaveFilesPath;

        private static List<String> _ReadFilesPath;

        /// <summary>
        /// 将资源存储到程序独立存储区域
        /// </summary>
        /// <param name="_filePath"></param>
        /// <returns></returns>
        /// <remarks>
        /// 如果保存成功，则返回true
        /// </remarks>
        public static bool SaveResourceFiles(List<Stream> _fileStream, List<String> _filePath)
        {
            // The caller's lists are stored without copying, so the entries SaveFiles removes
            // disappear from the caller's lists too.
            _SaveFiles = _fileStream;
            _SaveFilesPath = _filePath;
            if (_SaveFiles != null && _SaveFilesPath != null && _SaveFiles.Count > 0 && _SaveFilesPath.Count > 0)
            {
                SaveFiles(_SaveFiles[0], _SaveFilesPath[0]);
            }
            
            // Returns true whether or not anything was saved, including for null or empty lists.
            // Any exception thrown in SaveFiles propagates to the caller instead.
            return true;
        }

        /// <summary>
        /// Writes one stream as an image file at _path, creating each parent folder first. It then
        /// recurses on the next stream and path pair, so recursion depth equals the number of
        /// files.
        /// </summary>
        private static void SaveFiles(Stream _stream, string _path)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Create the sub-directories, if necessary.
                string directoryPath = String.Empty;
                // Every segment except the last is a folder. For "img/ads/a.png", the loop creates
                // "img" and then "img" combined with "ads" before the file is opened.
                string[] path = _path.Split('/');
                // The extension is the text after the last dot, for example "png" for
                // "img/ads/a.png". With no dot, LastIndexOf returns -1 and the whole path is
                // taken.
                string ext = _path.Substring(_path.LastIndexOf(".") + 1);
                for (int i = 0; i < path.Length - 1; ++i)
                {
                    directoryPath = System.IO.Path.Combine(directoryPath, path[i]);
                    if (!store.DirectoryExists(directoryPath))
                    {
                        store.CreateDirectory(directoryPath);
                    }
                }

                // if file exists, overwrite
                using (IsolatedStorageFileStream stream = store.OpenFile(_path, FileMode.Create, FileAccess.Write))
                {
                    // FileMode.Create truncates an existing file, so a stored copy is replaced.
                    // The input is first decoded into a WriteableBitmap so it can be re-encoded.
                    BitmapImage image = new BitmapImage();
                    image.SetSource(_stream);
                    WriteableBitmap img = new WriteableBitmap(image);
                    int imgwidth = img.PixelWidth;
                    int imgheight = img.PixelHeight;
                    // The extensions "jpg" and "jpeg", compared case-insensitively, are re-encoded
                    // as JPEG at quality 85 at the original pixel size.
                    if (ext.ToLower().Equals("jpg") || ext.ToLower().Equals("jpeg"))
                    {
                        img.SaveJpeg(stream, imgwidth, imgheight, 0, 85);
                        stream.Close();
                    }
                    else
                    {
                        // Any other extension is copied pixel by pixel into an EditableImage. The
                        // file is then written from that image's GetStream output.
                        EditableImage edit = new EditableImage(imgwidth, imgheight);
                        for (int y = 0; y < imgheight; y++)
                        {
                            for (int x = 0; x < imgwidth; x++)
                            {
                                // Pixels is row-major, so (x, y) sits at y * width + x. Each int
                                // packs alpha, red, green and blue. For example, 0x80FF4020 splits
                                // into red 0xFF, green 0x40, blue 0x20 and alpha 0x80, which
                                // SetPixel receives in that order.
                                int pixel = img.Pixels[y * imgwidth + x];
                                edit.SetPixel(x, y,
                                    (byte)((pixel >> 16) & 0xff),
                                    (byte)((pixel >> 8) & 0xff),
                                    (byte)(pixel & 0xff),
                                    (byte)((pixel >> 24) & 0xff));
                            }
                        }
                        //将处理后的图片保存到Isolated Storage
                        Stream stream1 = edit.GetStream();
                        // The whole encoded stream is buffered and then written in one call. The
                        // int cast assumes the stream is shorter than int.MaxValue bytes.
                        int streamLength = (int)stream1.Length;
                        byte[] data = new byte[streamLength];
                        stream1.Read(data, 0, streamLength);
                        stream.Write(data, 0, streamLength);
                        stream.Close();
                    }
                };
            }
            // Removal happens only after the write above completes. If anything above throws, the
            // current pair stays at the head of both lists.
            _SaveFiles.RemoveAt(0);
            _SaveFilesPath.RemoveAt(0);
            if (_SaveFiles.Count > 0 && _SaveFilesPath.Count > 0)
            {
                SaveFiles(_SaveFiles[0], _SaveFilesPath[0]);
            }
        }

        /// <summary>
        /// 将文件从isolatedstorage中取出
        /// </summary>
        /// <param name="_filePath"></param>
        /// <returns></returns>
        public static List<Stream> ReadResourceFiles(List<String> _filePath)
        {
            // The list from the previous read is cleared in place before being dropped. A caller
            // still holding that list will find it empty.
            if (_ReadFiles != null)
            {
                _ReadFiles.Clear();
                _ReadFiles = null;
            }
            // Null or empty input returns null, not an empty list.
            if (_filePath != null && _filePath.Count > 0)
            {
                _ReadFilesPath = _filePath;
                _ReadFiles = new List<Stream>();
                ReadFiles(_ReadFilesPath[0]);
            }
            
            // Paths with no stored file are skipped. The result can therefore be shorter than the
            // path list, and positions in the two lists need not line up.
            return _ReadFiles;
        }

        private static void ReadFiles(string _path)
        {
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (store.FileExists(_path))
                    {
                        using (IsolatedStorageFileStream stream = store.OpenFile(_path, FileMode.Open, FileAccess.Read))
                        {
                            // The whole file is copied into a MemoryStream. The returned stream
                            // therefore stays readable after the isolated-storage file is closed.
                            byte[] buffer = new byte[stream.Length];
                            stream.Read(buffer, 0, (int)stream.Length);
                            MemoryStream ms = new MemoryStream(buffer);
                            _ReadFiles.Add(ms);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // On an exception, the current path stays in the path list and no later paths are
                // read. Streams added before the exception remain in the returned list.
                return;
            }
            
            _ReadFilesPath.RemoveAt(0);
            if (_ReadFilesPath.Count > 0)
            {
                ReadFiles(_ReadFilesPath[0]);
            }
        }

        /// <summary>
        /// 读取独立存储设置
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_key"></param>
        /// <returns></returns>
        public static T GetIsolatedSetting<T>(string _key)
        {
            IsolatedStorageSettings isolatedStore = IsolatedStorageSettings.ApplicationSettings;
            T _value = default(T);
            // When the key is absent, TryGetValue leaves default(T). A missing int setting
            // therefore reads as 0, and a missing reference-type setting reads as null.
            isolatedStore.TryGetValue<T>(_key, out _value);
            return _value;
        }

        /// <summary>
        /// 设置独立存储设置
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_key"></param>
        /// <param name="_value"></param>
        public static void SetIsolatedSetting<T>(string _key, T _value) where T : class
        {
            IsolatedStorageSettings isolatedStore = IsolatedStorageSettings.ApplicationSettings;
            // The indexer adds or replaces the key. Save then persists all settings immediately on
            // every call.
            isolatedStore[_key] = _value;
            isolatedStore.Save();
        }

        /// <summary>
        /// 删除独立存储中的文件 
        /// </summary>
        /// <param name="_filePath"></param>
        public static void DeletedFile(string _filePath)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // A path with no file is ignored, so deleting twice does not throw here.
                if (store.FileExists(_filePath))
                {
                    store.DeleteFile(_filePath);
                }
            }
        }

        /// <summary>
        /// 释放所有资源
        /// </summary>
        public static void DisposeStream()
        {
            // Clear empties the same list objects that callers passed in or received. The streams
            // inside them are not closed here, and the path lists are left as they are.
            if (_ReadFiles != null)
            {
                _ReadFiles.Clear();
                _ReadFiles = null;
            }
            if (_SaveFiles != null)
            {
                _SaveFiles.Clear();
                _SaveFiles = null;            
            }
        }
    }
}
