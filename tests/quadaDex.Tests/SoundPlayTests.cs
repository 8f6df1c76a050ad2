/*
 * Checks what SoundPlay sends to winmm. Byte input is written to temp.mp3 and played through MCI
 * command strings. A .wav file goes to PlaySound, and any other or missing file sends nothing.
 * Each test points WINMM_LOG at a log in its own temp folder and reads it back with Sent. Dispose
 * clears the variable before deleting the folder.
 */
using System;
using System.IO;
using Xunit;

namespace quadaDex.Tests
{
    /// <summary>
    /// The winmm stand-in appends what reaches the device to the file named by WINMM_LOG.
    /// </summary>
    public class SoundPlayTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string log;

        public SoundPlayTests()
        {
            Directory.CreateDirectory(dir);
            log = Path.Combine(dir, "winmm.log");
            Environment.SetEnvironmentVariable("WINMM_LOG", log);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WINMM_LOG", null);
            Directory.Delete(dir, true);
        }

        private string Sent()
        {
            // No log file means nothing reached the device, so this returns empty text.
            return File.Exists(log) ? File.ReadAllText(log) : "";
        }

        [Fact]
        public void BytesAreStoredAsTempMp3AndPlayedThroughMci()
        {
            // The bytes are written to temp.mp3 when the object is built, before Play.
            SoundPlay sound = new SoundPlay(new byte[] { 1, 2, 3 }, dir, IntPtr.Zero);
            string mp3 = Path.Combine(dir, "temp.mp3");
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(mp3));

            sound.Play();
            // Play first closes every MCI device, then opens the file under the alias song and
            // plays it.
            Assert.Equal("close all\nopen \"" + mp3 + "\" alias song\nplay song\n", Sent());
        }

        [Fact]
        public void BytesWithoutAFolderGoToTheTempFolder()
        {
            string mp3 = Path.Combine(Path.GetTempPath(), "temp.mp3");
            try
            {
                // With no folder argument the fixed name temp.mp3 in the system temp folder is
                // used, so the finally block deletes it there.
                new SoundPlay(new byte[] { 4 }, IntPtr.Zero).Play();
                Assert.Equal(new byte[] { 4 }, File.ReadAllBytes(mp3));
                Assert.Contains("open \"" + mp3 + "\" alias song", Sent());
            }
            finally
            {
                File.Delete(mp3);
            }
        }

        [Fact]
        public void WavGoesToPlaySoundAndOtherFilesReachNothing()
        {
            string wav = Path.Combine(dir, "a.wav");
            string ogg = Path.Combine(dir, "a.ogg");
            File.WriteAllBytes(wav, new byte[4]);
            File.WriteAllBytes(ogg, new byte[4]);
            SoundPlay sound = new SoundPlay(ogg, IntPtr.Zero);
            sound.Play();
            // An .ogg file and a missing .mp3 both leave the log empty.
            sound.Play(Path.Combine(dir, "missing.mp3"));
            Assert.Equal("", Sent());

            // A .wav path skips MCI and goes to PlaySound with the file name and flags.
            sound.Play(wav);
            // SND_FILENAME | SND_NOSTOP
            Assert.Equal("PlaySound " + wav + " 0x20010\n", Sent());
        }
    }
}
