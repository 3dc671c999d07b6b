/*
 * Simulates a power module on the CAN bus from a Windows form. Each send_ method parses values
 * typed into text boxes, packs them into one proprietary payload object and passes its bytes and a
 * text dump to power_module_send_broadcast_frame. Buttons send single frames, and
 * AutoMode_checkBox starts two timers that resend groups of them. While connected through
 * button2_Click, timer1_Tick polls can_pipe for received frames, logs each one to listBox1 and
 * dispatches on its PGN: requests trigger replies, transport-protocol frames are gathered in the
 * m_assembl field to rebuild the ID card text that Read_ID_card_button_Click asks for, and other
 * messages update form fields.
 */
using System;
using System.Windows.Forms;
using can_pipe;
using kw_protocol;

namespace TEST_KW_KIP6
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Builds the output-voltage frame from three boxes. All parsing happens before the send,
        /// so an empty box, or text that does not fit the target type (for example "300" for the
        /// byte percentage or "-5" for the unsigned power), throws and no frame goes out.
        /// </summary>
        private void send_FF11()
        {
            // The invariant culture makes the dot the decimal separator whatever the Windows
            // regional settings are, so "230.5" parses the same way on every machine; the other
            // send methods rely on the same rule.
            System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
            prop_out_voltage data = new prop_out_voltage();

            data.v_rms_phase_a = Convert.ToSingle(U_OUT_textBox.Text, invariantCulture);
            data.power_rms_out = Convert.ToUInt16(P_OUT_textBox.Text, invariantCulture);
            data.power_percent_out = Convert.ToByte(P_OUT_PERCENT_textBox.Text, invariantCulture);
            power_module_send_broadcast_frame(ENUM_PGN_CODES.PGN_KVARK_FF11_out_voltage, data.data, " " +
                    data.DataToString());
        }

        /// <summary>
        /// Output-current frame. Only i_rms_phase_a is taken from the form; no other field of the
        /// payload is set here.
        /// </summary>
        private void send_FF12()
        {
            System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
            prop_out_current data = new prop_out_current();

            data.i_rms_phase_a = Convert.ToSingle(I_OUT_textBox.Text, invariantCulture);
            power_module_send_broadcast_frame(ENUM_PGN_CODES.PGN_KVARK_FF12_out_current, data.data, " " +
                    data.DataToString());
        }

        /// <summary>
        /// Output-frequency frame. Frequency and power source come from the form, while the line
        /// count and the test result are always sent as 1.
        /// </summary>
        private void send_FF1E()
        {
            System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
            prop_out_frequency data = new prop_out_frequency();

            data.freq_phase_a = Convert.ToSingle(F_OUT_textBox.Text, invariantCulture);
            // The power source is parsed as a byte, so only whole numbers 0–255 are accepted.
            data.out_power_source = Convert.ToByte(SOURCE_OUT_textBox.Text, invariantCulture);
            data.out_lines_number = 1;
            data.test_result = 1;
            power_module_send_broadcast_frame(ENUM_PGN_CODES.PGN_KVARK_FF1E_out_frequency, data.data, " " +
                    data.DataToString());
        }

        /// <summary>
        /// Output phase shift, parsed as an unsigned 16-bit value, so only whole numbers 0–65535
        /// are accepted; a fraction such as "12.5" throws.
        /// </summary>
        private void send_FF1F()
        {
            System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
            prop_out_phase_shift data = new prop_out_phase_shift();

            data.phase_shift_a = Convert.ToUInt16(PHASE_OUT_textBox.Text, invariantCulture);
            power_module_send_broadcast_frame(ENUM_PGN_CODES.PGN_KVARK_FF1F_out_phase_shift, data.data, " " + data.DataToString());
        }

        /// <summary>
        /// Bypass-voltage frame carrying the voltage as a float and the power as an unsigned 16-bit
        /// value.
        /// </summary>
        private void send_FF21()
        {
            System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
            prop_bypass_voltage data = new prop_bypass_voltage();

            data.v_rms_phase_a = Convert.ToSingle(U_BYPASS_textBox.Text, invariantCulture);
            data.power_rms_bypass = Convert.ToUInt16(P_BYPASS_textBox.Text, invariantCulture);
            power_module_send_broadcast_frame(ENUM_PGN_CODES.PGN_KVARK_FF21_bypass_voltage, data.data, " " + data.DataToString());
        }

        /// <summary>
        /// Bypass-current frame with only the phase A current taken from the form.
        /// </summary>
        private void send_FF22()
        {
            System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
            prop_bypass_current data = new prop_bypass_current();

            data.i_rms_phase_a = Convert.ToSingle(I_BYPASS_textBox.Text, invariantCulture);
            power_module_send_broadcast_frame(ENUM_PGN_CODES.PGN_KVARK_FF22_bypass_current, data.data, " " + data.DataToString());
        }

        /// <summary>
        /// Bypass-frequency frame. Only the frequency comes from the form; the line count is always
        /// 1.
        /// </summary>
        private void send_FF2E()
        {
            System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
            prop_bypass_frequency data = new prop_bypass_frequency();

            data.freq_phase_a = Convert.ToSingle(F_BYPASS_textBox.Text, invariantCulture);
            data.bypass_lines_number = 1;
            power_module_send_broadcast_frame(ENUM_PGN_CODES.PGN_KVARK_FF2E_bypass_frequency, data.data, " " + data.DataToString());
        }

        /// <summary>
        /// Reuses the prop_out_phase_shift payload, so this frame has the same byte layout as
        /// send_FF1F and differs only in its PGN and source box.
        /// </summary>
        private void send_FF2F()
        {
            System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
            prop_out_phase_shift data = new prop_out_phase_shift();

            data.phase_shift_a = Convert.ToUInt16(PHASE_BYPASS_textBox.Text, invariantCulture);
            power_module_send_broadcast_frame(ENUM_PGN_CODES.PGN_KVARK_FF2F_bypass_phase_shift, data.data, " " + data.DataToString());
        }

        /// <summary>
        /// Besides the positive and negative voltages, this frame carries the output current phase
        /// shift from PHASE_I_OUT_textBox, so all three boxes must hold valid numbers for it to be
        /// sent.
        /// </summary>
        private void send_FF31()
        {
            System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
            prop_middle_voltage data = new prop_middle_voltage();

            data.v_positive = Convert.ToSingle(U_POSITIVE_textBox.Text, invariantCulture);
            data.v_negative = Convert.ToSingle(U_NEGATIVE_textBox.Text, invariantCulture);
            data.curret_phase_shift_a = Convert.ToUInt16(PHASE_I_OUT_textBox.Text, invariantCulture);
            power_module_send_broadcast_frame(ENUM_PGN_CODES.PGN_KVARK_FF31_middle_voltage, data.data, " " + data.DataToString());
        }

        /// <summary>
        /// Inverter-current frame with only the phase A current taken from the form.
        /// </summary>
        private void send_FF32()
        {
            System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
            prop_inverter_current data = new prop_inverter_current();

            data.i_rms_phase_a = Convert.ToSingle(I_INVERTER_textBox.Text, invariantCulture);
            power_module_send_broadcast_frame(ENUM_PGN_CODES.PGN_KVARK_FF32_inverter_current, data.data, " " + data.DataToString());
        }

        /// <summary>
        /// Inverter-voltage frame. Neither auto-mode timer calls it, so this frame goes out only
        /// when its button is pressed.
        /// </summary>
        private void send_FF38()
        {
            System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
            prop_inverter_voltage data = new prop_inverter_voltage();

            data.v_rms_phase_a = Convert.ToSingle(U_INVERTER_textBox.Text, invariantCulture);
            power_module_send_broadcast_frame(ENUM_PGN_CODES.PGN_KVARK_FF38_inverter_voltage, data.data, " " +
                    data.DataToString());

        }

        /// <summary>
        /// Battery frame with four float values: battery voltage and current, then charger voltage
        /// and current.
        /// </summary>
        private void send_FF33()
        {
            System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
            prop_battery_voltage data = new prop_battery_voltage();

            data.v_battery = Convert.ToSingle(U_BATT_textBox.Text, invariantCulture);
            data.i_battery = Convert.ToSingle(I_BATT_textBox.Text, invariantCulture);
            data.v_charger = Convert.ToSingle(U_CHARGER_textBox.Text, invariantCulture);
            data.i_charger = Convert.ToSingle(I_CHARGER_textBox.Text, invariantCulture);
            power_module_send_broadcast_frame(ENUM_PGN_CODES.PGN_KVARK_FF33_battery_voltage, data.data, " " + data.DataToString());
        }

        /// <summary>
        /// Battery-status frame. The accepted ranges follow the parse types: percent and status
        /// 0–255, remaining time 0–4294967295 and working time 0–65535.
        /// </summary>
        private void send_FF34()
        {
            System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
            prop_battery_status data = new prop_battery_status();

            data.charge_percent = Convert.ToByte(BAT_PERCENT_textBox.Text, invariantCulture);
            data.remaining_time = Convert.ToUInt32(BAT_REMAINING_TIME_textBox.Text, invariantCulture);
            data.working_time = Convert.ToUInt16(BAT_WORKING_TIME_textBox.Text, invariantCulture);
            data.battery_status = Convert.ToByte(BAT_STATUS_textBox.Text, invariantCulture);
            power_module_send_broadcast_frame(ENUM_PGN_CODES.PGN_KVARK_FF34_battery_status, data.data, " " + data.DataToString());
        }

        /// <summary>
        /// Temperatures are parsed as signed 32-bit integers, so negative readings such as "-15"
        /// are accepted but fractions are not.
        /// </summary>
        private void send_FF35()
        {
            System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
            prop_modules_temperature data = new prop_modules_temperature();

            data.kkm_cooler_temp = Convert.ToInt32(T_KKM_textBox.Text, invariantCulture);
            data.into_box_air_temp = Convert.ToInt32(T_BOX_textBox.Text, invariantCulture);
            data.battery_temp = Convert.ToInt32(T_BAT_textBox.Text, invariantCulture);
            data.inverter_temp = Convert.ToInt32(T_INVERTER_textBox.Text, invariantCulture);
            power_module_send_broadcast_frame(ENUM_PGN_CODES.PGN_KVARK_FF35_modules_temperature, data.data, " " +
                    data.DataToString());
        }

        /// <summary>
        /// Fan speeds are parsed as unsigned 16-bit values, 0–65535.
        /// </summary>
        private void send_FF36()
        {
            System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
            prop_fun_speed data = new prop_fun_speed();

            data.fun_1_speed = Convert.ToUInt16(FUN1_SPEED_textBox.Text, invariantCulture);
            data.fun_2_speed = Convert.ToUInt16(FUN2_SPEED_textBox.Text, invariantCulture);
            power_module_send_broadcast_frame(ENUM_PGN_CODES.PGN_KVARK_FF36_fun_speed, data.data, " " +
                    data.DataToString());
        }

        /// <summary>
        /// Fault-status frame. At most one alarm is set per frame, chosen in Alarm_comboBox.
        /// </summary>
        private void send_FF00()
        {
            prop_fault_status data = new prop_fault_status();

            // Index 0 means no alarm, and so does -1 (nothing selected); in both cases the frame
            // goes out as newly constructed, with no set_fault_status call.
            if (Alarm_comboBox.SelectedIndex > 0)
            {
                // Combo index n maps to ENUM_ALARM_NAME value n-1, so index 3 sets alarm value 2.
                data.set_fault_status((ENUM_ALARM_NAME)(Alarm_comboBox.SelectedIndex - 1), true);
            }
            power_module_send_broadcast_frame(ENUM_PGN_CODES.PGN_KVARK_FF00_fault_status, data.data, " " + data.DataToString());
        }

        /// <summary>
        /// Each button handler below sends its frame once; send_FF01 to send_FF03 are also sent by
        /// Sec_0_5_timer_Tick.
        /// </summary>
        private void FF01_button_Click(object sender, EventArgs e)
        {
            send_FF01();
        }

        private void FF02_button_Click(object sender, EventArgs e)
        {
            send_FF02();
        }

        private void FF03_button_Click(object sender, EventArgs e)
        {
            send_FF03();
        }

        private void FF11_button_Click(object sender, EventArgs e)
        {
            send_FF11();
        }

        /// <summary>
        /// This handler sends the FF12 output-current frame.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            send_FF12();
        }

        private void FF1E_button_Click(object sender, EventArgs e)
        {
            send_FF1E();
        }

        private void FF1F_button_Click(object sender, EventArgs e)
        {
            send_FF1F();
        }

        private void FF21_button_Click(object sender, EventArgs e)
        {
            send_FF21();
        }

        private void FF2E_button_Click(object sender, EventArgs e)
        {
            send_FF2E();
        }

        private void FF2F_button_Click(object sender, EventArgs e)
        {
            send_FF2F();
        }

        private void FF31_button_Click(object sender, EventArgs e)
        {
            send_FF31();
        }

        private void FF32_button_Click(object sender, EventArgs e)
        {
            send_FF32();
        }

        private void FF38_button_Click(object sender, EventArgs e)
        {
            send_FF38();
        }

        private void FF33_button_Click(object sender, EventArgs e)
        {
            send_FF33();
        }

        private void FF34_button_Click(object sender, EventArgs e)
        {
            send_FF34();
        }

        private void FF35_button_Click(object sender, EventArgs e)
        {
            send_FF35();
        }

        private void FF36_button_Click(object sender, EventArgs e)
        {
            send_FF36();
        }

        private void FF00_button_Click(object sender, EventArgs e)
        {
            send_FF00();
        }

        /// <summary>
        /// Answers a request for PGN FF40 with the whole setpoint table read from the form. The
        /// same boxes are overwritten by incoming setpoint writes in timer1_Tick, so a later read
        /// reports the written values. Any box that does not parse throws before a single frame is
        /// sent.
        /// </summary>
        private void develope_setpoints_read()
        {
            prop_read_setpoints setpoints = new prop_read_setpoints();
            System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;

            // Each box name carries the setpoint code it mirrors, but fields are filled in the
            // order of the payload properties, not in code order (for example 24h is read before
            // 22h).
            setpoints.out_v_setpoint = Convert.ToSingle(Setpoint_01h_textBox.Text, invariantCulture);
            setpoints.out_v_mesured_setpoint = Convert.ToSingle(Setpoint_02h_textBox.Text, invariantCulture);
            setpoints.in_v_hi_level_setpoint = Convert.ToSingle(Setpoint_29h_textBox.Text, invariantCulture);
            setpoints.in_v_low_level_setpoint = Convert.ToSingle(Setpoint_2Ah_textBox.Text, invariantCulture);
            setpoints.middle_v_setpoint = Convert.ToSingle(Setpoint_30h_textBox.Text, invariantCulture);
            setpoints.out_v_calibration_factor = Convert.ToSingle(Setpoint_03h_textBox.Text, invariantCulture);
            setpoints.out_v_deviation_percent_setpoint = Convert.ToSingle(Setpoint_04h_textBox.Text, invariantCulture);
            setpoints.out_i_setpoint = Convert.ToSingle(Setpoint_05h_textBox.Text, invariantCulture);
            setpoints.out_i_mesured_phase_a_setpoint = Convert.ToSingle(Setpoint_06h_textBox.Text, invariantCulture);
            setpoints.out_i_calibration_factor_phase_a = Convert.ToSingle(Setpoint_09h_textBox.Text, invariantCulture);
            setpoints.out_frequency_setpoint = Convert.ToSingle(Setpoint_0Ch_textBox.Text, invariantCulture);
            setpoints.out_freq_dev_percent_setpoint = Convert.ToSingle(Setpoint_0Dh_textBox.Text, invariantCulture);
            setpoints.out_v_max_cos_setpoint = Convert.ToSingle(Setpoint_0Eh_textBox.Text, invariantCulture);
            setpoints.out_va_setpoint = Convert.ToUInt16(Setpoint_0Fh_textBox.Text, invariantCulture);
            setpoints.time_exceed_100_percent_out_power = Convert.ToUInt16(Setpoint_10h_textBox.Text, invariantCulture);
            setpoints.time_exceed_1_level_out_power = Convert.ToUInt16(Setpoint_12h_textBox.Text, invariantCulture);
            setpoints.time_exceed_2_level_out_power = Convert.ToUInt16(Setpoint_14h_textBox.Text, invariantCulture);
            setpoints.level_1_percent_out_va_setpoint = Convert.ToByte(Setpoint_11h_textBox.Text, invariantCulture);
            setpoints.level_2_percent_out_va_setpoint = Convert.ToByte(Setpoint_13h_textBox.Text, invariantCulture);
            setpoints.max_peak_out_i_setpoint = Convert.ToSingle(Setpoint_15h_textBox.Text, invariantCulture);
            setpoints.bypass_mode_short_circut_setpoint = Convert.ToSingle(Setpoint_16h_textBox.Text, invariantCulture);
            setpoints.max_temp_kkm_cooler_setpoint = Convert.ToInt32(Setpoint_17h_textBox.Text, invariantCulture);
            setpoints.max_temp_inverter_cooler_setpoint = Convert.ToInt32(Setpoint_18h_textBox.Text, invariantCulture);
            setpoints.max_temp_battery_cooler_setpoint = Convert.ToInt32(Setpoint_19h_textBox.Text, invariantCulture);
            setpoints.max_temp_air_setpoint = Convert.ToInt32(Setpoint_1Ah_textBox.Text, invariantCulture);
            setpoints.min_v_battery_setpoint = Convert.ToSingle(Setpoint_1Bh_textBox.Text, invariantCulture);
            setpoints.max_v_battery_setpoint = Convert.ToSingle(Setpoint_1Ch_textBox.Text, invariantCulture);
            setpoints.v_battery_mesured_setpoint = Convert.ToSingle(Setpoint_1Dh_textBox.Text, invariantCulture);
            setpoints.temp_battery_k_setpoint = Convert.ToSingle(Setpoint_1Eh_textBox.Text, invariantCulture);
            setpoints.max_i_discharge_battery_setpoint = Convert.ToSingle(Setpoint_1Fh_textBox.Text, invariantCulture);
            setpoints.max_i_charge_battery_setpoint = Convert.ToSingle(Setpoint_20h_textBox.Text, invariantCulture);
            setpoints.min_i_charge_battery_setpoint = Convert.ToSingle(Setpoint_21h_textBox.Text, invariantCulture);
            setpoints.i_charge_battery_mesured_setpoint = Convert.ToSingle(Setpoint_24h_textBox.Text, invariantCulture);
            setpoints.battery_v_cycle_mode_setpoint = Convert.ToSingle(Setpoint_22h_textBox.Text, invariantCulture);
            setpoints.battery_v_buffer_mode_setpoint = Convert.ToSingle(Setpoint_23h_textBox.Text, invariantCulture);
            setpoints.battery_v_mesured_setpoint = Convert.ToSingle(Setpoint_26h_textBox.Text, invariantCulture);
            setpoints.fractional_factor_batt_i_charge_setpoint = Convert.ToSingle(Setpoint_25h_textBox.Text, invariantCulture);
            setpoints.fractional_factor_batt_u_setpoint = Convert.ToSingle(Setpoint_27h_textBox.Text, invariantCulture);
            setpoints.nominal_battery_capacity_setpoint = Convert.ToSingle(Setpoint_28h_textBox.Text, invariantCulture);
            setpoints.unbalance_factor_in_v_setpoint = Convert.ToByte(Setpoint_2Bh_textBox.Text, invariantCulture);
            setpoints.unbalance_factor_in_i_setpoint = Convert.ToByte(Setpoint_2Dh_textBox.Text, invariantCulture);
            setpoints.in_i_max_setpoint = Convert.ToSingle(Setpoint_2Ch_textBox.Text, invariantCulture);
            setpoints.in_frequency_max_setpoint = Convert.ToByte(Setpoint_2Eh_textBox.Text, invariantCulture);
            setpoints.in_frequency_min_setpoint = Convert.ToByte(Setpoint_2Fh_textBox.Text, invariantCulture);
            setpoints.max_speed_fun_1_setpoint = Convert.ToUInt16(Setpoint_31h_textBox.Text, invariantCulture);
            setpoints.max_speed_fun_2_setpoint = Convert.ToUInt16(Setpoint_32h_textBox.Text, invariantCulture);
            // The combo index itself is sent as the setpoint byte; with no selection the index is
            // -1, which the byte cast turns into 255 in the default unchecked context.
            setpoints.operating_mode_after_power_on_setpoint = (Byte)Setpoint_39h_comboBox.SelectedIndex;
            setpoints.operating_mode_after_emergency_setpoint = (Byte)Setpoint_3Ah_comboBox.SelectedIndex;
            setpoints.in_power_line_synchronization_setpoint = (Byte)Setpoint_3Bh_comboBox.SelectedIndex;
            setpoints.battery_time_as_low_battery_setpoint = Convert.ToUInt16(Setpoint_3Ch_textBox.Text, invariantCulture);

            // sys_fragmentation_data splits the payload into a frame sequence under the FF40 PGN,
            // addressed to PM_SC0. The result replaces whatever m_fragmentation held before.
            m_fragmentation = new sys_fragmentation_data((UInt32)ENUM_PGN_CODES.PGN_KVARK_FF40_read_setpoints, (byte)ENUM_DEVICE_ADDRESS.PM_SC0, setpoints.data);

            // Frames are sent in array order, and each is logged right after its send, so the log
            // shows them in the order they reached the bus.
            for (int i = 0; i < m_fragmentation.frames.Length; i++)
            {
                this.can_pipe.send_frame(m_fragmentation.frames[i]);
                string Textlog = view_can_frame(m_fragmentation.frames[i], "Send");

                listBox1.Items.Add(Textlog);
                listBox1.SelectedIndex = listBox1.Items.Count - 1;
            }
        }

        /// <summary>
        /// Answers a request for the FF0F input status with fixed values (5 bad states, 1 input
        /// line); nothing is taken from the form.
        /// </summary>
        private void develope_in_status()
        {
            prop_in_status status = new prop_in_status();

            status.bad_states_count = 5;
            status.in_lines_number = 1;
            power_module_send_broadcast_frame(ENUM_PGN_CODES.PGN_KVARK_FF0F_in_status, status.data, " " + status.DataToString());
        }

        /// <summary>
        /// Polls the CAN pipe on each tick and handles every received frame in arrival order. Each
        /// frame gets a log line built from view_can_frame plus the parsed payload; which payload
        /// class parses the data, and which form fields change, depends on the PGN.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {

            // A null or empty result means nothing arrived since the last tick and the tick does
            // nothing.
            can_pipe.can_frame[] frames = this.can_pipe.recv_frames();

            if (frames != null && frames.Length != 0)
            {
                for (int i = 0; i < frames.Length; ++i)
                {
                    string Textlog = view_can_frame(frames[i], "Receive");
                    can_frame_id id = new can_frame_id(frames[i].id);
                    byte[] data = frames[i].data;

                    // Frames with PGN 0xE800 are parsed as sys_ack and only logged.
                    if (id.PGN == 0xE800)
                    {
                        sys_ack ack = new sys_ack(data);
                        Textlog += ack.DataToString();
                    }
                    else if (id.PGN == (uint)ENUM_PGN_CODES.PGN_EA00_REQUEST)
                    {
                        // A request asks this simulated module to send data. Only FF40 (setpoints)
                        // and FF0F (input status) are answered; requests for any other PGN are
                        // only logged.
                        sys_request request = new sys_request(data);
                        Textlog += request.DataToString();

                        // The request is logged before the reply is built, so its line comes
                        // before any lines the reply adds to the list.
                        listBox1.Items.Add(Textlog);
                        listBox1.SelectedIndex = listBox1.Items.Count - 1;

                        if (request.pgn == (uint)ENUM_PGN_CODES.PGN_KVARK_FF40_read_setpoints)
                        {
                            develope_setpoints_read();
                        }
                        else if (request.pgn == (uint)ENUM_PGN_CODES.PGN_KVARK_FF0F_in_status)
                        {
                            develope_in_status();
                        }

                        // Skips the shared logging at the end of the loop, which would otherwise
                        // add this request a second time.
                        continue;
                    }
                    // A data transfer before any connection-management frame has no assembly to
                    // join and is only logged.
                    else if (id.PGN == (uint)ENUM_PGN_CODES.PGN_KVARK_EB00_transport_protocol_Data_transfer && m_assembl != null)
                    {
                        sys_tp_dt data_transfer = new sys_tp_dt(data);
                        Textlog += data_transfer.DataToString();

                        // Feeds this frame's payload into the current assembly through the chunk
                        // property.
                        m_assembl.chunk = m_assembl.chunk + data;

                        // The assembly is treated as complete when this frame's packet number
                        // equals m_assembl.pkg_numbers; with pkg_numbers 3, the card text is
                        // decoded only when packet 3 arrives.
                        if (m_assembl.pkg_numbers == data_transfer.pkg_number)
                        {
                            if (m_assembl.pgn == (UInt32)ENUM_PGN_CODES.PGN_KVARK_FF60_read_card)
                            {
                                // The whole assembled buffer is decoded as ASCII; the .NET ASCII
                                // decoder turns any byte above 127 into '?'.
                                string card_text = System.Text.Encoding.ASCII.GetString(m_assembl.assembly_data,
                                    0, m_assembl.assembly_data.Length);

                                IDcard_textBox.Text = card_text;
                            }
                        }
                    }
                    else if (id.PGN == (uint)ENUM_PGN_CODES.PGN_KVARK_EC00_transport_protocol_connection_management)
                    {
                        sys_tp_cm operation = new sys_tp_cm(data);
                        Textlog += operation.DataToString();

                        // Each connection-management frame starts a new assembly from this frame
                        // and replaces m_assembl, so any transfer still in progress is dropped.
                        m_assembl = new sys_assembl_data(frames[i]);
                    }
                    else if (id.PGN == (uint)ENUM_PGN_CODES.PGN_KVARK_EF00_proprietary_B)
                    {
                        // The first payload byte selects the message type: 0x01 is a mode switch
                        // and 0x02 a setpoint write. Any other value adds nothing to the log line.
                        if (data[0] == 0x01)
                        {
                            prop_switch_to_mode op_mode = new prop_switch_to_mode(data);
                            Textlog += op_mode.DataToString();

                            // Shows the requested operating mode as text; the module itself keeps
                            // no mode state here.
                            WORKING_MMODE_textBox.Text = op_mode.mode.ToString();
                        }
                        else if (data[0] == 0x02)
                        {
                            prop_write_setpoint setpoint_write = new prop_write_setpoint(data);
                            Textlog += setpoint_write.DataToString();

                            // Only setpoints that have a field on this form are reflected. Writes
                            // to any other setpoint are logged but change nothing. Values are shown
                            // in the invariant culture, as develope_setpoints_read parses them.
                            switch (setpoint_write.setpoint_name)
                            {
                                case ENUM_SETPOINT_NAME.OUT_V_SETPOINT:
                                    Setpoint_01h_textBox.Text = setpoint_write.setpoint_value.ToString(System.Globalization.CultureInfo.InvariantCulture); break;
                                case ENUM_SETPOINT_NAME.OUT_FREQUENCY_SETPOINT:
                                    Setpoint_0Ch_textBox.Text = setpoint_write.setpoint_value.ToString(System.Globalization.CultureInfo.InvariantCulture); break;
                                case ENUM_SETPOINT_NAME.BYPASS_MODE_SHORT_CIRCUT_SETPOINT:
                                    Setpoint_16h_textBox.Text = setpoint_write.setpoint_value.ToString(System.Globalization.CultureInfo.InvariantCulture); break;
                                case ENUM_SETPOINT_NAME.IN_V_HI_LEVEL_SETPOINT:
                                    Setpoint_29h_textBox.Text = setpoint_write.setpoint_value.ToString(System.Globalization.CultureInfo.InvariantCulture); break;
                                case ENUM_SETPOINT_NAME.IN_V_LOW_LEVEL_SETPOINT:
                                    Setpoint_2Ah_textBox.Text = setpoint_write.setpoint_value.ToString(System.Globalization.CultureInfo.InvariantCulture); break;
                                case ENUM_SETPOINT_NAME.IN_FREQUENCY_MAX_SETPOINT:
                                    Setpoint_2Eh_textBox.Text = setpoint_write.setpoint_value.ToString(System.Globalization.CultureInfo.InvariantCulture); break;
                                case ENUM_SETPOINT_NAME.IN_FREQUENCY_MIN_SETPOINT:
                                    Setpoint_2Fh_textBox.Text = setpoint_write.setpoint_value.ToString(System.Globalization.CultureInfo.InvariantCulture); break;
                                case ENUM_SETPOINT_NAME.OPERATING_MODE_AFTER_EMERGENCY_SETPOINT:
                                    // The setpoint value becomes a combo index. A value outside
                                    // the list's range makes the SelectedIndex setter throw.
                                    Setpoint_3Ah_comboBox.SelectedIndex = (int)setpoint_write.setpoint_value; break;
                                case ENUM_SETPOINT_NAME.IN_POWER_LINE_SYNCHRONIZATION_SETPOINT:
                                    Setpoint_3Bh_comboBox.SelectedIndex = (int)setpoint_write.setpoint_value; break;

                                default: break;
                            }
                        }
                    }
                    else if (id.PGN == (uint)ENUM_PGN_CODES.REQ_DT_SETTINGS)
                    {
                        // Fills the IP address and network mask boxes through build_ip_string.
                        prop_kip6_ip_mask data_msg = new prop_kip6_ip_mask(data);
                        IPadr_textBox.Text = build_ip_string(data_msg.ip_adr);
                        NetMask_textBox.Text = build_ip_string(data_msg.ip_mask);
                        Textlog += data_msg.DataToString();
                    }
                    else if (id.PGN == (uint)ENUM_PGN_CODES.REQ_IP_SETTINGS)
                    {
                        // This message carries the gateway address and the IP type flag, which
                        // sets the check box directly.
                        prop_kip6_gate_type data_msg = new prop_kip6_gate_type(data);
                        Gate_textBox.Text = build_ip_string(data_msg.ip_gate);
                        IPtype_checkBox.Checked = data_msg.ip_type;
                        Textlog += data_msg.DataToString();
                    }
                    else if (id.PGN == (uint)ENUM_PGN_CODES.REQ_MODBUS_SETTINGS)
                    {
                        prop_kip6_mb_settings data_msg = new prop_kip6_mb_settings(data);
                        MBadr_textBox.Text = data_msg.mb_adr.ToString();
                        // The baud value is used directly as the combo index, so the order of
                        // items in MBbaud_comboBox must match the numbering the message uses.
                        MBbaud_comboBox.SelectedIndex = (int)data_msg.mb_baud;
                        Textlog += data_msg.DataToString();
                    }
                    else if (id.PGN == (uint)ENUM_PGN_CODES.REQ_DRY_SETTINGS)
                    {
                        prop_kip6_dry_settings data_msg = new prop_kip6_dry_settings(data);
                        // The dry-contact values are 1-based and the combo indices 0-based: value
                        // 1 selects the first item, value 0 gives -1 and clears the selection, and
                        // anything past the list throws.
                        IN_1_comboBox.SelectedIndex = (int)data_msg.in_1 - 1;
                        IN_2_comboBox.SelectedIndex = (int)data_msg.in_2 - 1;
                        IN_3_comboBox.SelectedIndex = (int)data_msg.in_3 - 1;
                        IN_4_comboBox.SelectedIndex = (int)data_msg.in_4 - 1;
                        IN_5_comboBox.SelectedIndex = (int)data_msg.in_5 - 1;
                        OUT_1_comboBox.SelectedIndex = (int)data_msg.out_1 - 1;
                        OUT_2_comboBox.SelectedIndex = (int)data_msg.out_2 - 1;
                        OUT_3_comboBox.SelectedIndex = (int)data_msg.out_3 - 1;
                        OUT_4_comboBox.SelectedIndex = (int)data_msg.out_4 - 1;
                        OUT_5_comboBox.SelectedIndex = (int)data_msg.out_5 - 1;
                        // The low-battery percentage is shown as received, with no range check.
                        PERCENT_LOW_BAT_textBox.Text = data_msg.battery_percent_as_low.ToString();
                        Textlog += data_msg.DataToString();
                    }
                    else if (id.PGN == 0xFEE6)
                    {
                        // Frames with PGN 0xFEE6 are parsed as prop_date_time and only logged; no
                        // form field changes.
                        prop_date_time data_msg = new prop_date_time(data);
                        Textlog += data_msg.DataToString();
                    }
                    
                    // Every frame except requests is logged once here, including PGNs no branch
                    // handles, which keep only the view_can_frame text. Selecting the last item
                    // keeps the list scrolled to the newest line.
                    listBox1.Items.Add(Textlog);
                    listBox1.SelectedIndex = listBox1.Items.Count - 1;
                }
            }
        }

        /// <summary>
        /// Toggles the CAN connection, using flag_connect as the state (0 disconnected, 1
        /// connected).
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (flag_connect == 0)
            {
                try
                {
                    // If connecting throws, the message is shown and the return leaves the timer,
                    // caption and flag unchanged, so the next click tries to connect again.
                    this.can_pipe.connect();
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                    return;
                }

                // Polling starts only after a successful connect, so timer1_Tick never reads from
                // a pipe that failed to open.
                timer1.Enabled = true;
                button2.Text = "Отсоединить";
                flag_connect = 1;

                // Reads once right after connecting and discards the result, so whatever this call
                // returns is never logged or handled.
                this.can_pipe.recv_frames();
            }
            else
            {
                // Disconnects first and then stops polling, restoring the connect caption and the
                // flag.
                this.can_pipe.disconnect();
                timer1.Enabled = false;
                button2.Text = "Соединить";
                flag_connect = 0;
            }


        }

        private void button3_Click(object sender, EventArgs e)
        {
            // Clears only the on-screen log; the connection and any partial assembly in m_assembl
            // are left as they are.
            listBox1.Items.Clear();
        }

        private void FF22_button_Click(object sender, EventArgs e)
        {
            send_FF22();
        }

        /// <summary>
        /// Both periodic timers follow the check box: checking it starts the fast and slow sends,
        /// unchecking it stops both.
        /// </summary>
        private void AutoMode_checkBox_CheckedChanged(object sender, EventArgs e)
        {
            if (AutoMode_checkBox.Checked)
            {
                Sec_0_5_timer.Enabled = true;
                Sec_5_timer.Enabled = true;
            }
            else
            {
                Sec_0_5_timer.Enabled = false;
                Sec_5_timer.Enabled = false;
            }
        }

        /// <summary>
        /// Sends the fault status, FF01–FF03 and the measurement frames in a fixed order on each
        /// tick. An exception from any parse stops the rest of this tick, so a bad value in one box
        /// also blocks every frame listed after it.
        /// </summary>
        private void Sec_0_5_timer_Tick(object sender, EventArgs e)
        {
            send_FF00();
            send_FF01();
            send_FF02();
            send_FF03();

            send_FF11();
            send_FF12();
            send_FF1E();
            send_FF1F();
            send_FF21();
            send_FF22();
            send_FF2E();
            send_FF2F();
            send_FF31();
            send_FF32();
            send_FF33();
            send_FF34();
        }

        /// <summary>
        /// Temperatures and fan speeds go out only on this timer, separately from the other
        /// auto-mode frames.
        /// </summary>
        private void Sec_5_timer_Tick(object sender, EventArgs e)
        {
            send_FF35();
            send_FF36();
        }

        /// <summary>
        /// Asks ADDR_KVARK_240 for the FF60 card data in a request addressed to that device rather
        /// than broadcast. The answer comes back as a transport-protocol transfer that timer1_Tick
        /// assembles and shows in IDcard_textBox.
        /// </summary>
        private void Read_ID_card_button_Click(object sender, EventArgs e)
        {
            can_frame_id request_id = new can_frame_id();

            // The request PGN is cast to 16 bits here; the PGN being requested is carried in the
            // payload as a 32-bit value.
            request_id.PGN = (UInt16)ENUM_PGN_CODES.PGN_EA00_REQUEST;
            request_id.priority = (byte)ENUM_PRIORITY.REGULAR_MSG;
            request_id.DA = (Byte)ENUM_ADDR.ADDR_KVARK_240;
            request_id.SA = (byte)ENUM_DEVICE_ADDRESS.BKIP6;

            sys_request request = new sys_request();
            request.pgn = (UInt32)ENUM_PGN_CODES.PGN_KVARK_FF60_read_card;
            can_pipe.can_frame frame = new can_pipe.can_frame();

            // The frame ID is built from the priority, destination and source set above; BKIP6 is
            // given as the sender.
            frame.id = request_id.ID;
            frame.data = request.data;

            this.can_pipe.send_frame(frame);
            string Textlog = view_can_frame(frame, "Send");

            // The request is logged with its parsed payload, in the same format used for received
            // requests.
            Textlog += request.DataToString();

            listBox1.Items.Add(Textlog);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
        }
    }
}
