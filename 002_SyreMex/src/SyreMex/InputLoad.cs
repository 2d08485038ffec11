/*
 * Rebuilds a project's media inputs from saved entries that each name a plugin type and a file,
 * handling the entries in order. Audio wrappers reuse an input already built earlier in the same
 * call. Other entries are matched against the given plugin types, then created with Activator,
 * initialized with the host and loaded. When a file is missing at its stored path, its location is
 * rebased from the old project folder to the host's current one. Entries that fail or match
 * nothing are left out, so positions in the result can differ from those in data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using syreMex.Plugin.Interface;
using System.IO;
using System.Windows.Forms;
using System.Web;

namespace syreMex
{
    internal static class InputLoad
    {
        public static IMediaInput[] Load(InputData[] data,Type[] plugins,IHost host,string basePath)
        {
            List<IMediaInput> i = new List<IMediaInput>();
            for (int k = 0; k < data.Length; k++)
            {
                // A wrapper finds its source only if that source's entry came earlier in data and
                // loaded; otherwise nothing is added for the wrapper.
                if (data[k].PluginName.Equals(typeof(InOut.AudioWrapper).FullName))
                {
                    for (int j = 0; j < i.Count; j++)
                    {
                        IMediaInput o = i[j];
                        if (o.FileName.Equals(data[k].Filename))
                        {
                            // The wrapper takes the source's whole audio buffer, and the source
                            // itself also stays in the list.
                            byte[] dat = o.GetAudio();
                            InOut.AudioWrapper a = new InOut.AudioWrapper(dat, o);
                            a.Initialize(host);
                            i.Add(a);
                            break;
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < plugins.Length; j++)
                    {
                        // Plugin names must equal the type's full name exactly; an entry with no
                        // matching type adds nothing and shows no message.
                        if (plugins[j].FullName.Equals(data[k].PluginName))
                        {
                            if(File.Exists(data[k].Filename))
                            {
	                            IMediaInput p = (IMediaInput)Activator.CreateInstance(plugins[j]);
	                            p.Initialize(host);
	                            if (p.LoadFile(data[k].Filename))
	                            {
	                                i.Add(p);
	                            }
	                            else
	                            {
	                                MessageBox.Show("ファイル:" + Path.GetFileName(data[k].Filename) + "の読み込みに失敗しました。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
	                            }
	                            // Ends the plugin search once the matching type has been handled,
	                            // whether or not the load succeeded.
	                            break;
                            }
                            else
                            {
                                // Reached only when the stored path does not exist; the colour
                                // image is created directly, without Initialize, and is still
                                // given that path.
                                if ((data[k].PluginName.Equals(typeof(InOut.ColorImage).FullName)))
                                {
                                    IMediaInput p = new InOut.ColorImage();
                                    if (p.LoadFile(data[k].Filename))
                                    {
                                        i.Add(p);
                                    }
                                    else
                                    {
                                        MessageBox.Show("カラーイメージ:" + data[k].Filename + "の読み込みに失敗しました。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    break;
                                }
                                else
                                {
                                    if (data[k].PluginName.Equals(typeof(InOut.NullObject).FullName))
                                    {
                                        // These types are added without loading any file, so the
                                        // missing path does not matter for them.
                                        i.Add(new InOut.NullObject());//常に成功する
                                    }
                                    else if (data[k].PluginName.Equals(typeof(InOut.CameraInput).FullName))
                                    {
                                        i.Add(new InOut.CameraInput());//常に成功する
                                    }
                                    else
                                    {
                                        // The trailing backslash makes Uri treat each project path
                                        // as a folder; without it MakeRelativeUri would work from
                                        // the parent folder. Example: old base C:\old\proj\ and
                                        // file C:\old\proj\media\a.wav give media/a.wav, which
                                        // joined to new base D:\new\proj\ becomes
                                        // D:\new\proj\media\a.wav.
                                        string workstr = host.ProjectPath;
                                        workstr = workstr.TrimEnd(@"\".ToCharArray());
                                        workstr += @"\";
                                        Uri baseUri = new Uri(workstr);//新しいプロジェクトパス
                                        string workstr2 = basePath.TrimEnd(@"\".ToCharArray()) + @"\";
                                        Uri baseUri2 = new Uri(workstr2);//古いプロジェクトパス
                                        Uri uri = new Uri(data[k].Filename);//ファイルパス
                                        string str = baseUri2.MakeRelativeUri(uri).ToString();//URI上の相対パスを得る
                                        // Undoes the percent-encoding that Uri adds, such as %20
                                        // for a space, before the path is reused.
                                        str = Uri.UnescapeDataString(str);//バーセンテージエンコードを戻す
                                        str = str.Replace('/', @"\"[0]);//「/」を「\」に置き換える
                                        var absolute = new Uri(baseUri, str);//新しい位置を加える
                                        string s = absolute.LocalPath;//ローカルパスを得る
                                        if(File.Exists(s))
                                        {
	                                        // The rebased file goes through the same create,
	                                        // initialize and load steps as the direct case above.
	                                        IMediaInput p = (IMediaInput)Activator.CreateInstance(plugins[j]);
	                                        p.Initialize(host);
	                                        if (p.LoadFile(s))
	                                        {
	                                            i.Add(p);
	                                        }
	                                        else
	                                        {
	                                            MessageBox.Show("ファイル:" + Path.GetFileName(s) + "の読み込みに失敗しました。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
	                                        }
	                                        break;
                                        }
                                        else
                                        {
                                            // The message shows the stored file name, since the
                                            // rebased path was not found either.
                                            MessageBox.Show("ファイル:" + Path.GetFileName(data[k].Filename) + "が見つかりませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return i.ToArray();
        }
    }
}
