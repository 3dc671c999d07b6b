/*
 * Exercises each job of Form1 end to end through a bench. Each test either sets controls, clicks
 * buttons or raises timers and then compares the header and bytes of the frames the form sent, or
 * sends frames as the board and checks what the form logged or put into its controls. Expected
 * payloads are little-endian, many physical values travel in tenths, and unused bytes are 0xFF.
 * The worked numbers trace text-box values to those bytes. Tests run one at a time, because they
 * share loopback sockets, environment variables and the current culture.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using kw_protocol;
using Xunit;

namespace TEST_KW_KIP6.Tests
{
    // one test a job, through Form1's own handlers; the board is a UDP socket
    public class jobs_tests
    {
        /// <summary>
        /// Header of the frames the form broadcasts from source C8 to global FF at priority 6; each
        /// test prefixes the PGN.
        /// </summary>
        const string MODULE = "P=6 DA=FF SA=C8";
        /// <summary>
        /// Service writes and requests leave from source 33 rather than C8.
        /// </summary>
        const string TOOL = "PGN=EF00 P=6 DA=FF SA=33";
        const string REQUEST = "PGN=EA00 P=6 DA=FF SA=33";
        /// <summary>
        /// In the 29-bit layout, 0x18 gives priority 6, EF is the PDU format, C8 the destination
        /// and 80 the source, so these frames reach the form's C8 address.
        /// </summary>
        const uint FROM_BOARD_TO_MODULE = 0x18EFC880;
        const uint REQUEST_TO_MODULE = 0x18EAC880;
        static readonly byte F = 0xFF;

        [Fact]
        public void connect_logs_what_arrives_and_disconnect_stops_polling()
        {
            using (bench b = new bench())
            {
                Assert.Equal("Отсоединить", b.get<Button>("button2").Text);
                Assert.True(b.get<Timer>("timer1").Enabled);

                // The logged fields follow sys_ack's offsets: byte 33h prints as address 51, and
                // PGN bytes 40 FF 00 print as 65344.
                b.send(0x18E8FF80, 0, 0, F, F, 0x33, 0x40, 0xFF, 0);
                b.poll();
                Assert.Contains("Receive  PGN=E800 P=6 DA=FF SA=80", b.last_log);
                Assert.EndsWith(" control=0 group_function=0 address=51 pgn=65344", b.last_log);
                // These bytes use the clock layout that sets_the_clock reads back: 120 / 4 gives
                // 30 s, then 15 min and 10 h, month 12, 56 / 4 gives day 14, and 41 + 1985 gives
                // the year.
                b.send(0x18FEE680, 120, 15, 10, 12, 56, 41, F, F);
                b.poll();
                Assert.EndsWith(" date_time=12/14/2026 10:15:30", b.last_log);

                b.click("button2");
                Assert.Equal("Соединить", b.get<Button>("button2").Text);
                Assert.False(b.get<Timer>("timer1").Enabled);
                // the bench's own port is closed, so a socket that shares no port can take it
                using (UdpClient other = new UdpClient(AddressFamily.InterNetwork) { ExclusiveAddressUse = true })
                {
                    // A SocketException here would fail the test. The socket is closed again at
                    // once, so reconnecting can bind the port.
                    other.Client.Bind(new IPEndPoint(IPAddress.Loopback, int.Parse(Environment.GetEnvironmentVariable("CAN_PIPE_PORT"))));
                }

                // Reconnecting has to bind the same port, because send still targets bench_port.
                b.click("button2");
                b.send(0x18FEE680, 120, 15, 10, 12, 56, 41, F, F);
                b.poll();
                Assert.Contains("Receive  PGN=FEE6", b.last_log);
            }
        }

        [Fact]
        public void clear_empties_the_log()
        {
            using (bench b = new bench())
            {
                // Any broadcast adds a log line, which gives button3 something to clear.
                b.click("FF03_button");
                Assert.NotEmpty(b.log);
                b.click("button3");
                Assert.Empty(b.log);
            }
        }

        [Fact]
        public void input_broadcast()
        {
            using (bench b = new bench())
            {
                b.set("U_IN_textBox", "230.5");
                b.set("WORKING_MMODE_textBox", "2");
                b.set("ON_OFF_BTN_STATE_textBox", "1");
                b.set("PHASE_IN_textBox", "120");
                b.click("FF01_button");
                // 230.5 goes out in tenths, 2305 = 0x0901, low byte first. Mode and button state
                // follow as single bytes, and phase 120 fills two bytes.
                Assert.Equal(new byte[] { 0x01, 0x09, 2, 1, 120, 0, F, F }, b.receive("PGN=FF01 " + MODULE));
                Assert.EndsWith(" v_rms_phase_a=230.5 pm_working_mode=2 on_off_button_status=1 phase_shift_a=120", b.last_log);
                b.set("I_IN_textBox", "5.5");
                b.set("P_IN_textBox", "1500");
                b.click("FF02_button");
                // 5.5 becomes 55 in tenths, while 1500 is sent whole as 0x05DC.
                Assert.Equal(new byte[] { 55, 0, 0xDC, 0x05, F, F, F, F }, b.receive("PGN=FF02 " + MODULE));
                b.set("F_IN_textBox", "50.1");
                b.click("FF03_button");
                // 50.1 gives 501 = 0x01F5.
                Assert.Equal(new byte[] { 0xF5, 0x01, F, F, F, F, F, F }, b.receive("PGN=FF03 " + MODULE));
            }
        }

        [Fact]
        public void output_broadcast()
        {
            using (bench b = new bench())
            {
                b.set("U_OUT_textBox", "220");
                b.set("P_OUT_textBox", "1000");
                b.set("P_OUT_PERCENT_textBox", "40");
                b.click("FF11_button");
                // 220 gives 2200 = 0x0898, 1000 is sent whole as 0x03E8, and the percent takes one
                // byte.
                Assert.Equal(new byte[] { 0x98, 0x08, 0xE8, 0x03, 40, F, F, F }, b.receive("PGN=FF11 " + MODULE));
                b.set("I_OUT_textBox", "4.5");
                b.click("button4");
                // button4 sends FF12, with 4.5 as 45.
                Assert.Equal(new byte[] { 45, 0, F, F, F, F, F, F }, b.receive("PGN=FF12 " + MODULE));
                b.set("F_OUT_textBox", "49.9");
                b.set("SOURCE_OUT_textBox", "2");
                b.click("FF1E_button");
                // 49.9 gives 499 = 0x01F3, followed by the source byte 2.
                Assert.Equal(new byte[] { 0xF3, 0x01, 2, 1, 1, F, F, F }, b.receive("PGN=FF1E " + MODULE));
                b.set("PHASE_OUT_textBox", "240");
                b.click("FF1F_button");
                Assert.Equal(new byte[] { 240, 0, F, F, F, F, F, F }, b.receive("PGN=FF1F " + MODULE));
            }
        }

        [Fact]
        public void bypass_broadcast()
        {
            using (bench b = new bench())
            {
                b.set("U_BYPASS_textBox", "215");
                b.set("P_BYPASS_textBox", "300");
                b.click("FF21_button");
                // 215 gives 2150 = 0x0866, and 300 is sent whole as 0x012C.
                Assert.Equal(new byte[] { 0x66, 0x08, 0x2C, 0x01, F, F, F, F }, b.receive("PGN=FF21 " + MODULE));
                b.set("I_BYPASS_textBox", "1.2");
                b.click("FF22_button");
                Assert.Equal(new byte[] { 12, 0, F, F, F, F, F, F }, b.receive("PGN=FF22 " + MODULE));
                b.set("F_BYPASS_textBox", "50");
                b.click("FF2E_button");
                // 50 gives 500 = 0x01F4.
                Assert.Equal(new byte[] { 0xF4, 0x01, 1, F, F, F, F, F }, b.receive("PGN=FF2E " + MODULE));
                b.set("PHASE_BYPASS_textBox", "5");
                b.click("FF2F_button");
                Assert.Equal(new byte[] { 5, 0, F, F, F, F, F, F }, b.receive("PGN=FF2F " + MODULE));
            }
        }

        [Fact]
        public void inverter_broadcast()
        {
            using (bench b = new bench())
            {
                b.set("U_POSITIVE_textBox", "380");
                b.set("U_NEGATIVE_textBox", "-380");
                b.set("PHASE_I_OUT_textBox", "30");
                b.click("FF31_button");
                // Signed voltages are two's complement in tenths: -380 gives -3800 = 0xF128, and
                // 380 gives 0x0ED8.
                Assert.Equal(new byte[] { 0xD8, 0x0E, 0x28, 0xF1, 30, 0, F, F }, b.receive("PGN=FF31 " + MODULE));
                b.set("I_INVERTER_textBox", "4");
                b.click("FF32_button");
                Assert.Equal(new byte[] { 40, 0, F, F, F, F, F, F }, b.receive("PGN=FF32 " + MODULE));
                b.set("U_INVERTER_textBox", "221");
                b.click("FF38_button");
                // 221 gives 2210 = 0x08A2.
                Assert.Equal(new byte[] { 0xA2, 0x08, F, F, F, F, F, F }, b.receive("PGN=FF38 " + MODULE));
            }
        }

        [Fact]
        public void battery_broadcast()
        {
            using (bench b = new bench())
            {
                b.set("U_BATT_textBox", "262.5");
                b.set("I_BATT_textBox", "-1.5");
                b.set("U_CHARGER_textBox", "270");
                b.set("I_CHARGER_textBox", "1");
                b.click("FF33_button");
                // 262.5 gives 2625 = 0x0A41, -1.5 gives -15 = 0xFFF1, 270 gives 0x0A8C, and 1
                // gives 10.
                Assert.Equal(new byte[] { 0x41, 0x0A, 0xF1, 0xFF, 0x8C, 0x0A, 10, 0 }, b.receive("PGN=FF33 " + MODULE));
                b.set("BAT_PERCENT_textBox", "90");
                b.set("BAT_REMAINING_TIME_textBox", "70000");
                b.set("BAT_WORKING_TIME_textBox", "300");
                b.set("BAT_STATUS_textBox", "2");
                b.click("FF34_button");
                // Remaining time takes four bytes, 70000 = 0x00011170, and working time two, 300 =
                // 0x012C. Percent and status take one byte each.
                Assert.Equal(new byte[] { 90, 0x70, 0x11, 0x01, 0x00, 0x2C, 0x01, 2 }, b.receive("PGN=FF34 " + MODULE));
            }
        }

        [Fact]
        public void temperatures_and_fans_broadcast()
        {
            using (bench b = new bench())
            {
                b.set("T_KKM_textBox", "40");
                b.set("T_BOX_textBox", "-10");
                b.set("T_BAT_textBox", "25");
                b.set("T_INVERTER_textBox", "45");
                b.click("FF35_button");
                // Temperatures go out whole, not in tenths, and -10 is 0xFFF6.
                Assert.Equal(new byte[] { 40, 0, 0xF6, 0xFF, 25, 0, 45, 0 }, b.receive("PGN=FF35 " + MODULE));
                b.set("FUN1_SPEED_textBox", "2000");
                b.set("FUN2_SPEED_textBox", "1500");
                b.click("FF36_button");
                // 2000 = 0x07D0 and 1500 = 0x05DC.
                Assert.Equal(new byte[] { 0xD0, 0x07, 0xDC, 0x05, F, F, F, F }, b.receive("PGN=FF36 " + MODULE));
            }
        }

        [Fact]
        public void fault_status_from_the_alarm_combo()
        {
            using (bench b = new bench())
            {
                b.select("Alarm_comboBox", 0);
                b.click("FF00_button");
                // Index 0 sends eight zero bytes, while index 10 sets only 0x02 in the second
                // byte.
                Assert.Equal(new byte[8], b.receive("PGN=FF00 " + MODULE));
                b.select("Alarm_comboBox", 10);
                b.click("FF00_button");
                Assert.Equal(new byte[] { 0, 0x02, 0, 0, 0, 0, 0, 0 }, b.receive("PGN=FF00 " + MODULE));
            }
        }

        [Fact]
        public void auto_mode_sends_the_fast_and_the_slow_group()
        {
            using (bench b = new bench())
            {
                b.get<CheckBox>("AutoMode_checkBox").Checked = true;
                // Checking the box starts both timers. Their ticks are raised by hand below rather
                // than waited for.
                Assert.True(b.get<Timer>("Sec_0_5_timer").Enabled && b.get<Timer>("Sec_5_timer").Enabled);
                b.raise("Sec_0_5_timer", "OnTick");
                // The fast tick sends these sixteen PGNs in this order, and receive fails on the
                // first header that differs.
                foreach (string pgn in new[] { "FF00", "FF01", "FF02", "FF03", "FF11", "FF12", "FF1E", "FF1F",
                                               "FF21", "FF22", "FF2E", "FF2F", "FF31", "FF32", "FF33", "FF34" })
                {
                    b.receive("PGN=" + pgn + " " + MODULE);
                }
                b.raise("Sec_5_timer", "OnTick");
                // The slow tick sends only the temperature and fan frames.
                b.receive("PGN=FF35 " + MODULE);
                b.receive("PGN=FF36 " + MODULE);
                b.get<CheckBox>("AutoMode_checkBox").Checked = false;
                Assert.False(b.get<Timer>("Sec_0_5_timer").Enabled || b.get<Timer>("Sec_5_timer").Enabled);
            }
        }

        [Fact]
        public void answers_the_setpoint_and_input_status_requests()
        {
            using (bench b = new bench())
            {
                b.set("Setpoint_01h_textBox", "221.5");
                b.set("Setpoint_0Fh_textBox", "3000");
                b.set("Setpoint_17h_textBox", "-5");
                b.select("Setpoint_3Bh_comboBox", 1);
                b.set("Setpoint_3Ch_textBox", "7");
                // Asks the form for PGN 0xFF40, low byte first, as sys_request.data writes it.
                b.send(REQUEST_TO_MODULE, 0x40, 0xFF, 0x00);
                b.poll();
                // The 159-byte reply needs (159 + 6) / 7 = 23 packets. They are announced by a
                // priority-7 BAM carrying the requested PGN in its last three bytes.
                Assert.Equal(new byte[] { 32, 159, 0, 23, F, 0x40, 0xFF, 0 }, b.receive("PGN=EC00 P=7 DA=FF SA=C8"));
                byte[] block = new byte[0];
                for (int i = 1; i <= 23; i++)
                {
                    byte[] transfer = b.receive("PGN=EB00 P=7 DA=FF SA=C8");
                    Assert.Equal(i, transfer[0]);
                    // Strips each sequence byte, so 23 packets give 161 bytes.
                    block = block.Concat(transfer.Skip(1)).ToArray();
                }
                // The setpoints sit at fixed offsets: a float at 0, a UInt16 at 40, an Int32 at
                // 58, the combo index byte at 156 and a UInt16 at 157.
                Assert.Equal(221.5f, BitConverter.ToSingle(block, 0));
                Assert.Equal(3000, BitConverter.ToUInt16(block, 40));
                Assert.Equal(-5, BitConverter.ToInt32(block, 58));
                Assert.Equal(1, block[156]);
                Assert.Equal(7, BitConverter.ToUInt16(block, 157));
                // The two bytes past the announced 159 are the padding of the last packet.
                Assert.Equal(new byte[] { F, F }, block.Skip(159));

                b.send(REQUEST_TO_MODULE, 0x0F, 0xFF, 0x00);
                b.poll();
                // A request for 0x0F is answered with a single FF0F broadcast.
                Assert.Equal(new byte[] { 5, 1, F, F, F, F, F, F }, b.receive("PGN=FF0F " + MODULE));

                int count = b.log.Count;
                b.send(REQUEST_TO_MODULE, 0x33, 0xFF, 0x00);
                b.poll();
                // Only the received request is logged; a request for 0x33 gets no reply.
                Assert.Equal(count + 1, b.log.Count);
                Assert.True(b.nothing_sent());
            }
        }

        [Fact]
        public void follows_the_mode_switch_and_setpoint_writes()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // a PC with a Russian locale still shows the value as develope_setpoints_read parses it
            CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
            using (bench b = new bench())
            {
                // First byte 0x01 sets the working mode from byte 1.
                b.send(FROM_BOARD_TO_MODULE, 0x01, 3, F, F, F, F, F, F);
                b.poll();
                Assert.Equal("3", b.get<TextBox>("WORKING_MMODE_textBox").Text);
                // First byte 0x02 writes a setpoint: byte 1 selects it, and bytes 2 to 5 hold a
                // float.
                b.send(FROM_BOARD_TO_MODULE, new byte[] { 0x02, 0x01 }.Concat(BitConverter.GetBytes(225.5f)).Concat(new[] { F, F }).ToArray());
                b.poll();
                Assert.Equal("225.5", b.get<TextBox>("Setpoint_01h_textBox").Text);
                b.send(FROM_BOARD_TO_MODULE, new byte[] { 0x02, 0x3A }.Concat(BitConverter.GetBytes(2f)).Concat(new[] { F, F }).ToArray());
                b.poll();
                // A setpoint shown in a combo box takes the float as its index, so 2f selects
                // index 2.
                Assert.Equal(2, b.get<ComboBox>("Setpoint_3Ah_comboBox").SelectedIndex);
            }
            CultureInfo.CurrentCulture = culture;
        }

        [Fact]
        public void shows_the_boards_settings_replies()
        {
            using (bench b = new bench())
            {
                // FF70 carries the address and mask, and FF71 carries the gateway plus an IP-type
                // flag whose 1 checks the box. FF72 carries the Modbus address and baud index, and
                // FF73 the dry contacts and the low-battery percent.
                b.send(0x18FF7080, 192, 168, 1, 10, 255, 255, 255, 0);
                b.send(0x18FF7180, 10, 0, 0, 1, 1, F, F, F);
                b.send(0x18FF7280, 17, 3, F, F, F, F, F, F);
                // Each dry-contact byte holds the IN index + 1 in its low nibble and the OUT index
                // + 1 in its high nibble. For example, 0x56 gives IN_5 index 5 and OUT_5 index 4.
                b.send(0x18FF7380, 0x21, 0x12, 0x33, 0x64, 0x56, 20, F, F);
                b.poll();
                Assert.Equal("192.168.1.10", b.get<TextBox>("IPadr_textBox").Text);
                Assert.Equal("255.255.255.0", b.get<TextBox>("NetMask_textBox").Text);
                Assert.Equal("10.0.0.1", b.get<TextBox>("Gate_textBox").Text);
                Assert.True(b.get<CheckBox>("IPtype_checkBox").Checked);
                Assert.Equal("17", b.get<TextBox>("MBadr_textBox").Text);
                Assert.Equal(3, b.get<ComboBox>("MBbaud_comboBox").SelectedIndex);
                Assert.Equal(new[] { 0, 1, 2, 3, 5 }, new[] { 1, 2, 3, 4, 5 }.Select(k => b.get<ComboBox>("IN_" + k + "_comboBox").SelectedIndex));
                Assert.Equal(new[] { 1, 0, 2, 5, 4 }, new[] { 1, 2, 3, 4, 5 }.Select(k => b.get<ComboBox>("OUT_" + k + "_comboBox").SelectedIndex));
                Assert.Equal("20", b.get<TextBox>("PERCENT_LOW_BAT_textBox").Text);
            }
        }

        [Fact]
        public void requests_the_boards_settings()
        {
            using (bench b = new bench())
            {
                b.click("Request_FF70_button");
                b.click("Request_FF71_button");
                b.click("Req_FF72_button");
                b.click("Request_FF73_button");
                foreach (byte pgn in new byte[] { 0x70, 0x71, 0x72, 0x73 })
                {
                    // Each request carries PGN 0x00FF70 to 0x00FF73 in three bytes, low byte
                    // first, in click order.
                    Assert.Equal(new byte[] { pgn, 0xFF, 0 }, b.receive(REQUEST));
                }
            }
        }

        [Fact]
        public void writes_modbus_settings()
        {
            using (bench b = new bench())
            {
                b.set("MBadr_textBox", "17");
                b.select("MBbaud_comboBox", 4);
                b.click("WriteMB_button");
                // 0x72 is followed by the Modbus address and the baud combo's index.
                Assert.Equal(new byte[] { 0x72, 17, 4, F, F, F, F, F }, b.receive(TOOL));

                // With no baud selected, the handler shows a message box and sends nothing.
                b.select("MBbaud_comboBox", -1);
                Assert.True(b.click_past_message("WriteMB_button"));
                Assert.True(b.nothing_sent());
            }
        }

        [Fact]
        public void writes_dry_contacts()
        {
            using (bench b = new bench())
            {
                for (int k = 1; k <= 5; k++)
                {
                    b.select("IN_" + k + "_comboBox", k - 1);
                    b.select("OUT_" + k + "_comboBox", 5 - k);
                }
                b.set("PERCENT_LOW_BAT_textBox", "25");
                b.click("Write_Dry_button");
                // IN_k is at index k-1 and OUT_k at 5-k, so k = 1 gives 0x51 (OUT index 4 + 1
                // high, IN index 0 + 1 low). The percent follows in byte 6.
                Assert.Equal(new byte[] { 0x73, 0x51, 0x42, 0x33, 0x24, 0x15, 25, F }, b.receive(TOOL));
            }
        }

        [Fact]
        public void writes_ip_mask_gateway_and_ip_type()
        {
            using (bench b = new bench())
            {
                b.set("IPadr_textBox", "192.168.0.7");
                b.set("NetMask_textBox", "255.255.0.0");
                b.set("Gate_textBox", "192.168.0.1");
                b.get<CheckBox>("IPtype_checkBox").Checked = true;
                b.click("WriteIP_button");
                b.click("WriteMask_button");
                b.click("WriteGate_button");
                b.click("WriteIPtype_button");
                // Frames arrive in click order: 0x70 with sub-index 0, 1 or 2 for address, mask
                // and gateway plus the four octets, then 0x71 with 1 for the checked box.
                Assert.Equal(new byte[] { 0x70, 0, 192, 168, 0, 7, F, F }, b.receive(TOOL));
                Assert.Equal(new byte[] { 0x70, 1, 255, 255, 0, 0, F, F }, b.receive(TOOL));
                Assert.Equal(new byte[] { 0x70, 2, 192, 168, 0, 1, F, F }, b.receive(TOOL));
                Assert.Equal(new byte[] { 0x71, 1, F, F, F, F, F, F }, b.receive(TOOL));
            }
        }

        [Fact]
        public void sets_the_clock()
        {
            using (bench b = new bench())
            {
                b.click("SetDateTime_button");
                byte[] d = b.receive(TOOL);
                Assert.Equal(0x74, d[0]);
                Assert.Equal(F, d[7]);
                // Undoes the clock layout: seconds and day are sent times four, the year as an
                // offset from 1985, and minutes, hours and month as they are.
                DateTime sent = new DateTime(d[6] + 1985, d[4], d[5] / 4, d[3], d[2], d[1] / 4);
                // Integer division drops quarter steps, so the decoded time never runs ahead of
                // Now, and five seconds covers the delay.
                Assert.InRange((DateTime.Now - sent).TotalSeconds, 0, 5);
            }
        }

        [Fact]
        public void writes_the_id_card()
        {
            using (bench b = new bench())
            {
                // a short ID is refused before the service frame goes out
                b.set("IDcard_textBox", "ABCDEFGHIJ");
                Assert.True(b.click_past_message("Write_IDcard_button"));
                Assert.True(b.nothing_sent());

                string card = "ABCDEFGHIJKLMNOPQRSTUVWXYZ012345678";
                b.set("IDcard_textBox", card);
                b.click("Write_IDcard_button");
                const string CARD_NODE = "PGN=EF00 P=6 DA=F0 SA=33";
                // The service frame goes first to destination F0, as 0x03 followed by the ASCII
                // bytes of the service password constant.
                Assert.Equal(new byte[] { 0x03 }.Concat(Encoding.ASCII.GetBytes(prop_psw.SERVICE_PASSWORD)), b.receive(CARD_NODE));
                for (int part = 0; part < 5; part++)
                {
                    // The 35 characters travel as five frames numbered 0x10 to 0x14, seven
                    // characters each.
                    byte[] expected = new[] { (byte)(0x10 + part) }.Concat(Encoding.ASCII.GetBytes(card.Substring(part * 7, 7))).ToArray();
                    Assert.Equal(expected, b.receive(CARD_NODE));
                }
            }
        }

        [Fact]
        public void reads_the_id_card()
        {
            using (bench b = new bench())
            {
                b.click("Read_ID_card_button");
                // Reading asks destination F0 for PGN 0x00FF60.
                Assert.Equal(new byte[] { 0x60, 0xFF, 0 }, b.receive("PGN=EA00 P=6 DA=F0 SA=33"));

                // a transfer heard from its middle has nothing to join, and is only logged
                b.send(0x1CEBFFF0, 3, 1, 2, 3, 4, 5, 6, 7);
                b.poll();
                Assert.Contains("Receive  PGN=EB00", b.last_log);

                // a transfer cut short is dropped when the next one starts
                b.send(0x1CECFFF0, 32, 35, 0, 5, F, 0x60, 0xFF, 0);
                b.send(0x1CEBFFF0, 1, 1, 2, 3, 4, 5, 6, 7);
                string card = "9876543210ZYXWVUTSRQPONMLKJIHGFEDCB";
                b.send(0x1CECFFF0, 32, 35, 0, 5, F, 0x60, 0xFF, 0);
                for (int i = 0; i < 5; i++)
                {
                    // Sequence numbers 1 to 5, with seven characters each, fill exactly the 35
                    // announced bytes.
                    b.send(0x1CEBFFF0, new[] { (byte)(i + 1) }.Concat(Encoding.ASCII.GetBytes(card.Substring(i * 7, 7))).ToArray());
                }
                b.poll();
                // Only the second transfer's card reaches the text box, so nothing from the
                // cut-short transfer was kept.
                Assert.Equal(card, b.get<TextBox>("IDcard_textBox").Text);
            }
        }
    }
}
