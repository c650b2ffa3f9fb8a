/*
 * Runs one command line through cmd.exe with input, output and error redirected, and hands back
 * everything written to standard output. The appended exit ends the shell after the command, so
 * the blocking read of its output can finish.
 */
using System;
using System.Diagnostics;

namespace GarvoDex.BillingAssistant.UI
{
    /// <summary>
    /// CMD帮助类
    /// </summary>
    public class RunCmd
    {
        /// <summary>
        /// 硬编码 cmd路径
        /// </summary>
        static string CmdPath = "cmd.exe";

        /// <summary>
        /// 命令行模式
        /// </summary>
        public RunCmd()
        {
        }

        public static void run(string cmd, out string output)
        {
            // Trailing '&' characters are trimmed first so the command never ends in '&&exit';
            // e.g. 'dir &' becomes 'dir &exit'.
            cmd = cmd.Trim().TrimEnd('&') + "&exit";
            using (Process p = new Process())
            {
                p.StartInfo.FileName = CmdPath;
                p.StartInfo.UseShellExecute = false;        //是否使用操作系统shell启动
                p.StartInfo.RedirectStandardInput = true;   //接受来自调用程序的输入信息
                p.StartInfo.RedirectStandardOutput = true;  //由调用程序获取输出信息
                p.StartInfo.RedirectStandardError = true;   //重定向标准错误输出
                p.StartInfo.CreateNoWindow = false;         //显示程序窗口
                p.Start();//启动程序
                // Error output is read asynchronously with no handler attached, so stderr is
                // drained and discarded instead of filling its buffer and stalling the process.
                p.BeginErrorReadLine();
                //向cmd窗口发送输入信息
                p.StandardInput.WriteLine(cmd);
                //向标准输入写入要执行的命令。这里使用&是批处理命令的符号，表示前面一个命令不管是否执行成功都执行后面(exit)命令，如果不执行exit命令，后面调用ReadToEnd()方法会假死
                //同类的符号还有&&和||前者表示必须前一个命令执行成功才会执行后面的命令，后者表示必须前一个命令执行失败才会执行后面的命令
                p.StandardInput.AutoFlush = true;
                //获取cmd窗口的输出信息
                output = p.StandardOutput.ReadToEnd();

                p.WaitForExit();//等待程序执行完退出进程
                p.Close();
            }
        }
    }
}
