/*
 * Writes and reads project files, preset files and version-prefixed byte arrays with
 * BinaryFormatter, and every deserialization goes through DataBinder, which only lets whitelisted
 * types come back. A project file is the ASCII identifier, then a 4-byte version, then the
 * formatter output. ReadHeader checks those first 8 bytes; GetDataVersion returns what it reads,
 * and LoadData deserializes from the same stream right after it. Serialize and SerializeArray put
 * a 4-byte version before SerializeObject's output, Deserialize skips it, and only
 * DeserializeArray compares it with NewestProjectDataVersion. The load methods turn the failures
 * they catch into null or -1, while the save methods catch nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using NiVE2.Data.Project;

namespace NiVE2.Data
{
    /// <summary>
    /// プロジェクトファイル・プリセット・クリップボードのデータを直列化します
    /// </summary>
    /// <remarks>
    /// プロジェクトファイルは識別子 "NVP2" とデータ形式のバージョン (4 バイト) の後に <see cref="ProjectData"/> を続けます。
    /// バージョンを付けて直列化したバイト列は、先頭 4 バイトがバージョンです。
    /// </remarks>
    static class DataController
    {
        /// <summary>
        /// プロジェクトのデータ形式の最新のバージョン
        /// </summary>
        public const int NewestProjectDataVersion = 1;

        /// <summary>
        /// UI のデータ形式の最新のバージョン
        /// </summary>
        public const int NewestUIDataVersion = 1;

        /// <summary>
        /// Four ASCII bytes; ReadHeader reads this many plus 4 more for the version, so a project
        /// file starts with 8 header bytes.
        /// </summary>
        private static readonly byte[] ProjectFileHeader = Encoding.ASCII.GetBytes("NVP2");

        #region プロジェクトファイル

        /// <summary>
        /// プロジェクトファイルのデータ形式のバージョンを取得します
        /// </summary>
        /// <param name="fileName">ファイル</param>
        /// <returns>バージョン (プロジェクトファイルでない場合は -1)</returns>
        public static int GetDataVersion(string fileName)
        {
            // Only I/O and access failures are mapped to -1 here; a file that is too short or
            // starts with other bytes gets -1 from ReadHeader itself.
            try
            {
                using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
                {
                    return ReadHeader(reader);
                }
            }
            catch (IOException)
            {
                return -1;
            }
            catch (UnauthorizedAccessException)
            {
                return -1;
            }
        }

        /// <summary>
        /// プロジェクトファイルを読み込みます
        /// </summary>
        /// <param name="fileName">ファイル</param>
        /// <returns>プロジェクトのデータ (読み込めない場合は null)</returns>
        public static ProjectData LoadData(string fileName)
        {
            try
            {
                using (FileStream stream = File.OpenRead(fileName))
                {
                    // The reader isn't disposed, because disposing a BinaryReader closes its
                    // stream, and the formatter below must go on reading from byte 8 of that same
                    // stream.
                    if (ReadHeader(new BinaryReader(stream)) < 0)
                    {
                        return null;
                    }
                    // The `as` cast gives null when the file's root is another type; a type the
                    // binder refuses throws SerializationException, which the catch below also
                    // turns into null.
                    return new BinaryFormatter { Binder = new DataBinder() }.Deserialize(stream) as ProjectData;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// プロジェクトファイルに書き出します
        /// </summary>
        /// <param name="data">プロジェクトのデータ</param>
        /// <param name="fileName">ファイル</param>
        public static void SaveData(ProjectData data, string fileName)
        {
            using (FileStream stream = File.Create(fileName))
            {
                // The writer isn't disposed, so the stream stays open for the formatter, and Flush
                // makes sure the header is in the stream before the formatter writes to it
                // directly.
                BinaryWriter writer = new BinaryWriter(stream);
                writer.Write(ProjectFileHeader);
                writer.Write(NewestProjectDataVersion);
                writer.Flush();
                // The body follows the header in the same stream, which is where LoadData expects
                // it after ReadHeader has consumed 8 bytes.
                new BinaryFormatter().Serialize(stream, data);
            }
        }

        /// <summary>
        /// 識別子を確かめてバージョンを読みます (プロジェクトファイルでない場合は -1)
        /// </summary>
        private static int ReadHeader(BinaryReader reader)
        {
            // ReadBytes returns fewer bytes at the end of the file instead of throwing, so a short
            // file is caught by the length check; for example, a file holding just "NVP" yields 3
            // bytes and -1.
            byte[] header = reader.ReadBytes(ProjectFileHeader.Length + 4);
            if (header.Length < ProjectFileHeader.Length + 4)
            {
                return -1;
            }
            // The version is only interpreted after all 4 identifier bytes match.
            for (int i = 0; i < ProjectFileHeader.Length; i++)
            {
                if (header[i] != ProjectFileHeader[i])
                {
                    return -1;
                }
            }
            // Example: "NVP2" followed by 01 00 00 00 returns 1. Any value is returned as it is,
            // including a future version, and LoadData only refuses negative ones.
            return BitConverter.ToInt32(header, ProjectFileHeader.Length);
        }

        #endregion

        #region プリセットファイル

        /// <summary>
        /// プリセットファイルを読み込みます
        /// </summary>
        /// <param name="fileName">ファイル</param>
        /// <returns>プリセット (読み込めない場合は null)</returns>
        public static PresetData LoadPresetData(string fileName)
        {
            try
            {
                // Preset files have no header or version; corrupt content or a refused type gives
                // null from DeserializeObject, and a root that isn't a preset gives null from the
                // cast.
                return DeserializeObject(File.ReadAllBytes(fileName)) as PresetData;
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>
        /// プリセットファイルに書き出します
        /// </summary>
        /// <param name="data">プリセット</param>
        /// <param name="fileName">ファイル</param>
        public static void SavePresetData(PresetData data, string fileName)
        {
            // Writes the bare formatter output that LoadPresetData expects.
            File.WriteAllBytes(fileName, SerializeObject(data));
        }

        #endregion

        #region 直列化

        /// <summary>
        /// バージョンを付けて直列化します
        /// </summary>
        /// <param name="data">データ</param>
        /// <param name="version">データ形式のバージョン</param>
        public static byte[] Serialize(object data, int version)
        {
            // Example: a 100-byte body gives a 104-byte result with the version in bytes 0 to 3,
            // in BitConverter's byte order, which is the order DeserializeArray reads it back in.
            byte[] body = SerializeObject(data);
            byte[] result = new byte[body.Length + 4];
            BitConverter.GetBytes(version).CopyTo(result, 0);
            body.CopyTo(result, 4);
            return result;
        }

        /// <summary>
        /// <see cref="Serialize"/> で直列化したデータを復元します
        /// </summary>
        /// <param name="data">直列化したデータ</param>
        /// <returns>データ (復元できない場合は null)</returns>
        public static object Deserialize(byte[] data)
        {
            // Fewer than 4 bytes can't hold a version. Exactly 4 bytes leave an empty body, which
            // the formatter fails on, so DeserializeObject returns null.
            if (data == null || data.Length < 4)
            {
                return null;
            }
            // The version is skipped without being checked; only DeserializeArray compares it.
            byte[] body = new byte[data.Length - 4];
            Array.Copy(data, 4, body, 0, body.Length);
            return DeserializeObject(body);
        }

        /// <summary>
        /// 配列をバージョンを付けて直列化します
        /// </summary>
        /// <param name="data">配列</param>
        /// <param name="version">データ形式のバージョン</param>
        public static byte[] SerializeArray(object[] data, int version)
        {
            return Serialize(data, version);
        }

        /// <summary>
        /// <see cref="SerializeArray"/> で直列化した配列を復元します
        /// </summary>
        /// <param name="data">直列化したデータ (byte[])</param>
        /// <returns>配列 (復元できない場合や、この版より新しいプロジェクトのデータ形式の場合は null)</returns>
        public static object[] DeserializeArray(object data)
        {
            byte[] bytes = data as byte[];
            // Newer versions are refused before anything is deserialized. With the newest at 1,
            // bytes tagged 2 give null; versions of 1 or lower pass, and so does any argument that
            // isn't a byte array, which gives null.
            if (bytes == null || bytes.Length < 4 || BitConverter.ToInt32(bytes, 0) > NewestProjectDataVersion)
            {
                return null;
            }
            return Deserialize(bytes) as object[];
        }

        /// <summary>
        /// バージョンを付けずに直列化します
        /// </summary>
        /// <param name="data">データ</param>
        public static byte[] SerializeObject(object data)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // Written without a binder, so any serializable graph can be saved; the type
                // whitelist only applies when reading back.
                new BinaryFormatter().Serialize(stream, data);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// <see cref="SerializeObject"/> で直列化したデータを復元します
        /// </summary>
        /// <param name="data">直列化したデータ</param>
        /// <returns>データ (復元できない場合は null)</returns>
        public static object DeserializeObject(byte[] data)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream(data))
                {
                    // Any failure becomes null, whether it is a type the binder refuses, a corrupt
                    // stream or null data (the MemoryStream constructor throws on null).
                    return new BinaryFormatter { Binder = new DataBinder() }.Deserialize(stream);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 直列化を通して、中身もすべて複製します
        /// </summary>
        /// <param name="data">データ</param>
        public static object DeepCopy(object data)
        {
            // The copy goes through the binder, so it is null if the graph holds a type DataBinder
            // doesn't allow.
            return DeserializeObject(SerializeObject(data));
        }

        /// <summary>
        /// 直列化を通して、配列の中身もすべて複製します
        /// </summary>
        /// <param name="data">配列</param>
        /// <param name="version">データ形式のバージョン</param>
        public static object[] DeepCopy(object[] data, int version)
        {
            // Also null when version is above NewestProjectDataVersion, because DeserializeArray
            // checks it.
            return DeserializeArray(SerializeArray(data, version));
        }

        /// <summary>
        /// 復元する型を、NiVE2 とプラグインの型と、それらのデータが持つ型に限ります
        /// </summary>
        private class DataBinder : SerializationBinder
        {
            /// <summary>
            /// Framework types allowed besides primitives and enums. Generic entries are open
            /// definitions, because IsAllowed checks a constructed type's definition and its
            /// arguments separately. UnitySerializationHolder is looked up by name since it isn't
            /// public, and the string comparer's definition is taken from the default comparer so
            /// that a string-keyed Dictionary can restore its comparer.
            /// </summary>
            private static readonly Type[] FrameworkTypes = {
                typeof(string), typeof(Type), Type.GetType("System.UnitySerializationHolder"),
                typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>), EqualityComparer<string>.Default.GetType().GetGenericTypeDefinition(),
                typeof(Color), typeof(Point), typeof(Size) };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Resolves the assembly-qualified name. A name that doesn't resolve and a type
                // that isn't allowed both throw, which aborts the whole deserialization.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("復元できない型です: " + typeName);
                }
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type, recursively, so int[][] comes down to
                // int.
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }
                if (type.IsConstructedGenericType)
                {
                    // The definition and every argument must pass; for example, Dictionary<string,
                    // List<Point>> checks Dictionary<,>, string, List<> and Point.
                    return IsAllowed(type.GetGenericTypeDefinition()) && Array.TrueForAll(type.GetGenericArguments(), IsAllowed);
                }
                // At the leaves: primitives, any enum, the listed framework types, types from this
                // assembly, and types from assemblies that Project.FindAssembly returns non-null
                // for. StringBuilder matches none of these and is refused.
                return type.IsPrimitive || type.IsEnum || Array.IndexOf(FrameworkTypes, type) >= 0
                    || type.Assembly == typeof(DataController).Assembly || NiVE2.Project.FindAssembly(type.Assembly.GetName()) != null;
            }
        }

        #endregion
    }
}
