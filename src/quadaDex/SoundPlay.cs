/*
 * Plays MP3 files through MCI command strings and WAV files through PlaySound, both from winmm.
 * The file is either a path given directly or audio bytes written to "temp.mp3" in a folder, which
 * is the system temp folder by default. The stored handle is passed to every MCI call and to
 * PlaySound. Play picks the player by file extension, ignores other types, and swallows every
 * error.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
namespace quadaDex
{
    public class SoundPlay
    {
        /// <summary>
        /// 构造函数 
        /// </summary>
        /// <param name="Music">音频字节码</param>
        /// <param name="folder_path">文件存放位置 </param>
        /// <param name="Handle">句柄 </param>
        public SoundPlay(byte[] Music, String folder_path, IntPtr Handle)
        {
            // A failure while writing is swallowed; m_musicPath may then name a file that was
            // never written, and Play just finds nothing to play.
            try
            {

                m_Handle = Handle;
                // The bytes always go to temp.mp3, whatever their format, so Play treats them as
                // MP3. FileMode.Create overwrites that file, so instances that share a folder
                // share the file.
                m_musicPath = System.IO.Path.Combine(folder_path, "temp.mp3");
                using (System.IO.FileStream fs = new System.IO.FileStream(m_musicPath, System.IO.FileMode.Create))
                {
                    fs.Write(Music, 0, Music.Length);
                    fs.Close();
                }
            }
            catch (Exception) { }
        }
        public SoundPlay(string musicPath, IntPtr Handle)
        {
            // The path is not checked here; Play checks whether the file exists.
            m_musicPath = musicPath;
            m_Handle = Handle;
        }
        /// <summary>
        /// 构造函数 
        /// </summary>
        /// <param name="Music">音频字节码</param>
        /// <param name="Handle">句柄 </param>
        public SoundPlay(byte[] Music, IntPtr Handle)
            : this(Music, System.IO.Path.GetTempPath(), Handle)
        { }
        /// <summary>
        /// 播放音频 
        /// </summary>
        public void Play(string path)
        {
            // An empty path or a missing file does nothing; a null path also ends here because
            // File.Exists returns false for it.
            if (path != "" && System.IO.File.Exists(path))
            {
                try
                {
                    string type = System.IO.Path.GetExtension(path).ToLower();
                    switch (type)
                    {
                        case ".mp3":
                            // The buffer holds 260 characters, the classic Windows MAX_PATH.
                            System.Text.StringBuilder shortPath = new System.Text.StringBuilder(260);
                            // The path is quoted, so the MCI "open" command sees a single file name
                            // even where no short 8.3 name without spaces exists.
                            GetShortPathName(path, shortPath, shortPath.Capacity);
                            // Closing every MCI device opened by this process lets the alias
                            // "song" be reused, so only one MP3 plays at a time.
                            mciSendString("close all", null, 0, m_Handle);
                            mciSendString("open \"" + shortPath.ToString() + "\" alias song", null, 0, m_Handle);
                            // Without "wait", play returns at once and playback continues in the
                            // background.
                            mciSendString("play song", null, 0, m_Handle);
                            break;
                        // Without SND_ASYNC the call blocks until the WAV ends; SND_NOSTOP leaves
                        // a sound that is already playing alone.
                        case ".wav": PlaySound(path, m_Handle, (uint)SoundFlags.SND_FILENAME | (uint)SoundFlags.SND_NOSTOP); break;
                        default: break;
                    }
                }
                catch (Exception)
                { }
            }
        }
        /// <summary>
        /// 播放音频 
        /// </summary>
        public void Play()
        {
            // Plays the path set by the constructor.
            Play(m_musicPath);
        }
        /// <summary>
        /// 关闭媒体设备 
        /// </summary>
        private void CloseMedia()
        {
            try
            {
                // MCI commands ignore case, so this closes the same devices as "close all" in
                // Play.
                mciSendString("Close ALL", null, 0, m_Handle);
            }
            catch (Exception)
            { }
        }

        //播放声音
        [DllImport("winmm.dll", SetLastError = true)]
        private static extern bool PlaySound(string pszSound, IntPtr hmod, uint fdwSound);

        /// <summary>
        /// The values follow the winmm SND_ constants; only SND_FILENAME and SND_NOSTOP are used in
        /// this class.
        /// </summary>
        [Flags]
        public enum SoundFlags
        {
            SND_SYNC = 0x0000,
            SND_ASYNC = 0x0001,
            SND_NODEFAULT = 0x0002,
            SND_MEMORY = 0x0004,
            SND_LOOP = 0x0008,
            SND_NOSTOP = 0x0010,
            SND_PURGE = 0x0040,
            SND_NOWAIT = 0x00002000,
            SND_ALIAS = 0x00010000,
            SND_ALIAS_ID = 0x00110000,
            SND_FILENAME = 0x00020000,
            SND_RESOURCE = 0x00040004
        }
        [DllImport("winmm.dll")]
        static extern int mciSendString(string command, StringBuilder buffer, int bufferSize, IntPtr hwndCallback);
        /// <summary>
        /// Stays empty unless a constructor sets it, in which case Play() does nothing.
        /// </summary>
        private string m_musicPath = "";

        /// <summary>
        /// Passed as the MCI callback window and as PlaySound's module handle.
        /// </summary>
        private IntPtr m_Handle;

        /// <summary>
        /// Writes the short 8.3 form of path into shortPath, which holds up to shortPathLength
        /// characters.
        /// </summary>
        [DllImport("Kernel32", CharSet = CharSet.Auto)]
        private static extern int GetShortPathName(String path, StringBuilder shortPath, int shortPathLength);


    }
}
