/*
 * Scans a folder for plugin DLLs and returns the public, concrete classes in them that implement a
 * given interface and have a parameterless constructor, so the caller can create them. GetAssembly
 * reduces such a type list to its distinct assemblies. The two SearchAssembly overloads locate one
 * assembly in a folder by name, first by file name and then by the name stored in each loaded
 * assembly, returning null when neither pass matches.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace syreMex
{
	/// <summary>
	/// プラグインを検索する機能を提供する静的クラス
	/// </summary>
	static class PluginSearch
	{
		/// <summary>
		/// 指定したパスから、指定した件の型を継承したクラスのTypeを検索する
		/// </summary>
		/// <param name="path">検索するパス</param>
		/// <param name="baseInterface">継承した件</param>
		/// <returns>クラスのTypeの配列</returns>
		public static Type[] Search(string path, Type baseInterface)
		{
			List<Type> aList = new List<Type>();
			// When the folder is missing it is created, with any failure ignored, and an empty
			// array is returned, so a later call finds an existing folder.
			if (Directory.Exists(path))
			{
				// GetInterface is given only the simple name, so the interface is matched by name
				// rather than by identity.
				string intrfc = baseInterface.Name;
				string[] files = Directory.GetFiles(path, "*.dll");
				for (int f = 0; f < files.Length; f++)
				{
					// A file that cannot be loaded or whose types cannot be enumerated adds
					// nothing and the scan moves on to the next file.
					try
					{
						Assembly ass = Assembly.LoadFile(files[f]);
						Type[] types = ass.GetTypes();
						for (int i = 0; i < types.Length; i++)
						{
							if (types[i].IsClass
								&& !types[i].IsAbstract
								&& types[i].IsPublic
								&& types[i].GetInterface(intrfc) != null
								&& types[i].GetConstructor(Type.EmptyTypes) != null)
							{
								aList.Add(types[i]);
							}
						}
					}
					catch
					{
					}
				}
			}
			else
			{
				try
				{
					Directory.CreateDirectory(path);
				}
				catch
				{
				}
			}
			return aList.ToArray();
		}
		/// <summary>
		/// 型郡を持っているアセンブリの配列を返す
		/// </summary>
		/// <param name="types">検索するクラスのTypeの配列</param>
		/// <returns>アセンブリの配列</returns>
		public static Assembly[] GetAssembly(Type[] types)
		{
			List<Assembly> assemblies = new List<Assembly>();
			for (int i = 0; i < types.Length; i++)
			{
				Assembly a = types[i].Assembly;
				// Order follows first appearance: three types from assemblies A, B, A yield [A,
				// B].
				if (!assemblies.Contains(a))
				{
					assemblies.Add(a);
				}
			}
			return assemblies.ToArray();
		}
		/// <summary>
		/// 指定したパスから、指定した件の名前を持つアセンブリを検索する
		/// </summary>
		/// <param name="path">検索するパス</param>
		/// <param name="name">持っている件</param>
		/// <returns>アセンブリ</returns>
		public static Assembly SearchAssembly(string path, AssemblyName name)
		{
			// Unlike the string overload, files of every extension are candidates here. The first
			// pass matches the file name without extension, so "Foo" matches "Foo.dll", and a load
			// error in this pass reaches the caller.
			string[] files = Directory.GetFiles(path);
			string n = name.Name;
			for (int f = 0; f < files.Length; f++)
			{
				if (n.Equals(Path.GetFileNameWithoutExtension(files[f])))
				{
					return Assembly.LoadFile(files[f]);
				}
			}
			// The second pass covers files whose name differs from the assembly name; files that
			// fail to load are skipped.
			for (int f = 0; f < files.Length; f++)
			{
				try
				{
					Assembly a = Assembly.LoadFile(files[f]);
					if (n.Equals(a.GetName().Name))
					{
						return a;
					}
				}
				catch
				{
				}
			}
			return null;
		}
		/// <summary>
		/// 指定したパスから、指定した件の名前を持つアセンブリを検索する
		/// </summary>
		/// <param name="path">検索するパス</param>
		/// <param name="name">持っている件</param>
		/// <returns>アセンブリ</returns>
		public static Assembly SearchAssembly(string path, string name)
		{
			// Same two passes as the other overload, limited to *.dll files.
			string[] files = Directory.GetFiles(path, "*.dll");
			for (int f = 0; f < files.Length; f++)
			{
				if (name.Equals(Path.GetFileNameWithoutExtension(files[f])))
				{
					return Assembly.LoadFile(files[f]);
				}
			}
			for (int f = 0; f < files.Length; f++)
			{
				try
				{
					Assembly a = Assembly.LoadFile(files[f]);
					if (name.Equals(a.GetName().Name))
					{
						return a;
					}
				}
				catch
				{
				}
			}
			return null;
		}
	}
}
