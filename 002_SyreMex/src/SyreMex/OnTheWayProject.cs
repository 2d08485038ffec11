/*
 * Supplies the host information used during encoding by wrapping another host and forwarding
 * nearly every member to it. Only ProjectLength is replaced, by the length passed in, and
 * SnippetElements returns null instead of the wrapped host's elements. The remaining classes carry
 * event arguments for frame changes, mouse range, audio requests, memory checks and selection.
 */
using System;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Interface;
using System.Drawing;

namespace syreMex
{
    /// <summary>
    /// エンコード時に使われるプロジェクト情報
    /// </summary>
    internal class OnTheWayProject : InternalIHost
    {
        private int l;
        private InternalIHost ho;

        /// <summary>
        /// The host is kept by reference, so name, size, frame rate, path, state and timelines
        /// always reflect its current values.
        /// </summary>
        public OnTheWayProject(int length,InternalIHost host)
        {
            l = length;
            ho = host;
        }

        public string ProjectName
        {
            get { return ho.ProjectName;}
        }

        public long ProjectCode
        {
            get { return ho.ProjectCode; }	
        }

        public Expression.SnippetElement[] SnippetElements
        {
            get { return null;}
        }

        public Size ProjectSize
        {
            get { return ho.ProjectSize; }
        }

        public double ProjectFrameRate
        {
            get { return ho.ProjectFrameRate; }
        }

        public int ProjectLength
        {
            get { return l;}
        }

        public string ProjectPath
        {
            get { return ho.ProjectPath; }
        }


        public PresentState State
        {
            get { return ho.State; }
        }

        public ITimeline[] GetTimeline()
        {
            return ho.GetTimeline();
        }

        public event EventHandler StateChanged
        {
            // Handlers are attached to the wrapped host's own event, so they run when that host
            // raises it and can be removed through either object.
            add { ho.StateChanged += value; }
            remove { ho.StateChanged -= value; }
        }



        public event EventHandler TimelineAddOrRemove
        {
            add { ho.TimelineAddOrRemove += value; }
            remove { ho.TimelineAddOrRemove -= value; }
        }


        public bool MultiThread
        {
            get { return ho.MultiThread; }
        }
    }

    internal class FrameChangeEventArgs : EventArgs
    {
        private int frame;
        private bool req;

        /// <summary>
        /// Carries the frame index together with whether the receiver needs an image for that
        /// frame.
        /// </summary>
        public FrameChangeEventArgs(int index,bool requireImage)
        {
            frame = index;
            req = requireImage;
        }

        public int Index
        {
            get { return frame; }
        }

        public bool RequireImage
        {
            get { return req; }
        }
    }

    internal class OverMouseEventArgs : EventArgs
    {
        private int r;
        public OverMouseEventArgs(int range)
        {
            r = range;
        }

        public int Range
        {
            get { return r; }
        }
    }

    internal class AudioRequestEventArgs : EventArgs
    {
        private int l;
        private int i;
        private byte[] data;

        public AudioRequestEventArgs(int index,int length)
        {
            l = length;
            i = index;
        }

        public int Index
        {
            get { return i; }
        }

        public int Length
        {
            get { return l; }
        }

        /// <summary>
        /// Settable so a handler can pass the requested audio bytes back to the code that raised
        /// the event; it stays null until a handler sets it.
        /// </summary>
        public byte[] Data
        {
            get { return data; }
            set { data = value; }
        }
    }

    internal class CheckRamEventArgs : EventArgs
    {
        private int ind;
        private bool check;

        public CheckRamEventArgs(int index)
        {
            ind = index;
        }

        public int Index
        {
            get { return ind; }
        }

        /// <summary>
        /// A handler sets this to report its result back to the raiser; it is false until set.
        /// </summary>
        public bool Check
        {
            get { return check; }
            set { check = value; }
        }
    }

    internal class SelectEnterEventArgs : EventArgs
    {
        public SelectEnterEventArgs()
        {
        }
    }
}
