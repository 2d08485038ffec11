/*
 * Stands in for a media item whose file or input plugin could not be found. It keeps the file name
 * and plugin name taken from the InputData, plus the video, audio and still-image flags it was
 * given, so these details stay with the item. It reports no usable media: the size is empty, frame
 * rate and length are 0, frames and audio are null, and Load returns false.
 */
using System;
using System.Drawing;
using System.IO;
using NiVE2.Drawing;

namespace NiVE2.Core.Input
{
    /// <summary>
    /// ファイルか入力プラグインが見つからない素材
    /// </summary>
    /// <remarks>
    /// 映像も音声も渡しませんが、元のファイル名・プラグイン・素材の情報を持ち続け、プロジェクトを保存するとそのまま残ります。
    /// </remarks>
    class UnknownFileInput : InputChild
    {
        private string fileName;
        private string pluginTypeName;
        private bool haveVideo, haveAudio, isImage;

        /// <summary>
        /// 見つからない素材を作成します
        /// </summary>
        /// <param name="data">入力の識別情報</param>
        /// <param name="childCode">入力の中の素材の番号</param>
        /// <param name="haveVideo">映像を持っていたかどうか</param>
        /// <param name="haveAudio">音声を持っていたかどうか</param>
        /// <param name="isImage">静止画だったかどうか</param>
        public UnknownFileInput(InputData data, int childCode, bool haveVideo, bool haveAudio, bool isImage)
            : base(null, childCode)
        {
            // The base receives null and the child code. Only FileName and PluginName are copied
            // out of data; the InputData object is not kept.
            this.fileName = data.FileName;
            this.pluginTypeName = data.PluginName;
            this.haveVideo = haveVideo;
            this.haveAudio = haveAudio;
            this.isImage = isImage;
        }

        /// <summary>
        /// 入力プラグインの型の完全名を取得します
        /// </summary>
        public string PluginTypeName
        {
            get { return pluginTypeName; }
        }

        /// <summary>
        /// The display name is the stored plugin type name, the same value that PluginTypeName
        /// returns.
        /// </summary>
        public override string PluginName
        {
            get { return pluginTypeName; }
        }

        public override string CorrespondingType
        {
            get { return null; }
        }

        public override string FileName
        {
            get { return fileName; }
        }

        public override string MediaName
        {
            // Drops the directory part, so a stored name of C:\media\clip.avi gives clip.avi.
            get { return Path.GetFileName(fileName); }
        }

        public override bool HaveVideo
        {
            get { return haveVideo; }
        }

        public override bool HaveAudio
        {
            get { return haveAudio; }
        }

        public override bool IsImage
        {
            get { return isImage; }
        }

        public override Size Size
        {
            get { return Size.Empty; }
        }

        public override double FrameRate
        {
            get { return 0; }
        }

        public override double Length
        {
            get { return 0; }
        }

        public override NBitmap GetFrame(double time)
        {
            return null;
        }

        public override byte[] GetAudio(double time, double length)
        {
            return null;
        }

        /// <summary>
        /// Returning false reports that nothing can be opened through this item.
        /// </summary>
        protected override bool Load(string fileName)
        {
            return false;
        }
    }
}
