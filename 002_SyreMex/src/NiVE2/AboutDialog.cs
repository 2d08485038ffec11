/*
 * Shows an about window built on the LayeredSplash base. When shown, it draws the .NET runtime
 * version text and adds a greeting when CreateBy is empty, then captures the mouse. The first
 * mouse press on the window releases that capture and closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace NiVE2
{
	class AboutDialog : NiVE2.LayeredSplash
	{
		System.ComponentModel.IContainer components = null;
		[DllImport("user32.dll")]
		static extern IntPtr SetCapture(IntPtr hwnd);
		[DllImport("user32.dll")]
		static extern bool ReleaseCapture();

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 12F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.ClientSize = new System.Drawing.Size( 292, 266 );
			this.Font = new System.Drawing.Font( "MS UI Gothic", 9F );
			this.Location = new System.Drawing.Point( 0, 0 );
			this.Name = "AboutDialog";
			this.Text = "AboutDialog";
			this.Shown += new System.EventHandler( this.AboutDialog_Shown );
			this.MouseDown += new MouseEventHandler(this.AboutDialog_MouseDown);
			this.ResumeLayout( false );
		}
		public AboutDialog()
		{
			InitializeComponent();
		}

		void AboutDialog_MouseDown(object sender, MouseEventArgs e)
		{
			// Releases the capture taken at the end of the Shown handler, so it does not outlast
			// the form.
			ReleaseCapture();
			Close();
		}

		void AboutDialog_Shown( object sender, EventArgs e )
		{
			// Both branches draw the same runtime version line but put the period in different
			// places.
			if (this.DirectionRightToLeft)
			{
				if (string.IsNullOrEmpty(this.CreateBy))
				{
					this.DrawText("NET RuntimeVersion: "+System.Runtime.InteropServices.RuntimeEnvironment.GetSystemVersion()+".\r\n.Dear niconico user");
				}
				else
				{
					this.DrawText("NET RuntimeVersion: " + System.Runtime.InteropServices.RuntimeEnvironment.GetSystemVersion() + ".\r\n");
				}
			}
			else
			{
				if (string.IsNullOrEmpty(this.CreateBy))
				{
					this.DrawText(".NET RuntimeVersion: " + System.Runtime.InteropServices.RuntimeEnvironment.GetSystemVersion() + "\r\n"+"Dear niconico user.");
				}
				else
				{
					this.DrawText(".NET RuntimeVersion: " + System.Runtime.InteropServices.RuntimeEnvironment.GetSystemVersion() + "\r\n");
				}
			}
			// Capture is taken only after the text is drawn and is released in the MouseDown
			// handler.
			SetCapture(this.Handle);
		}
	}
}
