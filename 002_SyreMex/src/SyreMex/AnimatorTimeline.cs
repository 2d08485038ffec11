/*
 * Wraps one text animator with its property edit controls and its expression editor. The
 * animator's own controls come first, followed by six range controls, and that list order is also
 * the order of the per-frame property array. For each frame, PreLoadProperty must run first to
 * snapshot every control's value. Expression then lets the expression rewrite the snapshot, and
 * ProcessingText passes it to the animator. SaveAnimator and LoadAnimator map keyframes to
 * controls by property name, not by position.
 */
using System.Collections.Generic;
using System.Drawing;
using syreMex.Data;
using syreMex.Expression;
using syreMex.Plugin;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;

namespace syreMex
{
	/// <summary>
	/// テキストマテリアルに追加したひとつのアニメータです。
	/// アニメータのプロパティと適用する範囲のプロパティを編集するコントロール、エクスプレッションを持ちます
	/// </summary>
	internal class AnimatorTimeline : IExpressionAnimator
	{
		private ITextAnimator animator;
		private IExpressionTextMaterial material;
		private ExtendableEditControl edit;
		private ExpressionEditControl expression;
		/// <summary>
		/// Same order as expProp. Index i of one matches index i of the other after
		/// PreLoadProperty.
		/// </summary>
		private List<IPropertyEditControl> controls = new List<IPropertyEditControl>();
		/// <summary>
		/// Empty until the first PreLoadProperty, so ProcessingText must not run before it.
		/// </summary>
		private IEffectProperty[] expProp = new IEffectProperty[0];
		private int code, turn;
		private bool selected = false;

		/// <summary>
		/// アニメータを指定して初期化します
		/// </summary>
		/// <param name="animator">初期化済みのアニメータ</param>
		/// <param name="code">アニメータのコード</param>
		/// <param name="host">エクスプレッションのホスト</param>
		/// <param name="material">アニメータを持つテキストマテリアル</param>
		public AnimatorTimeline(ITextAnimator animator, int code, IExpressionHost host, IExpressionTextMaterial material)
		{
			this.animator = animator;
			this.code = code;
			this.material = material;
			edit = new ExtendableEditControl();
			edit.PropertyName = animator.PluginName;
			IPropertyEditControl[] c = animator.GetControls();
			IEffectProperty[] p = animator.GetDefaultProperty();
			// Controls and defaults are paired by index, so GetDefaultProperty must return at
			// least as many entries as GetControls.
			for (int i = 0; i < c.Length; i++)
			{
				c[i].SetDefaultProperty(p[i]);
				AddControl(c[i]);
			}
			// These names are the keys that ProcessingText looks up and that save data is matched
			// against.
			AddControl(new SingleEditControl("開始"), new SingleProperty("開始", 0f, 100f, 0f));
			AddControl(new SingleEditControl("終了"), new SingleProperty("終了", 100f, 100f, 0f));
			AddControl(new SingleEditControl("オフセット"), new SingleProperty("オフセット", 0f, 100f, -100f));
			// The selected index, starting at 0, is what ProcessingText passes to the animator as
			// the unit type.
			AddControl(new SelectableEditControl("単位"), new SelectableProperty("単位", new string[] { "文字", "行", "比例" }, 0));
			AddControl(new BooleanEditControl("ランダム"), new BooleanProperty("ランダム", false));
			AddControl(new SingleEditControl("シード"), new SingleProperty("シード", 0f, int.MaxValue, 0f));
			expression = new ExpressionEditControl(host);
		}

		/// <summary>
		/// アニメータを取得します
		/// </summary>
		public ITextAnimator Animator
		{
			get { return animator; }
		}

		/// <summary>
		/// プロパティを編集するコントロールを取得します
		/// </summary>
		public ExtendableEditControl EditControl
		{
			get { return edit; }
		}

		/// <summary>
		/// エクスプレッションを編集するコントロールを取得します
		/// </summary>
		public ExpressionEditControl ExpressionControl
		{
			get { return expression; }
		}

		/// <summary>
		/// 選択されているかどうかを取得又は設定します
		/// </summary>
		public bool Selected
		{
			get { return selected; }
			set
			{
				selected = value;
				edit.BackColor = value ? SystemColors.ControlLight : SystemColors.Control;
			}
		}

