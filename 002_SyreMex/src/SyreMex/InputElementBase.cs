/*
 * A Windows Forms control holding the shared state of one entry in a tree of inputs: its name,
 * type, depth, selection, lock flag and link to a parent directory element. ItemDirectory builds
 * the entry's path by walking up the parent links. Derived classes raise the height-change and
 * history-request events through the protected On methods.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using syreMex.History;
using syreMex.Plugin.Interface;

namespace syreMex
{
    internal partial class InputElementBase : UserControl,ICommonControl, ITurnChangeable
    {
        private string itemName = "";
        private string typ = "";
        /// <summary>
        /// Items start locked; ItemLock reads and writes this flag.
        /// </summary>
        bool locked = true;//編集ロック

        public InputElementBase()
        {
            InitializeComponent();
        }
        /// <summary>
        /// This is the only place isdir is set, so the parameterless constructor leaves IsDirectory
        /// false.
        /// </summary>
        public InputElementBase( string name, bool isDirectory )
        {
            InitializeComponent();
            itemName = name;
            isdir = isDirectory;
        }

        private EventHandler heightChanged;
        public event EventHandler HeightChanged
        {
            add { heightChanged += value; }
            remove { heightChanged -= value; }
        }
        private EventHandler<HistoryEventArgs> historyRequest;
        public event EventHandler<HistoryEventArgs> HistoryRequest
        {
            add { historyRequest += value; }
            remove { historyRequest -= value; }
        }

        public bool Shy
        {
            // Always false for this base; nothing here overrides it.
            get { return false; }
        }
        public virtual int RestoreHeight
        {
            get { return this.Height; }
        }
        /// <summary>パラメータページの幅を保持する。</summary>
        private int split = 0;
        public virtual int SplitterDistance
        {
            get { return split; }
            set { split = value; }
        }

        /// <summary>変更があるたびに変化するプロパティ。</summary>
        int turn = 0;
        public int Turn
        {
            get { return turn; }
            set { turn = value; }
        }

        /// <summary>親ディレクトリの数＋1</summary>
        int depth = 0;
        public virtual int Depth
        {
            get { return depth; }
            set { depth = value; }
        }
        bool isdir;
        public virtual bool IsDirectory
        {
            get { return isdir; }
        }

        bool select = false;
        public virtual bool Selected
        {
            get { return select; }
            set { select = value; }
        }
        public virtual bool ItemLock
        {
            get { return locked; }
            set { locked = value; }
        }


        bool renamed = false;
        public bool Renamed
        {
            get { return renamed; }
        }

        public virtual string ItemName
        {
            get { return itemName; }
            set { itemName = value; }
        }

        public virtual string ItemDirectory
        {
            get
            {
                // Recurses up the parents and trims the leading separator. For example, an item
                // whose parent is B, with B's parent being the root A, gets "A" + "\" + "B" =
                // "A\B". A top-level item gets "".
                if ( parent != null )
                    return ( parent.ItemDirectory + "\\" + parent.ItemName ).TrimStart( '\\' );
                else
                    return "";
            }
        }

        public virtual string Type
        {
            get { return typ; }
            set { typ = value; }
        }

        protected void OnHistoryRequest( HistoryEventArgs e )
        {
            // The null check makes raising the event with no subscribers do nothing.
            if ( historyRequest != null )
            {
                historyRequest( this, e );
            }
        }

        protected void OnHeightChanged( EventArgs e )
        {
            if ( heightChanged != null )
            {
                heightChanged( this, e );
            }
        }

        public virtual IMediaInput Input
        {
            get { return inp; }
            set { inp = value; }
        }

        public virtual void Rename( string name )
        {
            Rename( name, true );
        }
        /// <summary>
        /// Setting the same name changes nothing, and Renamed keeps its earlier value. Passing rd
        /// false renames without marking the item as renamed, and nothing here clears the flag
        /// again. A null name throws, because Equals is called on it.
        /// </summary>
        public virtual void Rename( string name, bool rd )
        {
            if ( !name.Equals( ItemName ) )
            {
                ItemName = name;
                renamed = rd;
            }
        }

        IMediaInput inp;
        /// <summary>
        /// A null parent means a top-level item.
        /// </summary>
        InputDirectoryElement parent;
        public InputDirectoryElement ParentDirectory
        {
            get { return parent; }
            set { parent = value; }
        }
    }
}
