/*
 * Appends exception records to a log file written with the SOAP formatter. Log reads the existing
 * array of ErrorLogData from the path and adds a new entry built from the exception and the
 * running program's assembly name. It then rewrites the whole file, so each call reads and writes
 * the full log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Soap;
using System.IO;
using System.Windows.Forms;

namespace syreMex
{
    [Serializable]
    internal class ErrorLogData
    {
        private Exception e;
        private string assembly = "";

        public ErrorLogData(Exception ex)
        {
            e = ex;
            // Records the entry assembly's full name, which includes its version, at the moment
            // the entry is created.
            assembly = System.Reflection.Assembly.GetEntryAssembly().FullName;
        }

        /// <summary>
        /// Reads back the two values under the same keys that GetObjectData writes.
        /// </summary>
        public ErrorLogData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            assembly = (string)info.GetValue("AssemblyFullName", typeof(string));
            e = (Exception)info.GetValue("Exception", typeof(Exception));
        }

        /// <summary>
        /// ソフトのバージョン情報
        /// </summary>
        public string AssemblyFullName
        {
            get { return assembly; }
        }

        /// <summary>
        /// ソフトでの出力のために使われるExceptionの部分
        /// </summary>
        public Exception Exception
        {
            get { return e; }
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("AssemblyFullName", assembly, typeof(string));
            info.AddValue("Exception", e, typeof(Exception));
        }
    }

    internal static class ErrorLog
    {
        public static bool Log(Exception ex, string path)
        {
            SoapFormatter formatter = new SoapFormatter();
            List<ErrorLogData> d = new List<ErrorLogData>();
            if (File.Exists(path))
            {
                try
                {
                    using (FileStream f = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        // The file holds one array rather than a stream of records, so the old
                        // entries are loaded in full before the new one is appended.
                        d.AddRange((ErrorLogData[])formatter.Deserialize(f));
                    }
                }
                catch (Exception s)
                {
                    // After a failed read the list is still empty, so the write below replaces the
                    // old file with a log holding only the new entry.
                    MessageBox.Show(s.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            d.Add(new ErrorLogData(ex));
            try
            {
                // FileMode.Create truncates any existing file; true is returned only when this
                // write succeeds.
                using (FileStream f = new FileStream(path, FileMode.Create))
                {
                    formatter.Serialize(f, d.ToArray());
                }
                return true;
            }
            catch (Exception s)
            {
                MessageBox.Show(s.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
    }
}
