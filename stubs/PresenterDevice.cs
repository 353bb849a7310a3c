// Stand-in for the USB presenter (the clicker) and its driver. The real device is not here: this
// class reports one connected device whose serial number and model come from App.config
// (DeviceSn, DeviceModel), reads the device's button events as text lines (one event name a line,
// e.g. "PageDown_Click" or "Function_LongPress"; "Disconnect" and "Connect" unplug and plug it) on
// the loopback TCP port App.config names (DevicePort), and writes what the program sends to the
// device (state data, pen enable, reminder) back to the connected clients, one line each.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace CymeTia.Common
{
    public class PresenterDevice
    {
        /// <summary>连接状态变化（true 已连接）</summary>
        public event Action<bool> ConnectChanged;

        /// <summary>设备按键事件（事件名）</summary>
        public event Action<string> KeyEvent;

        public string DeviceSn { get; private set; }
        public eDevicemodel DeviceModel { get; private set; }

        private readonly List<StreamWriter> clients = new List<StreamWriter>();

        public void Open()
        {
            DeviceSn = ConfigurationManager.AppSettings["DeviceSn"];
            DeviceModel = (eDevicemodel)Enum.Parse(typeof(eDevicemodel), ConfigurationManager.AppSettings["DeviceModel"]);
            int port = int.Parse(ConfigurationManager.AppSettings["DevicePort"]);
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            ConnectChanged?.Invoke(true);
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream);
                StreamWriter writer = new StreamWriter(stream) { AutoFlush = true };
                lock (clients) clients.Add(writer);
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        line = line.Trim();
                        if (line == "Connect" || line == "Disconnect")
                            ConnectChanged?.Invoke(line == "Connect");
                        else if (line.Length > 0)
                            KeyEvent?.Invoke(line);
                    }
                }
                catch (IOException) { }
                finally
                {
                    lock (clients) clients.Remove(writer);
                }
            }
        }

        /// <summary>
        /// 发送数据到设备
        /// </summary>
        public void Send(string data)
        {
            lock (clients)
            {
                foreach (StreamWriter writer in clients.ToArray())
                {
                    try { writer.WriteLine(data); }
                    catch (IOException) { clients.Remove(writer); }
                }
            }
        }
    }
}
