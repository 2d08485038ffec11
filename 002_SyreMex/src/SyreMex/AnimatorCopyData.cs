/*
 * Defines a serializable record that pairs text animator data with a Type, and an ITextAnimator
 * implementation in which every member, including Dispose, throws NotImplementedException when
 * called.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Soap;
using syreMex.Plugin.Interface;
namespace syreMex
{
    /// <summary>
    /// Serializable lets a runtime formatter write both public fields of this record.
    /// </summary>
    [Serializable]
    class AnimatorCopyData
    {
        // ReSharper disable InconsistentNaming
        public syreMex.Data.TextAnimatorData Data;
        public Type Interface;
        // ReSharper restore InconsistentNaming
    }
    /// <summary>
    /// Calling any member, including Dispose at the end of a using block, throws
    /// NotImplementedException.
    /// </summary>
    class NullAnimator:ITextAnimator, IDisposable
    {
        public void Initialize(syreMex.Plugin.Interface.IHost host)
        {
            throw new NotImplementedException();
        }

        public IPropertyEditControl[] GetControls()
        {
            throw new NotImplementedException();
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws before reading any argument, so no TextElement is ever returned.
        /// </summary>
        public TextElement ProcessingText(TextElement text, IEffectProperty[] property, bool random, int seed, int type)
        {
            throw new NotImplementedException();
        }

        public string PluginName
        {
            get {throw new NotImplementedException();}
        }

        public int AnimatorPriority
        {
            get { throw new NotImplementedException();}
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
