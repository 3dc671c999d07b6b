/*
 * Drives a test window that builds CAN frames with kw_protocol types, sends them through one
 * can_channel and adds a readable line to listBox1 for each frame sent. Three send helpers share
 * that channel and that log. Send_Request asks for a settings group by PGN. Send_Spc_Cmd sends
 * write commands built from the settings tabs. power_module_send_broadcast_frame sends measurement
 * frames, filled from text boxes, that carry a power-module source address. Handlers that parse
 * user input show a message box and send nothing when a field is invalid. InitializeComponent must
 * run before any handler, because it creates the controls.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using can_pipe;
using kw_protocol;

namespace TEST_KW_KIP6
{
    public partial class Form1 : Form
    {
        private kw_protocol.sys_assembl_data m_assembl;
        private kw_protocol.sys_fragmentation_data m_fragmentation;
        private System.Windows.Forms.CheckBox AutoMode_checkBox;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Button FF03_button;
        private System.Windows.Forms.Button FF02_button;
        private System.Windows.Forms.Button FF01_button;
        /// <summary>
        /// Parsed by send_FF03 as a float with the invariant culture, so the decimal separator is a
        /// dot, for example 50.0.
        /// </summary>
        private System.Windows.Forms.TextBox F_IN_textBox;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        /// <summary>
        /// Parsed by send_FF02 with Convert.ToUInt16, so only whole numbers from 0 to 65535 are
        /// accepted here.
        /// </summary>
        private System.Windows.Forms.TextBox P_IN_textBox;
        /// <summary>
        /// Read by send_FF02 as the phase A RMS current, a float written in invariant format such
        /// as 4.75.
        /// </summary>
        private System.Windows.Forms.TextBox I_IN_textBox;
        private System.Windows.Forms.Label label5;
        /// <summary>
        /// Parsed by send_FF01 as a byte, so only 0 to 255 fit into on_off_button_status.
        /// </summary>
        private System.Windows.Forms.TextBox ON_OFF_BTN_STATE_textBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// Parsed by send_FF01 as a byte into pm_working_mode; a value such as 300 throws
        /// OverflowException.
        /// </summary>
        private System.Windows.Forms.TextBox WORKING_MMODE_textBox;
        /// <summary>
        /// Parsed by send_FF01 as a UInt16 phase shift; negative or fractional text throws before
        /// anything is sent.
        /// </summary>
        private System.Windows.Forms.TextBox PHASE_IN_textBox;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Read by send_FF01 as the phase A RMS voltage, a float in invariant format such as 230.5.
        /// </summary>
        private System.Windows.Forms.TextBox U_IN_textBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Button FF1F_button;
        private System.Windows.Forms.Button FF1E_button;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Button FF11_button;
        private System.Windows.Forms.TextBox PHASE_I_OUT_textBox;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.TextBox PHASE_OUT_textBox;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox P_OUT_PERCENT_textBox;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox SOURCE_OUT_textBox;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox F_OUT_textBox;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox I_OUT_textBox;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox P_OUT_textBox;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox U_OUT_textBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Button FF2F_button;
        private System.Windows.Forms.Button FF2E_button;
        private System.Windows.Forms.Button FF22_button;
        private System.Windows.Forms.Button FF21_button;
        private System.Windows.Forms.TextBox PHASE_BYPASS_textBox;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox F_BYPASS_textBox;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.TextBox I_BYPASS_textBox;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.TextBox P_BYPASS_textBox;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.TextBox U_BYPASS_textBox;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.Button FF38_button;
        private System.Windows.Forms.Button FF32_button;
        private System.Windows.Forms.Button FF31_button;
        private System.Windows.Forms.TextBox U_NEGATIVE_textBox;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.TextBox U_POSITIVE_textBox;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.TextBox U_INVERTER_textBox;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.TextBox I_INVERTER_textBox;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.Button FF34_button;
        private System.Windows.Forms.Button FF33_button;
        private System.Windows.Forms.TextBox I_CHARGER_textBox;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.TextBox U_CHARGER_textBox;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.TextBox I_BATT_textBox;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.TextBox U_BATT_textBox;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.TextBox BAT_STATUS_textBox;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox BAT_WORKING_TIME_textBox;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.TextBox BAT_REMAINING_TIME_textBox;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.TextBox BAT_PERCENT_textBox;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.TabPage tabPage6;
        private System.Windows.Forms.Button FF36_button;
        private System.Windows.Forms.Button FF35_button;
        private System.Windows.Forms.TextBox FUN2_SPEED_textBox;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.TextBox FUN1_SPEED_textBox;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.TextBox T_INVERTER_textBox;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.TextBox T_BAT_textBox;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.TextBox T_BOX_textBox;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.TextBox T_KKM_textBox;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.TabPage tabPage7;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.ComboBox comboBox1;
        protected internal System.Windows.Forms.TabControl tabControl2;
        private System.Windows.Forms.TabPage tabPage8;
        private System.Windows.Forms.TextBox Setpoint_01h_textBox;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.TabPage tabPage9;
        private System.Windows.Forms.TextBox Setpoint_02h_textBox;
        private System.Windows.Forms.Label label41;
        private System.Windows.Forms.TabPage tabPage10;
        private System.Windows.Forms.TextBox Setpoint_03h_textBox;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.TabPage tabPage11;
        private System.Windows.Forms.TextBox Setpoint_04h_textBox;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.TabPage tabPage12;
        private System.Windows.Forms.TextBox Setpoint_05h_textBox;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.TabPage tabPage13;
        private System.Windows.Forms.TextBox Setpoint_06h_textBox;
        private System.Windows.Forms.Label label45;
        private System.Windows.Forms.TabPage tabPage14;
        private System.Windows.Forms.TabPage tabPage15;
        private System.Windows.Forms.TabPage tabPage16;
        private System.Windows.Forms.TextBox Setpoint_09h_textBox;
        private System.Windows.Forms.Label label46;
        private System.Windows.Forms.TabPage tabPage17;
        private System.Windows.Forms.TabPage tabPage18;
        private System.Windows.Forms.TabPage tabPage19;
        private System.Windows.Forms.TextBox Setpoint_0Ch_textBox;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.TabPage tabPage20;
        private System.Windows.Forms.TextBox Setpoint_0Dh_textBox;
        private System.Windows.Forms.Label label48;
        private System.Windows.Forms.TabPage tabPage21;
        private System.Windows.Forms.TextBox Setpoint_0Eh_textBox;
        private System.Windows.Forms.Label label49;
        private System.Windows.Forms.TabPage tabPage22;
        private System.Windows.Forms.TextBox Setpoint_0Fh_textBox;
        private System.Windows.Forms.Label label50;
        private System.Windows.Forms.TabPage tabPage23;
        private System.Windows.Forms.TextBox Setpoint_10h_textBox;
        private System.Windows.Forms.Label label51;
        private System.Windows.Forms.TabPage tabPage24;
        private System.Windows.Forms.TextBox Setpoint_11h_textBox;
        private System.Windows.Forms.Label label54;
        private System.Windows.Forms.TabPage tabPage25;
        private System.Windows.Forms.TextBox Setpoint_12h_textBox;
        private System.Windows.Forms.Label label52;
        private System.Windows.Forms.TabPage tabPage26;
        private System.Windows.Forms.TextBox Setpoint_13h_textBox;
        private System.Windows.Forms.Label label55;
        private System.Windows.Forms.TabPage tabPage27;
        private System.Windows.Forms.TextBox Setpoint_14h_textBox;
        private System.Windows.Forms.Label label53;
        private System.Windows.Forms.TabPage tabPage28;
        private System.Windows.Forms.TextBox Setpoint_15h_textBox;
        private System.Windows.Forms.Label label56;
        private System.Windows.Forms.TabPage tabPage29;
        private System.Windows.Forms.TextBox Setpoint_16h_textBox;
        private System.Windows.Forms.Label label57;
        private System.Windows.Forms.TabPage tabPage30;
        private System.Windows.Forms.TextBox Setpoint_17h_textBox;
        private System.Windows.Forms.Label label58;
        private System.Windows.Forms.TabPage tabPage31;
        private System.Windows.Forms.TextBox Setpoint_18h_textBox;
        private System.Windows.Forms.Label label59;
        private System.Windows.Forms.TabPage tabPage32;
        private System.Windows.Forms.TextBox Setpoint_19h_textBox;
        private System.Windows.Forms.Label label60;
        private System.Windows.Forms.TabPage tabPage33;
        private System.Windows.Forms.TextBox Setpoint_1Ah_textBox;
        private System.Windows.Forms.Label label61;
        private System.Windows.Forms.TabPage tabPage34;
        private System.Windows.Forms.TextBox Setpoint_1Bh_textBox;
        private System.Windows.Forms.Label label62;
        private System.Windows.Forms.TabPage tabPage35;
        private System.Windows.Forms.TextBox Setpoint_1Ch_textBox;
        private System.Windows.Forms.Label label63;
        private System.Windows.Forms.TabPage tabPage36;
        private System.Windows.Forms.TextBox Setpoint_1Dh_textBox;
        private System.Windows.Forms.Label label64;
        private System.Windows.Forms.TabPage tabPage37;
        private System.Windows.Forms.TextBox Setpoint_1Eh_textBox;
        private System.Windows.Forms.Label label65;
        private System.Windows.Forms.TabPage tabPage38;
        private System.Windows.Forms.TextBox Setpoint_1Fh_textBox;
        private System.Windows.Forms.Label label66;
        private System.Windows.Forms.TabPage tabPage39;
        private System.Windows.Forms.TextBox Setpoint_20h_textBox;
        private System.Windows.Forms.Label label67;
        private System.Windows.Forms.TabPage tabPage41;
        private System.Windows.Forms.TextBox Setpoint_21h_textBox;
        private System.Windows.Forms.Label label68;
        private System.Windows.Forms.TabPage tabPage42;
        private System.Windows.Forms.TextBox Setpoint_22h_textBox;
        private System.Windows.Forms.Label label70;
        private System.Windows.Forms.TabPage tabPage43;
        private System.Windows.Forms.TextBox Setpoint_23h_textBox;
        private System.Windows.Forms.Label label71;
        private System.Windows.Forms.TabPage tabPage44;
        private System.Windows.Forms.TextBox Setpoint_24h_textBox;
        private System.Windows.Forms.Label label69;
        private System.Windows.Forms.TabPage tabPage40;
        private System.Windows.Forms.TextBox Setpoint_25h_textBox;
        private System.Windows.Forms.Label label73;
        private System.Windows.Forms.TabPage tabPage45;
        private System.Windows.Forms.TextBox Setpoint_26h_textBox;
        private System.Windows.Forms.Label label72;
        private System.Windows.Forms.TabPage tabPage46;
        private System.Windows.Forms.TextBox Setpoint_27h_textBox;
        private System.Windows.Forms.Label label74;
        private System.Windows.Forms.TabPage tabPage47;
        private System.Windows.Forms.TextBox Setpoint_28h_textBox;
        private System.Windows.Forms.Label label75;
        private System.Windows.Forms.TabPage tabPage48;
        private System.Windows.Forms.TextBox Setpoint_29h_textBox;
        private System.Windows.Forms.Label label76;
        private System.Windows.Forms.TabPage tabPage49;
        private System.Windows.Forms.TextBox Setpoint_2Ah_textBox;
        private System.Windows.Forms.Label label77;
        private System.Windows.Forms.TabPage tabPage50;
        private System.Windows.Forms.TextBox Setpoint_2Bh_textBox;
        private System.Windows.Forms.Label label79;
        private System.Windows.Forms.TabPage tabPage51;
        private System.Windows.Forms.TextBox Setpoint_2Ch_textBox;
        private System.Windows.Forms.Label label81;
        private System.Windows.Forms.TabPage tabPage52;
        private System.Windows.Forms.TextBox Setpoint_2Dh_textBox;
        private System.Windows.Forms.Label label80;
        private System.Windows.Forms.TabPage tabPage53;
        private System.Windows.Forms.TextBox Setpoint_2Eh_textBox;
        private System.Windows.Forms.Label label82;
        private System.Windows.Forms.TabPage tabPage54;
        private System.Windows.Forms.TextBox Setpoint_2Fh_textBox;
        private System.Windows.Forms.Label label83;
        private System.Windows.Forms.TabPage tabPage55;
        private System.Windows.Forms.TextBox Setpoint_30h_textBox;
        private System.Windows.Forms.Label label78;
        private System.Windows.Forms.TabPage tabPage56;
        private System.Windows.Forms.TextBox Setpoint_31h_textBox;
        private System.Windows.Forms.Label label84;
        private System.Windows.Forms.TabPage tabPage57;
        private System.Windows.Forms.TextBox Setpoint_32h_textBox;
        private System.Windows.Forms.Label label85;
        private System.Windows.Forms.TabPage tabPage58;
        private System.Windows.Forms.TabPage tabPage59;
        private System.Windows.Forms.TabPage tabPage60;
        private System.Windows.Forms.TabPage tabPage61;
        private System.Windows.Forms.TabPage tabPage62;
        private System.Windows.Forms.TabPage tabPage63;
        private System.Windows.Forms.TabPage tabPage64;
        private System.Windows.Forms.ComboBox Setpoint_39h_comboBox;
        private System.Windows.Forms.Label label86;
        private System.Windows.Forms.TabPage tabPage65;
        private System.Windows.Forms.ComboBox Setpoint_3Ah_comboBox;
        private System.Windows.Forms.Label label87;
        private System.Windows.Forms.TabPage tabPage66;
        private System.Windows.Forms.ComboBox Setpoint_3Bh_comboBox;
        private System.Windows.Forms.Label label88;
        private System.Windows.Forms.TabPage tabPage67;
        private System.Windows.Forms.TextBox Setpoint_3Ch_textBox;
        private System.Windows.Forms.Label label89;
        private System.Windows.Forms.TabPage tabPage69;
        private System.Windows.Forms.Button FF00_button;
        private System.Windows.Forms.Label label91;
        private System.Windows.Forms.ComboBox Alarm_comboBox;
        private System.Windows.Forms.TabPage tabPage75;
        private System.Windows.Forms.Button Write_IDcard_button;
        private System.Windows.Forms.Button Read_ID_card_button;
        private System.Windows.Forms.Label label105;
        private System.Windows.Forms.TextBox IDcard_textBox;
        private System.Windows.Forms.TabPage tabPage70;
        private System.Windows.Forms.TabControl tabControl3;
        private System.Windows.Forms.TabPage tabPage71;
        /// <summary>
        /// Its Checked state is copied as-is into prop_kip6_write_ip_type.ip_type when
        /// WriteIPtype_button is clicked.
        /// </summary>
        private System.Windows.Forms.CheckBox IPtype_checkBox;
        /// <summary>
        /// Must hold a dotted address of exactly four parts, each from 0 to 255, as required by
        /// develope_ip_string.
        /// </summary>
        private System.Windows.Forms.TextBox Gate_textBox;
        private System.Windows.Forms.Label label94;
        /// <summary>
        /// Same four-part dotted format as the address box; it is parsed by develope_ip_string in
        /// WriteMask_button_Click.
        /// </summary>
        private System.Windows.Forms.TextBox NetMask_textBox;
        private System.Windows.Forms.Label label93;
        /// <summary>
        /// Parsed by develope_ip_string in WriteIP_button_Click; text such as 192.168.1 is rejected
        /// for having only three parts.
        /// </summary>
        private System.Windows.Forms.TextBox IPadr_textBox;
        private System.Windows.Forms.Label label92;
        private System.Windows.Forms.TabPage tabPage72;
        private System.Windows.Forms.Button Req_FF72_button;
        private System.Windows.Forms.Label label96;
        private System.Windows.Forms.Label label95;
        /// <summary>
        /// Parsed with Convert.ToByte, so a Modbus address outside 0 to 255, or non-numeric text,
        /// aborts the write.
        /// </summary>
        private System.Windows.Forms.TextBox MBadr_textBox;
        /// <summary>
        /// The item order must match ENUM_MB_BAUD, because the selected index is cast straight to
        /// that enum: item 0 becomes value 0, item 1 becomes value 1.
        /// </summary>
        private System.Windows.Forms.ComboBox MBbaud_comboBox;
        private System.Windows.Forms.TabPage tabPage73;
        private System.Windows.Forms.Button Request_FF73_button;
        private System.Windows.Forms.Label label104;
        /// <summary>
        /// Converted to a byte for battery_percent_as_low; this form checks nothing beyond the byte
        /// range of 0 to 255.
        /// </summary>
        private System.Windows.Forms.TextBox PERCENT_LOW_BAT_textBox;
        private System.Windows.Forms.Label label103;
        private System.Windows.Forms.Label label102;
        private System.Windows.Forms.Label label101;
        private System.Windows.Forms.Label label100;
        private System.Windows.Forms.Label label99;
        /// <summary>
        /// In the OUT_1 to OUT_5 combos, item i is sent as ENUM_DRY_CONTACT_OUTPUT_FUNCTION value i
        /// + 1, so the list order must follow the enum starting from its value 1.
        /// </summary>
        private System.Windows.Forms.ComboBox OUT_5_comboBox;
        private System.Windows.Forms.ComboBox OUT_4_comboBox;
        private System.Windows.Forms.ComboBox OUT_3_comboBox;
        private System.Windows.Forms.ComboBox OUT_2_comboBox;
        private System.Windows.Forms.ComboBox OUT_1_comboBox;
        /// <summary>
        /// In the IN_1 to IN_5 combos, item i is sent as ENUM_DRY_CONTACT_INPUT_FUNCTION value i +
        /// 1, so the list order must follow the enum starting from its value 1.
        /// </summary>
        private System.Windows.Forms.ComboBox IN_5_comboBox;
        private System.Windows.Forms.ComboBox IN_4_comboBox;
        private System.Windows.Forms.ComboBox IN_3_comboBox;
        private System.Windows.Forms.ComboBox IN_2_comboBox;
        private System.Windows.Forms.ComboBox IN_1_comboBox;
        private System.Windows.Forms.Label label98;
        private System.Windows.Forms.Label label97;
        private System.Windows.Forms.TabPage tabPage74;
        private System.Windows.Forms.Label label106;
        private System.Windows.Forms.Button SetDateTime_button;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button2;
        /// <summary>
        /// Log of the frames this form sends; each send helper adds one line and selects it, so the
        /// list scrolls to the newest entry.
        /// </summary>
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Button WriteMB_button;
        private System.Windows.Forms.Button Write_Dry_button;
        private System.Windows.Forms.Button Request_FF71_button;
        private System.Windows.Forms.Button Request_FF70_button;
        private System.Windows.Forms.Button WriteIPtype_button;
        private System.Windows.Forms.Button WriteGate_button;
        private System.Windows.Forms.Button WriteMask_button;
        private System.Windows.Forms.Button WriteIP_button;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Timer Sec_0_5_timer;
        private System.Windows.Forms.Timer Sec_5_timer;
        /// <summary>
        /// The single CAN channel that all three send helpers write to; the field initializer
        /// creates it before the constructor body runs.
        /// </summary>
        private can_channel can_pipe = new can_channel();
        private uint flag_connect = 0;
        private System.ComponentModel.IContainer components = null;

        public Form1()
        {
            // InitializeComponent creates and lays out the controls declared above; every control
            // field stays null until it runs, so it must come before any other use of them.
            InitializeComponent();
           
        }
        
        /// <summary>
        /// Formats one frame as a log line: local time to the millisecond, the prefix, the
        /// identifier fields decoded by kw_protocol.can_frame_id, then a data label followed by
        /// each payload byte as two uppercase hex digits. For data {0x01, 0xAB} the line ends with
        /// "01 AB ", each byte followed by a space. An empty payload leaves the label with no bytes
        /// after it. Callers add their own decoded description after this text.
        /// </summary>
        private string view_can_frame(can_pipe.can_frame frame, string prefix)
        {
            DateTime dt = DateTime.Now;
            // HH gives a 24-hour clock and fff gives milliseconds, so frames sent within the same
            // second can still be told apart in the log.
            string ret_string = dt.ToString("HH:mm:ss.fff") + " " + prefix + " ";
            // The raw identifier is wrapped in can_frame_id only so its fields can be shown as
            // text through DataToString.
            kw_protocol.can_frame_id can_frame_id = new kw_protocol.can_frame_id(frame.id);
            ret_string += " " + can_frame_id.DataToString() + " ";
            ret_string += " Данные: ";
            for (int i = 0; i < frame.data.Length; i++)
            {
                // X2 pads every byte to two digits, so 0x05 prints as 05 and the columns stay
                // aligned from line to line.
                ret_string += frame.data[i].ToString("X2") + " ";
            }
            return (ret_string);
        }
        /// <summary>
        /// Asks the board to send the settings group named by requested_pgn, then logs the outgoing
        /// frame together with its decoded payload.
        /// </summary>
        private void Send_Request(kw_protocol.ENUM_PGN_CODES requested_pgn)
        {
            // Fixed for every request: REGULAR_MSG priority, GLOBAL destination and BKIP6 source;
            // only the payload changes between calls.
            const byte protocol_priority = (byte)kw_protocol.ENUM_PRIORITY.REGULAR_MSG;
            const byte dest_address = (byte)kw_protocol.ENUM_DEVICE_ADDRESS.GLOBAL;
            const byte protocol_source_address = (byte)kw_protocol.ENUM_DEVICE_ADDRESS.BKIP6;

            kw_protocol.can_frame_id can_frame_id = new kw_protocol.can_frame_id();
            // The frame's own PGN is always PGN_EA00_REQUEST. The PGN actually wanted travels in the
            // payload via sys_request.
            can_frame_id.PGN = (ushort)kw_protocol.ENUM_PGN_CODES.PGN_EA00_REQUEST;
            can_frame_id.priority = protocol_priority;
            can_frame_id.DA = dest_address;
            can_frame_id.SA = protocol_source_address;

            kw_protocol.sys_request can_frame_data = new kw_protocol.sys_request();
            // The enum is widened to uint for sys_request.pgn; the bytes actually sent are then
            // taken from its data property.
            can_frame_data.pgn = (uint)requested_pgn;

            can_pipe.can_frame frame = new can_frame();
            // ID is read only after all four fields are set, so the raw identifier reflects the
            // PGN, priority, DA and SA assigned above.
            frame.id = can_frame_id.ID;
            frame.data = can_frame_data.data;
            // The frame is sent before it is logged, so if send_frame throws, no log line is added
            // for that frame.
            this.can_pipe.send_frame(frame);
            String s = view_can_frame(frame, "Send");
            s += can_frame_data.DataToString();
            listBox1.Items.Add(s);
            // Selecting the last item scrolls the list to the line just added; the other send
            // helpers do the same.
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }
        /// <summary>
        /// Sends a payload the caller has already built and logs it with the description the caller
        /// passes. The write handlers take both values from the same prop_kip6_* object, so the
        /// logged text describes the bytes that were sent.
        /// </summary>
        private void Send_Spc_Cmd(byte[] frame_data, string description_data_frame)
        {
            const byte protocol_priority = (byte)kw_protocol.ENUM_PRIORITY.REGULAR_MSG;
            const byte dest_address = (byte)kw_protocol.ENUM_DEVICE_ADDRESS.GLOBAL;
            const byte protocol_source_address = (byte)kw_protocol.ENUM_DEVICE_ADDRESS.BKIP6;
            kw_protocol.can_frame_id can_frame_id = new kw_protocol.can_frame_id();
            // This is the only header field that differs from Send_Request: requests use
            // PGN_EA00_REQUEST, while these write commands use this proprietary PGN.
            can_frame_id.PGN = (ushort)kw_protocol.ENUM_PGN_CODES.PGN_KVARK_EF00_proprietary_B;
            can_frame_id.priority = protocol_priority;
            can_frame_id.DA = dest_address;
            can_frame_id.SA = protocol_source_address;

            can_pipe.can_frame frame = new can_frame();
            frame.id = can_frame_id.ID;
            // frame_data is used exactly as given; its length and layout come entirely from the
            // caller's prop_kip6_* object.
            frame.data = frame_data;
            this.can_pipe.send_frame(frame);
            String s = view_can_frame(frame, "Send");
            s += description_data_frame;
            listBox1.Items.Add(s);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }

        /// <summary>
        /// Only sends the request for the Modbus settings group; this method does not wait for or
        /// read any reply.
        /// </summary>
        private void Req_FF72_button_Click(object sender, EventArgs e)
        {
            
            Send_Request(kw_protocol.ENUM_PGN_CODES.REQ_MODBUS_SETTINGS);
            
        }

        /// <summary>
        /// Builds a Modbus settings write from the address box and the baud combo, then sends it
        /// through Send_Spc_Cmd. A conversion error or a missing selection lands in the catch,
        /// which shows a message and returns without sending anything.
        /// </summary>
        private void WriteMB_button_Click(object sender, EventArgs e)
        {
            kw_protocol.prop_kip6_write_mb_settings frame_data = new kw_protocol.prop_kip6_write_mb_settings();
                try
            {
                // Convert.ToByte throws FormatException for empty or non-numeric text and
                // OverflowException for values such as 256 or -1; both reach the catch below.
                frame_data.mb_adr = Convert.ToByte(MBadr_textBox.Text);
                // An unselected combo (-1) would cast silently to an invalid baud code, so it is
                // turned into an exception for the catch below.
                if (MBbaud_comboBox.SelectedIndex == -1) throw new Exception();
                // Direct cast: combo index 2 becomes ENUM_MB_BAUD value 2, so the combo items must
                // stay in enum order.
                frame_data.mb_baud = (kw_protocol.ENUM_MB_BAUD)(MBbaud_comboBox.SelectedIndex);
            }
            catch
            {
                MessageBox.Show("Write MB settings. Не все поля заполнены корректно. Проверьте правильность заполнения и повторите тпопытку. ");
                return;
            }
            Send_Spc_Cmd(frame_data.data, frame_data.DataToString());
        }

        /// <summary>
        /// Writes the functions of five dry-contact inputs and five outputs, plus the low-battery
        /// threshold, in one command. All eleven fields must be valid; otherwise the catch shows a
        /// message and nothing is sent.
        /// </summary>
        private void Write_Dry_button_Click(object sender, EventArgs e)
        {
            kw_protocol.prop_kip6_write_dry_settings frame_data = new kw_protocol.prop_kip6_write_dry_settings();
            try
            {
                // All ten combos are checked together before any cast, so no enum value is ever
                // built from an index of -1.
                if ((IN_1_comboBox.SelectedIndex == -1)
                  || (IN_2_comboBox.SelectedIndex == -1)
                  || (IN_3_comboBox.SelectedIndex == -1)
                  || (IN_4_comboBox.SelectedIndex == -1)
                  || (IN_5_comboBox.SelectedIndex == -1)
                  || (OUT_1_comboBox.SelectedIndex == -1)
                  || (OUT_2_comboBox.SelectedIndex == -1)
                  || (OUT_3_comboBox.SelectedIndex == -1)
                  || (OUT_4_comboBox.SelectedIndex == -1)
                  || (OUT_5_comboBox.SelectedIndex == -1)) throw new Exception();

                // Index plus one: the first item (index 0) is sent as enum value 1 and the third
                // (index 2) as 3, so enum value 0 cannot be chosen from these combos.
                frame_data.in_1 = (kw_protocol.ENUM_DRY_CONTACT_INPUT_FUNCTION)(IN_1_comboBox.SelectedIndex + 1);
                frame_data.in_2 = (kw_protocol.ENUM_DRY_CONTACT_INPUT_FUNCTION)(IN_2_comboBox.SelectedIndex + 1);
                frame_data.in_3 = (kw_protocol.ENUM_DRY_CONTACT_INPUT_FUNCTION)(IN_3_comboBox.SelectedIndex + 1);
                frame_data.in_4 = (kw_protocol.ENUM_DRY_CONTACT_INPUT_FUNCTION)(IN_4_comboBox.SelectedIndex + 1);
                frame_data.in_5 = (kw_protocol.ENUM_DRY_CONTACT_INPUT_FUNCTION)(IN_5_comboBox.SelectedIndex + 1);

                frame_data.out_1 = (kw_protocol.ENUM_DRY_CONTACT_OUTPUT_FUNCTION)(OUT_1_comboBox.SelectedIndex + 1);
                frame_data.out_2 = (kw_protocol.ENUM_DRY_CONTACT_OUTPUT_FUNCTION)(OUT_2_comboBox.SelectedIndex + 1);
                frame_data.out_3 = (kw_protocol.ENUM_DRY_CONTACT_OUTPUT_FUNCTION)(OUT_3_comboBox.SelectedIndex + 1);
                frame_data.out_4 = (kw_protocol.ENUM_DRY_CONTACT_OUTPUT_FUNCTION)(OUT_4_comboBox.SelectedIndex + 1);
                frame_data.out_5 = (kw_protocol.ENUM_DRY_CONTACT_OUTPUT_FUNCTION)(OUT_5_comboBox.SelectedIndex + 1);
                // Parsed after the combo fields are filled in; if it fails, the catch still throws
                // away the whole frame_data, so no partial settings are sent.
                frame_data.battery_percent_as_low = Convert.ToByte(PERCENT_LOW_BAT_textBox.Text);
            }
            catch
            {
                MessageBox.Show("Write dry settings. Не все поля заполнены корректно. Проверьте правильность заполнения и повторите тпопытку. ");
                return;
            }
            Send_Spc_Cmd(frame_data.data, frame_data.DataToString());
        }

        

        private void Request_FF73_button_Click(object sender, EventArgs e)
        {
            Send_Request(kw_protocol.ENUM_PGN_CODES.REQ_DRY_SETTINGS);
        }


        /// <summary>
        /// Sends the PC's local time, taken at the moment of the click, as a date/time write
        /// command; there is no user input to check.
        /// </summary>
        private void SetDateTime_button_Click(object sender, EventArgs e)
        {
            kw_protocol.prop_kip6_write_date_time frame_data = new kw_protocol.prop_kip6_write_date_time(DateTime.Now);
            Send_Spc_Cmd(frame_data.data, frame_data.DataToString());
        }

        /// <summary>
        /// Asks for the date/time settings group through the shared request path.
        /// </summary>
        private void Request_FF70_button_Click(object sender, EventArgs e)
        {
            Send_Request(kw_protocol.ENUM_PGN_CODES.REQ_DT_SETTINGS);
        }

        

        /// <summary>
        /// Asks for the IP settings group through the shared request path.
        /// </summary>
        private void Request_FF71_button_Click(object sender, EventArgs e)
        {
            Send_Request(kw_protocol.ENUM_PGN_CODES.REQ_IP_SETTINGS);
        }
        private byte[] develope_ip_string (string ip_string)
        {
            string[] list_string;
             list_string = ip_string.Split('.');
             // The count is checked before the loop, so exactly four parts means exactly four
             // writes and ret_ip can never be overrun.
             if (list_string.Length != 4) throw new Exception();
            byte[] ret_ip = new byte[4];
            int i = 0;
            foreach (string substr in list_string)
            {
                ret_ip[i++] = Convert.ToByte (substr);
            }
            return ret_ip;
        }
        private string build_ip_string(byte[] ip)
        {
            string ip_string = "";
            for (int i = 0; i < 4; i++)
            {
                ip_string += ip[i].ToString();
                // Breaking before the dot on the last byte keeps the result from ending with a
                // trailing dot.
                if (i == 3) break;
                ip_string += ".";
            }
            return ip_string; 
        }
        /// <summary>
        /// The IP_VALUE passed to the constructor chooses which IP field this write changes. The
        /// mask and gateway handlers below differ from this one only in that value, the source text
        /// box and the message text.
        /// </summary>
        private void WriteIP_button_Click(object sender, EventArgs e)
        {
            kw_protocol.prop_kip6_write_ip_setting frame_data = new kw_protocol.prop_kip6_write_ip_setting(kw_protocol.ENUM_IP_SETTING.IP_VALUE);
            try
            {
                // If parsing fails, frame_data is thrown away and nothing is sent; the message
                // begins with the handler's name so the user can tell which write failed.
                frame_data.ip = develope_ip_string(IPadr_textBox.Text);
            }
            catch
            {
                MessageBox.Show("WriteIP. Не все поля заполнены корректно. Проверьте правильность заполнения и повторите попытку. ");
                return;
            }
            Send_Spc_Cmd(frame_data.data, frame_data.DataToString());
        }

        /// <summary>
        /// Same flow as WriteIP_button_Click, but with IP_NET_MASK and the NetMask_textBox text.
        /// </summary>
        private void WriteMask_button_Click(object sender, EventArgs e)
        {
            kw_protocol.prop_kip6_write_ip_setting frame_data = new kw_protocol.prop_kip6_write_ip_setting(kw_protocol.ENUM_IP_SETTING.IP_NET_MASK);
            try
            {
                frame_data.ip = develope_ip_string(NetMask_textBox.Text);
            }
            catch
            {
                MessageBox.Show("WriteMask. Не все поля заполнены корректно. Проверьте правильность заполнения и повторите попытку. ");
                return;
            }
            Send_Spc_Cmd(frame_data.data, frame_data.DataToString());
        }

        /// <summary>
        /// Same flow as WriteIP_button_Click, but with IP_GATE and the Gate_textBox text.
        /// </summary>
        private void WriteGate_button_Click(object sender, EventArgs e)
        {
            kw_protocol.prop_kip6_write_ip_setting frame_data = new kw_protocol.prop_kip6_write_ip_setting(kw_protocol.ENUM_IP_SETTING.IP_GATE);
            try
            {
                frame_data.ip = develope_ip_string(Gate_textBox.Text);
            }
            catch
            {
                MessageBox.Show("WriteGate. Не все поля заполнены корректно. Проверьте правильность заполнения и повторите попытку. ");
                return;
            }
            Send_Spc_Cmd(frame_data.data, frame_data.DataToString());
        }

        /// <summary>
        /// Sends the checkbox state as ip_type; unlike the address writes, there is no text to
        /// parse here.
        /// </summary>
        private void WriteIPtype_button_Click(object sender, EventArgs e)
        {
            kw_protocol.prop_kip6_write_ip_type frame_data = new kw_protocol.prop_kip6_write_ip_type();
            try
            {
                frame_data.ip_type = IPtype_checkBox.Checked;
            }
            catch
            {
                MessageBox.Show("FF71. Не все поля заполнены корректно. Проверьте правильность заполнения и повторите тпопытку. ");
                return;
            }
            Send_Spc_Cmd(frame_data.data, frame_data.DataToString());
        }



        /// <summary>
        /// Sends a measurement frame under the given PGN with PM_SC0 as the source address, then
        /// logs it like the other helpers. Unlike Send_Request and Send_Spc_Cmd, it never assigns
        /// DA, so the destination field keeps whatever value a new can_frame_id starts with.
        /// </summary>
        private void power_module_send_broadcast_frame(kw_protocol.ENUM_PGN_CODES pgn, byte[] frame_data, string str_description_frame_data)
        {
            kw_protocol.can_frame_id can_frame_id = new kw_protocol.can_frame_id();
            can_frame_id.PGN = (ushort)pgn;
            can_frame_id.priority = (byte)(kw_protocol.ENUM_PRIORITY.REGULAR_MSG);
            can_frame_id.SA = (byte)(kw_protocol.ENUM_DEVICE_ADDRESS.PM_SC0);
            can_pipe.can_frame frame = new can_frame();
            frame.id = can_frame_id.ID;
            frame.data = frame_data;
            this.can_pipe.send_frame(frame);
            String s = view_can_frame(frame, "Send");
            s += str_description_frame_data;
            listBox1.Items.Add(s);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }
        /// <summary>
        /// Fills a prop_in_voltage from four text boxes and broadcasts it under IN_VOLTAGE_CODE. It
        /// has no catch of its own, so a field that fails to convert throws out of the method
        /// before anything is sent or logged.
        /// </summary>
        private void send_FF01()
        {
            // InvariantCulture fixes the number format regardless of the Windows regional
            // settings: "230.5" parses as 230.5, and a comma is never read as the decimal
            // separator.
            var provider = CultureInfo.InvariantCulture;
            kw_protocol.prop_in_voltage in_voltage = new kw_protocol.prop_in_voltage();
            in_voltage.v_rms_phase_a = Convert.ToSingle(U_IN_textBox.Text, provider);
            in_voltage.pm_working_mode = Convert.ToByte(WORKING_MMODE_textBox.Text, provider);
            in_voltage.on_off_button_status = Convert.ToByte(ON_OFF_BTN_STATE_textBox.Text, provider);
            // ToUInt16 accepts whole numbers from 0 to 65535; fractional text such as 12.5 throws
            // FormatException.
            in_voltage.phase_shift_a = Convert.ToUInt16(PHASE_IN_textBox.Text, provider);

            // The leading space separates the decoded description from the hex bytes in the log
            // line.
            power_module_send_broadcast_frame(kw_protocol.ENUM_PGN_CODES.IN_VOLTAGE_CODE, in_voltage.data, " " + in_voltage.DataToString());
            
        }
        /// <summary>
        /// Same pattern for input current and input power, broadcast under IN_CURRENT_CODE. Power
        /// must be a whole number because it is parsed with ToUInt16, while current may have a
        /// fractional part.
        /// </summary>
        private void send_FF02()
        {
            var provider = CultureInfo.InvariantCulture;
            kw_protocol.prop_in_current in_current = new kw_protocol.prop_in_current();
            in_current.i_rms_phase_a = Convert.ToSingle(I_IN_textBox.Text, provider);
            in_current.power_rms_in = Convert.ToUInt16(P_IN_textBox.Text, provider);

            power_module_send_broadcast_frame(kw_protocol.ENUM_PGN_CODES.IN_CURRENT_CODE, in_current.data, " " + in_current.DataToString());
        }
        /// <summary>
        /// Broadcasts the phase A input frequency under IN_FREQUENCY_CODE; the value is a float
        /// such as 50.0 in invariant format, and bad text throws before sending.
        /// </summary>
        private void send_FF03()
        {
            var provider = CultureInfo.InvariantCulture;
            kw_protocol.prop_in_frequency in_frequency = new kw_protocol.prop_in_frequency();
            in_frequency.freq_phase_a = Convert.ToSingle(F_IN_textBox.Text, provider);

            power_module_send_broadcast_frame(kw_protocol.ENUM_PGN_CODES.IN_FREQUENCY_CODE, in_frequency.data, " " + in_frequency.DataToString());
        }
    }
}
