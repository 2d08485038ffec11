/*
 * Presents a composition as a media input so that another timeline can use it. It is built either
 * around a live CompositionHost or from a "name:code:hostcode" string. In the string case it holds
 * only the name and the codes, and every media query returns empty results. Initialize must supply
 * the host before GetLength, GetFrame or GetFrameAudio run, because they convert between the
 * composition's frame rate and that host's rate.
 */
using System;
using System.Drawing;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex.InOut
{
    class CompositionInput:IMediaInput
    {
        /// <summary>
        /// This is null when the input was created from a string.
        /// </summary>
        CompositionHost cho;
        BaseHost ho;
        long code;
        long hcode;
        string n = "";

        public CompositionHost Composition
        {
            get { return cho; }
        }
        public long Code
        {
            get { return code; }
        }
        public long HostCode
        {
            get { return hcode; }
        }

        public CompositionInput(CompositionHost host)
        {
            cho = host;
            code = host.CompositionSetting.CompositionCode;
            hcode = host.ProjectCode;
        }
        public CompositionInput(string name)
        {
            // "Title:12:34" gives the name "Title", code 12 and host code 34. Fewer than three
            // parts throw IndexOutOfRangeException, and non-numeric codes throw FormatException.
            string[] arr = name.Split(new char[] { ':' });
            n = arr[0];
            code = long.Parse(arr[1]);
            hcode = long.Parse(arr[2]);
        }

        #region IInput メンバ

        public string PluginName
        {
            get { return "CompositionInput"; }
        }

        public string FileName
        {
            get
            {
                if (cho != null)
                {
                    return cho.CompositionSetting.CompositionName;
                }
                return n;
            }
        }

        public string CorrespondingType
        {
            get { return ""; }
        }

        public void Initialize(syreMex.Plugin.Interface.IHost host)
        {
            ho = (BaseHost)host;
        }
        public bool LoadFile(string file)
        {
            return true;
        }

        public MediaInfo GetMediaInfo()
        {
            if (cho != null)
            {
                return new syreMex.Plugin.Utils.MediaInfo(cho.ProjectLength, cho.ProjectSize, MediaType.AVMix | MediaType.Image, cho.ProjectFrameRate);
            }
            return new syreMex.Plugin.Utils.MediaInfo(0, new System.Drawing.Size(0, 0), MediaType.AVMix | MediaType.Image, 0);

        }

        public int GetLength()
        {
            if (cho != null)
            {
                // The length is scaled by duration: 300 frames at 30 fps is 10 s, which is 600
                // frames for a 60 fps host.
                return (int)Math.Round((cho.ProjectLength / cho.ProjectFrameRate) * ho.ProjectFrameRate, 0, MidpointRounding.ToEven);
            }
            return 0;
        }

        public Bitmap GetFrame(int index)
        {
            if (cho != null)
            {
                // The host frame index is mapped onto the composition's own frame rate.
                int i = PluginUtils.FrameIndex(cho.ProjectFrameRate, ho.ProjectFrameRate, index);
                var now = ho.SelectedComposition;
                // The host's selection is switched to this composition while it renders, then
                // restored to the previous one.
                ho.SelectedComposition = cho;
                var im = cho.Timeline.GetImage(i, false,true);
                ho.SelectedComposition = now;
                return im;
            }
            return syreMex.Plugin.Utils.PluginUtils.NullImage(1, 1);
        }

        public byte[] GetAudio()
        {
            return null;
        }

        public byte[] GetFrameAudio(int index)
        {
            if (cho != null)
            {
                return cho.Timeline.GetAudio(PluginUtils.FrameIndex(cho.ProjectFrameRate, ho.ProjectFrameRate, index), false);
            }
            // Without a composition, a zero-filled buffer one host frame long is returned. For
            // example, 44100 samples per second, 4-byte blocks and 30 fps give 1470 samples, which
            // is 5880 bytes.
            WAVEFORMATEX f = ReferenceData.WaveFormat;
            double freq = (f.nAvgBytesPerSec / f.nBlockAlign) / ho.ProjectFrameRate;
            return new byte[(int)Math.Round(freq * (index + 1) - freq * index, MidpointRounding.AwayFromZero) * f.nBlockAlign];
        }

        #endregion

        #region IDisposable メンバ

        public void Dispose()
        {

        }

        #endregion
    }
}
