// Stand-in for the hardware video decoder (no GPU here): what one packet of a stream holds, read from its headers
// (Annex B NAL units for H.264 and H.265, markers for JPEG).
using System;
using System.Collections.Generic;
using System.IO;

namespace VideoDecodeDevice
{
    public sealed class AccessUnit
    {
        private AccessUnit(SequenceHeader sequence, int pictures, byte[] jpeg)
        {
            Sequence = sequence;
            Pictures = pictures;
            Jpeg = jpeg;
        }

        /// <summary>The last sequence header of the packet, or null.</summary>
        public SequenceHeader Sequence { get; }

        /// <summary>The number of coded pictures that start in the packet.</summary>
        public int Pictures { get; }

        /// <summary>For JPEG, the image itself.</summary>
        public byte[] Jpeg { get; }

        public static AccessUnit Parse(DeviceCodec codec, byte[] data, int offset, int count)
        {
            if (codec == DeviceCodec.Jpeg)
            {
                return ParseJpeg(data, offset, count);
            }

            SequenceHeader sequence = null;
            int pictures = 0;
            foreach (byte[] nal in SplitNalUnits(data, offset, count))
            {
                if (codec == DeviceCodec.H264)
                {
                    int type = nal[0] & 0x1F;
                    if (type == 7)
                    {
                        sequence = ParseH264Sps(Unescape(nal, 1));
                    }
                    else if ((type == 1 || type == 5) && nal.Length > 1 && (nal[1] & 0x80) != 0)
                    {
                        // first_mb_in_slice == 0 (a leading 1 bit): a new picture starts here.
                        pictures++;
                    }
                }
                else
                {
                    int type = (nal[0] >> 1) & 0x3F;
                    if (type == 33)
                    {
                        sequence = ParseHevcSps(Unescape(nal, 2));
                    }
                    else if (type <= 21 && nal.Length > 2 && (nal[2] & 0x80) != 0)
                    {
                        // first_slice_segment_in_pic_flag
                        pictures++;
                    }
                }
            }
            return new AccessUnit(sequence, pictures, null);
        }

        private static IEnumerable<byte[]> SplitNalUnits(byte[] data, int offset, int count)
        {
            int end = offset + count;
            int start = -1;
            int i = offset;
            while (i + 2 < end)
            {
                if (data[i] == 0 && data[i + 1] == 0 && data[i + 2] == 1)
                {
                    if (start >= 0)
                    {
                        yield return Slice(data, start, TrimZeros(data, start, i));
                    }
                    i += 3;
                    start = i;
                }
                else
                {
                    i++;
                }
            }
            if (start >= 0 && start < end)
            {
                yield return Slice(data, start, end);
            }
        }

        private static int TrimZeros(byte[] data, int start, int end)
        {
            while (end > start && data[end - 1] == 0)
            {
                end--;
            }
            return end;
        }

        private static byte[] Slice(byte[] data, int start, int end)
        {
            var slice = new byte[Math.Max(0, end - start)];
            Buffer.BlockCopy(data, start, slice, 0, slice.Length);
            return slice;
        }

        /// <summary>The payload after the NAL header, without the emulation prevention bytes (00 00 03).</summary>
        private static byte[] Unescape(byte[] nal, int headerLength)
        {
            var output = new MemoryStream(nal.Length);
            int zeros = 0;
            for (int i = headerLength; i < nal.Length; i++)
            {
                if (zeros >= 2 && nal[i] == 3)
                {
                    zeros = 0;
                    continue;
                }
                zeros = nal[i] == 0 ? zeros + 1 : 0;
                output.WriteByte(nal[i]);
            }
            return output.ToArray();
        }

        private static SequenceHeader ParseH264Sps(byte[] rbsp)
        {
            var bits = new BitReader(rbsp);
            uint profile = bits.Read(8);
            bits.Skip(16); // constraint flags, level
            bits.ReadUnsignedExpGolomb(); // seq_parameter_set_id
            uint chromaFormat = 1;
            if (profile == 100 || profile == 110 || profile == 122 || profile == 244 || profile == 44 || profile == 83
                || profile == 86 || profile == 118 || profile == 128 || profile == 138 || profile == 139 || profile == 134 || profile == 135)
            {
                chromaFormat = bits.ReadUnsignedExpGolomb();
                if (chromaFormat == 3)
                {
                    bits.Skip(1);
                }
                bits.ReadUnsignedExpGolomb(); // bit depth luma
                bits.ReadUnsignedExpGolomb(); // bit depth chroma
                bits.Skip(1);
                if (bits.ReadFlag())
                {
                    for (int i = 0; i < (chromaFormat != 3 ? 8 : 12); i++)
                    {
                        if (bits.ReadFlag())
                        {
                            SkipScalingList(bits, i < 6 ? 16 : 64);
                        }
                    }
                }
            }
            bits.ReadUnsignedExpGolomb(); // log2_max_frame_num_minus4
            uint pocType = bits.ReadUnsignedExpGolomb();
            if (pocType == 0)
            {
                bits.ReadUnsignedExpGolomb();
            }
            else if (pocType == 1)
            {
                bits.Skip(1);
                bits.ReadSignedExpGolomb();
                bits.ReadSignedExpGolomb();
                uint cycle = bits.ReadUnsignedExpGolomb();
                for (uint i = 0; i < cycle; i++)
                {
                    bits.ReadSignedExpGolomb();
                }
            }
            int referenceFrames = (int)bits.ReadUnsignedExpGolomb();
            bits.Skip(1); // gaps_in_frame_num_value_allowed_flag
            int widthInMbs = (int)bits.ReadUnsignedExpGolomb() + 1;
            int heightInMapUnits = (int)bits.ReadUnsignedExpGolomb() + 1;
            bool frameMbsOnly = bits.ReadFlag();
            if (!frameMbsOnly)
            {
                bits.Skip(1);
            }
            bits.Skip(1); // direct_8x8_inference_flag
            int width = widthInMbs * 16;
            int height = heightInMapUnits * 16 * (frameMbsOnly ? 1 : 2);
            int cropLeft = 0, cropRight = 0, cropTop = 0, cropBottom = 0;
            if (bits.ReadFlag())
            {
                int cropUnitX = chromaFormat == 1 || chromaFormat == 2 ? 2 : 1;
                int cropUnitY = (chromaFormat == 1 ? 2 : 1) * (frameMbsOnly ? 1 : 2);
                cropLeft = (int)bits.ReadUnsignedExpGolomb() * cropUnitX;
                cropRight = (int)bits.ReadUnsignedExpGolomb() * cropUnitX;
                cropTop = (int)bits.ReadUnsignedExpGolomb() * cropUnitY;
                cropBottom = (int)bits.ReadUnsignedExpGolomb() * cropUnitY;
            }
            return new SequenceHeader(DeviceCodec.H264, width, height, cropLeft, cropTop, width - cropRight, height - cropBottom, referenceFrames);
        }

