/*
 * Holds the program's bitmaps in one static array of 41 slots, which the static constructor fills
 * once before any static member is used. Each static getter returns the image at a fixed index.
 * Two slots start as blank bitmaps that the constructor paints into composites from other slots,
 * so those slots must be filled first. Every getter returns the shared Bitmap object itself, and
 * the static Dispose releases every slot for all callers at once. An instance adds only the
 * IDisposable route to that same method.
 */
using System;
using System.Drawing;
using NiVE2.Properties;

namespace NiVE2
{
	/// <summary>
	/// アプリケーションのリソースを管理します。
	/// </summary>
	class ResourcesHelper : IDisposable
	{
		#region Variable...

		/// <summary>
		/// 初期化されたかどうか
		/// </summary>
		private static bool initialized = false;

		/// <summary>
		/// リソース
		/// </summary>
		private static Bitmap[] images = new Bitmap[41];
		#endregion

		#region Constructor...

		/// <summary>
		/// Runs once, when the class is first touched. The slot numbers here must match the indices
		/// the getters below read. Adding an image means growing the array from 41, adding the
		/// assignment here and adding a getter with the same index.
		/// </summary>
		static ResourcesHelper()
		{
			// Each Resources property is read once and the result is kept, so the getters hand
			// back this same object rather than reading Resources again.
			images[0]  = Resources.ExtendOpen;
			images[1]  = Resources.ExtendClose;
			images[2]  = Resources.SelectedExtendOpen;
			images[3]  = Resources.SelectedExtendClose;
			images[4]  = Resources.EnableVideo;
			images[5]  = Resources.EnableAudio;
			images[6]  = Resources.ShyOff;
			images[7]  = Resources.ShyOn;
			images[8]  = Resources.QualityHigh;
			images[9]  = Resources.QualityLow;
			images[10] = Resources.EnableMotionBlur;
			images[11] = Resources.Enable3D;
			images[12] = Resources.EnableEffect;
			images[13] = Resources.EnableFrameBlend;
			images[14] = Resources.EnableSeamlessLoop;
			images[15] = Resources.ScaleNear;
			images[16] = Resources.ScaleFar;
			images[17] = Resources.FrameCursor;
			// Slots 18 and 19 start as blank 70×13 and 98×13 bitmaps. They are painted below and
			// exposed as ColumnEnableImage and ColumnSwitchImage.
			images[18] = new Bitmap(70, 13);
			images[19] = new Bitmap(98, 13);
			images[20] = Resources.FixedKeyFrameLeft;
			images[21] = Resources.FixedKeyFrameRight;
			images[22] = Resources.FixedKeyFrameStart;
			images[23] = Resources.FixedKeyFrameEnd;
			images[24] = Resources.LinearKeyFrameLeft;
			images[25] = Resources.LinearKeyFrameRight;
			images[26] = Resources.LinearKeyFrameStart;
			images[27] = Resources.LinearKeyFrameEnd;
			images[28] = Resources.CatmullRomKeyFrameLeft;
			images[29] = Resources.CatmullRomKeyFrameRight;
			images[30] = Resources.CatmullRomKeyFrameStart;
			images[31] = Resources.CatmullRomKeyFrameEnd;
			images[32] = Resources.SelectedFixedKeyFrameLeft;
			images[33] = Resources.SelectedFixedKeyFrameRight;
			images[34] = Resources.SelectedLinearKeyFrameLeft;
			images[35] = Resources.SelectedLinearKeyFrameRight;
			images[36] = Resources.SelectedCatmullRomKeyFrameLeft;
			images[37] = Resources.SelectedCatmullRomKeyFrameRight;
			images[38] = Resources.Error;
			images[39] = Resources.Skip;
			images[40] = Resources.Complete;

			// The composites must be drawn after the array is filled, because
			// ResourcesHelper.EnableVideo and the other getters read slots assigned above. The
			// using block releases the Graphics but leaves the target bitmap in slot 18.
			using (Graphics g = Graphics.FromImage(ColumnEnableImage))
			{
				g.DrawImageUnscaled(ResourcesHelper.EnableVideo, 0, 0);
				// The video and audio icons sit at x 0 and 17, and the collapsed toggle sits at x
				// 38, shifted down 1 pixel.
				g.DrawImageUnscaled(ResourcesHelper.EnableAudio, 17, 0);
				g.DrawImageUnscaled(ResourcesHelper.ExtendClose, 38, 1);
				// A filled 11×11 square at (53,1) inside a 12×12 black outline at (52,0) forms a
				// dark box to the right of the icons, ending at x 64 within the 70-pixel width.
				g.FillRectangle(SystemBrushes.ControlDarkDark, 53, 1, 11, 11);
				g.DrawRectangle(Pens.Black, 52, 0, 12, 12);
			}
			using (Graphics g = Graphics.FromImage(ColumnSwitchImage))
			{
				// Six icons are placed in a row at a 17-pixel step: x = 0, 17, 34, 51, 68 and 85.
				// The last one starts 13 pixels before the 98-pixel edge.
				g.DrawImageUnscaled(ResourcesHelper.ShyOff, default(Point));
				g.DrawImageUnscaled(ResourcesHelper.QualityLow, new Point(17, 0));
				g.DrawImageUnscaled(ResourcesHelper.EnableEffect, new Point(34, 0));
				g.DrawImageUnscaled(ResourcesHelper.EnableFrameBlend, new Point(51, 0));
				g.DrawImageUnscaled(ResourcesHelper.EnableMotionBlur, new Point(68, 0));
				g.DrawImageUnscaled(ResourcesHelper.Enable3D, new Point(85, 0));
			}
			// Set last, so the flag turns true only after every slot was filled and both
			// composites were drawn without an exception.
			ResourcesHelper.initialized = true;
		}

