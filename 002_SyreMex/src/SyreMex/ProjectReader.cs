/*
 * Loads another saved project as a nested source and renders its frames and audio on request. Load
 * reads the project file and refuses one whose code equals the caller's. It then rebuilds the
 * inputs and tracks from the built-in types plus any plugins found, and ties them to an
 * OnTheWayProject built on this object. Name, size, rate, length and path come from the loaded
 * settings, while SnippetElements, State, MultiThread and StateChanged pass through to the outer
 * host. Load must succeed before the other members are used, and Dispose releases the tracks and
 * inputs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using syreMex.Expression;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex
{
	/// <summary>
	/// 保存されたプロジェクトを読み込み、そのトラックを合成したフレームと音声を返します (ProjectInput が使います)。
	/// 読み込んだプロジェクトの設定をホストとして示し、そのトラックはこれを包んだ OnTheWayProject の下で動きます
	/// </summary>
	class ProjectReader : InternalIHost, IDisposable
	{
		/// <summary>
		/// These built-in input types come first in the list, and plugin types found on disk are
		/// appended after them.
		/// </summary>
		static readonly Type[] PresetInput = new Type[]{
			typeof(InOut.AudioWrapper),typeof(InOut.ColorImage),typeof(InOut.NullObject),typeof(InOut.CameraInput),
			typeof(InOut.VFWInput),typeof(InOut.WaveInput),typeof(InOut.ImageInput),typeof(InOut.ProjectInput)};
		/// <summary>
		/// The folder is resolved under the application's startup folder, not the current
		/// directory.
		/// </summary>
		readonly string pluginDir = Path.Combine(Application.StartupPath, "plugins");

		InternalIHost ho;
		ProjectSetting setting;
		TimelineTrackCollection timeline = new TimelineTrackCollection();
		IMediaInput[] inputs = new IMediaInput[0];

		/// <summary>
		/// 読み込む側のプロジェクトのホストで初期化します
		/// </summary>
		public ProjectReader(InternalIHost host)
		{
			ho = host;
		}

		/// <summary>
		/// プロジェクトファイルを読み込み、アイテムとトラックを作ります
		/// </summary>
		/// <param name="file">プロジェクトファイル</param>
		/// <param name="projectCode">読み込む側のプロジェクトコード。同じプロジェクトは読み込めません</param>
		public bool Load(string file, long projectCode)
		{
			ProjectData data = new ProjectData();
			// If the file cannot be read, the short-circuit stops before ProjectSetting is
			// touched. In both refusal cases, false is returned before any field is assigned.
			if (!data.Load(file) || data.ProjectSetting.ProjectCode == projectCode) return false;
			setting = data.ProjectSetting;
			// This replaces the saved folder with the folder the file is actually in now.
			setting.ProjectPath = Path.GetDirectoryName(file);
			// The project is created after setting is filled, because ProjectLength reads the
			// frame rate and time from it.
			OnTheWayProject project = new OnTheWayProject(ProjectLength, this);

			// Form1 と同じプラグインを使います (フォルダは Form1 が作ります)
			List<Type> inputTypes = new List<Type>(PresetInput);
			// DefaultTransform is always offered as an effect, even when no plugin folder exists.
			List<Type> effects = new List<Type>(new Type[] { typeof(Effect.DefaultTransform) });
			if (Directory.Exists(pluginDir))
			{
				inputTypes.AddRange(PluginSearch.Search(pluginDir, typeof(IMediaInput)));
				effects.AddRange(PluginSearch.Search(pluginDir, typeof(IEffect)));
			}

			// Inputs are created first because the tracks are loaded against this array.
			inputs = InputLoad.Load(data.Inputs, inputTypes.ToArray(), project, data.ProjectSetting.ProjectPath);
			timeline.IHost = project;
			timeline.SetRenderer(setting.Renderer);
			timeline.MaxLength = ProjectLength;
			timeline.LoadTimelines(data.Timelines, inputs, effects.ToArray(), project, data.ProjectSetting.ProjectPath);
			timeline.SetRendererSetting(setting.RendererSetting);
			return true;
		}

		/// <summary>
		/// プロジェクトの時間 (秒)
		/// </summary>
		public int Time
		{
			get { return setting.Time; }
		}

		/// <summary>
		/// 指定したフレームを合成します
		/// </summary>
		public Bitmap GetImage(int index)
		{
			return timeline.GetImage(index, false);
		}

		/// <summary>
		/// 音声のトラックがあるかどうか
		/// </summary>
		public bool CheckAudio()
		{
			return timeline.CheckAudioTrack();
		}

		/// <summary>
		/// プロジェクト全体の音声を返します
		/// </summary>
		public byte[] GetAudio()
		{
			using (MemoryStream audio = new MemoryStream())
			{
				// Every frame's audio is appended in frame order into one buffer, so memory use
				// grows with the length of the whole project.
				for (int i = 0; i < ProjectLength; i++)
				{
					byte[] frame = timeline.GetAudio(i, false);
					audio.Write(frame, 0, frame.Length);
				}
				return audio.ToArray();
			}
		}

		/// <summary>
		/// トラックとアイテムを解放します
		/// </summary>
		public void Dispose()
		{
			// Tracks are cleared and disposed before the inputs they use are disposed.
			timeline.ClearTimeline();
			timeline.Dispose();
			foreach (IMediaInput input in inputs) input.Dispose();
		}

		#region InternalIHost

		public string ProjectName
		{
			get { return setting.ProjectName; }
		}

		public long ProjectCode
		{
			get { return setting.ProjectCode; }
		}

		public SnippetElement[] SnippetElements
		{
			get { return ho.SnippetElements; }
		}

		public Size ProjectSize
		{
			get { return setting.ProjectSize; }
		}

		public double ProjectFrameRate
		{
			get { return setting.FrameRate; }
		}

		public int ProjectLength
		{
			// The frame count is rate times seconds, rounded half to even. For example, 29.97 fps
			// for 60 s gives 1798.2, so 1798 frames, and an exact 2.5 would round to 2.
			get { return (int)Math.Round(setting.FrameRate * setting.Time, 0, MidpointRounding.ToEven); }
		}

		public string ProjectPath
		{
			get { return setting.ProjectPath; }
		}

		public PresentState State
		{
			get { return ho.State; }
		}

		public bool MultiThread
		{
			get { return ho.MultiThread; }
		}

		public ITimeline[] GetTimeline()
		{
			return timeline.GetTimeline();
		}

		public event EventHandler StateChanged
		{
			// Handlers are attached to the outer host itself, so they fire on the outer host's
			// state changes.
			add { ho.StateChanged += value; }
			remove { ho.StateChanged -= value; }
		}

		public event EventHandler TimelineAddOrRemove
		{
			// Handlers are attached to the nested project's own track collection.
			add { timeline.TimelineAddOrRemove += value; }
			remove { timeline.TimelineAddOrRemove -= value; }
		}

		#endregion
	}
}
