/*
 * Reads video frames from an AVI file through the Video for Windows AVIFile API. The constructor
 * calls LoadAvi, which initializes the library and opens the file, its first video stream and a
 * frame decoder for that stream. If the file has an audio stream, LoadAvi opens the first one too,
 * and it caches the info structures of all of them; Loaded reports whether this succeeded.
 * GetFrameImage decodes a frame by index into a bitmap, using the shared frame pointer that
 * GetBITMAPINFOHEADER sets. Dispose releases the decoder, the streams and the file, then ends the
 * library session.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using syreMex.Plugin;
using syreMex.Plugin.Utils;

namespace syreMex.InOut 
{
	class AviLoader
	{
		#region 変数群
		/// <summary>
		/// These info structures are filled by LoadAvi and reset by Dispose.
		/// </summary>
		AVIFILEINFO aviFileInfo;
		AVISTREAMINFO aviStreamInfo, audioStreamInfo;

		IntPtr aviFile = IntPtr.Zero;
		IntPtr aviStream = IntPtr.Zero;
		IntPtr audioStream = IntPtr.Zero;
		IntPtr aviFrame = IntPtr.Zero;
		/// <summary>
		/// Points into the decoder's buffer at the last decoded frame. GetBITMAPINFOHEADER sets it
		/// and GetFrameImage reads it.
		/// </summary>
		IntPtr frame = IntPtr.Zero;
		IntPtr compressedStream = IntPtr.Zero;

		bool createNew;
		bool loaded;
        bool createAudio;
		/// <summary>
		/// The frame count is cached at load time, and GetFrameImage compares indexes against it
		/// instead of querying the stream.
		/// </summary>
		int framelength;
		#endregion

		#region コンストラクタ
		public AviLoader(string fileName)
		{
			// Failure throws no exception, so callers must check Loaded.
			loaded = LoadAvi(fileName);
		}
		private AviLoader()
		{

		}
		#endregion

		#region プロパティ
		internal bool Loaded
		{
			get { return loaded; }
		}

		#region VideoStream

		internal int Length
		{
			get
			{
				// The length is queried from the stream on every read.
				return AviMethods.AVIStreamLength(aviStream);
			}
		}
		
		internal double FrameRate
		{
			get 
            {
                // The cast forces floating-point division. Rate 30000 and scale 1001 give about
                // 29.97, where integer division would give 29.
                return (double)aviStreamInfo.dwRate / aviStreamInfo.dwScale;
            }
		}

		internal int Rate
		{
			get { return aviStreamInfo.dwRate;}
		}

		internal int Scale
		{
			get {return aviStreamInfo.dwScale;}
		}

		#endregion


		internal bool CreateAudio
		{
			get {return createAudio;}
		}

		internal Size Size
		{
			get { return new Size(aviFileInfo.dwWidth, aviFileInfo.dwHeight); }
		}

		internal IntPtr AudioStream
		{
			get { return audioStream; }
		}

		internal AVISTREAMINFO AudioStreamInfo
		{
			get { return audioStreamInfo; }
		}

		internal AVISTREAMINFO AviStreamInfo
		{
			get { return aviStreamInfo; }
			}
		#endregion
		internal bool LoadAvi(string fileName)
		{
			// The library is initialized on every call, even when opening fails, and Dispose calls
			// AVIFileExit to balance it.
			AviMethods.AVIFileInit();
			
			if (AviMethods.AVIFileOpen(ref aviFile, fileName, 0x0, IntPtr.Zero) == 0)
			{
				if (AviMethods.AVIFileGetStream(aviFile, ref aviStream, AviMethods.streamtypeVIDEO, 0) == 0)
				{
					aviFrame = AviMethods.AVIStreamGetFrameOpen(aviStream, 1);
					// Without a decoder the loader cannot produce frames, so the stream and the
					// file are released and their handles cleared before the method reports
					// failure.
					if (aviFrame == IntPtr.Zero)
					{
						AviMethods.AVIStreamRelease(aviStream);
						AviMethods.AVIFileRelease(aviFile);
						aviStream = IntPtr.Zero;
						aviFile = IntPtr.Zero;
						return false;
					}
					AviMethods.AVIFileInfo(aviFile, ref aviFileInfo, Marshal.SizeOf(aviFileInfo));
					AviMethods.AVIStreamInfo(aviStream, ref aviStreamInfo, Marshal.SizeOf(typeof(AVISTREAMINFO)));
					// A missing audio stream is not an error. audioStream stays zero and
					// audioStreamInfo keeps its default.
					if (AviMethods.AVIFileGetStream(aviFile, ref audioStream, AviMethods.streamtypeAUDIO, 0) == 0)
					{
                        AviMethods.AVIStreamInfo(audioStream, ref audioStreamInfo, Marshal.SizeOf(typeof(AVISTREAMINFO)));
					}
					createNew = false;
					framelength = Length;
					return true;
				}
				// This point is reached when the file opened but has no video stream.
				AviMethods.AVIFileRelease(aviFile);
				aviFile = IntPtr.Zero;
			}
			return false;
		}

		internal BITMAPINFOHEADER GetBITMAPINFOHEADER(int index)
		{
			// This call overwrites the shared frame pointer, and the returned header describes the
			// packed bitmap that pointer refers to.
			frame = AviMethods.AVIStreamGetFrame(aviFrame, (uint)index);
			return (BITMAPINFOHEADER)Marshal.PtrToStructure(frame, typeof(BITMAPINFOHEADER));
		}

		internal Bitmap GetFrameImage(int index)
		{
            // An index at or past the cached length gives a blank image of the file's size rather
            // than an error.
            if (framelength > index)
            {
                BITMAPINFOHEADER bhv = GetBITMAPINFOHEADER(index);
                Bitmap image = null;
                BitmapData bitmapData = null;
                byte[] dat;
                #region Imageオブジェクトの作成
                switch (bhv.biBitCount)
                {
                	case 24:
                		{
                			image = new Bitmap(bhv.biWidth, bhv.biHeight, PixelFormat.Format24bppRgb);
                			break;
                		}
                	case 16:
                		{
                			image = new Bitmap(bhv.biWidth, bhv.biHeight, PixelFormat.Format16bppRgb555);
                			break;
                		}
                	case 32:
                		{
                			image = new Bitmap(bhv.biWidth, bhv.biHeight, PixelFormat.Format32bppRgb);
                			break;
                		}
                	default:
                		{
                			// Bit depths other than 16, 24 and 32 throw before any bitmap memory
                			// is locked.
                			throw new ArgumentException("Form that doesn't image correspond");
                		}
                }
                #endregion

                #region bitmapDataの作成と、イメージ情報のコピー
                bitmapData = image.LockBits(new Rectangle(0, 0, bhv.biWidth, bhv.biHeight), ImageLockMode.ReadWrite, image.PixelFormat);
                // The copy is bounded by both the reported image size and the locked buffer, so
                // neither side is overrun.
                long bufferSize = (long)Math.Abs(bitmapData.Stride) * bitmapData.Height;
                dat = new byte[Math.Min((long)bhv.biSizeImage, bufferSize)];
                // The pixel data follows the header, so the pointer skips biSize bytes.
                frame = new IntPtr(frame.ToInt64() + bhv.biSize);
                Marshal.Copy(frame, dat, 0, dat.Length);
                Marshal.Copy(dat, 0, bitmapData.Scan0, dat.Length);
                image.UnlockBits(bitmapData);
                #endregion
                // Rotate180FlipX amounts to a vertical flip, which turns the bottom-up rows of the
                // decoded frame into top-down order.
                image.RotateFlip(RotateFlipType.Rotate180FlipX);
                return PluginUtils.ConvertBitmap(image);
            }
            else
            {
                return PluginUtils.NullImage(aviFileInfo.dwWidth, aviFileInfo.dwHeight);
            }
		}

		internal void Dispose()
		{
			// The decoder is closed before the stream it reads from, and the streams are released
			// before the file.
			if (aviFrame != IntPtr.Zero){AviMethods.AVIStreamGetFrameClose(aviFrame);}

            if (createNew && compressedStream != IntPtr.Zero) { AviMethods.AVIStreamRelease(compressedStream); }

			if (audioStream != IntPtr.Zero){AviMethods.AVIStreamRelease(audioStream);}
			
			if (aviStream != IntPtr.Zero){AviMethods.AVIStreamRelease(aviStream);}
			
			if (aviFile != IntPtr.Zero){AviMethods.AVIFileRelease(aviFile);}

            // Handles and info are reset so that later calls skip the release steps.
            aviFile = IntPtr.Zero;
            aviStream = IntPtr.Zero;
            audioStream = IntPtr.Zero;
            aviFrame = IntPtr.Zero;
            frame = IntPtr.Zero;
            compressedStream = IntPtr.Zero;

            aviFileInfo = new AVIFILEINFO();
            aviStreamInfo = new AVISTREAMINFO();
            audioStreamInfo = new AVISTREAMINFO();
            
            createNew = false;
            AviMethods.AVIFileExit();
		}
	}
}
