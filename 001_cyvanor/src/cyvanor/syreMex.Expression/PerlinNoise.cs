/*
 * Generates seeded one-dimensional gradient noise: the constructor builds a shuffled permutation
 * table and random gradients, and Turbulence sums GenerateNoise octaves at doubling frequency and
 * halving amplitude.
 */
using System;

namespace syreMex.Expression
{
    /// <summary>
    /// Perlin noise generator.
    /// </summary>
    internal class PerlinNoise
    {
        int[] p = new int[256 + 258];
        float[] g = new float[256 + 258];

        public PerlinNoise(int seed)
        {
            Random random = new Random(seed);

            int i;
            for (i = 0; i < 256; i++)
            {
                p[i] = i;
                // Next(512) gives 0 to 511, so each gradient lies from -1 to 255/256.
                g[i] = (random.Next(512) - 256) / 256.0f;
            }

            for (i = 256; i > 0; i -= 1)
            {
                int tmp = p[i];
                int rnd = random.Next(256);
                p[i] = p[rnd];
                p[rnd] = tmp;
            }

            for (i = 0; i < 256 + 2; i++)
            {
                p[256 + i] = p[i];
                g[256 + i] = g[i];
            }
        }

        private float GenerateNoise(float arg)
        {
            float value;
            // Adding 4096 keeps t positive above -4096, so cast and mask give a cell 0..255.
            float t = arg + 4096.0f;
            int bx0 = ((int)t) & (256 - 1);
            float rx0 = t - (float)Math.Floor(t);
            float sx = rx0 * rx0 * (3 - 2 * rx0);
            // Blends both cell-end gradient ramps by smoothstep sx; arg 0.5 yields 0.25 times
            // g[p[0]] minus g[p[1]].
            value = rx0 * g[p[bx0]];
            value += sx * ((rx0 - 1) * g[p[(bx0 + 1) & 255]] - value);
            return value;
        }

        /// <summary>
        /// Get noise.
        /// </summary>
        /// <param name="x">Function argument.</param>
        /// <param name="oct">Octave.</param>
        /// <returns>Noise value.</returns>
        public float Turbulence(float x, int oct)
        {
            float arg = x;
            float fscale = 1.0f;
            float sum = 0;
            int i;

            // Oct of zero or less skips the loop and returns 0.
            for (i = 0; i < oct; i++)
            {
                float val = GenerateNoise(arg);
                sum += fscale * val;
                fscale *= 0.5f;
                arg *= 2;
            }

            return sum;
        }
    }
}
