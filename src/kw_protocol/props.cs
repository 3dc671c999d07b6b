/*
 * Declares the payload layouts exchanged with the board, each a kw_payload subclass whose fields
 * hold one message's values. Readers take the received bytes in their constructor and pass them to
 * decode, at offset 0 for plain reading codes and at 1 for EF00 frames. Writers set head to their
 * EF00 sub-code and leave the field values for the caller to fill. The dry-contact pair shares its
 * fields through kw_dry_contacts but packs and unpacks the nibbles by hand, and the fault mask is
 * changed one bit at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace kw_protocol
{
    // FF00: the alarm mask, bit n for ENUM_ALARM_NAME n
    public class prop_fault_status : kw_payload
    {
        /// <summary>
        /// Eight bytes leave room for 64 alarm bits, and the twelve named alarms use only the first
        /// two bytes.
        /// </summary>
        public byte[] fault_status = new byte[8];

        /// <summary>
        /// Picks byte name / 8 and bit name % 8, so OUT_SHORT_CIRCUIT (3) gives mask 0x08 in byte
        /// 0. Setting ORs that bit in, and clearing ANDs with its complement, so the other alarms
        /// stay as they were. A name above 63 would index past the array and throw.
        /// </summary>
        public void set_fault_status(ENUM_ALARM_NAME name, bool on)
        {
            byte bit = (byte)(1 << ((int)name % 8));
            if (on) fault_status[(int)name / 8] |= bit;
            else fault_status[(int)name / 8] &= (byte)~bit;
        }
    }

    // FF01
    public class prop_in_voltage : kw_payload
    {
        public float v_rms_phase_a;
        public byte pm_working_mode;
        public byte on_off_button_status;
        /// <summary>
        /// Unsigned, so a phase shift is carried as 0 or above and is never negative.
        /// </summary>
        public UInt16 phase_shift_a;
    }

    // FF02
    public class prop_in_current : kw_payload
    {
        public float i_rms_phase_a;
        public UInt16 power_rms_in;
    }

    // FF03
    public class prop_in_frequency : kw_payload
    {
        public float freq_phase_a;
    }

    // FF0F
    public class prop_in_status : kw_payload
    {
        public byte bad_states_count;
        public byte in_lines_number;
    }

    // FF11
    public class prop_out_voltage : kw_payload
    {
        public float v_rms_phase_a;
        public UInt16 power_rms_out;
        public byte power_percent_out;
    }

    // FF12
    public class prop_out_current : kw_payload
    {
        public float i_rms_phase_a;
    }

    // FF1E
    public class prop_out_frequency : kw_payload
    {
        public float freq_phase_a;
        public byte out_power_source;
        public byte out_lines_number;
        public byte test_result;
    }

    // FF1F and FF2F
    public class prop_out_phase_shift : kw_payload
    {
        public UInt16 phase_shift_a;
    }

    // FF21
    public class prop_bypass_voltage : kw_payload
    {
        public float v_rms_phase_a;
        public UInt16 power_rms_bypass;
    }

    // FF22
    public class prop_bypass_current : kw_payload
    {
        public float i_rms_phase_a;
    }

    // FF2E
    public class prop_bypass_frequency : kw_payload
    {
        public float freq_phase_a;
        public byte bypass_lines_number;
    }

    // FF31
    public class prop_middle_voltage : kw_payload
    {
        /// <summary>
        /// FF31 carries the current phase shift alongside the two bus voltages. The voltages are
        /// floats, so the negative bus keeps its sign.
        /// </summary>
        public float v_positive;
        public float v_negative;
        public UInt16 curret_phase_shift_a;
    }

    // FF32
    public class prop_inverter_current : kw_payload
    {
        public float i_rms_phase_a;
    }

    // FF38
    public class prop_inverter_voltage : kw_payload
    {
        public float v_rms_phase_a;
    }

    // FF33
    public class prop_battery_voltage : kw_payload
    {
        public float v_battery;
        public float i_battery;
        public float v_charger;
        public float i_charger;
    }

    // FF34
    public class prop_battery_status : kw_payload
    {
        public byte charge_percent;
        public UInt32 remaining_time;
        public UInt16 working_time;
        public byte battery_status;
    }

    // FF35
    public class prop_modules_temperature : kw_payload
    {
        /// <summary>
        /// Signed, so temperatures below zero keep their sign.
        /// </summary>
        public Int32 kkm_cooler_temp;
        public Int32 into_box_air_temp;
        public Int32 battery_temp;
        public Int32 inverter_temp;
    }

    // FF36
    public class prop_fun_speed : kw_payload
    {
        public UInt16 fun_1_speed;
        public UInt16 fun_2_speed;
    }

    // FF40: the setpoint block in setpoint-number order, sent by the transport protocol
    public class prop_read_setpoints : kw_payload
    {
        /// <summary>
        /// The fields skip 07h, 08h, 0Ah, 0Bh and 33h–38h, which are the same numbers whose tabs on
        /// the setpoint page hold no field.
        /// </summary>
        public float out_v_setpoint;                        // 01h
        public float out_v_mesured_setpoint;                // 02h
        public float out_v_calibration_factor;              // 03h
        public float out_v_deviation_percent_setpoint;      // 04h
        public float out_i_setpoint;                        // 05h
        public float out_i_mesured_phase_a_setpoint;        // 06h
        public float out_i_calibration_factor_phase_a;      // 09h
        public float out_frequency_setpoint;                // 0Ch
        public float out_freq_dev_percent_setpoint;         // 0Dh
        public float out_v_max_cos_setpoint;                // 0Eh
        /// <summary>
        /// Widths vary from byte to float by setpoint, so a value must fit its field's type: the
        /// 0Fh rating is a UInt16 and can be at most 65535.
        /// </summary>
        public UInt16 out_va_setpoint;                      // 0Fh
        public UInt16 time_exceed_100_percent_out_power;    // 10h
        public byte level_1_percent_out_va_setpoint;        // 11h
        public UInt16 time_exceed_1_level_out_power;        // 12h
        public byte level_2_percent_out_va_setpoint;        // 13h
        public UInt16 time_exceed_2_level_out_power;        // 14h
        public float max_peak_out_i_setpoint;               // 15h
        public float bypass_mode_short_circut_setpoint;     // 16h
        public Int32 max_temp_kkm_cooler_setpoint;          // 17h
        public Int32 max_temp_inverter_cooler_setpoint;     // 18h
        public Int32 max_temp_battery_cooler_setpoint;      // 19h
        public Int32 max_temp_air_setpoint;                 // 1Ah
        public float min_v_battery_setpoint;                // 1Bh
        public float max_v_battery_setpoint;                // 1Ch
        public float v_battery_mesured_setpoint;            // 1Dh
        public float temp_battery_k_setpoint;               // 1Eh
        public float max_i_discharge_battery_setpoint;      // 1Fh
        public float max_i_charge_battery_setpoint;         // 20h
        public float min_i_charge_battery_setpoint;         // 21h
        public float battery_v_cycle_mode_setpoint;         // 22h
        public float battery_v_buffer_mode_setpoint;        // 23h
        public float i_charge_battery_mesured_setpoint;     // 24h
        public float fractional_factor_batt_i_charge_setpoint; // 25h
        public float battery_v_mesured_setpoint;            // 26h
        public float fractional_factor_batt_u_setpoint;     // 27h
        public float nominal_battery_capacity_setpoint;     // 28h
        public float in_v_hi_level_setpoint;                // 29h
        public float in_v_low_level_setpoint;               // 2Ah
        public byte unbalance_factor_in_v_setpoint;         // 2Bh
        public float in_i_max_setpoint;                     // 2Ch
        public byte unbalance_factor_in_i_setpoint;         // 2Dh
        /// <summary>
        /// 2Eh and 2Fh are bytes, so these frequency limits hold only whole numbers from 0 to 255,
        /// unlike the float voltage limits at 29h and 2Ah.
        /// </summary>
        public byte in_frequency_max_setpoint;              // 2Eh
        public byte in_frequency_min_setpoint;              // 2Fh
        public float middle_v_setpoint;                     // 30h
        public UInt16 max_speed_fun_1_setpoint;             // 31h
        public UInt16 max_speed_fun_2_setpoint;             // 32h
        public byte operating_mode_after_power_on_setpoint; // 39h
        public byte operating_mode_after_emergency_setpoint; // 3Ah
        public byte in_power_line_synchronization_setpoint; // 3Bh
        public UInt16 battery_time_as_low_battery_setpoint; // 3Ch

        public prop_read_setpoints()
        {
            // prop_write_setpoint is the only other class here that sets whole_values, and
            // frame_size is set in this class alone.
            whole_values = true;
            frame_size = 0;
        }
    }

    // EF00 0x01 from the board: switch the module to a mode
    public class prop_switch_to_mode : kw_payload
    {
        public byte mode;

        public prop_switch_to_mode(byte[] data)
        {
            // Offset 1 lines up with the sub-code byte that leads EF00 frames, in the same way
            // that 0x73 leads the bytes built for the dry-contact write. The FF7x readers pass 0.
            decode(data, 1);
        }
    }

    // EF00 0x02 from the board: write one setpoint
    public class prop_write_setpoint : kw_payload
    {
        /// <summary>
        /// A byte enum can hold any setpoint number, though only nine have names.
        /// </summary>
        public ENUM_SETPOINT_NAME setpoint_name;
        public float setpoint_value;

        public prop_write_setpoint(byte[] data)
        {
            whole_values = true;
            decode(data, 1);
        }
    }

    // FF70
    public class prop_kip6_ip_mask : kw_payload
    {
        /// <summary>
        /// FF70 is the read side of the 0x70 write and returns address and mask together, while the
        /// gateway arrives with FF71.
        /// </summary>
        public byte[] ip_adr = new byte[4];
        public byte[] ip_mask = new byte[4];

        public prop_kip6_ip_mask(byte[] data)
        {
            decode(data, 0);
        }
    }

    // FF71
    public class prop_kip6_gate_type : kw_payload
    {
        public byte[] ip_gate = new byte[4];
        /// <summary>
        /// This is the same flag that prop_kip6_write_ip_type sends under sub-code 0x71.
        /// </summary>
        public bool ip_type;

        public prop_kip6_gate_type(byte[] data)
        {
            decode(data, 0);
        }
    }

    // FF72
    public class prop_kip6_mb_settings : kw_payload
    {
        public byte mb_adr;
        /// <summary>
        /// An index into the baud list, not a rate: 3 stands for 9600.
        /// </summary>
        public ENUM_MB_BAUD mb_baud;

        public prop_kip6_mb_settings(byte[] data)
        {
            decode(data, 0);
        }
    }

    // FF73 and EF00 0x73: contact k's input function in the low nibble of byte k-1, its output
    // function in the high nibble, then the low-battery percent
    public abstract class kw_dry_contacts : kw_payload
    {
        /// <summary>
        /// Both derived classes keep the five input and five output functions here, so a read
        /// result and a write request share one layout.
        /// </summary>
        public ENUM_DRY_CONTACT_INPUT_FUNCTION in_1;
        public ENUM_DRY_CONTACT_INPUT_FUNCTION in_2;
        public ENUM_DRY_CONTACT_INPUT_FUNCTION in_3;
        public ENUM_DRY_CONTACT_INPUT_FUNCTION in_4;
        public ENUM_DRY_CONTACT_INPUT_FUNCTION in_5;
        public ENUM_DRY_CONTACT_OUTPUT_FUNCTION out_1;
        public ENUM_DRY_CONTACT_OUTPUT_FUNCTION out_2;
        public ENUM_DRY_CONTACT_OUTPUT_FUNCTION out_3;
        public ENUM_DRY_CONTACT_OUTPUT_FUNCTION out_4;
        public ENUM_DRY_CONTACT_OUTPUT_FUNCTION out_5;
        public byte battery_percent_as_low;
    }

    public class prop_kip6_dry_settings : kw_dry_contacts
    {
        /// <summary>
        /// Reads six bytes by hand starting at data[0], with no sub-code in front, and throws if
        /// fewer than six arrive. For data[0] = 0x21, in_1 is REMOTE_ON (1) and out_1 is ON_BATTERY
        /// (2). A nibble of 0 or above 6 becomes an unnamed value.
        /// </summary>
        public prop_kip6_dry_settings(byte[] data)
        {
            in_1 = (ENUM_DRY_CONTACT_INPUT_FUNCTION)(data[0] & 0x0F);
            in_2 = (ENUM_DRY_CONTACT_INPUT_FUNCTION)(data[1] & 0x0F);
            in_3 = (ENUM_DRY_CONTACT_INPUT_FUNCTION)(data[2] & 0x0F);
            in_4 = (ENUM_DRY_CONTACT_INPUT_FUNCTION)(data[3] & 0x0F);
            in_5 = (ENUM_DRY_CONTACT_INPUT_FUNCTION)(data[4] & 0x0F);
            out_1 = (ENUM_DRY_CONTACT_OUTPUT_FUNCTION)(data[0] >> 4);
            out_2 = (ENUM_DRY_CONTACT_OUTPUT_FUNCTION)(data[1] >> 4);
            out_3 = (ENUM_DRY_CONTACT_OUTPUT_FUNCTION)(data[2] >> 4);
            out_4 = (ENUM_DRY_CONTACT_OUTPUT_FUNCTION)(data[3] >> 4);
            out_5 = (ENUM_DRY_CONTACT_OUTPUT_FUNCTION)(data[4] >> 4);
            battery_percent_as_low = data[5];
        }
    }

    public class prop_kip6_write_dry_settings : kw_dry_contacts
    {
        public override byte[] data
        {
            // Yields 0x73, the five packed contact bytes and the percent, seven bytes before
            // padded runs. The cast binds before the shift, so in_2 = REMOTE_OFF (2) and out_2 =
            // OVERLOAD (5) give 0x52. This is the same nibble order that prop_kip6_dry_settings
            // reads, one byte later.
            get
            {
                List<byte> bytes = new List<byte> { 0x73 };
                bytes.Add((byte)((byte)in_1 | (byte)out_1 << 4));
                bytes.Add((byte)((byte)in_2 | (byte)out_2 << 4));
                bytes.Add((byte)((byte)in_3 | (byte)out_3 << 4));
                bytes.Add((byte)((byte)in_4 | (byte)out_4 << 4));
                bytes.Add((byte)((byte)in_5 | (byte)out_5 << 4));
                bytes.Add(battery_percent_as_low);
                return padded(bytes);
            }
        }
    }

    // EF00 0x70: write the board's IP address, net mask or gateway
    public class prop_kip6_write_ip_setting : kw_payload
    {
        /// <summary>
        /// One class serves all three addresses: setting picks which one, and ip holds the four
        /// octets.
        /// </summary>
        public ENUM_IP_SETTING setting;
        public byte[] ip = new byte[4];

        public prop_kip6_write_ip_setting(ENUM_IP_SETTING setting)
        {
            head = new byte[] { 0x70 };
            this.setting = setting;
        }
    }

    // EF00 0x71
    public class prop_kip6_write_ip_type : kw_payload
    {
        public bool ip_type;

        public prop_kip6_write_ip_type()
        {
            head = new byte[] { 0x71 };
        }
    }

    // EF00 0x72
    public class prop_kip6_write_mb_settings : kw_payload
    {
        public byte mb_adr;
        public ENUM_MB_BAUD mb_baud;

        public prop_kip6_write_mb_settings()
        {
            head = new byte[] { 0x72 };
        }
    }

    // FEE6
    public class prop_date_time : kw_payload
    {
        public DateTime date_time;

        public prop_date_time(byte[] data)
        {
            // Reads from offset 0, using the date-time layout that the 0x74 write reuses.
            decode(data, 0);
        }
    }

    // EF00 0x74: set the board's clock, laid out as FEE6
    public class prop_kip6_write_date_time : kw_payload
    {
        public DateTime date_time;

        public prop_kip6_write_date_time(DateTime date_time)
        {
            head = new byte[] { 0x74 };
            // No time-zone change happens here, and the value is stored as given.
            this.date_time = date_time;
        }
    }

    // EF00 0x03 to the card node: the service password opens the card writes
    public class prop_psw : kw_payload
    {
        public const string SERVICE_PASSWORD = "KIP6SRV";

        public prop_psw()
        {
            // head is the 0x03 sub-code followed by the password's seven ASCII bytes, eight bytes
            // in all, with no terminator or length byte.
            head = new byte[] { 0x03 }.Concat(Encoding.ASCII.GetBytes(SERVICE_PASSWORD)).ToArray();
        }
    }

    // EF00 to the card node: one of the card ID's five parts, seven ASCII bytes
    public class prop_write_id_card : kw_payload
    {
        public ENUM_ID_CARD_PART part;
        /// <summary>
        /// Seven bytes a part across five parts cover the 35 characters the ID card field asks for.
        /// A shorter ID leaves the trailing bytes at 0 unless they are filled.
        /// </summary>
        public byte[] payload = new byte[7];

        public prop_write_id_card(ENUM_ID_CARD_PART part)
        {
            this.part = part;
        }
    }
}
