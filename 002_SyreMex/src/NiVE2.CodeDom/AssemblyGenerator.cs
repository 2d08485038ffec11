/*
 * Compiles generated C# source into a DLL in the "Assembly" folder, loads it and creates instances
 * from it. CheckType then walks the IL of every method and constructor: it resolves each field,
 * method and type token and rejects the assembly if a base type, an interface or a referenced type
 * comes from an assembly outside TrustAssemblies. GetMemberTokens depends on the opCodes table,
 * which the static constructor fills before any check can run. The usual order is Compile, then
 * CheckType, then GetObject.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;
using Microsoft.CSharp;
using NiVE2.CodeDom.Expression;

namespace NiVE2.CodeDom
{
    /// <summary>
    /// エクスプレッション・プロパティスクリプト・オートメーションの C# のコードをアセンブリにします
    /// </summary>
    public static class AssemblyGenerator
    {
        /// <summary>
        /// 信頼済みのアセンブリ (コンパイルしたコードが型を使ってよいアセンブリ)
        /// </summary>
        internal static readonly List<TrustAssembly> TrustAssemblies = new List<TrustAssembly>(new TrustAssembly[] {
            new TrustAssembly(typeof(object).Assembly),
            new TrustAssembly(typeof(Uri).Assembly),
            new TrustAssembly(typeof(Point).Assembly),
            new TrustAssembly(typeof(AssemblyGenerator).Assembly) });

        /// <summary>
        /// The table maps OpCode.Value to its OpCode so GetMemberTokens can find each instruction's
        /// operand size; two-byte opcodes have 0xFE in their high byte.
        /// </summary>
        private static readonly Dictionary<short, OpCode> opCodes = new Dictionary<short, OpCode>();

        static AssemblyGenerator()
        {
            foreach (FieldInfo field in typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                OpCode code = (OpCode)field.GetValue(null);
                opCodes[code.Value] = code;
            }
        }

        /// <summary>
        /// コンパイルしたアセンブリを置くフォルダを取得します
        /// </summary>
        public static string GetAssemblyPath()
        {
            return Path.Combine(Application.StartupPath, "Assembly");
        }

        /// <summary>
        /// フォルダの DLL とデバッグ情報のファイルを削除します (削除できないものは残します)
        /// </summary>
        /// <param name="path">フォルダ</param>
        public static void DirectoryClear(string path)
        {
            // Failed deletions, such as a DLL still in use, are ignored; the folder itself must
            // exist or Directory.GetFiles throws.
            foreach (string pattern in new string[] { "*.dll", "*.pdb", "*.mdb" })
            {
                foreach (string file in Directory.GetFiles(path, pattern))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// アセンブリの型のインスタンスを作成します
        /// </summary>
        /// <param name="assembly">アセンブリ</param>
        /// <param name="typeName">型の名前</param>
        /// <returns>インスタンス (型がない場合は null)</returns>
        public static object GetObject(Assembly assembly, string typeName)
        {
            Type type = assembly.GetType(typeName);
            // Activator.CreateInstance needs a public parameterless constructor on the type.
            return type == null ? null : Activator.CreateInstance(type);
        }

        /// <summary>
        /// クラスの名前に使える重複しない名前を作成します
        /// </summary>
        internal static string GenerateName()
        {
            // The "_" prefix is needed because the 32 hex digits of the GUID may begin with a
            // digit, which cannot start a class name.
            return "_" + Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// C# のコードを <see cref="GetAssemblyPath"/> のフォルダの DLL にコンパイルして読み込みます
        /// </summary>
        /// <param name="source">コード</param>
        /// <param name="references">参照するアセンブリ</param>
        /// <exception cref="CompileException">コンパイルエラーがあったとき</exception>
        internal static Assembly Compile(string source, string[] references)
        {
            string directory = GetAssemblyPath();
            Directory.CreateDirectory(directory);
            // A fresh GUID file name means each compile writes a new DLL and does not overwrite
            // one that is already loaded.
            CompilerParameters parameters = new CompilerParameters(references, Path.Combine(directory, GenerateName() + ".dll"));
            parameters.CompilerOptions = "/optimize+";
            using (CSharpCodeProvider provider = new CSharpCodeProvider())
            {
                CompilerResults results = provider.CompileAssemblyFromSource(parameters, source);
                // Warnings alone do not fail the compile.
                if (results.Errors.HasErrors)
                {
                    throw new CompileException(results.Errors);
                }
                return Assembly.LoadFile(results.PathToAssembly);
            }
        }

        /// <summary>
        /// アセンブリの型が信頼済みのアセンブリの型だけを継承し、メソッドが信頼済みのアセンブリの型だけを使っているか調べます
        /// </summary>
        /// <param name="assembly">コンパイルしたアセンブリ</param>
        /// <exception cref="TypeRefuseException">信頼済みでない型があったとき</exception>
        internal static void CheckType(Assembly assembly)
        {
            // DeclaredOnly makes each method count only for the type that declares it; nested
            // types are checked on their own, because GetTypes lists them too.
            const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
            foreach (Type type in assembly.GetTypes())
            {
                List<Type> bases = new List<Type>();
                // BaseType is null for interfaces, so only their interfaces are checked.
                if (type.BaseType != null)
                {
                    bases.Add(type.BaseType);
                }
                bases.AddRange(type.GetInterfaces());
                Type refused = bases.Find(x => !IsTrusted(x, assembly));
                if (refused != null)
                {
                    throw new TypeRefuseException(new RefusedType(refused, null, RefuseCause.InconsistentInheritance));
                }

                List<MethodBase> methods = new List<MethodBase>(type.GetMethods(All));
                methods.AddRange(type.GetConstructors(All));
                foreach (MethodBase method in methods)
                {
                    // Abstract and extern methods have no body, so there is no IL to scan.
                    MethodBody body = method.GetMethodBody();
                    if (body == null)
                    {
                        continue;
                    }
                    foreach (int token in GetMemberTokens(body.GetILAsByteArray()))
                    {
                        // The generic arguments of the type and the method are passed so that
                        // tokens using generic parameters can be resolved.
                        MemberInfo member = type.Module.ResolveMember(token,
                            type.IsGenericType ? type.GetGenericArguments() : null,
                            method.IsGenericMethod ? method.GetGenericArguments() : null);
                        List<Type> used = new List<Type>();
                        // For a field or method, the declaring type is checked; for a generic
                        // method, its type arguments are checked as well. A null declaring type,
                        // as with a module-level method, is skipped at the Find below.
                        used.Add(member is Type ? (Type)member : member.DeclaringType);
                        if (member is MethodInfo && ((MethodInfo)member).IsGenericMethod)
                        {
                            used.AddRange(((MethodInfo)member).GetGenericArguments());
                        }
                        refused = used.Find(x => x != null && !IsTrusted(x, assembly));
                        if (refused != null)
                        {
                            throw new TypeRefuseException(new RefusedType(refused, method, RefuseCause.UntrustedAssembly));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 型 (配列・ジェネリックの型引数を含む) が信頼済みのアセンブリかコンパイルしたアセンブリのものかを取得します
        /// </summary>
        private static bool IsTrusted(Type type, Assembly self)
        {
            // Arrays, pointers and by-ref types are judged by their element type, so Foo[] passes
            // only if Foo passes.
            if (type.HasElementType)
            {
                return IsTrusted(type.GetElementType(), self);
            }
            // Open generic parameters belong to no assembly and are accepted.
            if (type.IsGenericParameter)
            {
                return true;
            }
            // For a constructed type like List<Foo>, every type argument must pass; only then does
            // the generic definition's own assembly decide.
            if (type.IsGenericType && !type.IsGenericTypeDefinition &&
                !Array.TrueForAll(type.GetGenericArguments(), x => IsTrusted(x, self)))
            {
                return false;
            }
            // Types defined in the compiled assembly itself are accepted.
            if (type.Assembly == self)
            {
                return true;
            }
            TrustAssembly assembly = new TrustAssembly(type.Assembly);
            // The type's assembly is wrapped in a TrustAssembly and matched against the list with
            // StrictEquals.
            return TrustAssemblies.Exists(x => x.StrictEquals(assembly));
        }

        /// <summary>
        /// IL から型・メソッド・フィールドを指すトークンを取り出します
        /// </summary>
        private static List<int> GetMemberTokens(byte[] il)
        {
            List<int> tokens = new List<int>();
            int i = 0;
            // Each step reads one opcode and then skips its operand, so the index must stay
            // aligned with instruction boundaries.
            while (i < il.Length)
            {
                short value = il[i++];
                // A 0xFE byte starts a two-byte opcode; for example, FE 01 becomes 0xFE01 cast to
                // short, which matches OpCodes.Ceq.Value.
                if (value == 0xFE)
                {
                    value = unchecked((short)(0xFE00 | il[i++]));
                }
                switch (opCodes[value].OperandType)
                {
                    case OperandType.InlineNone:
                        break;
                    case OperandType.InlineField:
                    case OperandType.InlineMethod:
                    case OperandType.InlineType:
                    case OperandType.InlineTok:
                        // Field, method, type and ldtoken operands are 4-byte little-endian
                        // metadata tokens; string and signature tokens fall to the default case
                        // and are not collected.
                        tokens.Add(BitConverter.ToInt32(il, i));
                        i += 4;
                        break;
                    case OperandType.ShortInlineBrTarget:
                    case OperandType.ShortInlineI:
                    case OperandType.ShortInlineVar:
                        i += 1;
                        break;
                    case OperandType.InlineVar:
                        i += 2;
                        break;
                    case OperandType.InlineI8:
                    case OperandType.InlineR:
                        i += 8;
                        break;
                    case OperandType.InlineSwitch:
                        // A switch has a 4-byte count followed by one 4-byte target for each case;
                        // a count of 3 skips 4 + 12 = 16 bytes.
                        i += 4 + BitConverter.ToInt32(il, i) * 4;
                        break;
                    default:
                        // The default case covers the other 4-byte operands, such as InlineI,
                        // InlineBrTarget, InlineString, InlineSig and ShortInlineR.
                        i += 4;
                        break;
                }
            }
            return tokens;
        }
    }
}
