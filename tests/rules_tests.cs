/*
 * Checks identifier packing, dotted IP parsing, and the split and reassembly of a multi-frame
 * block against fixed expected bytes.
 */
using System;
using System.Linq;
using kw_protocol;
using Xunit;

namespace TEST_KW_KIP6.Tests
{
    // the rules the jobs rest on
    public class rules_tests
    {
        [Fact]
        public void identifier_packs_the_destination_only_for_pdu1()
        {
            // Priority 6 at bit 26 gives 0x18000000; because the PGN high byte EA is below F0, DA
            // 33 fills the low PGN byte, giving 18EA33C8.
            can_frame_id pdu1 = new can_frame_id { PGN = 0xEA00, priority = 6, DA = 0x33, SA = 0xC8 };
            Assert.Equal(0x18EA33C8u, pdu1.ID);
            Assert.Equal("PGN=EA00 P=6 DA=33 SA=C8", new can_frame_id(pdu1.ID).DataToString());

            // Format byte FF makes this PDU2, so DA is not packed and decodes back as FF.
            can_frame_id pdu2 = new can_frame_id { PGN = 0xFF01, priority = 7, DA = 0x33, SA = 0xC8 };
            Assert.Equal(0x1CFF01C8u, pdu2.ID);
            Assert.Equal("PGN=FF01 P=7 DA=FF SA=C8", new can_frame_id(pdu2.ID).DataToString());
        }

        [Fact]
        public void ip_string_needs_four_numbers_each_a_byte()
        {
            using (bench b = new bench())
            {
                Assert.Equal(new byte[] { 10, 0, 0, 255 }, b.call("develope_ip_string", "10.0.0.255"));
                // Assert.Throws needs the exact type, so a missing fourth part must raise a plain
                // Exception.
                Assert.Throws<Exception>(() => b.call("develope_ip_string", "10.0.0"));
                Assert.Throws<OverflowException>(() => b.call("develope_ip_string", "10.0.0.256"));
                Assert.Throws<FormatException>(() => b.call("develope_ip_string", "10.0..1"));
            }
        }

        [Fact]
        public void transport_protocol_splits_and_assembles_a_block()
        {
            byte[] block = Enumerable.Range(1, 15).Select(i => (byte)i).ToArray();
            sys_fragmentation_data parts = new sys_fragmentation_data(0xFF40, 200, block);
            Assert.Equal(4, parts.frames.Length);
            // Fifteen bytes need three seven-byte packets after the announce frame, which holds
            // control byte 32, size 15, packet count 3 and PGN 0xFF40 low byte first.
            Assert.Equal(new byte[] { 32, 15, 0, 3, 0xFF, 0x40, 0xFF, 0 }, parts.frames[0].data);
            // The last packet carries only byte 15 and is padded with 0xFF.
            Assert.Equal(new byte[] { 3, 15, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }, parts.frames[3].data);

            sys_assembl_data assembly = new sys_assembl_data(parts.frames[0]);
            Assert.Equal(0xFF40u, assembly.pgn);
            Assert.Equal(3, assembly.pkg_numbers);
            foreach (can_pipe.can_frame frame in parts.frames.Skip(1))
            {
                assembly.chunk = assembly.chunk + frame.data;
            }
            // The result holds no padding and matches the 15-byte size from the announce frame.
            Assert.Equal(block, assembly.assembly_data);
        }
    }
}