		/// <summary>
		/// ResourcesHelperクラスの新しいインスタンスを作成します。
		/// </summary>
		public ResourcesHelper()
		{
		}
		#endregion

		#region Properties...

		/// <summary>
		/// 展開十字画像を取得します。
		/// </summary>
		public static Bitmap ExtendOpen
		{
			get
			{
				// Every getter only indexes the shared array, and its index must equal the slot
				// the static constructor assigned for that image.
				return images[0];
			}
		}

		/// <summary>
		/// 短縮十字画像を取得します。
		/// </summary>
		public static Bitmap ExtendClose
		{
			get
			{
				return images[1];
			}
		}

		/// <summary>
		/// 展開十字画像（選択）を取得します。
		/// </summary>
		public static Bitmap SelectedExtendOpen
		{
			get
			{
				return images[2];
			}
		}

		/// <summary>
		/// 短縮十字画像（選択）を取得します。
		/// </summary>
		public static Bitmap SelectedExtendClose
		{
			get
			{
				return images[3];
			}
		}

		/// <summary>
		/// 映像有効の画像を取得します。
		/// </summary>
		public static Bitmap EnableVideo
		{
			get
			{
				return images[4];
			}
		}

		/// <summary>
		/// 音声有効の画像を取得します。
		/// </summary>
		public static Bitmap EnableAudio
		{
			get
			{
				return images[5];
			}
		}

		/// <summary>
		/// シャイ：Offの画像を取得します。
		/// </summary>
		public static Bitmap ShyOff
		{
			get
			{
				return images[6];
			}
		}

		/// <summary>
		/// シャイ：Onの画像を取得します。
		/// </summary>
		public static Bitmap ShyOn
		{
			get
			{
				return images[7];
			}
		}

		/// <summary>
		/// 品質：高の画像を取得します。
		/// </summary>
		public static Bitmap QualityHigh
		{
			get
			{
				return images[8];
			}
		}

		/// <summary>
		/// 品質：低の画像を取得します。
		/// </summary>
		public static Bitmap QualityLow
		{
			get
			{
				return images[9];
			}
		}

