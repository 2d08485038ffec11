/*
 * Builds the snippet list from the "Snippet" folder beside the executable by reading every .txt
 * file in it and its subfolders. Each file becomes one SnippetElement whose name, category and
 * code come from its path and contents, in sorted path order.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace syreMex.Expression
{
    /// <summary>
    /// スニペットファイルを読み込むクラスです
    /// </summary>
    public static class SnippetReader
    {
        /// <summary>
        /// スニペットフォルダのファイルをすべて読み込みます。
        /// ファイル名(拡張子なし)がスニペット名、フォルダ名がカテゴリ、ファイルの内容が入力値になります
        /// </summary>
        /// <returns>読み込んだスニペット(フォルダがない場合は空の配列)</returns>
        public static SnippetElement[] Load()
        {
            string path = Path.Combine(Application.StartupPath, "Snippet");
            List<SnippetElement> list = new List<SnippetElement>();
            if (!Directory.Exists(path))
                return list.ToArray();

            // The trailing separator is trimmed so that Substring(root.Length + 1) below skips
            // exactly one separator.
            string root = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
            string[] files = Directory.GetFiles(path, "*.txt", SearchOption.AllDirectories);
            System.Array.Sort(files);
            for (int i = 0; i < files.Length; i++)
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(files[i]));
                SnippetElement element = new SnippetElement();
                element.SnippetName = Path.GetFileNameWithoutExtension(files[i]);
                // The category is the folder path relative to root, or "" for files directly in
                // root; for example, root "C:\App\Snippet" and file
                // "C:\App\Snippet\Math\Trig\sin.txt" give "Math\Trig".
                element.SnippetCategory = dir.Length > root.Length ? dir.Substring(root.Length + 1) : "";
                element.SnippetCode = File.ReadAllText(files[i], Encoding.UTF8);
                list.Add(element);
            }
            return list.ToArray();
        }
    }
}
