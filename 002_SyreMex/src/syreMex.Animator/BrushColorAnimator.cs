/*
 * A text animator that sets characters' brush colour to a chosen colour. It reads the colour from
 * the first property named as the control's label. TextUtils.TrimText then yields each character
 * with a weight. A weight of 1 replaces the colour, 0 leaves it, and anything in between blends
 * the RGB channels linearly from the current colour toward the target.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using syreMex;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;


namespace syreMex.Animator
{
	/// <summary>
	/// 文字色アニメータです。
	/// </summary>
	internal class BrushColorAnimator:ITextAnimator, IDisposable
	{
		#region ITextAnimator メンバ

		/// <summary>
		/// プラグインの実行順を取得します。
		/// </summary>
		public int AnimatorPriority
		{
			// Ordering value that the host compares across text animators.
			get { return 5; }
		}

		/// <summary>
		/// プラグインの名前を取得します。
		/// </summary>
		public string PluginName
		{
			get { return "文字色"; }
		}

		/// <summary>
		/// プラグインを初期化します。
		/// </summary>
		/// <param name="host">プラグインが使用できる機能を提供するインターフェイス。</param>
		public void Initialize(IHost host)
		{
		}
		/// <summary>
		/// プラグインのプロパティ編集コントロールを取得します。
		/// </summary>
		public IPropertyEditControl[] GetControls()
		{
			return new IPropertyEditControl[]
			{
				new ColorEditControl("文字色")
			};
		}
		/// <summary>
		/// プラグインのデフォルトプロパティを取得します。
		/// </summary>
		public IEffectProperty[] GetDefaultProperty()
		{
			return new IEffectProperty[]
			{
				new ColorProperty("文字色",Color.Black)
			};
		}
		/// <summary>
		/// 文字列加工を行います。
		/// </summary>
		/// <param name="text">加工対象のテキスト。</param>
		/// <param name="property">適応するプロパティ。</param>
		/// <param name="random">処理をランダムに行うかどうか。</param>
		/// <param name="seed">処理のランダム参照値。</param>
		/// <param name="type">どれを処理するか。 type=0:文字 type=1:行 type=2:比例</param>
		/// <returns>加工の終了した文字列。</returns>
		public TextElement ProcessingText(TextElement text, IEffectProperty[] property, bool random, int seed, int type)
		{
			// Only the first property with the matching name is used; later duplicates are
			// ignored.
			Color bc=new Color();
			for (int i = 0; i < property.Length; i++)
			{
				if (property[i].PropertyName == "文字色")
				{
					bc=((ColorProperty)property[i]).TypeSafeValue;
					break;
				}
			}
			// Each pair is a character and its weight. The weight depends on the random flag, the
			// seed and the type (character, line or proportional).
			KeyValuePair<CharacterElement,float>[] p=TextUtils.TrimText(text,property,random,seed,type);
			for (int i=0;i<p.Length;i++)
			{
				if(p[i].Value==1f)
				{
					// Full weight copies the target colour, including its alpha.
					p[i].Key.BrushColor=bc;
				}
				else if(p[i].Value!=0f)
				{
					Color c=p[i].Key.BrushColor;
					float t=p[i].Value;
					// Differences are signed, so blending works toward darker and lighter targets
					// alike.
					int r=bc.R-c.R;
					int g=bc.G-c.G;
					int b=bc.B-c.B;

					// The channels are rounded half away from zero. For example, a current red of
					// 0, a target of 255 and a weight of 0.5 give 127.5, which rounds to 128. The
					// three-argument FromArgb produces a fully opaque colour.
					p[i].Key.BrushColor=Color.FromArgb(
						(int)Math.Round(c.R+r*t,0,MidpointRounding.AwayFromZero),
						(int)Math.Round(c.G+g*t,0,MidpointRounding.AwayFromZero),
						(int)Math.Round(c.B+b*t,0,MidpointRounding.AwayFromZero));
				}
			}
			// Characters are changed in place, so the same instance that was passed in is
			// returned.
			return text;
		}

		#endregion

		#region IDisposable メンバ

		public void Dispose()
		{
		}

		#endregion
	}
}