		/// <summary>
		/// モーションブラーの画像を取得します。
		/// </summary>
		public static Bitmap EnableMotionBlur
		{
			get
			{
				return images[10];
			}
		}

		/// <summary>
		/// 3D空間に配置の画像を取得します。
		/// </summary>
		public static Bitmap Enable3D
		{
			get
			{
				return images[11];
			}
		}

		/// <summary>
		/// エフェクトの画像を取得します。
		/// </summary>
		public static Bitmap EnableEffect
		{
			get
			{
				return images[12];
			}
		}

		/// <summary>
		/// フレームブレンドの画像を取得します。
		/// </summary>
		public static Bitmap EnableFrameBlend
		{
			get
			{
				return images[13];
			}
		}

		/// <summary>
		/// シームレスループの画像を取得します。
		/// </summary>
		public static Bitmap EnableSeamlessLoop
		{
			get
			{
				return images[14];
			}
		}

		/// <summary>
		/// 近くの画像を取得します。
		/// </summary>
		public static Bitmap ScaleNear
		{
			get
			{
				return images[15];
			}
		}

		/// <summary>
		/// 遠くの画像を取得します。
		/// </summary>
		public static Bitmap ScaleFar
		{
			get
			{
				return images[16];
			}
		}

		/// <summary>
		/// フレームカーソルの画像を取得します。
		/// </summary>
		public static Bitmap FrameCursor
		{
			get
			{
				return images[17];
			}
		}

		/// <summary>
		/// 有効化列背景画像を取得します。
		/// </summary>
		public static Bitmap ColumnEnableImage
		{
			get
			{
				// Returns the composite painted in the static constructor, not an image read from
				// Resources.
				return images[18];
			}
		}

		/// <summary>
		/// オブジェクト列背景画像を取得します。
		/// </summary>
		public static Bitmap ColumnSwitchImage
		{
			get
			{
				// Also a composite built in the static constructor, from six icons in a row.
				return images[19];
			}
		}

		/// <summary>
		/// 左キーフレーム（Fixedタイプ）のの画像を取得します。
		/// </summary>
		public static Bitmap FixedKeyFrameLeft
		{
			get
			{
				return images[20];
			}
		}

		/// <summary>
		/// 右キーフレーム（Fixedタイプ）のの画像を取得します。
		/// </summary>
		public static Bitmap FixedKeyFrameRight
		{
			get
			{
				return images[21];
			}
		}

		/// <summary>
		/// フレーム0（Fixedタイプ）の画像を取得します。
		/// </summary>
		public static Bitmap FixedKeyFrameStart
		{
			get
			{
				return images[22];
			}
		}

		/// <summary>
		/// フレーム最大（Fixedタイプ）の画像を取得します。
		/// </summary>
		public static Bitmap FixedKeyFrameEnd
		{
			get
			{
				return images[23];
			}
		}

		/// <summary>
		/// 左キーフレーム（Linearタイプ）のの画像を取得します。
		/// </summary>
		public static Bitmap LinearKeyFrameLeft
		{
			get
			{
				return images[24];
			}
		}

		/// <summary>
		/// 右キーフレーム（Linearタイプ）のの画像を取得します。
		/// </summary>
		public static Bitmap LinearKeyFrameRight
		{
			get
			{
				return images[25];
			}
		}

		/// <summary>
		/// フレーム0（Linearタイプ）の画像を取得します。
		/// </summary>
		public static Bitmap LinearKeyFrameStart
		{
			get
			{
				return images[26];
			}
		}

		/// <summary>
		/// フレーム最大（Linearタイプ）の画像を取得します。
		/// </summary>
		public static Bitmap LinearKeyFrameEnd
		{
			get
			{
				return images[27];
			}
		}

		/// <summary>
		/// 左キーフレーム（Curveタイプ）のの画像を取得します。
		/// </summary>
		public static Bitmap CatmullRomKeyFrameLeft
		{
			get
			{
				return images[28];
			}
		}

