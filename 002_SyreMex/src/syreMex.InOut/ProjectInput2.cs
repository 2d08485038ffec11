/*
 * Opens a project file and exposes each of its compositions as a separate input. Initialize stores
 * the host, and LoadFile builds a ProjectReader from the host's project name and threading setting
 * and loads the file. Only after that can GetInputs wrap each composition in a
 * CompositionChildInput initialized with the same host. As a medium of its own, this input reports
 * fixed values (1800 frames at 512×384 and 30 fps), blank frames and zero-filled audio.
 */
using System;
using System.Drawing;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex.InOut
{
    class ProjectInput2:IMediaInput2
    {
        InternalIHost ho;
        ProjectReader reader;
        string path = "";
        public IMediaInput[] GetInputs()
        {
            // reader is null until LoadFile runs, so calling this method first throws
            // NullReferenceException.
            var inputs = new IMediaInput[reader.Compositions.Count];
            for (int i = 0; i < inputs.Length; i++)
            {
                inputs[i] = new CompositionChildInput(reader.Compositions[i],this);
                inputs[i].Initialize(ho);
            }
            return inputs;
        }

        #region IInput メンバ

        public string PluginName
        {
            get { return "ProjectInput2"; }
        }

        public string FileName
        {
            get { return path; }
        }

        public string CorrespondingType
        {
            get { return "プロジェクトファイル(*.nvp)|*.nvp"; }
        }

        public void Initialize(syreMex.Plugin.Interface.IHost host)
        {
            ho = (InternalIHost)host;
        }
        public bool LoadFile(string file)
        {
            reader = new ProjectReader(ho.ProjectName,ho.MultiThread);
            path = file;
            // The host's project code is passed to the reader along with the path, and the result
            // is whatever Load reports.
            return reader.Load(file,ho.ProjectCode);
        }

        public MediaInfo GetMediaInfo()
        {
            return new MediaInfo(1800,new Size(512,384),MediaType.AVMix | MediaType.Image,30);
            
        }

        public int GetLength()
        {
            return 1800;
        }

        public System.Drawing.Bitmap GetFrame(int index)
        {
            return PluginUtils.NullImage(512,384);
        }

        public byte[] GetAudio()
        {
            throw new NotImplementedException();
        }

        public byte[] GetFrameAudio(int index)
        {
            WAVEFORMATEX f = ReferenceData.WaveFormat;
            double freq = (f.nAvgBytesPerSec / f.nBlockAlign) / ho.ProjectFrameRate;
            // This is the byte count of one zero-filled frame at the host frame rate, computed the
            // same way as in CompositionInput.
            return new byte[(int)Math.Round(freq * (index + 1) - freq * index, MidpointRounding.AwayFromZero) * f.nBlockAlign];
        }

        #endregion

        #region IDisposable メンバ

        public void Dispose()
        {
            // The reader exists only after LoadFile has run, hence the null check.
            if (reader != null) { reader.Dispose(); }
        }

        #endregion
    }
}
