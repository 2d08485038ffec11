/*
 * Holds an assembly's name, version, culture and public key token as text, set directly or split
 * out of Assembly.FullName, and compares either by name alone or by all four.
 */
using System;
using System.Reflection;

namespace NiVE2
{
	/// <summary>
	/// Assemblyの情報。NiVEで使われる。
	/// </summary>
	internal class TrustAssembly
	{
		public string AssemblyName = "";
		public string Version = "";
		public string Culture = "";
		public string PublicKeyToken = "";

		public TrustAssembly(string name, string ver, string cul, string key)
		{
			AssemblyName = name;
			Version = ver;
			Culture = cul;
			PublicKeyToken = key;
		}

		public TrustAssembly(Assembly asm)
		{
			// FullName reads as "Name, Version=…, Culture=…, PublicKeyToken=…"; any part without a
			// known prefix becomes AssemblyName, and fields absent from it keep their initial
			// values.
			string[] splitted = asm.FullName.Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries);

			for (int i = 0; i < splitted.Length; i++)
			{
				if (splitted[i].StartsWith("Version="))
				{
					Version = splitted[i].Substring("Version=".Length);
				}
				else if (splitted[i].StartsWith("Culture="))
				{
					Culture = splitted[i].Substring("Culture=".Length);
				}
				else if (splitted[i].StartsWith("PublicKeyToken="))
				{
					PublicKeyToken = splitted[i].Substring("PublicKeyToken=".Length);
				}
				else
				{
					AssemblyName = splitted[i];
				}
			}
		}

		/// <summary>
		/// Compares names only, case-sensitively, and throws on a null argument. It overloads
		/// object.Equals rather than overriding it, so default collection equality doesn't call it.
		/// </summary>
		public bool Equals(TrustAssembly obj)
		{
			return this.AssemblyName.Equals(obj.AssemblyName);
		}

		public bool StrictEquals(TrustAssembly obj)
		{
			return this.AssemblyName.Equals(obj.AssemblyName)
				&& this.Version.Equals(obj.Version)
				&& this.Culture.Equals(obj.Culture)
				&& this.PublicKeyToken.Equals(obj.PublicKeyToken);
		}
	}
}
