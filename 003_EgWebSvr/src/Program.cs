/*
 * Starts the edge service and keeps the process alive on a Windows Forms message loop.
 */
using System.IO.Ports;
using System.Windows.Forms;
using System.Timers;
using RTedge;
using System.IO.Pipes;

namespace EgWebSvr
{
    public class TagPair
    {
        public string cmd;// 指令
        public EgHgTagRef EdgeTag;
    }
    // 出力値を持つ
    public class TagOutput : TagPair
    {
        public object value;// Tag値 多すぎ型&配列NG(ハマる可能性大)
        public TagOutput()
        {
            value = null;
        }
    }

    static class Program
    {
        [System.STAThread]
        static void Main()
        {
            // A nonzero Startup result exits with code 1 before any window is shown.
            if (new EdgeService().Startup() != 0)
            {
                System.Environment.Exit(1);
            }
            // The blank form holds the message loop open while the timer and pipe task run on
            // other threads; when Cleanup closes it, Main returns.
            Application.Run(new Form { Text = "EgWebSvr" });
        }
    }

}
