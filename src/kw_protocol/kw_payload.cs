using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace kw_protocol
{
    /// <summary>
    /// Base of the payload classes. data encodes the public fields in declaration order
    /// (little-endian), decode fills them from a received payload, DataToString lists them.
    /// </summary>
    public abstract class kw_payload
    {
        // command bytes in front of the fields (EF00 commands)
        protected byte[] head = new byte[0];
        // a float or Int32 goes whole (4 bytes), not as Int16 (a float in tenths)
        protected bool whole_values = false;
        // a single frame is padded to 8 bytes with 0xFF; 0 leaves a block as it is
        protected int frame_size = 8;

        public virtual byte[] data
        {
            get
            {
                List<byte> bytes = new List<byte>(head);
                foreach (FieldInfo field in fields())
                {
                    put(bytes, field.GetValue(this));
                }
                return padded(bytes);
            }
        }

        public string DataToString()
        {
            string s = "";
            foreach (FieldInfo field in fields())
            {
                object value = field.GetValue(this);
                s += " " + field.Name + "=" + (value is byte[] ? string.Join(".", (byte[])value)
                                                                : Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            return s;
        }

        protected byte[] padded(List<byte> bytes)
        {
            while (bytes.Count < frame_size) bytes.Add(0xFF);
            return bytes.ToArray();
        }

        // fills the fields from a received payload, starting at byte at
        protected void decode(byte[] data, int at)
        {
            foreach (FieldInfo field in fields())
            {
                Type type = field.FieldType;
                object value;
                if (type == typeof(float))
                {
                    value = whole_values ? BitConverter.ToSingle(data, at) : BitConverter.ToInt16(data, at) / 10f;
                    at += whole_values ? 4 : 2;
                }
                else if (type == typeof(byte[]))
                {
                    int size = ((byte[])field.GetValue(this)).Length;
                    value = data.Skip(at).Take(size).ToArray();
                    at += size;
                }
                else if (type == typeof(DateTime))
                {
                    value = new DateTime(data[at + 5] + 1985, data[at + 3], data[at + 4] / 4,
                                         data[at + 2], data[at + 1], data[at] / 4);
                    at += 6;
                }
                else if (type == typeof(bool)) value = data[at++] == 1;
                else value = type.IsEnum ? Enum.ToObject(type, data[at++]) : (object)data[at++];
                field.SetValue(this, value);
            }
        }

        // a PGN in three bytes
        protected static UInt32 get_pgn(byte[] data, int at)
        {
            return (UInt32)(data[at] | data[at + 1] << 8 | data[at + 2] << 16);
        }

        private void put(List<byte> bytes, object value)
        {
            if (value is float)
            {
                float v = (float)value;
                bytes.AddRange(whole_values ? BitConverter.GetBytes(v) : BitConverter.GetBytes((Int16)Math.Round(v * 10)));
            }
            else if (value is Int32)
            {
                bytes.AddRange(whole_values ? BitConverter.GetBytes((Int32)value) : BitConverter.GetBytes((Int16)(Int32)value));
            }
            else if (value is UInt16) bytes.AddRange(BitConverter.GetBytes((UInt16)value));
            else if (value is UInt32) bytes.AddRange(BitConverter.GetBytes((UInt32)value));
            else if (value is byte[]) bytes.AddRange((byte[])value);
            else if (value is DateTime)
            {
                // J1939 time/date: seconds x4, minutes, hours, month, day x4, year - 1985
                DateTime t = (DateTime)value;
                bytes.AddRange(new byte[] { (byte)(t.Second * 4), (byte)t.Minute, (byte)t.Hour,
                                            (byte)t.Month, (byte)(t.Day * 4), (byte)(t.Year - 1985) });
            }
            else bytes.Add(Convert.ToByte(value)); // byte, bool, enum
        }

        private IEnumerable<FieldInfo> fields()
        {
            return GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).OrderBy(f => f.MetadataToken);
        }
    }
}
