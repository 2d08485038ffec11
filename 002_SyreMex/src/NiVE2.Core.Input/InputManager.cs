/*
 * Keeps two lists of inputs: inputs holds those currently registered, and created holds every
 * input ever added. RemoveInput removes only from inputs, so a removed input stays alive and can
 * be added again. Dispose disposes everything in created. The text and shape items are single
 * shared SpecialInput objects that belong to neither list.
 */
using System;
using System.Collections.Generic;
using NiVE2.Plugin.Interface;

namespace NiVE2.Core.Input
{
    /// <summary>
    /// プロジェクトに読み込んだ入力を管理します
    /// </summary>
    /// <remarks>
    /// 登録を取り消した入力は履歴から戻せるように破棄せず、<see cref="Dispose"/> のときにまとめて破棄します。
    /// </remarks>
    class InputManager : IInputManager, IDisposable
    {
        private List<InputBase> inputs = new List<InputBase>();
        private List<InputBase> created = new List<InputBase>();
        private SpecialInput text = new SpecialInput(SpecialItemType.Text);
        private SpecialInput shape = new SpecialInput(SpecialItemType.Shape);

        public InputChild[] AddInput(InputBase input)
        {
            // Both lists skip duplicates, so adding the same input twice registers and later
            // disposes it only once.
            if (!inputs.Contains(input))
            {
                inputs.Add(input);
            }
            if (!created.Contains(input))
            {
                created.Add(input);
            }
            return input.GetChildInput();
        }

        public InputChild[] AddInput(string fileName, Type plugin)
        {
            // The plugin type needs a public parameterless constructor and must derive from
            // InputBase, or the cast throws.
            InputBase input = (InputBase)Activator.CreateInstance(plugin);
            if (!input.LoadFile(fileName))
            {
                // An input that fails to load is disposed at once and never tracked; callers
                // receive null.
                input.Dispose();
                return null;
            }
            return AddInput(input);
        }

        public void RemoveInput(InputBase input)
        {
            inputs.Remove(input);
        }

        public InputBase FindInputBase(string fileName, Type plugin)
        {
            // The type must match exactly, so an instance of a subclass of plugin does not match.
            return inputs.Find(x => x.GetType() == plugin && fileName == x.FileName);
        }

        public InputChild[] GetAllInputChild()
        {
            List<InputChild> result = new List<InputChild>();
            foreach (InputBase input in inputs)
            {
                result.AddRange(input.GetChildInput());
            }
            return result.ToArray();
        }

        public InputChild GetText()
        {
            return text;
        }

        public InputChild GetShape()
        {
            return shape;
        }

        /// <summary>
        /// 登録されている入力を取得します
        /// </summary>
        public InputBase[] GetAllInput()
        {
            return inputs.ToArray();
        }

        /// <summary>
        /// これまでに登録したすべての入力を破棄します
        /// </summary>
        public void Dispose()
        {
            // Inputs removed earlier are still in created, so they are disposed here too.
            foreach (InputBase input in created)
            {
                input.Dispose();
            }
            inputs.Clear();
            created.Clear();
        }
    }
}
