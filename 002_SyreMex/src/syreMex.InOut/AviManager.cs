/*
 * Wraps the Video for Windows functions in avifil32.dll and winmm.dll to read frames from an AVI
 * file or write a new one. AviMethods only declares the native entry points and two stream type
 * codes, while AviManager owns the file, stream, frame-decoder and compressed-stream handles. The
 * one-argument constructor opens an existing file through LoadAvi, after which GetFrameImage
 * decodes frames into bitmaps. The writing constructor creates a video stream, and SaveOption must
 * run before AddFrameImage because it builds the compressed stream that frames go to;
 * CreateAudioStream and AddAudioFrame add audio. Dispose releases every open handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using syreMex.Plugin.Utils;

namespace syreMex.InOut
{
    static class AviMethods
    {
        [DllImport("avifil32.dll")]
        internal static extern void AVIFileInit();

        [DllImport("avifil32.dll")]
        internal static extern void AVIFileExit();

        [DllImport("avifil32.dll")]
        internal static extern uint AVIFileOpen(ref IntPtr aviFile,string fileName,uint mode,IntPtr pclsidHandler);

        [DllImport("avifil32.dll")]
        internal static extern uint AVIFileRelease(IntPtr aviFile);

        [DllImport("avifil32.dll")]
        internal static extern uint AVIFileGetStream(IntPtr aviFile, ref IntPtr aviStream, uint fccType, int lParam);

        [DllImport("avifil32.dll")]
        internal static extern uint AVIStreamRelease(IntPtr aviStream);

        [DllImport("avifil32.dll")]
        internal static extern IntPtr AVIStreamGetFrameOpen(IntPtr aviStream, uint lpbiWanted);

        [DllImport("avifil32.dll")]
        internal static extern void AVIStreamGetFrameClose(IntPtr aviFrame);

        [DllImport("avifil32.dll")]
        internal static extern IntPtr AVIStreamGetFrame(IntPtr aviFrame, uint frameNum);

        [DllImport("avifil32.dll")]
        internal static extern int AVIStreamLength(IntPtr aviStream);

        [DllImport("avifil32.dll")]
        internal static extern int AVIStreamStart(IntPtr aviStream);

        /// <summary>
        /// Several overloads of AVIStreamSetFormat and AVIStreamReadFormat differ only in how the
        /// format block is marshalled: as a specific struct by reference or as a raw pointer.
        /// </summary>
        [DllImport("avifil32.dll")]
        internal static extern int AVIStreamInfo(IntPtr aviStream,ref AVISTREAMINFO aviStreamInfo,
                                                 int structSize);

        [DllImport("avifil32.dll")]
        internal static extern int AVIFileInfo(IntPtr aviFile,ref AVIFILEINFO aviFileInfo,int lSize);

        [DllImport("winmm.dll", EntryPoint = "mmioStringToFOURCCA")]
        internal static extern int mmioStringToFOURCC(string sz, int uFlags);

        [DllImport("avifil32.dll")]
        internal static extern int AVIFileCreateStream(IntPtr aviFile, ref IntPtr aviStream, ref AVISTREAMINFO aviStreamInfo);

        [DllImport("avifil32.dll")]
        internal static extern bool AVISaveOptions(IntPtr hwnd, uint uiFlags, int nStreams, ref IntPtr aviStream, ref PAVICOMPRESSOPTIONS plpOptions);

        [DllImport("avifil32.dll")]
        internal static extern int AVIMakeCompressedStream(ref IntPtr compressedStream,IntPtr aviStream,ref AVICOMPRESSOPTIONS option,IntPtr pclsidHandler);

        [DllImport("avifil32.dll")]
        internal static extern int AVIStreamSetFormat(IntPtr aviStream, int lPos, ref BITMAPINFOHEADER biheader, int cbFormat);

        [DllImport("avifil32.dll")]
        internal static extern int AVIStreamSetFormat(IntPtr aviStream,int lPos,ref PCMWAVEFORMAT waveformat,int cbFormat);

        [DllImport("avifil32.dll")]
        internal static extern int AVIStreamSetFormat(IntPtr aviStream, int lPos, IntPtr format, int cbFormat);

        [DllImport("avifil32.dll")]
        internal static extern int AVIStreamRead(IntPtr aviStream, int index, int length, IntPtr dstStream, int readLength, int reads, int readSample);

        /// <summary>
        /// This overload takes the count arguments by ref so the native call can write the byte and
        /// sample counts back; the one above passes them by value.
        /// </summary>
        [DllImport("avifil32.dll")]
        public static extern int AVIStreamRead(IntPtr aviStream, int index, int length, IntPtr dstStream, int readLength, ref int reads, ref int readSample);

        [DllImport("avifil32.dll")]
        internal static extern int AVIStreamWrite(IntPtr aviStream, int index, int length, IntPtr scan0, int dataSize, int dwFlags, int plSamples, int plBytes);

        [DllImport("avifil32.dll")]
        internal static extern int AVIStreamReadFormat(IntPtr stream, int index,IntPtr format,ref int formatSize);

        [DllImport("avifil32.dll")]
        internal static extern int AVIStreamReadFormat(IntPtr stream, int index, ref PCMWAVEFORMAT format ,ref int formatSize);

        [DllImport("avifil32.dll")]
        internal static extern int AVIStreamReadFormat(IntPtr stream, int index, ref WAVEFORMATEX format, ref int formatSize);

        [DllImport("avifil32.dll")]
        internal static extern int AVIStreamReadFormat(IntPtr stream, int index, ref BITMAPINFOHEADER format, ref int formatSize);

        /// <summary>
        /// Stream type codes, passed as fccType to AVIFileGetStream and stored in
        /// AVISTREAMINFO.fccType when creating streams.
        /// </summary>
        internal static readonly uint streamtypeVIDEO = 1935960438u;
        internal static readonly uint streamtypeAUDIO = 1935963489u;

    }

    class AviManager
    {
        #region　宣言・初期化

        /// <summary>
        /// Each native handle stays IntPtr.Zero until opened; Dispose releases only the non-zero
        /// ones and then resets all of them to zero.
        /// </summary>
        IntPtr aviFile = IntPtr.Zero;
        IntPtr aviStream = IntPtr.Zero;
        IntPtr audioStream = IntPtr.Zero;
        IntPtr aviFrame = IntPtr.Zero;
        /// <summary>
        /// Last pointer returned by AVIStreamGetFrame; Dispose only clears it and never releases it
        /// on its own.
        /// </summary>
        IntPtr frame = IntPtr.Zero;
        IntPtr compressedStream = IntPtr.Zero;

        AVIFILEINFO aviFileInfo = new AVIFILEINFO();
        AVISTREAMINFO aviStreamInfo;
        AVISTREAMINFO audioStreamInfo;
        AVICOMPRESSOPTIONS compAviOption;

        /// <summary>
        /// Set only by the writing constructor; SaveOption and CreateAudioStream do nothing while
        /// it is false.
        /// </summary>
        bool createNew = false;
        bool loaded = false;
        bool createAudio = false;

        /// <summary>
        /// Bits per pixel; AddFrameImage divides it by 8 to get bytes per pixel.
        /// </summary>
        int cdepth;//色深度
        /// <summary>
        /// Frame count cached by LoadAvi; GetFrameImage returns a blank image for any index at or
        /// past it.
        /// </summary>
        int framelength;
        /// <summary>
        /// Next video frame position, advanced by one in each AddFrameImage call.
        /// </summary>
        int index;//書き込みインデックス
        /// <summary>
        /// Next audio sample position; CreateAudioStream sets it to the stream start and
        /// AddAudioFrame advances it by the samples written.
        /// </summary>
        int audioIndex;

        internal AviManager(string fileName)
        {
            // Loaded reports whether LoadAvi succeeded; on failure the handles are left at zero.
            loaded = LoadAvi(fileName);
        }

        internal AviManager(string filename, double framerate, double scale, Size size, int colorDepth)
        {
            this.cdepth = colorDepth;

            AviMethods.AVIFileOpen(ref aviFile, filename, (uint)0x00001000, IntPtr.Zero);

            aviStreamInfo = new AVISTREAMINFO();

            aviStreamInfo.fccType = (int)AviMethods.streamtypeVIDEO;
            aviStreamInfo.fccHandler = AviMethods.mmioStringToFOURCC("CVID", 0);
            aviStreamInfo.dwFlags = 0;
            aviStreamInfo.dwCaps = 0;
            aviStreamInfo.wPriority = 0;
            aviStreamInfo.wLanguage = 0;
            // Scale and frame rate are truncated to int, so a frame rate of 29.97 is stored as 29;
            // FrameRate later returns dwRate / dwScale.
            aviStreamInfo.dwScale = (int)scale;
            aviStreamInfo.dwRate = (int)framerate;
            aviStreamInfo.dwStart = 0;
            aviStreamInfo.dwLength = 0;
            aviStreamInfo.dwInitialFrames = 0;
            // Width times height times colorDepth; SaveOption divides this back by height and
            // width to get biBitCount. For example, 640x480 with 24 gives 7372800, and 7372800 /
            // 480 / 640 = 24.
            aviStreamInfo.dwSuggestedBufferSize = size.Height * size.Width * colorDepth;
            aviStreamInfo.dwQuality = -1;
            aviStreamInfo.dwSampleSize = 0;
            aviStreamInfo.rcFrame.top = 0;
            aviStreamInfo.rcFrame.left = 0;
            // The frame rectangle stores height and width, and SaveOption reads them back as the
            // bitmap header's dimensions.
            aviStreamInfo.rcFrame.bottom = (uint)size.Height;
            aviStreamInfo.rcFrame.right = (uint)size.Width;
            aviStreamInfo.dwEditCount = 0;
            aviStreamInfo.dwFormatChangeCount = 0;
            aviStreamInfo.szName = new short[64];

            // This stream stays uncompressed; frames are written to the compressed stream that
            // SaveOption builds on top of it.
            AviMethods.AVIFileCreateStream(aviFile, ref aviStream, ref aviStreamInfo);

            createNew = true;
        }

        private AviManager()
        {

        }

        #endregion


        #region　プロパティ

        /// <summary>
        /// ロードされているかどうか
        /// </summary>
        internal bool Loaded
        {
            get { return loaded; }
        }

        /// <summary>
        /// フレーム数
        /// </summary>
        internal int Length
        {
            // Queries the native video stream on every read rather than using the cached
            // framelength.
            get { return AviMethods.AVIStreamLength(aviStream); }
        }

        /// <summary>
        /// FPSを返す
        /// </summary>
        internal double FrameRate
        {
            // For example, dwRate 30000 and dwScale 1001 give about 29.97 frames per second.
            get { return (double)aviStreamInfo.dwRate / aviStreamInfo.dwScale; }
        }

        /// <summary>
        /// Rateを返す
        /// </summary>
        internal int Rate
        {
            get { return aviStreamInfo.dwRate; }
        }

        /// <summary>
        /// Scaleを返す
        /// </summary>
        internal int Scale
        {
            get { return aviStreamInfo.dwScale; }
        }

        /// <summary>
        /// 音声を結合させているかどうか
        /// </summary>
        internal bool CreateAudio
        {
            get { return createAudio; }
        }

        /// <summary>
        /// 解像度を返す
        /// </summary>
        internal Size Size
        {
            // aviFileInfo is filled only by LoadAvi, so this reflects the opened file's
            // dimensions.
            get { return new Size(aviFileInfo.dwWidth, aviFileInfo.dwHeight); }
        }

        /// <summary>
        /// オーディオストリームを返す
        /// </summary>
        internal IntPtr AudioStream
        {
            get { return audioStream; }
        }

        /// <summary>
        /// オーディオストリーム情報
        /// </summary>
        internal AVISTREAMINFO AudioStreamInfo
        {
            get { return audioStreamInfo; }
        }

        /// <summary>
        /// Aviのストリーム情報を返す
        /// </summary>
        internal AVISTREAMINFO AviStreamInfo
        {
            get { return aviStreamInfo;}
        }

        #endregion


        #region 機能

        /// <summary>
        /// Opens the file, takes its first video stream and a frame decoder, then reads file and
        /// stream information. If any required step fails, it releases what it already opened,
        /// zeroes those handles and returns false. An audio stream is optional: without one,
        /// audioStream stays zero and loading still succeeds.
        /// </summary>
        internal bool LoadAvi(string fileName)
        {
            uint result;
            if ((result = AviMethods.AVIFileOpen(ref aviFile, fileName, 0, IntPtr.Zero)) == 0)
            {
                if ((result = AviMethods.AVIFileGetStream(aviFile, ref aviStream, AviMethods.streamtypeVIDEO, 0)) == 0)
                {
                    // GetFrameImage needs the frame decoder, so if it cannot be opened the stream
                    // and file are released and loading fails.
                    aviFrame = AviMethods.AVIStreamGetFrameOpen(aviStream, 1);
                    if (aviFrame == IntPtr.Zero)
                    {
                        AviMethods.AVIStreamRelease(aviStream);
                        AviMethods.AVIFileRelease(aviFile);
                        aviStream = IntPtr.Zero;
                        aviFile = IntPtr.Zero;
                        return false;
                    }
                    // File information supplies Size; stream information supplies FrameRate, Rate
                    // and Scale.
                    AviMethods.AVIFileInfo(aviFile, ref aviFileInfo, Marshal.SizeOf(aviFileInfo));
                    AviMethods.AVIStreamInfo(aviStream, ref aviStreamInfo, Marshal.SizeOf(typeof(AVISTREAMINFO)));
                    if ((result = AviMethods.AVIFileGetStream(aviFile, ref audioStream, AviMethods.streamtypeAUDIO, 0)) == 0)
                    {
                        AviMethods.AVIStreamInfo(audioStream, ref audioStreamInfo, Marshal.SizeOf(typeof(AVISTREAMINFO)));
                    }
                    createNew = false;
                    framelength = Length;
                    return true;
                }
                // The file has no usable video stream, so only the file handle needs releasing.
                AviMethods.AVIFileRelease(aviFile);
                aviFile = IntPtr.Zero;
                return false;
            }

            return false;
        }

        /// <summary>
        /// Shows the compression dialog for the video stream, builds the compressed stream from the
        /// chosen options, and gives it an uncompressed bitmap header that matches the frame size.
        /// It returns the dialog's result, or false when this instance was not created for writing.
        /// </summary>
        internal bool SaveOption(IntPtr hwnd)
        {
            if (createNew)
            {
                PAVICOMPRESSOPTIONS pOpt = new PAVICOMPRESSOPTIONS();
                pOpt.lpParms = IntPtr.Zero;
                pOpt.lpFormat = IntPtr.Zero;

                bool ret = AviMethods.AVISaveOptions(hwnd, 0x01 | 0x02, 1, ref aviStream, ref pOpt);
                // Copies the options the dialog filled into the struct form that
                // AVIMakeCompressedStream takes.
                compAviOption = pOpt.ToStruct();
                AviMethods.AVIMakeCompressedStream(ref compressedStream, aviStream, ref compAviOption, IntPtr.Zero);

                BITMAPINFOHEADER bmih = new BITMAPINFOHEADER();
                bmih.biSize = (uint)Marshal.SizeOf(bmih);
                bmih.biWidth = (int)aviStreamInfo.rcFrame.right;
                bmih.biHeight = (int)aviStreamInfo.rcFrame.bottom;
                bmih.biPlanes = 1;
                // Recovers bits per pixel from the buffer size set in the writing constructor, as
                // worked through there.
                bmih.biBitCount = (ushort)(aviStreamInfo.dwSuggestedBufferSize / aviStreamInfo.rcFrame.bottom / aviStreamInfo.rcFrame.right);
                bmih.biSizeImage = (uint)aviStreamInfo.dwSuggestedBufferSize;

                AviMethods.AVIStreamSetFormat(compressedStream, 0, ref bmih, (int)bmih.biSize);

                return ret;
            }

            return false;
        }

        /// <summary>
        /// Writes one frame at index into the compressed stream. The bitmap is flipped vertically
        /// first, because AVI DIB rows are stored bottom-up. The image is disposed afterwards, so
        /// callers must not use it again.
        /// </summary>
        internal void AddFrameImage(Bitmap image)
        {
            image.RotateFlip(RotateFlipType.Rotate180FlipX);

            BitmapData bmpData;
            Rectangle rect = new Rectangle(0, 0, image.Width, image.Height);
            bmpData = image.LockBits(rect, ImageLockMode.ReadOnly, image.PixelFormat);

            // Byte count is width times height times bytes per pixel; for example, 640x480 at 24
            // bits gives 640 * 480 * 3 = 921600.
            AviMethods.AVIStreamWrite(compressedStream, index, 1, bmpData.Scan0, image.Width * image.Height * (cdepth / 8), 0, 0, 0);

            image.UnlockBits(bmpData);
            image.Dispose();
            index++;
        }

        /// <summary>
        /// オーディオストリームを作成する
        /// </summary>
        public void CreateAudioStream(int audioLength, int formatLength, IntPtr format)
        {
            // Only applies while writing, and it must follow the writing constructor because the
            // buffer size uses FrameRate from the video stream info.
            if (createNew)
            {
                audioStreamInfo = new AVISTREAMINFO();
                WAVEFORMATEX wfex = (WAVEFORMATEX)Marshal.PtrToStructure(format,typeof(WAVEFORMATEX));

                audioStreamInfo.dwLength = audioLength;//生音データの長さ
                // Rate is bytes per second and scale is block align, so one sample is one block.
                // For 44100 Hz 16-bit stereo, nAvgBytesPerSec is 176400 and nBlockAlign is 4,
                // which gives 44100 samples per second.
                audioStreamInfo.dwRate = (int)wfex.nAvgBytesPerSec;
                audioStreamInfo.dwSampleSize = audioStreamInfo.dwScale = wfex.nBlockAlign;
                // One video frame's worth of audio bytes, rounded; at 30 frames per second, 176400
                // / 30 = 5880.
                audioStreamInfo.dwSuggestedBufferSize = (int)Math.Round((int)wfex.nAvgBytesPerSec / FrameRate,0,MidpointRounding.AwayFromZero);
                audioStreamInfo.fccHandler = AviMethods.mmioStringToFOURCC("CVID", 0);
                audioStreamInfo.fccType = (int)AviMethods.streamtypeAUDIO;

                AviMethods.AVIFileCreateStream(aviFile, ref audioStream, ref audioStreamInfo);

                // The format is set at the stream start, and audioIndex begins there so the first
                // AddAudioFrame writes from that position.
                AviMethods.AVIStreamSetFormat(audioStream, audioIndex = AviMethods.AVIStreamStart(audioStream), format, formatLength);

                createAudio = true;
            }
        }

        /// <summary>
        /// オーディオフレームを追加する
        /// </summary>
        public void AddAudioFrame(byte[] audio)
        {
            // Number of whole blocks in the buffer; for example, 5880 bytes with a block align of
            // 4 is 1470 samples. This needs CreateAudioStream to have set dwSampleSize first.
            int samples = audio.Length / audioStreamInfo.dwSampleSize;
            // Pinning keeps the array's address fixed during the native write; the finally block
            // frees the pin even if the write throws.
            GCHandle handle = GCHandle.Alloc(audio, GCHandleType.Pinned);
            try
            {
                AviMethods.AVIStreamWrite(audioStream, audioIndex, samples, handle.AddrOfPinnedObject(), audio.Length, 0, 0, 0);
            }
            finally
            {
                handle.Free();
            }
            audioIndex += samples;
        }

        internal BITMAPINFOHEADER GetBITMAPINFOHEADER(int index)
        {
            // Decodes the frame and keeps the pointer in the frame field, because GetFrameImage
            // reads the pixel data that follows this header.
            frame = AviMethods.AVIStreamGetFrame(aviFrame, (uint)index);
            return (BITMAPINFOHEADER)Marshal.PtrToStructure(frame, typeof(BITMAPINFOHEADER));
        }

        internal Bitmap GetFrameImage(int index)
        {
            // Indices at or past the cached length return a blank image at the file's size instead
            // of decoding.
            if (framelength > index)
            {
                BITMAPINFOHEADER bmih = GetBITMAPINFOHEADER(index);
                Bitmap bmp = null;
                BitmapData data = null;
                // Only 16, 24 and 32 bits per pixel are mapped; any other depth throws
                // ArgumentException.
                switch (bmih.biBitCount)
                {
                    case 24:
                        bmp = new Bitmap(bmih.biWidth, bmih.biHeight, PixelFormat.Format24bppRgb);
                        break;

                    case 16:
                        bmp = new Bitmap(bmih.biWidth, bmih.biHeight, PixelFormat.Format16bppRgb555);
                        break;

                    case 32:
                        bmp = new Bitmap(bmih.biWidth, bmih.biHeight, PixelFormat.Format32bppRgb);
                        break;

                    default:
                        throw new ArgumentException("Form that doesn't image correspond");
                }
                data = bmp.LockBits(new Rectangle(0, 0, bmih.biWidth, bmih.biHeight), ImageLockMode.ReadWrite, bmp.PixelFormat);

                // The copy length is the smaller of the header's image size and the locked
                // bitmap's byte size, so neither buffer is read or written past its end. Abs
                // covers a negative stride.
                long bitmapBytes = (long)Math.Abs(data.Stride) * data.Height;
                byte[] buff = new byte[Math.Min((long)bmih.biSizeImage, bitmapBytes)];

                // Skips the header; the pixel data starts biSize bytes after the decoded frame
                // pointer.
                frame = new IntPtr(frame.ToInt64() + bmih.biSize);

                // Pixels pass through a managed buffer because Marshal.Copy only copies between
                // managed arrays and pointers.
                Marshal.Copy(frame, buff, 0, buff.Length);
                Marshal.Copy(buff, 0, data.Scan0, buff.Length);

                //アンマネージのメモリを開放する
                bmp.UnlockBits(data);

                //上下反転
                bmp.RotateFlip(RotateFlipType.Rotate180FlipX);

                return PluginUtils.ConvertBitmap(bmp);
            }
            else
                return PluginUtils.NullImage(aviFileInfo.dwWidth,aviFileInfo.dwHeight);
        }

        /// <summary>
        /// Closes the frame decoder first, then the compressed stream (writing only), the audio
        /// stream, the video stream and finally the file. Every handle and info struct is then
        /// reset, so a second call makes no native release calls.
        /// </summary>
        internal void Dispose()
        {
            //メモリを開放する

            if (aviFrame != IntPtr.Zero)
                AviMethods.AVIStreamGetFrameClose(aviFrame);
            if(createNew)
                if (compressedStream != IntPtr.Zero)
                    AviMethods.AVIStreamRelease(compressedStream);
            if(audioStream!=IntPtr.Zero)
                AviMethods.AVIStreamRelease(audioStream);
            if (aviStream != IntPtr.Zero)
                AviMethods.AVIStreamRelease(aviStream);
            if (aviFile != IntPtr.Zero)
                AviMethods.AVIFileRelease(aviFile);
            
            aviFile = IntPtr.Zero;
            aviStream = IntPtr.Zero;
            audioStream = IntPtr.Zero;
            aviFrame = IntPtr.Zero;
            frame = IntPtr.Zero;
            compressedStream = IntPtr.Zero;

            aviFileInfo = new AVIFILEINFO();
            aviStreamInfo = new AVISTREAMINFO();
            audioStreamInfo = new AVISTREAMINFO();
            compAviOption = new AVICOMPRESSOPTIONS();
            createNew = false;
        }
        #endregion

    }
}
