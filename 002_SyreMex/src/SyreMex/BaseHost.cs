/*
 * Stores the project name, path, code, multi-thread flag and snippet elements it is given, and
 * forwards to the selected composition when one exists. The setters for ProjectName, ProjectPath
 * and MultiThread update the local field and then pass the new value to the composition. Size,
 * frame rate, length and the timeline list come from the composition, with fixed fallbacks when
 * none is selected. Both events attach to whatever composition is selected at subscription time.
 */
using System;
using System.Drawing;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex
{
    /// <summary>
    /// IMediaInputを生成するのに必要な全てのメソッドを提供します。
    /// このクラスはnicoAEを表します。
    /// </summary>
    internal class BaseHost : InternalIHost, IHost
    {
        private string pName = "";
        private long pCode;
        private string pPath = "";
        private bool mThread;
        private PresentState state;
        private Expression.SnippetElement[] elements;
        /// <summary>
        /// Null until SelectedComposition is assigned. Every member that forwards to it checks for
        /// null first.
        /// </summary>
        private CompositionHost comp;

        public BaseHost(string projectName, string projectPath, long projectCode, bool multiThread, Expression.SnippetElement[] snippets)
        {
            pName = projectName;
            pPath = projectPath;
            pCode = projectCode;
            mThread = multiThread;
            elements = snippets;
        }

        /// <summary>
        /// Assigning a composition does not copy pName, pPath or mThread into it. Only later calls
        /// to those setters forward the values.
        /// </summary>
        public CompositionHost SelectedComposition
        {
            get { return comp; }
            set { comp = value; }
        }

        public string ProjectName
        {
            get { return pName; }
            set
            {
                // The local field is updated even when no composition exists, so the getter
                // returns the new name either way.
                pName = value;
                if (comp != null)
                    comp.ProjectName = value;
            }
        }
        public long ProjectCode { get { return pCode; } }
        public Expression.SnippetElement[] SnippetElements { get { return elements; } }
        public Size ProjectSize
        {
            get
            {
                // With no composition this returns 512x384. The same fallback pattern gives 30 for
                // the frame rate and 1800 for the length.
                if (comp != null)
                    return comp.ProjectSize;
                else
                    return new Size(512, 384);
            }
        }
        public double ProjectFrameRate
        {
            get
            {
                if (comp != null)
                    return comp.ProjectFrameRate;
                else
                    return 30;
            }
        }
        public int ProjectLength
        {
            get
            {
                if (comp != null)
                    return comp.ProjectLength;
                else
                    return 1800;
            }
        }
        public string ProjectPath
        {
            get { return pPath; }
            set
            {
                pPath = value;
                if (comp != null)
                    comp.ProjectPath = value;
            }
        }
        public PresentState State
        {
            get { return state; }
            set { state = value; }
        }
        public bool MultiThread
        {
            get { return mThread; }
            set
            {
                mThread = value;
                if (comp != null)
                    comp.MultiThread = value;
            }
        }

        public ITimeline[] GetTimeline()
        {
            // Returns an empty array rather than null when nothing is selected, so callers can
            // loop over the result without a null check.
            if (comp != null)
                return comp.GetTimeline();
            else
                return new ITimeline[0];
        }

        public event EventHandler StateChanged
        {
            // A handler added while comp is null is not stored anywhere. A handler added earlier
            // stays on the old composition if SelectedComposition changes, and removal only
            // reaches the current one.
            add { if (comp != null)comp.StateChanged += value; }
            remove { if (comp != null)comp.StateChanged -= value; }
        }

        public event EventHandler TimelineAddOrRemove
        {
            add { if (comp != null)comp.TimelineAddOrRemove += value; }
            remove { if (comp != null)comp.TimelineAddOrRemove -= value; }
        }
    }
}