		#region IExpressionAnimator メンバ

		public string ItemName
		{
			get { return animator.PluginName; }
		}

		public int ItemCode
		{
			get { return code; }
		}

		/// <summary>
		/// テキストマテリアルの中での順番を取得又は設定します
		/// </summary>
		public int Turn
		{
			get { return turn; }
			set { turn = value; }
		}

		public IEffectProperty[] Properties
		{
			get { return expProp; }
		}

		public IExpressionTextMaterial Material
		{
			get { return material; }
		}

		#endregion

		/// <summary>
		/// 指定したフレームのプロパティを読み込みます
		/// </summary>
		/// <param name="index">フレーム番号</param>
		public void PreLoadProperty(int index)
		{
			// Builds a new array on each call, so the previous frame's snapshot is replaced, not
			// overwritten.
			expProp = new IEffectProperty[controls.Count];
			for (int i = 0; i < expProp.Length; i++)
			{
				expProp[i] = controls[i].GetProperty(index);
			}
		}

		/// <summary>
		/// エクスプレッションを実行してプロパティを書き換えます
		/// </summary>
		/// <param name="track">タイムラインのトラック</param>
		/// <param name="index">フレーム番号</param>
		public void Expression(ITimeline[] track, int index)
		{
			try
			{
				// An ExpressionException is tagged with this animator's name and code and rethrown
				// with its stack intact. Other exceptions pass through untouched.
				expression.Expression(track, this, index);
			}
			catch (ExpressionException e)
			{
				e.ItemName = ItemName;
				e.ItemCode = code;
				throw;
			}
		}

		/// <summary>
		/// 読み込んだプロパティでテキストを加工します
		/// </summary>
		/// <param name="text">テキスト</param>
		/// <returns>加工したテキスト</returns>
		public TextElement ProcessingText(TextElement text)
		{
			// Looks up values by the names added in the constructor. The casts assume those
			// entries keep the property types created there.
			bool random = ((BooleanProperty)ExpressionUtils.GetProperty(expProp, "ランダム")).TypeSafeValue;
			// The seed is stored as a float and truncated to an int, so 12.7 becomes 12.
			int seed = (int)((SingleProperty)ExpressionUtils.GetProperty(expProp, "シード")).TypeSafeValue;
			int type = ((SelectableProperty)ExpressionUtils.GetProperty(expProp, "単位")).TypeSafeValue;
			return animator.ProcessingText(text, expProp, random, seed, type);
		}

		/// <summary>
		/// 保存するデータを取得します
		/// </summary>
		public TextAnimatorData SaveAnimator()
		{
			Dictionary<string, KeyFrame[]> property = new Dictionary<string, KeyFrame[]>();
			for (int i = 0; i < controls.Count; i++)
			{
				// Dictionary.Add throws on a repeated key, so every control must have a distinct
				// property name.
				property.Add(controls[i].PropertyName, controls[i].GetKeyFrames());
			}
			// The animator's full type name is saved, presumably so the loader can identify which
			// animator to recreate.
			return new TextAnimatorData(animator.GetType().FullName, code, property, expression.SaveExpression());
		}

		/// <summary>
		/// 読み込んだデータのキーフレームとエクスプレッションを設定します
		/// </summary>
		/// <param name="data">データ</param>
		public void LoadAnimator(TextAnimatorData data)
		{
			for (int i = 0; i < controls.Count; i++)
			{
				KeyFrame[] frames;
				// A control whose name is missing from the data keeps its current keyframes. Saved
				// names with no matching control are ignored.
				if (data.Property.TryGetValue(controls[i].PropertyName, out frames))
					controls[i].SetKeyFrames(frames);
			}
			expression.LoadExpression(data.Expression);
		}

		/// <summary>
		/// Sets the default before registering, so the control already has its property when it is
		/// added to the edit panel.
		/// </summary>
		private void AddControl(IPropertyEditControl control, IEffectProperty property)
		{
			control.SetDefaultProperty(property);
			AddControl(control);
		}

		private void AddControl(IPropertyEditControl control)
		{
			controls.Add(control);
			edit.AddControl(control);
		}
	}
}
