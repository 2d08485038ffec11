/*
 * A text animator that sets the alpha of each character's brush and pen colours from an opacity
 * percentage. It reads the value from the first property named as its control. TextUtils.TrimText
 * supplies a weight per character. A weight of 1 sets alpha straight from the percentage, 0 leaves
 * the character alone, and other weights blend from the current opacity toward the target in
 * percent space before converting back to 0–255.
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
	/// 不透明度アニメータです。
	/// </summary>
	internal class TransparentAnimator:ITextAnimator, IDisposable
	{
		#region ITextAnimator メンバ

		/// <summary>
		/// プラグインの実行順を取得します。
		/// </summary>
		public int AnimatorPriority
		{
			// Ordering value that the host compares across text animators.
			get { return 7; }
		}

		/// <summary>
		/// プラグインの名前を取得します。
		/// </summary>
		public string PluginName
		{
			get { return "不透明度"; }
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
				new SingleEditControl("不透明度")
			};
		}
		/// <summary>
		/// プラグインのデフォルトプロパティを取得します。
		/// </summary>
		public IEffectProperty[] GetDefaultProperty()
		{
			return new IEffectProperty[]
			{
				new SingleProperty("不透明度",100f,100f,0f)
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
			// Stays 0 if no property with the name is present, which makes full-weight characters
			// fully transparent.
			float op=0f;
			for (int i = 0; i < property.Length; i++)
			{
				if (property[i].PropertyName == "不透明度")
				{
					op=((SingleProperty)property[i]).TypeSafeValue;
					break;
				}
			}
			KeyValuePair<CharacterElement,float>[] p=TextUtils.TrimText(text,property,random,seed,type);
			for(int i=0;i<p.Length;i++)
			{
				if(p[i].Value==1f)
				{
					// Percent is scaled by 2.55 and rounded half to even. For example, 50 % gives
					// 127.5, which rounds to 128, and 100 % gives 255. The RGB of each colour is
					// kept and only alpha changes.
					p[i].Key.BrushColor=Color.FromArgb(
						(int)Math.Round(2.55d*op,0,MidpointRounding.ToEven),
						p[i].Key.BrushColor);
					p[i].Key.PenColor=Color.FromArgb(
						(int)Math.Round(2.55d*op,0,MidpointRounding.ToEven),
						p[i].Key.PenColor);
				}
				else if(p[i].Value!=0f)
				{
					// c is the current alpha as a percent and r is the distance to the target. For
					// example, alpha 255 (c = 100) with target 0 and weight 0.5 gives 50 %, then
					// 127.5, which rounds to 128.
					float c,r;
					Color bc=p[i].Key.BrushColor;
					c=bc.A/2.55f;
					r=op-c;
					p[i].Key.BrushColor=Color.FromArgb(
						(int)Math.Round(2.55d*(c+r*p[i].Value),0,MidpointRounding.ToEven),
						p[i].Key.BrushColor);
					// The pen is blended from its own current alpha, independently of the brush.
					c=p[i].Key.PenColor.A/2.55f;
					r=op-c;
					p[i].Key.PenColor=Color.FromArgb(
						(int)Math.Round(2.55d*(c+r*p[i].Value),0,MidpointRounding.ToEven),
						p[i].Key.PenColor);
				}
			}
			// Characters are changed in place; the input instance is returned.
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
