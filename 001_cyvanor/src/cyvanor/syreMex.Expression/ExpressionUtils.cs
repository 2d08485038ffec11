/*
 * Helpers for expression code: lookups over property and item arrays, easing between two values
 * over a frame range, and noise-driven jitter ("Wiggle") around a base value. Every Ease overload
 * returns the start or end value outside the range and otherwise scales the difference by a power
 * curve of the elapsed fraction. Every scalar Wiggle overload builds a PerlinNoise from the seed
 * and adds Turbulence times the amplitude to the value. The multi-component overloads call the
 * scalar ones per component and derive a different seed for each later component through XorShift
 * or Random.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using syreMex._3DUtils;
using syreMex.Plugin.Interface;

namespace syreMex.Expression
{
    /// <summary>
    /// &lt;式&gt;プロパティ用拡張メソッド集のクラスです
    /// </summary>
    public static class ExpressionUtils
    {
        /// <summary>
        /// 指定された名前のプロパティを取得します
        /// </summary>
        /// <param name="property">プロパティの配列</param>
        /// <param name="name">プロパティ名</param>
        /// <returns>見つかった場合はプロパティを、見つからない場合はnullを返します</returns>
        public static IEffectProperty GetProperty(this IEffectProperty[] property, string name)
        {
            // Linear scan that returns the first ordinal, case-sensitive name match; a null name
            // throws, and an empty array gives null.
            for (int i = 0; i < property.Length; i++)
            {
                if (name.Equals(property[i].PropertyName))
                    return property[i];
            }
            return null;
        }

        /// <summary>
        /// 指定された名前のプロパティに値をセットします
        /// </summary>
        /// <param name="property">プロパティの配列</param>
        /// <param name="value">セットする値</param>
        /// <returns>成功した場合はTrue、失敗した場合はFalseを返します</returns>
        public static bool SetProperty(this IEffectProperty[] property, IEffectProperty value)
        {
            for (int i = 0; i < property.Length; i++)
            {
                // Both the name and the exact runtime type must match, so a value of a different
                // property class with the same name is rejected.
                if (value.PropertyName.Equals(property[i].PropertyName) && value.GetType().Equals(property[i].GetType()))
                {
                    // The caller's array element itself is replaced, so anyone holding the same
                    // array sees the new value; only the first match is replaced.
                    property[i] = value;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 指定された名前のエフェクト、またはトラックのインスタンスを取得します
        /// </summary>
        /// <param name="item">エフェクト・トラックの配列</param>
        /// <param name="name">エフェクト・トラック名</param>
        /// <returns>見つかったIExpressionItem[]を返します(見つからない場合は空の配列)</returns>
        public static IExpressionItem[] GetItems(this IExpressionItem[] item, string name)
        {
            // Every match is collected in array order, so duplicate names all come back; no match
            // gives an empty array, never null.
            List<IExpressionItem> items = new List<IExpressionItem>();
            for (int i = 0; i < item.Length; i++)
            {
                if (name.Equals(item[i].ItemName))
                    items.Add(item[i]);
            }
            return items.ToArray();
        }

        /// <summary>
        /// 指定したコードのエフェクト、またはトラックのインスタンスを取得します
        /// </summary>
        /// <param name="item">エフェクト・トラックの配列</param>
        /// <param name="code">エフェクトコード</param>
        /// <returns>見つかった場合はIExpressionItemを、見つからない場合はnullを返します</returns>
        public static IExpressionItem GetItem(this IExpressionItem[] item, int code)
        {
            for (int i = 0; i < item.Length; i++)
            {
                // The first item with the code wins; later items with the same code are never
                // reached.
                if (code == item[i].ItemCode)
                    return item[i];
            }
            return null;
        }

        /// <summary>
        /// ITimeline[]をIExpression[]に変換します
        /// </summary>
        /// <param name="tracks">ITimeline[]型のトラック配列</param>
        /// <returns>変換後のデータ</returns>
        public static IExpressionItem[] CastToExpressionItem(ITimeline[] tracks)
        {
            IExpressionItem[] exp = new IExpressionItem[tracks.Length];
            for (int i = 0; i < exp.Length; i++)
                exp[i] = (IExpressionItem)tracks[i];
            return exp;
        }

        /// <summary>
        /// int値をイージングします
        /// </summary>
        /// <param name="frame1">始点値のフレーム番号(0以上)</param>
        /// <param name="value1">始点値</param>
        /// <param name="frame2">終点値のフレーム番号(frame1以上)</param>
        /// <param name="value2">終点値</param>
        /// <param name="index">現在のフレーム番号(0以上)</param>
        /// <param name="ease">イージング強度(0-100)</param>
        /// <returns>イージング後の値</returns>
        public static int Ease(int frame1, int value1, int frame2, int value2, int index, double ease)
        {
            // The start value holds before frame1 and the end value holds from frame2 on; because
            // both checks run first, length below is never zero, even when frame1 equals frame2.
            if (index < frame1) return value1;
            if (index >= frame2) return value2;

            int length = frame2 - frame1;
            int length2 = index - frame1;
            // e is (elapsed/length) raised to ease: 1 is linear, above 1 starts slowly, between 0
            // and 1 starts fast, and 0 gives 1 so the end value applies from frame1. Example:
            // frames 0 to 10, values 0 to 100, index 5 and ease 2 give 0.5^2 = 0.25 and a result
            // of 25.
            double e = Math.Pow((double)length2 / length, ease);
            // Midpoints round to even, so 2.5 becomes 2 and 3.5 becomes 4.
            return (int)Math.Round(value1 + (value2 - value1) * e, 0, MidpointRounding.ToEven);
        }

        /// <summary>
        /// float値をイージングします
        /// </summary>
        /// <param name="frame1">始点値のフレーム番号(0以上)</param>
        /// <param name="value1">始点値</param>
        /// <param name="frame2">終点値のフレーム番号(frame1以上)</param>
        /// <param name="value2">終点値</param>
        /// <param name="index">現在のフレーム番号(0以上)</param>
        /// <param name="ease">イージング強度(0-100)</param>
        /// <returns>イージング後の値</returns>
        public static float Ease(int frame1, float value1, int frame2, float value2, int index, double ease)
        {
            if (index < frame1) return value1;
            if (index >= frame2) return value2;

            int length = frame2 - frame1;
            int length2 = index - frame1;
            double e = Math.Pow((double)length2 / length, ease);
            // Same curve as the int overload but without rounding; the double result is narrowed
            // to float only at the end.
            return (float)(value1 + (value2 - value1) * e);
        }

        /// <summary>
        /// double値をイージングします
        /// </summary>
        /// <param name="frame1">始点値のフレーム番号(0以上)</param>
        /// <param name="value1">始点値</param>
        /// <param name="frame2">終点値のフレーム番号(frame1以上)</param>
        /// <param name="value2">終点値</param>
        /// <param name="index">現在のフレーム番号(0以上)</param>
        /// <param name="ease">イージング強度(0-100)</param>
        /// <returns>イージング後の値</returns>
        public static double Ease(int frame1, double value1, int frame2, double value2, int index, double ease)
        {
            if (index < frame1) return value1;
            if (index >= frame2) return value2;

            int length = frame2 - frame1;
            int length2 = index - frame1;
            double e = Math.Pow((double)length2 / length, ease);
            // The double overload keeps full precision; the struct overloads below repeat this
            // formula per component.
            return value1 + (value2 - value1) * e;
        }

        /// <summary>
        /// Point値をイージングします
        /// </summary>
        /// <param name="frame1">始点値のフレーム番号(0以上)</param>
        /// <param name="value1">始点値</param>
        /// <param name="frame2">終点値のフレーム番号(frame1以上)</param>
        /// <param name="value2">終点値</param>
        /// <param name="index">現在のフレーム番号(0以上)</param>
        /// <param name="ease">イージング強度(0-100)</param>
        /// <returns>イージング後の値</returns>
        public static Point Ease(int frame1, Point value1, int frame2, Point value2, int index, double ease)
        {
            if (index < frame1) return value1;
            if (index >= frame2) return value2;

            int length = frame2 - frame1;
            int length2 = index - frame1;
            double e = Math.Pow((double)length2 / length, ease);
            // X and Y share the same e and are rounded independently, with midpoints going to
            // even.
            return new Point(
                (int)Math.Round(value1.X + (value2.X - value1.X) * e, 0, MidpointRounding.ToEven),
                (int)Math.Round(value1.Y + (value2.Y - value1.Y) * e, 0, MidpointRounding.ToEven)
            );
        }

        /// <summary>
        /// PointF値をイージングします
        /// </summary>
        /// <param name="frame1">始点値のフレーム番号(0以上)</param>
        /// <param name="value1">始点値</param>
        /// <param name="frame2">終点値のフレーム番号(frame1以上)</param>
        /// <param name="value2">終点値</param>
        /// <param name="index">現在のフレーム番号(0以上)</param>
        /// <param name="ease">イージング強度(0-100)</param>
        /// <returns>イージング後の値</returns>
        public static PointF Ease(int frame1, PointF value1, int frame2, PointF value2, int index, double ease)
        {
            if (index < frame1) return value1;
            if (index >= frame2) return value2;

            int length = frame2 - frame1;
            int length2 = index - frame1;
            double e = Math.Pow((double)length2 / length, ease);
            // The components stay fractional, and each is narrowed to float only in the final
            // conversion.
            return new PointF(
                (float)(value1.X + (value2.X - value1.X) * e),
                (float)(value1.Y + (value2.Y - value1.Y) * e)
            );
        }

        /// <summary>
        /// Size値をイージングします
        /// </summary>
        /// <param name="frame1">始点値のフレーム番号(0以上)</param>
        /// <param name="value1">始点値</param>
        /// <param name="frame2">終点値のフレーム番号(frame1以上)</param>
        /// <param name="value2">終点値</param>
        /// <param name="index">現在のフレーム番号(0以上)</param>
        /// <param name="ease">イージング強度(0-100)</param>
        /// <returns>イージング後の値</returns>
        public static Size Ease(int frame1, Size value1, int frame2, Size value2, int index, double ease)
        {
            if (index < frame1) return value1;
            if (index >= frame2) return value2;

            int length = frame2 - frame1;
            int length2 = index - frame1;
            double e = Math.Pow((double)length2 / length, ease);
            // Width and Height are interpolated and rounded separately, as in the Point overload.
            return new Size(
                (int)Math.Round(value1.Width + (value2.Width - value1.Width) * e, 0, MidpointRounding.ToEven),
                (int)Math.Round(value1.Height + (value2.Height - value1.Height) * e, 0, MidpointRounding.ToEven)
            );
        }

        /// <summary>
        /// SizeF値をイージングします
        /// </summary>
        /// <param name="frame1">始点値のフレーム番号(0以上)</param>
        /// <param name="value1">始点値</param>
        /// <param name="frame2">終点値のフレーム番号(frame1以上)</param>
        /// <param name="value2">終点値</param>
        /// <param name="index">現在のフレーム番号(0以上)</param>
        /// <param name="ease">イージング強度(0-100)</param>
        /// <returns>イージング後の値</returns>
        public static SizeF Ease(int frame1, SizeF value1, int frame2, SizeF value2, int index, double ease)
        {
            if (index < frame1) return value1;
            if (index >= frame2) return value2;

            int length = frame2 - frame1;
            int length2 = index - frame1;
            double e = Math.Pow((double)length2 / length, ease);
            return new SizeF(
                (float)(value1.Width + (value2.Width - value1.Width) * e),
                (float)(value1.Height + (value2.Height - value1.Height) * e)
            );
        }

        /// <summary>
        /// Color値をイージングします
        /// </summary>
        /// <param name="frame1">始点値のフレーム番号(0以上)</param>
        /// <param name="value1">始点値</param>
        /// <param name="frame2">終点値のフレーム番号(frame1以上)</param>
        /// <param name="value2">終点値</param>
        /// <param name="index">現在のフレーム番号(0以上)</param>
        /// <param name="ease">イージング強度(0-100)</param>
        /// <returns>イージング後の値</returns>
        public static Color Ease(int frame1, Color value1, int frame2, Color value2, int index, double ease)
        {
            if (index < frame1) return value1;
            if (index >= frame2) return value2;

            int length = frame2 - frame1;
            int length2 = index - frame1;
            double e = Math.Pow((double)length2 / length, ease);
            // All four channels, alpha included, follow the same e. For a positive ease, e lies in
            // [0, 1), so each channel stays between its two endpoint values and therefore inside 0
            // to 255 before the byte cast.
            return Color.FromArgb(
                (byte)Math.Round(value1.A + (value2.A - value1.A) * e, 0, MidpointRounding.ToEven),
                (byte)Math.Round(value1.R + (value2.R - value1.R) * e, 0, MidpointRounding.ToEven),
                (byte)Math.Round(value1.G + (value2.G - value1.G) * e, 0, MidpointRounding.ToEven),
                (byte)Math.Round(value1.B + (value2.B - value1.B) * e, 0, MidpointRounding.ToEven)
            );
        }

        /// <summary>
        /// 3Dベクトル値をイージングします
        /// </summary>
        /// <param name="frame1">始点値のフレーム番号(0以上)</param>
        /// <param name="value1">始点値</param>
        /// <param name="frame2">終点値のフレーム番号(frame1以上)</param>
        /// <param name="value2">終点値</param>
        /// <param name="index">現在のフレーム番号(0以上)</param>
        /// <param name="ease">イージング強度(0-100)</param>
        /// <returns>イージング後の値</returns>
        public static Vertex Ease(int frame1, Vertex value1, int frame2, Vertex value2, int index, double ease)
        {
            if (index < frame1) return value1;
            if (index >= frame2) return value2;

            int length = frame2 - frame1;
            int length2 = index - frame1;
            double e = Math.Pow((double)length2 / length, ease);
            // Vertex components are doubles and are not rounded.
            return new Vertex(
                value1.X + (value2.X - value1.X) * e,
                value1.Y + (value2.Y - value1.Y) * e,
                value1.Z + (value2.Z - value1.Z) * e
            );
        }

        /// <summary>
        /// int値をWiggleします
        /// </summary>
        /// <param name="seed">シード値</param>
        /// <param name="oct">オクターブ</param>
        /// <param name="value">基準値</param>
        /// <param name="amp">揺れ幅</param>
        /// <returns>Wiggle後の値</returns>
        public static int Wiggle(int seed, int oct, int value, int amp)
        {
            // oct is the number of noise octaves summed in Turbulence; values outside 0 to 100
            // throw, and 0 makes the noise term 0, so value comes back unchanged.
            if (oct < 0 || oct > 100) throw new ArgumentException("octの値が異常です");

            PerlinNoise p = new PerlinNoise(seed);
            // Without an x, the noise position comes from the seed: Random(seed).Next(360) + 1
            // lies in 1 to 360, and times 0.1 that gives 0.1 to 36.0, so repeated calls with the
            // same seed and oct give the same result.
            return (int)Math.Round(
                p.Turbulence((new Random(seed).Next(360) + 1) * 0.1f, oct) * amp, 0, MidpointRounding.ToEven
            ) + value;
        }

        /// <summary>
        /// int値をWiggleします
        /// </summary>
        /// <param name="seed">シード値</param>
        /// <param name="x">Perlin Noise用値</param>
        /// <param name="oct">オクターブ</param>
        /// <param name="value">基準値</param>
        /// <param name="amp">揺れ幅</param>
        /// <returns>Wiggle後の値</returns>
        public static int Wiggle(int seed, float x, int oct, int value, int amp)
        {
            if (oct < 0 || oct > 100) throw new ArgumentException("octの値が異常です");
            // x is accepted only from 0 to 360 and is mapped to (x + 1) * 0.1; e.g. x = 0 gives
            // 0.1 and x = 360 gives 36.1.
            if (x < 0 || x > 360) throw new ArgumentException("xの値が異常です");

            PerlinNoise p = new PerlinNoise(seed);
            return (int)Math.Round(p.Turbulence((x + 1) * 0.1f, oct) * amp, 0, MidpointRounding.ToEven) + value;
        }

        /// <summary>
        /// float値をWiggleします
        /// </summary>
        /// <param name="seed">シード値</param>
        /// <param name="oct">オクターブ</param>
        /// <param name="value">基準値</param>
        /// <param name="amp">揺れ幅</param>
        /// <returns>Wiggle後の値</returns>
        public static float Wiggle(int seed, int oct, float value, float amp)
        {
            if (oct < 0 || oct > 100) throw new ArgumentException("octの値が異常です");

            PerlinNoise p = new PerlinNoise(seed);
            // The noise position is derived from the seed as in the int overload, but the
            // fractional Turbulence value is kept.
            return p.Turbulence((new Random(seed).Next(360) + 1) * 0.1f, oct) * amp + value;
        }

        /// <summary>
        /// float値をWiggleします
        /// </summary>
        /// <param name="seed">シード値</param>
        /// <param name="x">Perlin Noise用値</param>
        /// <param name="oct">オクターブ</param>
        /// <param name="value">基準値</param>
        /// <param name="amp">揺れ幅</param>
        /// <returns>Wiggle後の値</returns>
        public static float Wiggle(int seed, float x, int oct, float value, float amp)
        {
            if (oct < 0 || oct > 100) throw new ArgumentException("octの値が異常です");
            if (x < 0 || x > 360) throw new ArgumentException("xの値が異常です");

            PerlinNoise p = new PerlinNoise(seed);
            return p.Turbulence((x + 1) * 0.1f, oct) * amp + value;
        }

        /// <summary>
        /// double値をWiggleします
        /// </summary>
        /// <param name="seed">シード値</param>
        /// <param name="oct">オクターブ</param>
        /// <param name="value">基準値</param>
        /// <param name="amp">揺れ幅</param>
        /// <returns>Wiggle後の値</returns>
        public static double Wiggle(int seed, int oct, double value, double amp)
        {
            if (oct < 0 || oct > 100) throw new ArgumentException("octの値が異常です");

            PerlinNoise p = new PerlinNoise(seed);
            // The noise is computed in float and only widened to double here, so the double
            // overloads are no more precise in the noise term.
            return p.Turbulence((new Random(seed).Next(360) + 1) * 0.1f, oct) * amp + value;
        }

        /// <summary>
        /// double値をWiggleします
        /// </summary>
        /// <param name="seed">シード値</param>
        /// <param name="x">Perlin Noise用値</param>
        /// <param name="oct">オクターブ</param>
        /// <param name="value">基準値</param>
        /// <param name="amp">揺れ幅</param>
        /// <returns>Wiggle後の値</returns>
        public static double Wiggle(int seed, float x, int oct, double value, double amp)
        {
            if (oct < 0 || oct > 100) throw new ArgumentException("octの値が異常です");
            if (x < 0 || x > 360) throw new ArgumentException("xの値が異常です");

            PerlinNoise p = new PerlinNoise(seed);
            return p.Turbulence((x + 1) * 0.1f, oct) * amp + value;
        }

        /// <summary>
        /// Point値をWiggleします
        /// </summary>
        /// <param name="seed">シード値</param>
        /// <param name="oct">オクターブ</param>
        /// <param name="value">基準値</param>
        /// <param name="amp">揺れ幅</param>
        /// <returns>Wiggle後の値</returns>
        public static Point Wiggle(int seed, int oct, Point value, Point amp)
        {
            // X uses the seed directly and Y uses the first XorShift output for that seed, so the
            // two axes get different but reproducible offsets; the other struct overloads repeat
            // this pattern.
            return new Point(
                Wiggle(seed, oct, value.X, amp.X),
                Wiggle((new XorShift(seed)).Next(), oct, value.Y, amp.Y)
            );
        }

        /// <summary>
        /// Point値をWiggleします
        /// </summary>
        /// <param name="seed">シード値</param>
        /// <param name="x">Perlin Noise用値</param>
        /// <param name="oct">オクターブ</param>
        /// <param name="value">基準値</param>
        /// <param name="amp">揺れ幅</param>
        /// <returns>Wiggle後の値</returns>
        public static Point Wiggle(int seed, float x, int oct, Point value, Point amp)
        {
            // Same per-axis seeding as the overload above, with the caller's x shared by both
            // axes, so only the seed differs between them.
            return new Point(
                Wiggle(seed, x, oct, value.X, amp.X),
                Wiggle((new XorShift(seed)).Next(), x, oct, value.Y, amp.Y)
            );
        }

        /// <summary>
        /// PointF値をWiggleします
        /// </summary>
        /// <param name="seed">シード値</param>
        /// <param name="oct">オクターブ</param>
        /// <param name="value">基準値</param>
        /// <param name="amp">揺れ幅</param>
        /// <returns>Wiggle後の値</returns>
        public static PointF Wiggle(int seed, int oct, PointF value, PointF amp)
        {
            // Each component goes through the float Wiggle, so both offsets keep fractions.
            return new PointF(
                Wiggle(seed, oct, value.X, amp.X),
                Wiggle((new XorShift(seed)).Next(), oct, value.Y, amp.Y)
            );
        }

        /// <summary>
        /// PointF値をWiggleします
        /// </summary>
        /// <param name="seed">シード値</param>
        /// <param name="x">Perlin Noise用値</param>
        /// <param name="oct">オクターブ</param>
        /// <param name="value">基準値</param>
        /// <param name="amp">揺れ幅</param>
        /// <returns>Wiggle後の値</returns>
        public static PointF Wiggle(int seed, float x, int oct, PointF value, PointF amp)
        {
            return new PointF(
                Wiggle(seed, x, oct, value.X, amp.X),
                Wiggle((new XorShift(seed)).Next(), x, oct, value.Y, amp.Y)
            );
        }

        /// <summary>
        /// Size値をWiggleします
        /// </summary>
        /// <param name="seed">シード値</param>
        /// <param name="oct">オクターブ</param>
        /// <param name="value">基準値</param>
        /// <param name="amp">揺れ幅</param>
        /// <returns>Wiggle後の値</returns>
        public static Size Wiggle(int seed, int oct, Size value, Size amp)
        {
            // Width and Height go through the int Wiggle and are rounded there, as for Point.
            return new Size(
                Wiggle(seed, oct, value.Width, amp.Width),
                Wiggle((new XorShift(seed)).Next(), oct, value.Height, amp.Height)
            );
        }

        /// <summary>
        /// Size値をWiggleします
        /// </summary>
        /// <param name="seed">シード値</param>
        /// <param name="x">Perlin Noise用値</param>
        /// <param name="oct">オクターブ</param>
        /// <param name="value">基準値</param>
        /// <param name="amp">揺れ幅</param>
        /// <returns>Wiggle後の値</returns>
        public static Size Wiggle(int seed, float x, int oct, Size value, Size amp)
        {
            return new Size(
                Wiggle(seed, x, oct, value.Width, amp.Width),
                Wiggle((new XorShift(seed)).Next(), x, oct, value.Height, amp.Height)
            );
        }

        /// <summary>
        /// SizeF値をWiggleします
        /// </summary>
        /// <param name="seed">シード値</param>
        /// <param name="oct">オクターブ</param>
        /// <param name="value">基準値</param>
        /// <param name="amp">揺れ幅</param>
        /// <returns>Wiggle後の値</returns>
        public static SizeF Wiggle(int seed, int oct, SizeF value, SizeF amp)
        {
            return new SizeF(
                Wiggle(seed, oct, value.Width, amp.Width),
                Wiggle((new XorShift(seed)).Next(), oct, value.Height, amp.Height)
            );
        }

        /// <summary>
        /// SizeF値をWiggleします
        /// </summary>
        /// <param name="seed">シード値</param>
        /// <param name="x">Perlin Noise用値</param>
        /// <param name="oct">オクターブ</param>
        /// <param name="value">基準値</param>
        /// <param name="amp">揺れ幅</param>
        /// <returns>Wiggle後の値</returns>
        public static SizeF Wiggle(int seed, float x, int oct, SizeF value, SizeF amp)
        {
            return new SizeF(
                Wiggle(seed, x, oct, value.Width, amp.Width),
                Wiggle((new XorShift(seed)).Next(), x, oct, value.Height, amp.Height)
            );
        }

        /// <summary>
        /// 3Dベクトル値をWiggleします
        /// </summary>
        /// <param name="seed">シード値</param>
        /// <param name="oct">オクターブ</param>
        /// <param name="value">基準値</param>
        /// <param name="amp">揺れ幅</param>
        /// <returns>Wiggle後の値</returns>
        public static Vertex Wiggle(int seed, int oct, Vertex value, Vertex amp)
        {
            // Z gets a third seed: the seed ANDed with a value from a Random seeded by the seed
            // with its sign bit cleared; because of the AND, this seed only has bits that are also
            // set in seed.
            return new Vertex(
                Wiggle(seed, oct, value.X, amp.X),
                Wiggle((new XorShift(seed)).Next(), oct, value.Y, amp.Y),
                Wiggle((seed & new Random(seed & int.MaxValue).Next()), oct, value.Z, amp.Z)
            );
        }

        /// <summary>
        /// 3Dベクトル値をWiggleします
        /// </summary>
        /// <param name="seed">シード値</param>
        /// <param name="x">Perlin Noise用値</param>
        /// <param name="oct">オクターブ</param>
        /// <param name="value">基準値</param>
        /// <param name="amp">揺れ幅</param>
        /// <returns>Wiggle後の値</returns>
        public static Vertex Wiggle(int seed, float x, int oct, Vertex value, Vertex amp)
        {
            // Same three-seed scheme as the overload above, with the caller's x used for every
            // component.
            return new Vertex(
                Wiggle(seed, x, oct, value.X, amp.X),
                Wiggle((new XorShift(seed)).Next(), x, oct, value.Y, amp.Y),
                Wiggle(
                    (seed & new Random(seed & int.MaxValue).Next()), x, oct, value.Z, amp.Z
                )
            );
        }
    }

    /// <summary>
    /// Perlin Noiseを生成するクラスです
    /// </summary>
    internal class PerlinNoise
    {
        /// <summary>
        /// p holds a seeded shuffle of indices that lookups mask to 0 to 255, and g holds one
        /// gradient per slot.
        /// </summary>
        private int[] p = new int[514];
        private float[] g = new float[514];

        /// <summary>
        /// Perlin Noiseのクラスを初期化します
        /// </summary>
        /// <param name="seed">シード値</param>
        public PerlinNoise(int seed)
        {
            Random r = new Random(seed);
            for (int i = 0; i < 256; i++)
            {
                p[i] = i;
                // r.Next(512) - 256 lies in -256 to 255, so each gradient is between -1 and
                // 255/256.
                g[i] = (r.Next(512) - 256) / 256f;
            }
            // The swaps are driven by the seeded Random, so the same seed reproduces the same
            // table.
            for (int i = 256; i > 0; i--)
            {
                int temp = p[i];
                int rp = r.Next(256);
                p[i] = p[rp];
                p[rp] = temp;
            }
            // The upper part mirrors the lower part up to index 513.
            for (int i = 0; i < 258; i++)
            {
                p[256 + i] = p[i];
                g[256 + i] = g[i];
            }
        }

        /// <summary>
        /// Perlin Noiseを生成します
        /// </summary>
        /// <param name="arg">引数</param>
        /// <returns>生成したPerlin Noise値</returns>
        private float GenerateNoise(float arg)
        {
            // Adding 4096 moves moderately negative inputs to positive values before the cast, so
            // iv is the lattice cell masked to 0 to 255 and p is the fractional offset inside that
            // cell.
            float v = arg + 4096;
            int iv = (int)v & 255;
            float p = v - (float)Math.Floor(v);

            float t1 = p * g[this.p[iv]];
            // This is 1D gradient noise: t1 is the left lattice point's gradient times the offset
            // p, (p - 1) times the right point's gradient is the right contribution, and the
            // weight 3p² − 2p³ blends the two. At p = 0 the result is 0, and at p = 0.5 the weight
            // is 0.5, so both contributions count equally.
            return t1 + p * p * (3 - 2 * p) * ((p - 1) * g[this.p[(iv + 1) & 255]] - t1);
        }

        /// <summary>
        /// Perlin Noiseを生成します
        /// </summary>
        /// <param name="x">Perlin Noiseの基準値</param>
        /// <param name="oct">オクターブ</param>
        /// <returns>Perlin Noise</returns>
        public float Turbulence(float x, int oct)
        {
            float p = x;
            float f = 1;
            float v = 0;
            // Each octave adds noise at double the frequency and half the weight: with oct = 3 the
            // result is n(x) + 0.5 n(2x) + 0.25 n(4x), and oct = 0 returns 0.
            for (int i = 0; i < oct; i++)
            {
                float n = GenerateNoise(p);
                v += f * n;
                f *= 0.5f;
                p *= 2;
            }
            return v;
        }
    }

    /// <summary>
    /// XorShiftの実装です
    /// </summary>
    internal class XorShift
    {
        /// <summary>
        /// These initial values are all overwritten by the constructor.
        /// </summary>
        private uint x = 1812433253u;
        private uint y = 3713160357u;
        private uint z = 3109174145u;
        private uint w = 64984499u;

        /// <summary>
        /// XorShiftの実装を初期化します
        /// </summary>
        /// <param name="seed">シード値</param>
        public XorShift(int seed)
        {
            uint non = unchecked((uint)seed);
            // Each state word is derived from the previous one by the same multiply and xor-shift,
            // plus an offset from 1 to 4; the unchecked cast keeps a negative seed's raw bits.
            x = non = 1812433253u * (non ^ (non >> 30)) + 1;
            y = non = 1812433253u * (non ^ (non >> 30)) + 2;
            z = non = 1812433253u * (non ^ (non >> 30)) + 3;
            w = 1812433253u * (non ^ (non >> 30)) + 4;
        }

        /// <summary>
        /// 次の乱数を取得します
        /// </summary>
        /// <returns>乱数</returns>
        public int Next()
        {
            uint t = 0;
            // One xorshift128 step: the oldest word x is mixed with a shift of 11, the words move
            // down one slot, and the new w combines w >> 19 with t >> 8.
            t = x ^ (x << 11);
            x = y;
            y = z;
            z = w;
            // The new state word is reinterpreted as a signed int, so results can be negative; the
            // Wiggle overloads pass it straight on as a seed.
            return unchecked((int)(w = (w ^ (w >> 19)) ^ (t ^ (t >> 8))));
        }
    }
}
