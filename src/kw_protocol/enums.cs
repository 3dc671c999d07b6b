/*
 * Names the numeric codes that the kw_protocol payloads and Form1 share: 16-bit message codes,
 * node addresses, setpoint numbers and the small indexes behind the combo boxes. Several byte
 * enums are numbered to follow a combo box's item order, so a selected index maps to a member by a
 * fixed offset. The FF00 mask bits and the dry-contact nibbles are taken from these values, so
 * renumbering a member changes the bytes built and read.
 */
using System;

namespace kw_protocol
{
    /// <summary>
    /// Each code from 0xFF00 to 0xFF38 except 0xFF0F matches a Form1 button captioned with the same
    /// hex digits. The codes 0xFF70 to 0xFF73 match the request buttons on the КИП6 settings tabs.
    /// </summary>
    public enum ENUM_PGN_CODES
    {
        PGN_EA00_REQUEST = 0xEA00,
        PGN_KVARK_EB00_transport_protocol_Data_transfer = 0xEB00,
        PGN_KVARK_EC00_transport_protocol_connection_management = 0xEC00,
        PGN_KVARK_EF00_proprietary_B = 0xEF00,
        PGN_KVARK_FF00_fault_status = 0xFF00,
        IN_VOLTAGE_CODE = 0xFF01,
        IN_CURRENT_CODE = 0xFF02,
        IN_FREQUENCY_CODE = 0xFF03,
        PGN_KVARK_FF0F_in_status = 0xFF0F,
        PGN_KVARK_FF11_out_voltage = 0xFF11,
        PGN_KVARK_FF12_out_current = 0xFF12,
        PGN_KVARK_FF1E_out_frequency = 0xFF1E,
        PGN_KVARK_FF1F_out_phase_shift = 0xFF1F,
        PGN_KVARK_FF21_bypass_voltage = 0xFF21,
        PGN_KVARK_FF22_bypass_current = 0xFF22,
        PGN_KVARK_FF2E_bypass_frequency = 0xFF2E,
        PGN_KVARK_FF2F_bypass_phase_shift = 0xFF2F,
        PGN_KVARK_FF31_middle_voltage = 0xFF31,
        PGN_KVARK_FF32_inverter_current = 0xFF32,
        PGN_KVARK_FF33_battery_voltage = 0xFF33,
        PGN_KVARK_FF34_battery_status = 0xFF34,
        PGN_KVARK_FF35_modules_temperature = 0xFF35,
        PGN_KVARK_FF36_fun_speed = 0xFF36,
        PGN_KVARK_FF38_inverter_voltage = 0xFF38,
        PGN_KVARK_FF40_read_setpoints = 0xFF40,
        PGN_KVARK_FF60_read_card = 0xFF60,
        /// <summary>
        /// FF70 carries the address and mask that prop_kip6_ip_mask holds, while the gateway and IP
        /// type come under FF71.
        /// </summary>
        REQ_DT_SETTINGS = 0xFF70,
        REQ_IP_SETTINGS = 0xFF71,
        REQ_MODBUS_SETTINGS = 0xFF72,
        REQ_DRY_SETTINGS = 0xFF73,
    }

    public enum ENUM_DEVICE_ADDRESS
    {
        BKIP6 = 0x33,
        PM_SC0 = 200,
        GLOBAL = 0xFF,
    }

    public enum ENUM_ADDR
    {
        ADDR_KVARK_240 = 240,
    }

    public enum ENUM_PRIORITY
    {
        REGULAR_MSG = 6,
    }

    // the value is the setpoint number
    public enum ENUM_SETPOINT_NAME : byte
    {
        OUT_V_SETPOINT = 0x01,
        OUT_FREQUENCY_SETPOINT = 0x0C,
        BYPASS_MODE_SHORT_CIRCUT_SETPOINT = 0x16,
        IN_V_HI_LEVEL_SETPOINT = 0x29,
        IN_V_LOW_LEVEL_SETPOINT = 0x2A,
        IN_FREQUENCY_MAX_SETPOINT = 0x2E,
        IN_FREQUENCY_MIN_SETPOINT = 0x2F,
        OPERATING_MODE_AFTER_EMERGENCY_SETPOINT = 0x3A,
        IN_POWER_LINE_SYNCHRONIZATION_SETPOINT = 0x3B,
    }

    public enum ENUM_IP_SETTING : byte
    {
        IP_VALUE = 0,
        IP_NET_MASK = 1,
        IP_GATE = 2,
    }

    // the card's five parts follow one another from UserAKZL
    public enum ENUM_ID_CARD_PART : byte
    {
        /// <summary>
        /// At seven bytes a part, the five parts 0x10 to 0x14 hold the 35-character card ID.
        /// </summary>
        UserAKZL = 0x10,
    }

    // the order of MBbaud_comboBox
    public enum ENUM_MB_BAUD : byte
    {
        /// <summary>
        /// Starts at 0, so the combo's selected index casts straight to a member: index 3 is
        /// BAUD_9600.
        /// </summary>
        BAUD_1200 = 0,
        BAUD_2400,
        BAUD_4800,
        BAUD_9600,
        BAUD_19200,
        BAUD_38400,
        BAUD_57600,
        BAUD_115200,
    }

    // the order of IN_1..IN_5 comboBox, from 1; a value fits in a nibble
    public enum ENUM_DRY_CONTACT_INPUT_FUNCTION : byte
    {
        /// <summary>
        /// No member is 0, so a zero nibble casts to an unnamed value rather than to a function.
        /// </summary>
        REMOTE_ON = 1,
        REMOTE_OFF,
        EMERGENCY_OFF,
        BYPASS_ON,
        BATTERY_TEST,
        GENERATOR_MODE,
    }

    // the order of OUT_1..OUT_5 comboBox, from 1; a value fits in a nibble
    public enum ENUM_DRY_CONTACT_OUTPUT_FUNCTION : byte
    {
        /// <summary>
        /// Values up to 6 keep the high nibble at or below 0x60 once shifted left by four.
        /// </summary>
        COMMON_ALARM = 1,
        ON_BATTERY,
        LOW_BATTERY,
        ON_BYPASS,
        OVERLOAD,
        NORMAL_MODE,
    }

    // the bit number in the FF00 fault mask; Alarm_comboBox lists them after "no alarm"
    public enum ENUM_ALARM_NAME : byte
    {
        /// <summary>
        /// BATTERY_FAULT (8) lands in fault_status[1], bit 0, because set_fault_status uses name /
        /// 8 and name % 8.
        /// </summary>
        IN_VOLTAGE_FAULT = 0,
        IN_FREQUENCY_FAULT,
        OUT_OVERLOAD,
        OUT_SHORT_CIRCUIT,
        INVERTER_FAULT,
        KKM_OVERHEAT,
        INVERTER_OVERHEAT,
        BATTERY_LOW,
        BATTERY_FAULT,
        CHARGER_FAULT,
        FAN_FAULT,
        BYPASS_FAULT,
    }
}