		/// <summary>
		/// 右キーフレーム（Curveタイプ）のの画像を取得します。
		/// </summary>
		public static Bitmap CatmullRomKeyFrameRight
		{
			get
			{
				return images[29];
			}
		}

		/// <summary>
		/// フレーム0（Curveタイプ）の画像を取得します。
		/// </summary>
		public static Bitmap CatmullRomKeyFrameStart
		{
			get
			{
				return images[30];
			}
		}

		/// <summary>
		/// フレーム最大（Curveタイプ）の画像を取得します。
		/// </summary>
		public static Bitmap CatmullRomKeyFrameEnd
		{
			get
			{
				return images[31];
			}
		}

		/// <summary>
		/// 左キーフレーム（Fixedタイプ・選択）のの画像を取得します。
		/// </summary>
		public static Bitmap SelectedFixedKeyFrameLeft
		{
			get
			{
				return images[32];
			}
		}

		/// <summary>
		/// 右キーフレーム（Fixedタイプ・選択）のの画像を取得します。
		/// </summary>
		public static Bitmap SelectedFixedKeyFrameRight
		{
			get
			{
				return images[33];
			}
		}

		/// <summary>
		/// 左キーフレーム（Linearタイプ・選択）のの画像を取得します。
		/// </summary>
		public static Bitmap SelectedLinearKeyFrameLeft
		{
			get
			{
				return images[34];
			}
		}

		/// <summary>
		/// 右キーフレーム（Linearタイプ・選択）のの画像を取得します。
		/// </summary>
		public static Bitmap SelectedLinearKeyFrameRight
		{
			get
			{
				return images[35];
			}
		}

		/// <summary>
		/// 左キーフレーム（Curveタイプ・選択）のの画像を取得します。
		/// </summary>
		public static Bitmap SelectedCatmullRomKeyFrameLeft
		{
			get
			{
				return images[36];
			}
		}

		/// <summary>
		/// 右キーフレーム（Curveタイプ・選択）のの画像を取得します。
		/// </summary>
		public static Bitmap SelectedCatmullRomKeyFrameRight
		{
			get
			{
				return images[37];
			}
		}

		/// <summary>
		/// バックアップファイルの「ERROR」の画像を取得します。
		/// </summary>
		public static Bitmap Error
		{
			get
			{
				// Slots 38 to 40 are not drawn into either composite; only these last three
				// getters hand them out.
				return images[38];
			}
		}

		/// <summary>
		/// バックアップファイルの「SKIP」の画像を取得します。
		/// </summary>
		public static Bitmap Skip
		{
			get
			{
				return images[39];
			}
		}

		/// <summary>
		/// バックアップファイルの「COMPLETE」の画像を取得します。
		/// </summary>
		public static Bitmap Complete
		{
			get
			{
				return images[40];
			}
		}
		#endregion

		#region Process...

		/// <summary>
		/// 初期化されたかどうかを返します。
		/// </summary>
		/// <returns></returns>
		public static bool Initialize()
		{
			// Reading this static member first runs the static constructor, so once that
			// constructor has completed the result is true. If the constructor threw, this call
			// throws instead of returning false.
			return initialized;
		}

		/// <summary>
		/// このクラス使用したすべてのリソースを破棄します。
		/// </summary>
		public static void Dispose()
		{
			// The flag is never cleared here, so after this call the getters still return the same
			// Bitmap objects, now disposed.
			if (initialized)
			{
				// Every slot is disposed, including the two composites and the images read from
				// Resources, so no getter's result should be used after this call.
				for (int i = 0; i < images.Length; ++i)
					images[i].Dispose();
			}
		}

		/// <summary>
		/// このクラス使用したすべてのリソースを破棄します。
		/// </summary>
		void IDisposable.Dispose()
		{
			// Disposing any instance, for example at the end of a using block, releases the shared
			// static images for every user of the class, not state held by that instance.
			Dispose();
		}
		#endregion
	}
}
