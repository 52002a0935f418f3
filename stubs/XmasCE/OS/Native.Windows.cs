// Stand-in for Windows CE's windows seen from another process (XmasCE.OS.Native's FindWindow and
// SendMessage with WM_COPYDATA, as 007 App.Updater asks the program to exit). A process whose form
// gets a window procedure listens on a loopback port, written in a file named by its process id in
// a folder of its X display. FindWindow asks those processes for an open form of the title;
// SendMessage hands dwData and the bytes to the receiver, which passes them to the form's window
// procedure on its UI thread with a real COPYDATASTRUCT, and returns once it has been handled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace XmasCE.OS
{
    public static partial class Native
    {
        private static readonly string windowsFolder = Path.Combine(Path.Combine(Path.GetTempPath(), "XmasCE.windows"),
            (Environment.GetEnvironmentVariable("DISPLAY") ?? string.Empty).Replace(':', '_').Replace('/', '_'));
        /// <summary>The windows of other processes that FindWindow found, with their process's port.</summary>
        private static readonly Dictionary<IntPtr, int> remoteWindows = new Dictionary<IntPtr, int>();
        private static TcpListener windowListener;

        /// <summary>Lets other processes find this process's forms and send them WM_COPYDATA.</summary>
        private static void PublishWindows()
        {
            lock (remoteWindows)
            {
                if (windowListener != null)
                    return;
                windowListener = new TcpListener(IPAddress.Loopback, 0);
                windowListener.Start();
            }
            Directory.CreateDirectory(windowsFolder);
            string file = Path.Combine(windowsFolder, Process.GetCurrentProcess().Id.ToString());
            File.WriteAllText(file, ((IPEndPoint)windowListener.LocalEndpoint).Port.ToString());
            AppDomain.CurrentDomain.ProcessExit += delegate { File.Delete(file); };
            new Thread(delegate()
            {
                while (true)
                {
                    TcpClient client = windowListener.AcceptTcpClient();
                    new Thread(delegate() { Answer(client); }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true, Name = "windows" }.Start();
        }

        /// <summary>Answers another process's FindWindow, or runs its SendMessage here.</summary>
        private static void Answer(TcpClient client)
        {
            using (client)
            using (BinaryReader reader = new BinaryReader(client.GetStream()))
            using (BinaryWriter writer = new BinaryWriter(client.GetStream()))
            {
                if (reader.ReadString() == "FindWindow")
                {
                    writer.Write(OpenForm(reader.ReadString()).ToInt64());
                    return;
                }
                IntPtr hWnd = new IntPtr(reader.ReadInt64()), wParam = new IntPtr(reader.ReadInt64());
                WM msg = (WM)reader.ReadInt32();
                COPYDATASTRUCT data = new COPYDATASTRUCT { dwData = reader.ReadInt32() };
                byte[] bytes = reader.ReadBytes(reader.ReadInt32());
                IntPtr result = IntPtr.Zero;
                Control control = Control.FromHandle(hWnd);
                if (control != null)
                {
                    data.cbData = bytes.Length;
                    data.lpData = Marshal.AllocHGlobal(Math.Max(1, bytes.Length));
                    Marshal.Copy(bytes, 0, data.lpData, bytes.Length);
                    try
                    {
                        control.Invoke(new MethodInvoker(delegate { result = SendMessage(hWnd, msg, wParam, ref data); }));
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(data.lpData);
                    }
                }
                writer.Write(result.ToInt64());
            }
        }

        /// <summary>This process's open form of the title, if its window exists.</summary>
        private static IntPtr OpenForm(string title)
        {
            foreach (Form form in new ArrayList(System.Windows.Forms.Application.OpenForms))
                if (form.IsHandleCreated && form.Text == title)
                    return form.Handle;
            return IntPtr.Zero;
        }

        /// <summary>A window of the title in another process on this display.</summary>
        private static IntPtr FindOtherWindow(string windowName)
        {
            if (!Directory.Exists(windowsFolder))
                return IntPtr.Zero;
            int self = Process.GetCurrentProcess().Id, pid, port;
            foreach (string file in Directory.GetFiles(windowsFolder))
            {
                if (!int.TryParse(Path.GetFileName(file), out pid) || pid == self || !int.TryParse(File.ReadAllText(file), out port))
                    continue;
                try
                {
                    Process.GetProcessById(pid).Dispose();
                    IntPtr hWnd = new IntPtr(Ask(port, delegate(BinaryWriter writer) { writer.Write("FindWindow"); writer.Write(windowName); }));
                    if (hWnd == IntPtr.Zero)
                        continue;
                    lock (remoteWindows)
                        remoteWindows[hWnd] = port;
                    return hWnd;
                }
                catch (Exception e) when (e is ArgumentException || e is SocketException || e is IOException)
                {
                    // The process has ended.
                    File.Delete(file);
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>Sends the data to a window that FindWindow found in another process; false if it is none.</summary>
        private static bool SendToOtherWindow(IntPtr hWnd, WM msg, IntPtr wParam, COPYDATASTRUCT data, out IntPtr result)
        {
            int port;
            result = IntPtr.Zero;
            lock (remoteWindows)
                if (!remoteWindows.TryGetValue(hWnd, out port) || Control.FromHandle(hWnd) != null)
                    return false;
            byte[] bytes = new byte[data.cbData];
            Marshal.Copy(data.lpData, bytes, 0, bytes.Length);
            try
            {
                result = new IntPtr(Ask(port, delegate(BinaryWriter writer)
                {
                    writer.Write("SendMessage");
                    writer.Write(hWnd.ToInt64());
                    writer.Write(wParam.ToInt64());
                    writer.Write((int)msg);
                    writer.Write(data.dwData);
                    writer.Write(bytes.Length);
                    writer.Write(bytes);
                }));
            }
            catch (Exception e) when (e is SocketException || e is IOException)
            {
                // The receiver ended (as asked) before it answered.
            }
            return true;
        }

        /// <summary>Writes a request to the process listening on the port and reads its answer.</summary>
        private static long Ask(int port, Action<BinaryWriter> request)
        {
            using (TcpClient client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, port);
                BinaryWriter writer = new BinaryWriter(client.GetStream());
                request(writer);
                writer.Flush();
                return new BinaryReader(client.GetStream()).ReadInt64();
            }
        }
    }
}
