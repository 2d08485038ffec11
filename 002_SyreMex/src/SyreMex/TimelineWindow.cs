/*
 * Tool window that hosts a TimelineTrackCollection filling its client area and exposes it to the
 * rest of the program. Every event is forwarded through add and remove accessors, so handlers
 * attach directly to the collection, and every method and property calls the collection member of
 * the same name. The window also keeps the collection's Ctrl state current from key events and
 * from a process-wide message filter. When the user closes it, it hides instead.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using syreMex.History;
using syreMex.Plugin.Interface;

namespace syreMex
{
	/// <summary>
	/// トラックの並び(TimelineTrackCollection)を持つウインドウです。Form1 からの呼び出しをそのまま渡します
	/// </summary>
	class TimelineWindow : Form, IMessageFilter
	{
		TimelineTrackCollection collection;
		readonly Size referenceSize = new Size(755, 212);

		/// <summary>
		/// ウインドウを初期化します
		/// </summary>
		public TimelineWindow()
		{
			collection = new TimelineTrackCollection();
			collection.Dock = DockStyle.Fill;
			// Ctrl を押している間はトラックを複数選択できます(TimelineTrackCollection.DownCtrl)
			collection.KeyDown += delegate(object sender, KeyEventArgs e) { collection.DownCtrl = e.Control; };
			collection.KeyUp += delegate(object sender, KeyEventArgs e) { collection.DownCtrl = e.Control; };
			// Ctrl のショートカットで開いたダイアログで Ctrl を離すと KeyUp が来ない(Mono ではこのウインドウの Deactivate も来ない)ので、
			// クリックのたびに今の Ctrl で置き直します(PreFilterMessage)
			Application.AddMessageFilter(this);
			// The filter is registered with Application for the whole process, so it must be
			// removed on dispose or the disposed window would keep receiving messages.
			Disposed += delegate { Application.RemoveMessageFilter(this); };
			Controls.Add(collection);
			Text = "タイムライン";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			// The manual start position lets the caller place the window, and ReferenceSize
			// returns this same initial size.
			Size = referenceSize;
		}

		public event EventHandler<FrameChangeEventArgs> ChangeFrame
		{
			// Subscribing here subscribes on the collection itself; this window stores no
			// handlers.
			add { collection.ChangeFrame += value; }
			remove { collection.ChangeFrame -= value; }
		}

		public event EventHandler<HistoryEventArgs> HistoryRequest
		{
			add { collection.HistoryRequest += value; }
			remove { collection.HistoryRequest -= value; }
		}

		public event EventHandler<CheckRamEventArgs> CheckRamRequest
		{
			add { collection.CheckRamRequest += value; }
			remove { collection.CheckRamRequest -= value; }
		}

		public event EventHandler TimelineAddOrRemove
		{
			add { collection.TimelineAddOrRemove += value; }
			remove { collection.TimelineAddOrRemove -= value; }
		}

		public event EventHandler<MediaChangeEventArgs> MediaChange
		{
			add { collection.MediaChange += value; }
			remove { collection.MediaChange -= value; }
		}

		/// <summary>
		/// ウインドウの初期サイズです
		/// </summary>
		public Size ReferenceSize
		{
			get { return referenceSize; }
		}

		public IHost IHost
		{
			get { return collection.IHost; }
			set { collection.IHost = value; }
		}

		public int MaxLength
		{
			get { return collection.MaxLength; }
			set { collection.MaxLength = value; }
		}

		public bool Selected
		{
			get { return collection.Selected; }
		}

		/// <summary>
		/// The collection does all the work; these wrappers add no checks of their own.
		/// </summary>
		public ITimeline[] GetTimeline() { return collection.GetTimeline(); }
		public IHistory[] ChangeProject(bool unredo) { return collection.ChangeProject(unredo); }
		public void RenderSizeChange() { collection.RenderSizeChange(); }
		public void SetRenderer(SelectedRenderer type) { collection.SetRenderer(type); }
		public void RendererSetting() { collection.RendererSetting(); }
		public object GetRendererSetting() { return collection.GetRendererSetting(); }
		public void SetRendererSetting(object setting) { collection.SetRendererSetting(setting); }
		public TimeLineData[] SaveTimelines() { return collection.SaveTimelines(); }
		public void LoadTimelines(TimeLineData[] timelines, IMediaInput[] inputs, Type[] effectPlugins, IHost host, string basePath) { collection.LoadTimelines(timelines, inputs, effectPlugins, host, basePath); }
		public bool CheckAudioTrack() { return collection.CheckAudioTrack(); }
		public Bitmap GetImage(int index, bool changePos) { return collection.GetImage(index, changePos); }
		public byte[] GetAudio(int index, bool changePos) { return collection.GetAudio(index, changePos); }
		public void ChangeFrameNoImage(int index) { collection.ChangeFrameNoImage(index); }
		public void ClearTimeline() { collection.ClearTimeline(); }
		public void AddItem(IMediaInput input) { collection.AddItem(input); }
		public void RemoveAllItem(IMediaInput input) { collection.RemoveAllItem(input); }
		public void AddEffect(Type effect, bool addItem = false) { collection.AddEffect(effect, addItem); }
		public CopyData Cut() { return collection.Cut(); }
		public CopyData Copy() { return collection.Copy(); }
		public void Paste(CopyData data, Type[] effectPlugins, IMediaInput[] inputs) { collection.Paste(data, effectPlugins, inputs); }
		public void Delete() { collection.Delete(); }

		public bool PreFilterMessage(ref Message m)
		{
			// Reads the live modifier state on each left-button press anywhere in the application,
			// not only in this window.
			if (m.Msg == 0x201) collection.DownCtrl = (ModifierKeys & Keys.Control) != 0; // WM_LBUTTONDOWN
			// Returning false lets each message continue to its normal destination.
			return false;
		}

		/// <summary>
		/// 閉じるボタンでは隠すだけにします(ウインドウメニューからまた表示します)
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Only a user close is turned into hiding; closes for other reasons, such as
			// application exit, go ahead, so the window can still be disposed.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
			base.OnFormClosing(e);
		}
	}
}
