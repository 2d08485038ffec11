/*
 * Serializable pair of one effect's saved data and an interface type.
 */
using System;
using syreMex.Plugin.Interface;

namespace syreMex{
	/// <summary>
	/// エフェクトのコピーデータ
	/// </summary>
	[Serializable]
	internal class EffectCopyData{
		public EffectData Data;
		public Type Interface;

	}
}
