/*
 * Drives the real Form1 over loopback UDP as a test fixture. The constructor picks a port for the
 * form and one for the board socket, sets both as environment variables before the form is built,
 * then clicks connect. Tests use reflection to read private fields and to raise protected event
 * methods, so handlers run as the window wired them. Frames are exchanged as datagrams holding a
 * 4-byte frame ID followed by the frame data. Dispose frees the form and the board socket, so the
 * next test can build a new bench.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using kw_protocol;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TEST_KW_KIP6.Tests
{
    // Form1 as the program builds it, connected (button2) through the can_pipe stand-in to a UDP
    // socket on loopback that plays the board
    public class bench : IDisposable
    {
        public readonly Form1 form;
        private readonly UdpClient board;
        private readonly int bench_port;

        public bench()
        {
            // Port 0 lets the system pick a free port. The 2 s timeout makes receive throw a
            // SocketException, instead of waiting forever, when the form sends nothing.
            board = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            board.Client.ReceiveTimeout = 2000;
            // The probe only borrows a free port number and releases it on dispose, leaving it for
            // the form's socket to bind.
            using (UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                bench_port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
            Environment.SetEnvironmentVariable("CAN_PIPE_PORT", bench_port.ToString());
            Environment.SetEnvironmentVariable("CAN_PIPE_PEER_PORT", ((IPEndPoint)board.Client.LocalEndPoint).Port.ToString());
            form = new Form1();
            click("button2");
        }

        public T get<T>(string field)
        {
            // GetField returns null for an unknown name, so a misspelt field shows as a
            // NullReferenceException. A wrong T throws InvalidCastException.
            return (T)typeof(Form1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public object call(string method, params object[] args)
        {
            return invoke(form, typeof(Form1).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance), args);
        }

        // raises a control's or timer's event as a click or a tick does, through what the window wired
        public void raise(string control, string on_event)
        {
            object target = get<object>(control);
            // Looks up the protected overload that takes exactly one EventArgs, such as OnClick or
            // OnTick.
            invoke(target, target.GetType().GetMethod(on_event, BindingFlags.NonPublic | BindingFlags.Instance,
                                                      null, new[] { typeof(EventArgs) }, null), EventArgs.Empty);
        }

        public void click(string control)
        {
            raise(control, "OnClick");
        }

        // clicks a control whose handler may show a message box, and closes the box; true if one showed
        public bool click_past_message(string control)
        {
            bool shown = false;
            // A Windows Forms timer ticks only while a message loop runs on this thread. It can
            // therefore fire during a modal loop inside the clicked handler, and not after click
            // returns.
            using (System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                closer.Tick += (sender, e) =>
                {
                    // ToArray copies the list first, because closing a form changes OpenForms
                    // during the enumeration.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(open => open != form).ToArray())
                    {
                        box.Close();
                        shown = true;
                    }
                };
                closer.Start();
                click(control);
            }
            return shown;
        }

        private static object invoke(object target, MethodInfo method, params object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the handler's own exception, so a failed assertion or a form error
                // surfaces as itself.
                throw e.InnerException;
            }
        }

        public void set(string control, string text)
        {
            get<Control>(control).Text = text;
        }

        public void select(string combo, int index)
        {
            get<ComboBox>(combo).SelectedIndex = index;
        }

        // the next frame the bench sent: checks its header, returns its data
        public byte[] receive(string header)
        {
            IPEndPoint from = null;
            byte[] datagram = board.Receive(ref from);
            // A header mismatch fails the test before the data is returned.
            Assert.Equal(header, new can_frame_id(BitConverter.ToUInt32(datagram, 0)).DataToString());
            return datagram.Skip(4).ToArray();
        }

        public void send(uint id, params byte[] data)
        {
            byte[] datagram = BitConverter.GetBytes(id).Concat(data).ToArray();
            board.Send(datagram, datagram.Length, new IPEndPoint(IPAddress.Loopback, bench_port));
        }

        // ticks timer1 until the log grows
        public void poll()
        {
            int count = log.Count;
            // Waits at most about one second, 100 rounds of 10 ms. It returns silently if nothing
            // was logged, so callers must check the outcome themselves.
            for (int i = 0; i < 100 && log.Count == count; i++)
            {
                Thread.Sleep(10);
                raise("timer1", "OnTick");
            }
        }

        public bool nothing_sent()
        {
            // Anything the form sends later than 50 ms after this call is not seen.
            Thread.Sleep(50);
            return board.Available == 0;
        }

        public ListBox.ObjectCollection log
        {
            get { return get<ListBox>("listBox1").Items; }
        }

        public string last_log
        {
            // Throws when the log is empty.
            get { return (string)log[log.Count - 1]; }
        }

        public void Dispose()
        {
            form.Dispose();
            board.Close();
        }
    }
}
