/*
 * Exposes the assembly's embedded images as static Bitmap properties. Each getter passes its own
 * name to GetBitmap, which asks one shared ResourceManager for that key and casts the result.
 * Nothing is cached in this class, so every property access does a fresh lookup.
 */
using System.Drawing;
using System.Resources;

namespace NiVE2.Properties
{
    /// <summary>
    /// プログラムの画像リソース（Resources.resx）
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// The base name must match the embedded resources' full name, including the namespace. If
        /// no resource set with that name exists in the assembly, ResourceManager throws
        /// MissingManifestResourceException when a property is first read.
        /// </summary>
        private static ResourceManager resourceManager = new ResourceManager("NiVE2.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// This helper is the only place the ResourceManager is read, so any change to lookup
        /// belongs here. GetObject is called without a culture, so it uses the current UI culture.
        /// </summary>
        private static Bitmap GetBitmap(string name)
        {
            // GetObject returns null for a key that isn't present, and casting null yields null,
            // so a misspelled key shows up as a null Bitmap instead of an exception. A resource of
            // another type throws InvalidCastException here.
            return (Bitmap)resourceManager.GetObject(name);
        }

        /// <summary>
        /// All 74 properties pass a key string equal to their own property name, so renaming a
        /// property without renaming the resource entry breaks its lookup. The list is kept in
        /// ordinal alphabetical order.
        /// </summary>
        internal static Bitmap CameraOrbitCursor { get { return GetBitmap("CameraOrbitCursor"); } }
        internal static Bitmap CameraXYCursor { get { return GetBitmap("CameraXYCursor"); } }
        internal static Bitmap CameraZCursor { get { return GetBitmap("CameraZCursor"); } }
        /// <summary>
        /// The CatmullRom, Fixed and Linear keyframe images each come as Start, Left, Right and
        /// End. Each of these families has Selected variants only for Left and Right.
        /// </summary>
        internal static Bitmap CatmullRomKeyFrameEnd { get { return GetBitmap("CatmullRomKeyFrameEnd"); } }
        internal static Bitmap CatmullRomKeyFrameLeft { get { return GetBitmap("CatmullRomKeyFrameLeft"); } }
        internal static Bitmap CatmullRomKeyFrameRight { get { return GetBitmap("CatmullRomKeyFrameRight"); } }
        internal static Bitmap CatmullRomKeyFrameStart { get { return GetBitmap("CatmullRomKeyFrameStart"); } }
        internal static Bitmap Complete { get { return GetBitmap("Complete"); } }
        internal static Bitmap Enable3D { get { return GetBitmap("Enable3D"); } }
        internal static Bitmap EnableAudio { get { return GetBitmap("EnableAudio"); } }
        internal static Bitmap EnableEffect { get { return GetBitmap("EnableEffect"); } }
        internal static Bitmap EnableFrameBlend { get { return GetBitmap("EnableFrameBlend"); } }
        internal static Bitmap EnableMotionBlur { get { return GetBitmap("EnableMotionBlur"); } }
        internal static Bitmap EnableSeamlessLoop { get { return GetBitmap("EnableSeamlessLoop"); } }
        internal static Bitmap EnableVideo { get { return GetBitmap("EnableVideo"); } }
        internal static Bitmap Error { get { return GetBitmap("Error"); } }
        internal static Bitmap ExtendClose { get { return GetBitmap("ExtendClose"); } }
        internal static Bitmap ExtendOpen { get { return GetBitmap("ExtendOpen"); } }
        internal static Bitmap FixedKeyFrameEnd { get { return GetBitmap("FixedKeyFrameEnd"); } }
        internal static Bitmap FixedKeyFrameLeft { get { return GetBitmap("FixedKeyFrameLeft"); } }
        internal static Bitmap FixedKeyFrameRight { get { return GetBitmap("FixedKeyFrameRight"); } }
        internal static Bitmap FixedKeyFrameStart { get { return GetBitmap("FixedKeyFrameStart"); } }
        internal static Bitmap FrameCursor { get { return GetBitmap("FrameCursor"); } }
        internal static Bitmap GetSnapshot { get { return GetBitmap("GetSnapshot"); } }
        /// <summary>
        /// OnMouse variants exist for GotoEndFrame, GotoStartFrame, NextFrame, Play, PreviousFrame,
        /// RamPreview and Stop. Skip and GetSnapshot have none.
        /// </summary>
        internal static Bitmap GotoEndFrame { get { return GetBitmap("GotoEndFrame"); } }
        internal static Bitmap GotoEndFrameOnMouse { get { return GetBitmap("GotoEndFrameOnMouse"); } }
        internal static Bitmap GotoStartFrame { get { return GetBitmap("GotoStartFrame"); } }
        internal static Bitmap GotoStartFrameOnMouse { get { return GetBitmap("GotoStartFrameOnMouse"); } }
        internal static Bitmap HeightScaleCursor { get { return GetBitmap("HeightScaleCursor"); } }
        internal static Bitmap LinearKeyFrameEnd { get { return GetBitmap("LinearKeyFrameEnd"); } }
        internal static Bitmap LinearKeyFrameLeft { get { return GetBitmap("LinearKeyFrameLeft"); } }
        internal static Bitmap LinearKeyFrameRight { get { return GetBitmap("LinearKeyFrameRight"); } }
        internal static Bitmap LinearKeyFrameStart { get { return GetBitmap("LinearKeyFrameStart"); } }
        internal static Bitmap NextFrame { get { return GetBitmap("NextFrame"); } }
        internal static Bitmap NextFrameOnMouse { get { return GetBitmap("NextFrameOnMouse"); } }
        internal static Bitmap Play { get { return GetBitmap("Play"); } }
        internal static Bitmap PlayOnMouse { get { return GetBitmap("PlayOnMouse"); } }
        internal static Bitmap PreviewCursor { get { return GetBitmap("PreviewCursor"); } }
        internal static Bitmap PreviousFrame { get { return GetBitmap("PreviousFrame"); } }
        internal static Bitmap PreviousFrameOnMouse { get { return GetBitmap("PreviousFrameOnMouse"); } }
        internal static Bitmap QualityHigh { get { return GetBitmap("QualityHigh"); } }
        internal static Bitmap QualityLow { get { return GetBitmap("QualityLow"); } }
        internal static Bitmap RamPreview { get { return GetBitmap("RamPreview"); } }
        internal static Bitmap RamPreviewOnMouse { get { return GetBitmap("RamPreviewOnMouse"); } }
        /// <summary>
        /// Rotation cursors are RotateCursor plus X, Y and Z variants. Scale cursors are
        /// ScaleCursor, HeightScaleCursor and WidthScaleCursor, and camera cursors are Orbit, XY
        /// and Z.
        /// </summary>
        internal static Bitmap RotateCursor { get { return GetBitmap("RotateCursor"); } }
        internal static Bitmap RotateXCursor { get { return GetBitmap("RotateXCursor"); } }
        internal static Bitmap RotateYCursor { get { return GetBitmap("RotateYCursor"); } }
        internal static Bitmap RotateZCursor { get { return GetBitmap("RotateZCursor"); } }
        internal static Bitmap ScaleCursor { get { return GetBitmap("ScaleCursor"); } }
        internal static Bitmap ScaleFar { get { return GetBitmap("ScaleFar"); } }
        internal static Bitmap ScaleNear { get { return GetBitmap("ScaleNear"); } }
        internal static Bitmap SelectCursor { get { return GetBitmap("SelectCursor"); } }
        internal static Bitmap SelectedCatmullRomKeyFrameLeft { get { return GetBitmap("SelectedCatmullRomKeyFrameLeft"); } }
        internal static Bitmap SelectedCatmullRomKeyFrameRight { get { return GetBitmap("SelectedCatmullRomKeyFrameRight"); } }
        /// <summary>
        /// ExtendClose and ExtendOpen are the only images outside the keyframe families that have
        /// Selected variants.
        /// </summary>
        internal static Bitmap SelectedExtendClose { get { return GetBitmap("SelectedExtendClose"); } }
        internal static Bitmap SelectedExtendOpen { get { return GetBitmap("SelectedExtendOpen"); } }
        internal static Bitmap SelectedFixedKeyFrameLeft { get { return GetBitmap("SelectedFixedKeyFrameLeft"); } }
        internal static Bitmap SelectedFixedKeyFrameRight { get { return GetBitmap("SelectedFixedKeyFrameRight"); } }
        internal static Bitmap SelectedLinearKeyFrameLeft { get { return GetBitmap("SelectedLinearKeyFrameLeft"); } }
        internal static Bitmap SelectedLinearKeyFrameRight { get { return GetBitmap("SelectedLinearKeyFrameRight"); } }
        /// <summary>
        /// The Show keys cover the single channels A, R, G and B, the combined ARGB, and Grid,
        /// Snapshot and TransparentGrid. ShowARGB sorts between ShowA and ShowB because the
        /// ordering is ordinal.
        /// </summary>
        internal static Bitmap ShowA { get { return GetBitmap("ShowA"); } }
        internal static Bitmap ShowARGB { get { return GetBitmap("ShowARGB"); } }
        internal static Bitmap ShowB { get { return GetBitmap("ShowB"); } }
        internal static Bitmap ShowG { get { return GetBitmap("ShowG"); } }
        internal static Bitmap ShowGrid { get { return GetBitmap("ShowGrid"); } }
        internal static Bitmap ShowR { get { return GetBitmap("ShowR"); } }
        internal static Bitmap ShowSnapshot { get { return GetBitmap("ShowSnapshot"); } }
        internal static Bitmap ShowTransparentGrid { get { return GetBitmap("ShowTransparentGrid"); } }
        internal static Bitmap ShyOff { get { return GetBitmap("ShyOff"); } }
        internal static Bitmap ShyOn { get { return GetBitmap("ShyOn"); } }
        internal static Bitmap Skip { get { return GetBitmap("Skip"); } }
        internal static Bitmap Stop { get { return GetBitmap("Stop"); } }
        internal static Bitmap StopOnMouse { get { return GetBitmap("StopOnMouse"); } }
        internal static Bitmap WidthScaleCursor { get { return GetBitmap("WidthScaleCursor"); } }
    }
}
