using System;

namespace kw_protocol
{
    /// <summary>
    /// The 29-bit J1939 identifier: priority in bits 26-28, PF in 16-23, PS in 8-15, SA in 0-7.
    /// PF below 0xF0 (PDU1): PS is the destination address. PF 0xF0 and up (PDU2): PS is the
    /// PGN's low byte and the frame goes to everyone.
    /// </summary>
    public class can_frame_id
    {
        public UInt16 PGN;
        public byte priority;
        public byte DA;
        public byte SA;

        public can_frame_id()
        {
        }

        public can_frame_id(UInt32 id)
        {
            byte pf = (byte)(id >> 16);
            byte ps = (byte)(id >> 8);
            priority = (byte)((id >> 26) & 0x07);
            SA = (byte)id;
            if (pf < 0xF0)
            {
                PGN = (UInt16)(pf << 8);
                DA = ps;
            }
            else
            {
                PGN = (UInt16)(pf << 8 | ps);
                DA = (byte)ENUM_DEVICE_ADDRESS.GLOBAL;
            }
        }

        public UInt32 ID
        {
            get
            {
                byte pf = (byte)(PGN >> 8);
                byte ps = pf < 0xF0 ? DA : (byte)PGN;
                return (UInt32)((priority & 0x07) << 26 | pf << 16 | ps << 8 | SA);
            }
        }

        public string DataToString()
        {
            return string.Format("PGN={0:X4} P={1} DA={2:X2} SA={3:X2}", PGN, priority, DA, SA);
        }
    }
}