        private static void SkipScalingList(BitReader bits, int size)
        {
            int last = 8;
            int next = 8;
            for (int j = 0; j < size && next != 0; j++)
            {
                next = (last + bits.ReadSignedExpGolomb() + 256) % 256;
                last = next == 0 ? last : next;
            }
        }

        private static SequenceHeader ParseHevcSps(byte[] rbsp)
        {
            var bits = new BitReader(rbsp);
            bits.Skip(4); // sps_video_parameter_set_id
            int maxSubLayersMinus1 = (int)bits.Read(3);
            bits.Skip(1);
            // profile_tier_level: the general part, then the sub-layer flags and parts.
            bits.Skip(88 + 8);
            var subLayerProfile = new bool[maxSubLayersMinus1];
            var subLayerLevel = new bool[maxSubLayersMinus1];
            for (int i = 0; i < maxSubLayersMinus1; i++)
            {
                subLayerProfile[i] = bits.ReadFlag();
                subLayerLevel[i] = bits.ReadFlag();
            }
            if (maxSubLayersMinus1 > 0)
            {
                bits.Skip(2 * (8 - maxSubLayersMinus1));
            }
            for (int i = 0; i < maxSubLayersMinus1; i++)
            {
                bits.Skip((subLayerProfile[i] ? 88 : 0) + (subLayerLevel[i] ? 8 : 0));
            }
            bits.ReadUnsignedExpGolomb(); // sps_seq_parameter_set_id
            uint chromaFormat = bits.ReadUnsignedExpGolomb();
            if (chromaFormat == 3)
            {
                bits.Skip(1);
            }
            int width = (int)bits.ReadUnsignedExpGolomb();
            int height = (int)bits.ReadUnsignedExpGolomb();
            int cropLeft = 0, cropRight = 0, cropTop = 0, cropBottom = 0;
            if (bits.ReadFlag())
            {
                int unitX = chromaFormat == 1 || chromaFormat == 2 ? 2 : 1;
                int unitY = chromaFormat == 1 ? 2 : 1;
                cropLeft = (int)bits.ReadUnsignedExpGolomb() * unitX;
                cropRight = (int)bits.ReadUnsignedExpGolomb() * unitX;
                cropTop = (int)bits.ReadUnsignedExpGolomb() * unitY;
                cropBottom = (int)bits.ReadUnsignedExpGolomb() * unitY;
            }
            return new SequenceHeader(DeviceCodec.Hevc, width, height, cropLeft, cropTop, width - cropRight, height - cropBottom, 6);
        }

        private static AccessUnit ParseJpeg(byte[] data, int offset, int count)
        {
            int end = offset + count;
            if (count < 4 || data[offset] != 0xFF || data[offset + 1] != 0xD8)
            {
                return new AccessUnit(null, 0, null);
            }
            int i = offset + 2;
            while (i + 4 <= end && data[i] == 0xFF)
            {
                byte marker = data[i + 1];
                int length = (data[i + 2] << 8) | data[i + 3];
                // SOF0..SOF3: the frame header gives the picture size.
                if (marker >= 0xC0 && marker <= 0xC3 && i + 9 <= end)
                {
                    int height = (data[i + 5] << 8) | data[i + 6];
                    int width = (data[i + 7] << 8) | data[i + 8];
                    var image = new byte[count];
                    Buffer.BlockCopy(data, offset, image, 0, count);
                    int codedWidth = (width + 15) & ~15;
                    int codedHeight = (height + 15) & ~15;
                    return new AccessUnit(new SequenceHeader(DeviceCodec.Jpeg, codedWidth, codedHeight, 0, 0, width, height, 1), 1, image);
                }
                i += 2 + length;
            }
            return new AccessUnit(null, 0, null);
        }
    }
}
