/*
 * Handles the fixed system payloads on the bus, and moves blocks longer than one frame in both
 * directions. Each payload class reads its fields from a received 8-byte array and, where it is
 * sent, writes them back through data. sys_fragmentation_data turns a block into one
 * connection-management announcement followed by numbered data frames. sys_assembl_data starts
 * from such an announcement and grows its chunk with each data frame it is given, until
 * assembly_data yields the announced number of bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using can_pipe;

namespace kw_protocol
{
    // EA00: asks for a PGN, given in three bytes
    public class sys_request : kw_payload
    {
        /// <summary>
        /// Only the low three bytes travel, so a value above 0xFFFFFF loses its top byte in data.
        /// </summary>
        public UInt32 pgn;

        public sys_request()
        {
        }

        public sys_request(byte[] data)
        {
            pgn = get_pgn(data, 0);
        }

        public override byte[] data
        {
            // BitConverter writes in the machine's byte order, which is little-endian on usual
            // PCs, so a pgn of 0xFF70 goes out as 70 FF 00.
            get { return BitConverter.GetBytes(pgn).Take(3).ToArray(); }
        }
    }

    // E800: acknowledgement
    public class sys_ack : kw_payload
    {
        public byte control; // 0 ACK, 1 NACK, 2 access denied, 3 cannot respond
        public byte group_function;
        public byte address;
        public UInt32 pgn;

        public sys_ack(byte[] data)
        {
            control = data[0];
            group_function = data[1];
            // Bytes 2 and 3 are skipped. For the frame 0, 0, FF, FF, 33h, 40h, FFh, 0 this gives
            // address 51 and pgn 65344.
            address = data[4];
            pgn = get_pgn(data, 5);
        }
    }

    // EC00: transport protocol connection management
    public class sys_tp_cm : kw_payload
    {
        public byte control; // 32 BAM, 16 RTS
        public UInt16 message_size;
        public byte pkg_numbers;
        public UInt32 pgn;

        public sys_tp_cm()
        {
        }

        public sys_tp_cm(byte[] data)
        {
            control = data[0];
            // message_size spans bytes 1 and 2, and byte 4 is never read.
            message_size = BitConverter.ToUInt16(data, 1);
            pkg_numbers = data[3];
            pgn = get_pgn(data, 5);
        }

        public override byte[] data
        {
            get
            {
                byte[] size = BitConverter.GetBytes(message_size);
                byte[] code = BitConverter.GetBytes(pgn);
                // Byte 4 is always 0xFF. A 159-byte BAM in 23 packets for PGN 0xFF40 yields 32,
                // 159, 0, 23, FF, 40, FF, 00.
                return new byte[] { control, size[0], size[1], pkg_numbers, 0xFF, code[0], code[1], code[2] };
            }
        }
    }

    // EB00: transport protocol data transfer, seven message bytes after the sequence number
    public class sys_tp_dt : kw_payload
    {
        public byte pkg_number;
        public byte[] message_bytes = new byte[7];

        public sys_tp_dt()
        {
        }

        public sys_tp_dt(byte[] data)
        {
            decode(data, 0);
        }
    }

    /// <summary>
    /// Splits a block into a TP.CM BAM frame and the TP.DT frames numbered from 1, all sent to
    /// GLOBAL from source_address.
    /// </summary>
    public class sys_fragmentation_data
    {
        public can_frame[] frames;

        public sys_fragmentation_data(UInt32 pgn, byte source_address, byte[] data)
        {
            sys_tp_cm bam = new sys_tp_cm();
            bam.control = 32;
            bam.message_size = (UInt16)data.Length;
            // Rounds up to whole 7-byte packets: 159 bytes give (159 + 6) / 7 = 23. The casts keep
            // only the low 8 bits of the count and the low 16 bits of the size.
            bam.pkg_numbers = (byte)((data.Length + 6) / 7);
            bam.pgn = pgn;

            List<can_frame> list = new List<can_frame>();
            // The announcement goes first, so a receiver learns the size and packet count before
            // any data frame arrives.
            list.Add(tp_frame(ENUM_PGN_CODES.PGN_KVARK_EC00_transport_protocol_connection_management, source_address, bam.data));
            for (int i = 0; i < bam.pkg_numbers; i++)
            {
                sys_tp_dt transfer = new sys_tp_dt();
                transfer.pkg_number = (byte)(i + 1);
                // Packet i carries bytes i*7 to i*7+6. For 159 bytes the last packet, i = 22, gets
                // only bytes 154 to 158.
                transfer.message_bytes = data.Skip(i * 7).Take(7).ToArray();
                list.Add(tp_frame(ENUM_PGN_CODES.PGN_KVARK_EB00_transport_protocol_Data_transfer, source_address, transfer.data));
            }
            frames = list.ToArray();
        }

        private static can_frame tp_frame(ENUM_PGN_CODES pgn, byte source_address, byte[] data)
        {
            can_frame_id id = new can_frame_id();
            id.PGN = (UInt16)pgn;
            // Both transport PGNs go out at priority 7 to the global address, whatever priority
            // the caller's other frames use.
            id.priority = 7;
            id.DA = (byte)ENUM_DEVICE_ADDRESS.GLOBAL;
            id.SA = source_address;

            can_frame frame = new can_frame();
            frame.id = id.ID;
            frame.data = data;
            return frame;
        }
    }

    /// <summary>
    /// Collects the message that a TP.CM frame announced: chunk + a TP.DT payload adds that
    /// frame's seven bytes, assembly_data is what came, cut to the announced size.
    /// </summary>
    public class sys_assembl_data
    {
        public UInt32 pgn;
        public byte pkg_numbers;
        /// <summary>
        /// The operator builds a new chunk and leaves the old one unchanged, so callers must store
        /// the result of chunk + data back here.
        /// </summary>
        public sys_tp_chunk chunk = new sys_tp_chunk();
        private int message_size;

        public sys_assembl_data(can_frame tp_cm_frame)
        {
            sys_tp_cm announce = new sys_tp_cm(tp_cm_frame.data);
            pgn = announce.pgn;
            pkg_numbers = announce.pkg_numbers;
            // pkg_numbers is only kept for callers; nothing here compares it with the frames
            // added.
            message_size = announce.message_size;
        }

        public byte[] assembly_data
        {
            // With fewer bytes than announced, this returns only what came. With full packets it
            // drops the tail: 23 packets hold 161 bytes, and 159 are returned.
            get { return chunk.bytes.Take(message_size).ToArray(); }
        }
    }

    public class sys_tp_chunk
    {
        internal byte[] bytes = new byte[0];

        public static sys_tp_chunk operator +(sys_tp_chunk chunk, byte[] tp_dt_data)
        {
            sys_tp_chunk sum = new sys_tp_chunk();
            // Drops the sequence byte and appends up to seven bytes without checking the sequence
            // number, so frames must be added in order.
            sum.bytes = chunk.bytes.Concat(tp_dt_data.Skip(1).Take(7)).ToArray();
            return sum;
        }
    }
}
