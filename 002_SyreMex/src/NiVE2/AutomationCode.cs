/*
 * Holds a C# source template for automation scripts, plus four editable strings kept in a
 * serializable object. The template has marked areas for using directives, the namespace, the main
 * body, and extra members. The four properties are plain stored strings with no checks.
 */
using System;

namespace NiVE2 
{
    [Serializable]
    public class AutomationCode
    {
        /// <summary>
        /// Execute records its own thread and starts a timer of 600000 ms, which is ten minutes. If
        /// the timer fires first, the handler aborts that thread. The resulting
        /// ThreadAbortException is caught, the abort is reset, and a CodeTimeoutException is thrown
        /// instead. The finally block stops and disposes the timer so it cannot fire after a normal
        /// return.
        /// </summary>
        public static readonly string AutomationTemplate =
 @"using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Timers;
using NiVE2.Data.Project;
using NiVE2.Drawing;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Property;
using NiVE2.Plugin.Utils;
using NiVE2.CodeDom;
using NiVE2.CodeDom.Automation;
using NiVE2.Utils;
/*Area:Using*/

namespace NiVE2./*Area:Namespace*/
{
    public class AutomationTemplate : IAutomation
    {
        System.Timers.Timer timer = null;
        System.Threading.Thread thread = null;

        public void Execute(IAutomationManager manager)
        {
            thread = System.Threading.Thread.CurrentThread;
            timer = new System.Timers.Timer();
            timer.Interval = 600000;
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
            timer.Start();
            try
            {
                /*Area:MainMethod*/
            }
            catch (System.Threading.ThreadAbortException)
            {
                System.Threading.Thread.ResetAbort();
                throw new CodeTimeoutException();
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
        }

        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            timer.Stop();
            timer.Dispose();
            thread.Abort();
        }

        /*Area:Method,Field*/
    }
}";
        /// <summary>
        /// Each backing field starts as an empty string rather than null, so a getter returns ""
        /// until something is assigned.
        /// </summary>
        private string mainCode = "";
        public string MainCode
        {
            get
            {
                return mainCode;
            }
            set
            {
                mainCode = value;
            }
        }

        private string methodCode = "";
        public string MethodCode
        {
            get
            {
                return methodCode;
            }
            set
            {
                methodCode = value;
            }
        }

        private string usingNamespace = "";
        public string UsingNamespace
        {
            get
            {
                return usingNamespace;
            }
            set
            {
                usingNamespace = value;
            }
        }

        /// <summary>
        /// As with the other setters, any value is stored unchanged, including null.
        /// </summary>
        private string reference = "";
        public string Reference
        {
            get
            {
                return reference;
            }
            set
            {
                reference = value;
            }
        }
    }
}
