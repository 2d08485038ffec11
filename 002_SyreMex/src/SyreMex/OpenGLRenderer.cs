/*
 * Renders each supplied image as a textured quad in an OpenGL off-screen context and reads the
 * result back as a bitmap. RenderingImage only queues work: it loads the image into a reusable
 * ImagePanel together with the current camera and material. GetImage then draws every loaded
 * panel, using either that panel's camera or a fixed default perspective, and returns the picture
 * at the project size. ClearImage empties the panels and the colour and depth buffers and also
 * drops the camera, so SetCamera has to follow it for a camera to apply. Each method that issues
 * GL calls wraps them between SetCurrent and SetNullCurrent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using syreMex._3DUtils;
using syreMex.History;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex
{
    internal class OpenGLRenderer : IRenderer
    {
        /// <summary>
        /// Square context whose side is the larger project dimension; s keeps the real project size
        /// for reading the image back.
        /// </summary>
        RenderingContext rc;
        Size s = new Size ();
        OpenGLCameraMaterial camera;
        Color backColor = Color.Transparent;
        double polygonSize = 1;

        public OpenGLRenderer (Size size)
        {
            s = size;
            // Example: a 640x480 project gets a 640x640 context, and GetImage later asks it for a
            // 640x480 image.
            rc = new RenderingContext (new Size(Math.Max(size.Width, size.Height), Math.Max(size.Width, size.Height)));
            top = 1;
            bottom = -top;
            right = 1;
            left = -right;
            ttop = tright = 1;
            tbottom = tleft = 0;
            // The alpha test discards fully transparent texels, so they write no depth and cannot
            // hide panels behind them. Source-alpha blending handles the partly transparent ones.
            rc.SetCurrent ();
            gl.Enable (GLFlags.Texture2D);
            gl.Enable (GLFlags.DepthTest);
            gl.DepthFunc (GLFlags.LessOrEqual);
            gl.AlphaFunc (GLFlags.Greater, 0);
            gl.Enable (GLFlags.AlphaTest);
            gl.Enable (GLFlags.Blend);
            gl.BlendFunc (GLFlags.SrcAlpha, GLFlags.OneMinusSrcAlpha);
            // The default projection is built once here and read back, so GetImage can restore it
            // with LoadMatrix for panels without a camera.
            defProjection = new double[16];
            gl.MatrixMode (GLFlags.Projection);
            gl.LoadIdentity ();
            glu.Perspective (61.5, 1, 1, int.MaxValue);
            gl.GetDouble (GLFlags.ProjectionMatrix, defProjection);
            rc.SetNullCurrent ();
            // Default view: eye at z = 2 looking at the origin, with Y up.
            defCamera = Matrix4D.View (new Vertex (0, 0, 2), new Vertex (), new Vertex (0, 1, 0)).GetMatrix ();
        }

        /// <summary>
        /// Quad edges in model units, recomputed for each panel in GetImage.
        /// </summary>
        double top;
        double bottom;
        double left;
        double right;
        /// <summary>
        /// Texture coordinates span 0..1, with t = 1 at the quad's top edge.
        /// </summary>
        double ttop;
        double tbottom;
        double tleft;
        double tright;
        /// <summary>
        /// Clear-colour components in 0..1, derived from backColor by dividing each byte by 255.
        /// </summary>
        float red;
        float green;
        float blue;
        float alpha;
        /// <summary>
        /// Anti-aliasing flag from the dialog. It is not part of OpenGLRendererSetting, so neither
        /// history nor GetSetting carries it.
        /// </summary>
        bool anti;
        double[] defCamera;
        double[] defProjection;

        /// <summary>
        /// Panels are kept between frames and reused; num counts how many have been filled in the
        /// current frame.
        /// </summary>
        List<ImagePanel> panels = new List<ImagePanel> ();
        int num;
        #region IRenderer メンバ

        private EventHandler<HistoryEventArgs> historyRequest;
        public event EventHandler<HistoryEventArgs> HistoryRequest
        {
            [MethodImpl (MethodImplOptions.Synchronized)]
            add
            {
                historyRequest += value;
            }
            [MethodImpl (MethodImplOptions.Synchronized)]
            remove
            {
                historyRequest -= value;
            }
        }

        public void RenderingImage (AnchorImage image, MaterialTimeline material, int index)
        {
            rc.SetCurrent ();
            // A new panel is created only when more images arrive than in any earlier frame.
            if (num >= panels.Count)
            {
                panels.Add (new ImagePanel ());
            }
            // The cast throws InvalidCastException for a non-null material that is not an
            // OpenGLMaterial. The panel stores whatever camera is held at this moment.
            panels[num].SetTexture (image, (OpenGLMaterial)material, camera, index);
            num++;
            rc.SetNullCurrent ();
        }

        public Bitmap GetImage ()
        {
            rc.SetCurrent ();
            if (anti)
            {
                gl.Enable (GLFlags.PolygonSmooth);
                gl.Hint (GLFlags.PolygonSmoothHint, GLFlags.Nicest);
                gl.Hint (GLFlags.PerspectiveCorrectionHint, GLFlags.Nicest);
            }
            else
            {
                gl.Disable (GLFlags.PolygonSmooth);
            }
            // Panels are drawn in list order, and the LessOrEqual depth test decides what covers
            // what.
            for (int i = 0; i < panels.Count; i++)
            {
                if (panels[i].IsSet ())
                {
                    // The quad's longer side is polygonSize times the texture's share of the
                    // context side, and the shorter side keeps the texture's aspect ratio. Example
                    // with polygonSize 1 and a 640 context: a 320x160 texture gives d = 0.5, right
                    // = 0.5 and top = 0.5 * 0.5 = 0.25.
                    Size textureSize = panels[i].TextureSize;
                    if (textureSize.Width == textureSize.Height)
                    {
                        double d = textureSize.Width / (double)rc.Size.Width;
                        top = polygonSize * d;
                        bottom = -top;
                        right = polygonSize * d;
                        left = -right;
                    }
                    else if (textureSize.Width > textureSize.Height)
                    {
                        double d = textureSize.Width / (double)rc.Size.Width;
                        top = (textureSize.Height / (double)textureSize.Width) * polygonSize * d;
                        bottom = -top;
                        right = polygonSize * d;
                        left = -right;
                    }
                    else
                    {
                        // Portrait textures scale by height. The context is square, so this
                        // divides by the same side as the other branches.
                        double d = textureSize.Height / (double)rc.Size.Height;
                        right = (textureSize.Width / (double)textureSize.Height) * polygonSize * d;
                        left = -right;
                        top = polygonSize * d;
                        bottom = -top;
                    }
                    if (panels[i].Camera != null)
                    {
                        // A panel's camera replaces the default: it gets its own perspective with
                        // near plane 1, and a view matrix combined with the camera's matrix.
                        gl.MatrixMode (GLFlags.Projection);
                        gl.LoadIdentity ();
                        glu.Perspective (panels[i].Camera.Fov, panels[i].Camera.Aspect, 1, int.MaxValue);
                        gl.MatrixMode (GLFlags.ModelView);
                        Camera cam = panels[i].Camera;
                        gl.LoadMatrix (Matrix4D.Multiple (Matrix4D.View (cam.Location, cam.Target, cam.Up), cam.Matrix).GetMatrix ());
                    }
                    else
                    {
                        gl.MatrixMode (GLFlags.Projection);
                        gl.LoadMatrix (defProjection);
                        gl.MatrixMode (GLFlags.ModelView);
                        gl.LoadMatrix (defCamera);
                    }
                    // The panel's own matrix is multiplied onto the view matrix, so it places the
                    // quad before the view is applied.
                    gl.MultMatrix (panels[i].GetMatrix ());
                    panels[i].BindTexture ();
                    gl.Begin (GLFlags.Quads);
                    gl.TexCoord (tleft, ttop);
                    gl.Vertex3d (left, top, 0);
                    gl.TexCoord (tleft, tbottom);
                    gl.Vertex3d (left, bottom, 0);
                    gl.TexCoord (tright, tbottom);
                    gl.Vertex3d (right, bottom, 0);
                    gl.TexCoord (tright, ttop);
                    gl.Vertex3d (right, top, 0);
                    gl.End ();
                }
            }
            gl.Flush ();
            rc.SetNullCurrent ();
            // Passes the project size, not the square context size.
            return rc.GetImage (s);
        }

        public void ClearImage ()
        {
            rc.SetCurrent ();
            gl.Clear (GLFlags.ColorBufferBit | GLFlags.DepthBufferBit);
            gl.ClearColor (red, green, blue, alpha);
            rc.SetCurrent ();
            // Panels are only cleared, not disposed, so their objects are reused in the next
            // frame.
            for (int i = 0; i < panels.Count; i++)
            {
                panels[i].Clear ();
            }
            num = 0;
            camera = null;
            rc.SetNullCurrent ();
        }

        public void SetProjectSize (Size size)
        {
            // Nothing happens when the size is unchanged. Otherwise every panel is disposed before
            // the context it was loaded in.
            if (!s.Equals (size))
            {
                for (int i = 0; i < panels.Count; i++)
                {
                    panels[i].Dispose ();
                }
                panels.Clear ();
                rc.Dispose ();
                rc = new RenderingContext (new Size(Math.Max(size.Width, size.Height), Math.Max(size.Width, size.Height)));
                // The new context needs the same GL state as the constructor set up. defProjection
                // is kept because the new context is square as before, so its aspect is again 1.
                rc.SetCurrent ();
                gl.Enable (GLFlags.Texture2D);
                gl.Enable (GLFlags.DepthTest);
                gl.DepthFunc (GLFlags.LessOrEqual);
                gl.AlphaFunc (GLFlags.Greater, 0);
                gl.Enable (GLFlags.AlphaTest);
                gl.Enable (GLFlags.Blend);
                gl.BlendFunc (GLFlags.SrcAlpha, GLFlags.OneMinusSrcAlpha);   // The Type Of Blending To Perform
                rc.SetNullCurrent ();
                s = size;
            }
        }

        public void SetCamera (MaterialTimeline cam)
        {
            // A hard cast: a non-null object of another type throws InvalidCastException, and null
            // clears the camera.
            camera = (OpenGLCameraMaterial)cam;
        }

        public void Setting ()
        {
            OpenGLSettingWindow setting = new OpenGLSettingWindow ();
            setting.PolygonSize = polygonSize;
            setting.AntiAlias = anti;
            setting.Color = backColor;

            //polysize履歴用
            double backPolySize = polygonSize;
            //backcolor履歴用
            Color backBackColor = backColor;

            if (setting.ShowDialog () == DialogResult.OK)
            {
                polygonSize = setting.PolygonSize;
                anti = setting.AntiAlias;
                backColor = setting.Color;
                // Each byte of the chosen colour is scaled to 0..1 for ClearColor; for example,
                // 255 gives 1.0 and 128 gives about 0.502.
                red = backColor.R / 255f;
                green = backColor.G / 255f;
                blue = backColor.B / 255f;
                alpha = backColor.A / 255f;

                // The values captured before ShowDialog are the undo state. The history entry
                // stores the old and new polygon size and colour for SetSetting to reapply.
                ClearImage ();

                //初期化のために全変更まとめて履歴
                OnHistoryRequest (HistoryFactory.MakeSingle ((Action<object>)SetSetting, new object[] { new OpenGLRendererSetting (backPolySize, backBackColor) }, new object[] { new OpenGLRendererSetting (polygonSize, backColor) }));
            }
        }

        public object GetSetting ()
        {
            return new OpenGLRendererSetting (polygonSize, backColor);
        }

        public void SetSetting (object setting)
        {
            if (setting != null)
            {
                // A bare double changes only the polygon size and does not clear. An
                // OpenGLRendererSetting also replaces the colour and clears. Any other type, and
                // null, is ignored.
                if (setting is double)
                {
                    polygonSize = (double)setting;
                }
                else if (setting is OpenGLRendererSetting)
                {
                    OpenGLRendererSetting v = (OpenGLRendererSetting)setting;

                    polygonSize = v.PolygonSize;

                    backColor = v.BackColor;
                    red = backColor.R / 255f;
                    green = backColor.G / 255f;
                    blue = backColor.B / 255f;
                    alpha = backColor.A / 255f;

                    ClearImage ();
                }
            }
        }

        void OnHistoryRequest (HistoryEventArgs e)
        {
            if (historyRequest != null)
            {
                historyRequest (this, e);
            }
        }

        #endregion

        #region IDisposable メンバ

        public void Dispose ()
        {
            if (rc != null)
            {
                rc.Dispose ();
                // Setting rc to null makes a second Dispose skip it.
                rc = null;
            }
            for (int i = 0; i < panels.Count; i++)
            {
                panels[i].Dispose ();
            }
            panels.Clear ();
        }

        #endregion
    }
}
