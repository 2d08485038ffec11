/*
 * Draws each supplied image onto one 32-bit ARGB bitmap through an ExGraphics wrapper, placing it
 * with a matrix built from an Ex2DMaterial and, when one has been set, a GDI camera. The host
 * calls ClearImage to fill the bitmap with the background colour, RenderingImage once per image,
 * then GetImage for a flushed copy. The transform is reset after every draw, so one call's
 * placement does not carry into the next. Background-colour changes made in the settings dialog
 * are reported through HistoryRequest, with SetSetting as the action that reapplies the old or new
 * value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using syreMex._2DUtils;
using syreMex.History;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex
{
    [SuppressMessage ("Microsoft.Performance", "CA1812")]
    internal class Ex2DRenderer : IRenderer
    {
        /// <summary>
        /// Canvas owned by this renderer; SetProjectSize replaces it and Dispose releases it.
        /// </summary>
        Bitmap img;
        ExGraphics g;
        /// <summary>
        /// Null when no camera is set, or when SetCamera received something other than a
        /// GDICameraMaterial, because that method casts with as.
        /// </summary>
        GDICameraMaterial camera;
        IHost ho;

        public Ex2DRenderer (Size size, IHost host)
        {
            img = new Bitmap (size.Width, size.Height, PixelFormat.Format32bppArgb);
            g = new ExGraphics (img);
            ho = host;
        }

        Color backColor = Color.Transparent;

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
            if ((material != null) && (material is Ex2DMaterial))
            {
                Matrix3D m = new Matrix3D ();
                Ex2DMaterial exm = material as Ex2DMaterial;
                g.Interpolation = exm.IsInterpolation ();
                g.BlendMethod = exm.GetBlendMethod ();
                // With a camera, the material's translation up to the level Search returns is
                // multiplied in first, then the camera's own translation up to its returned level.
                // p is reset between the two so the camera part does not repeat the material part.
                if (camera != null)
                {
                    Matrix3D p = new Matrix3D ();
                    ParentIndex n = exm.Search (camera);
                    exm.AppendTranslate (p, n.Material, 0);
                    m.Multiply (p);
                    p.LoadIdentity ();
                    camera.AppendTranslate (p, n.Camera, 0);
                    m.Multiply (p);
                }
                else
                {
                    // Without a camera the whole translation goes straight into m, with
                    // int.MaxValue passed in place of an index from Search.
                    exm.AppendTranslate (m, int.MaxValue, 0);
                }
                Graphics serializer;
                try
                {
                    g.Transform = m;
                    if (ho.MultiThread)
                    {
                        g.DrawImageMT (image.Image, new PointF (image.AnchorPoint.X, image.AnchorPoint.Y));
                    }
                    else
                    {
                        g.DrawImage (image.Image, new PointF (image.AnchorPoint.X, image.AnchorPoint.Y));
                    }
                }
                catch
                {
                    // If setting the transform or drawing throws, the exception is swallowed and a
                    // red cross is drawn corner to corner over the whole bitmap instead, so the
                    // failed image still shows in the output.
                    serializer = Graphics.FromImage (img);
                    try
                    {
                        serializer.DrawLine (Pens.Red, new Point (), new Point (img.Width - 1, img.Height - 1));
                        serializer.DrawLine (Pens.Red, new Point (img.Width - 1, 0), new Point (0, img.Height - 1));
                    }
                    finally
                    {
                        if (serializer != null)
                        {
                            serializer.Dispose ();
                        }
                    }
                }
            }
            else
            {
                // Any other material, including null, draws the image at the origin without
                // reading its anchor point or any material settings.
                g.DrawImage (image.Image, new PointF ());
            }
            // Reset on both branches so the next call starts from a fresh matrix.
            g.Transform = new Matrix3D ();
        }

        public Bitmap GetImage ()
        {
            g.Flush ();
            // Flush comes first so pending drawing is in the copy; the caller owns the returned
            // clone.
            return img.Clone () as Bitmap;
        }

        public void ClearImage ()
        {
            g.Clear (backColor);
        }

        public void SetProjectSize (Size size)
        {
            // The old bitmap is disposed and a blank one of the new size takes its place, so
            // anything drawn before is lost.
            img.Dispose ();
            img = new Bitmap (size.Width, size.Height, PixelFormat.Format32bppArgb);
            g = new ExGraphics (img);
        }

        public void SetCamera (MaterialTimeline cam)
        {
            camera = cam as GDICameraMaterial;
        }

        public void Setting ()
        {
            GDISettingWindow setting = new GDISettingWindow ();
            setting.Color = backColor;
            if (setting.ShowDialog () == DialogResult.OK)
            {
                //履歴用上書き前のバックカラー
                Color backBack = backColor;

                backColor = setting.Color;

                // Clearing applies the new colour at once. The history entry then records the old
                // and new colours as GDIRendererSetting objects for SetSetting to reapply.
                ClearImage ();

                //バックカラー初期化履歴
                OnHistoryRequest (HistoryFactory.MakeSingle ((Action<object>)SetSetting, new object[] { new GDIRendererSetting (backBack) }, new object[] { new GDIRendererSetting (backColor) }));
            }
        }

        public object GetSetting ()
        {
            return new GDIRendererSetting (backColor);
        }

        public void SetSetting (object setting)
        {
            // Any object that is not a GDIRendererSetting, including null, is ignored and nothing
            // is cleared.
            GDIRendererSetting gdiSetting = setting as GDIRendererSetting;
            if (gdiSetting != null)
            {

                backColor = gdiSetting.BackColor;

                ClearImage ();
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
            if (img != null)
            {
                img.Dispose ();
            }
        }

        #endregion
    }
}
