/*
 * Writes a project's frames and audio to an AVI file through AviManager, working in a temporary
 * file beside the target. Initialize asks whether to convert frames to 24-bit and, when the
 * uncompressed size nears 2GB, whether to go on, then creates the manager. ShowSaveOption,
 * AddFrameImage, AddFrameAudio and Close are called after it. Audio is held in memory and written
 * as one block in Close. A failed save option sets notSuccess, so Close or Dispose deletes the
 * temp file instead of moving it over the target.
 */
using System;
using System.Collections.Generic;
using syreMex.Plugin.Interface;
using System.Drawing;
using System.IO;
using syreMex.Plugin.Utils;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace syreMex.InOut
{
    class VFWOutput:IMediaOutput, IDisposable
    {
        string file = "";


        string tempFile = "";
        syreMex.Plugin.Interface.IHost ho;
        AviManager manager = null;
        bool notSuccess = false;
        List<byte> writtenAudio = null;
        bool downmix = false;
		public VFWOutput()
		{
		}
        #region IMediaOutput メンバ

        public string PluginName
        {
            get { return "VFWOutput"; }
        }

        public string FileName
        {
            get { return file; }
        }

        public string CorrespondingType
        {
            get { return "AVIファイル|*.avi"; }
        }

        public MediaType InputType
        {
            get { return MediaType.ImageSoundAudio; }
        }

        public void Initialize(string filename, IHost host)
        {
            file = filename;
            // The suffix is appended to the full name, so "out.avi" becomes "out.avi-temp.avi" in
            // the same folder.
            tempFile = file + "-temp.avi";
            ho = host;
            long rate;
            int digits;
            PluginUtils.SeparationPoint(ho.ProjectFrameRate, out rate, out digits);
            // scale is 10 raised to digits, so 2 digits give 100; rate and scale go to AviManager
            // together.
            Int64 scale = 1;
            for (int i = 0; i < digits; i++)
            {
                scale *= 10;
            }
            Int64 size24,size32;
                if (MessageBox.Show("32bitARGBのまま書き出すとアルファが反映されず、不正なレンダリング結果になることがあります。24bitRGBに変換しますか?", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    // The casts to Int64 come before the multiplication so the product cannot
                    // overflow int; 1920x1080 at 3 bytes is 6,220,800 bytes a frame, and 300
                    // frames give about 1.87e9.
                    size24 = (Int64)ho.ProjectSize.Width * (Int64)ho.ProjectSize.Height * ho.ProjectLength * 3;
                    // The limit is Int32.MaxValue minus an audio estimate: bytes per second
                    // divided by frame rate, times frame count.
                    if (size24 >= Int32.MaxValue - ReferenceData.WaveFormat.nAvgBytesPerSec / ho.ProjectFrameRate * ho.ProjectLength)
                    {
                        if (MessageBox.Show("このプロジェクトは無圧縮時で" + (size24 / 1073741824.0).ToString("f3") + "GBあります。書き出しに対応しているサイズは2GBまでです。書き出しますか?", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                        {
                            manager = new AviManager(tempFile, rate, scale, ho.ProjectSize, 24);
                            downmix = true;
                        }
                        else
                        {
                            // Declining leaves no manager, so ShowSaveOption returns false and
                            // sets notSuccess.
                            manager = null;
                        }
                    }
                    else
                    {
                        manager = new AviManager(tempFile, rate, scale, ho.ProjectSize, 24);
                        // downmix makes AddFrameImage convert every frame to 24-bit before it is
                        // written.
                        downmix = true;
                    }
                }
            else
            {
                size32 = (Int64)ho.ProjectSize.Width * (Int64)ho.ProjectSize.Height * ho.ProjectLength * 4;
                if (size32 >= Int32.MaxValue - ReferenceData.WaveFormat.nAvgBytesPerSec / ho.ProjectFrameRate * ho.ProjectLength)
                {
                    if (MessageBox.Show("このプロジェクトは無圧縮時で" + (size32 / 1073741824.0).ToString("f3") + "GBあります。書き出しに対応しているサイズは2GBまでです。書き出しますか?", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        manager = new AviManager(tempFile, rate, scale, ho.ProjectSize, 32);
                    }
                    else
                    {
                        manager = null;
                    }
                }
                else
                {
                    manager = new AviManager(tempFile, rate, scale, ho.ProjectSize, 32);
                }
            }
        }

        /// <summary>
        /// Returns true only when a manager exists and its save option succeeds; any other case
        /// marks the output as failed.
        /// </summary>
        public bool ShowSaveOption(IntPtr hwnd)
        {
            if (manager != null)
            {
                if (manager.SaveOption(hwnd))
                {
                    return true;
                }
            }
            notSuccess = true;
            return false;
        }

        public void AddFrameImage(Bitmap image)
        {
            if (downmix)
            {
                // Drawing the ARGB frame onto a black 24-bit bitmap blends its alpha over black
                // instead of dropping it.
                Bitmap result = new Bitmap(image.Width, image.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(result))
                {
                    g.Clear(Color.Black);
                    g.DrawImageUnscaled(image, default(Point));
                }
                // The caller's bitmap is disposed here and replaced by the copy, so it must not be
                // used after this call when downmixing.
                image.Dispose();
                image = result;
            }
            manager.AddFrameImage(image);
        }

        public void AddFrameAudio(byte[] audio)
        {
            // The list is created only when audio arrives; if it never does, Close writes no audio
            // stream.
            if (writtenAudio == null)
            {
                writtenAudio = new List<byte>();
            }
            writtenAudio.AddRange(audio);
        }

        public void Close()
        {
            if (writtenAudio != null)
            {
                // The format data is pinned so its address stays fixed while CreateAudioStream
                // reads it; finally frees it even if that call throws.
                GCHandle formatHandle = GCHandle.Alloc(PluginUtils.GetFormatData(ReferenceData.WaveFormat, IntPtr.Zero, writtenAudio.Count, true), GCHandleType.Pinned);
                try
                {
                    manager.CreateAudioStream(writtenAudio.Count, 16, formatHandle.AddrOfPinnedObject());
                }
                finally
                {
                    formatHandle.Free();
                }
                // All buffered audio goes in as one chunk once the stream exists.
                manager.AddAudioFrame(writtenAudio.ToArray());
            }
            // The manager is disposed before the file is moved, so the temp file is closed first.
            manager.Dispose();
            if (notSuccess)
            {
                try
                {
                    File.Delete(tempFile);
                }
                catch { }

            }
            else
            {
                try
                {
                    // The target is deleted first because File.Move throws if the destination
                    // exists; on any error the user is told and the temp file stays.
                    File.Delete(file);
                    File.Move(tempFile, file);
                }
                catch
                {
                    MessageBox.Show("ファイルリネームにエラーが発生しました。ファイル名が変更されませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        #endregion

        #region IDisposable メンバ

        /// <summary>
        /// Disposes the manager if one was created and deletes the temp file when the save option
        /// failed, ignoring delete errors.
        /// </summary>
        public void Dispose()
        {
            if (manager != null)
                manager.Dispose();
            //ファイル消しとく
            if (notSuccess)
            {
                try
                {
                    File.Delete(tempFile);
                }
                catch { }

            }
        }

        #endregion
    }
}
