/*
 * Decodes an LZMA stream. ReceiveBuffer reads the 5-byte property header and sizes the dictionary
 * window, the literal models and the length models. CopyStreamRange then pulls bits from inStream
 * through the range decoder and writes bytes to outStream through the output window. Each decoded
 * item is one of four kinds: a literal byte, a one-byte short repeat, a match reusing one of the
 * four latest distances, or a new match whose distance comes from a position slot. ReceiveBuffer
 * must run before CopyStreamRange, because the position mask and model arrays it creates are used
 * there. Every CopyStreamRange call starts by resetting all adaptive bit models.
 */
using System;
using System.IO;

public sealed partial class LzmaDecoder : IStreamCopier, IBufferReceiver
{
    /// <summary>
    /// The constructor sets this to uint.MaxValue, so the first ReceiveBuffer builds the window
    /// unless it requests exactly that value.
    /// </summary>
    private uint DictionarySize;    
    /// <summary>
    /// The dictionary size, but never below 1. A match distance at or beyond it is rejected.
    /// </summary>
    private uint DictionarySizeCheck;  
    /// <summary>
    /// The low pb bits of the position pick the position state; for pb 2 the mask is 3.
    /// </summary>
    private uint PosStateMask;  
    private OutputWindow OutWindow = new OutputWindow();
    private RangeDecoder m_RangeDecoder = new RangeDecoder();
    /// <summary>
    /// Indexed by (state &lt;&lt; 4) + posState. With 12 states and room for 16 position states,
    /// that gives 0xc0 entries.
    /// </summary>
    private BitModel[] IsMatchDecoders = new BitModel[0xc0];
    private BitModel[] IsRepDecoders = new BitModel[12];
    private BitModel[] IsRepG0Decoders = new BitModel[12];
    private BitModel[] IsRepG1Decoders = new BitModel[12];
    private BitModel[] IsRepG2Decoders = new BitModel[12];
    private BitModel[] IsRep0LongDecoders = new BitModel[0xc0];
    /// <summary>
    /// One six-bit slot tree per length group, chosen by StateMachine.GetLenToPosState.
    /// </summary>
    private BitTreeDecoder[] PosSlotDecoder = new BitTreeDecoder[4];
    /// <summary>
    /// Reverse bit-tree models for the extra bits of distances in slots 4 to 13.
    /// </summary>
    private BitModel[] PosDecoders = new BitModel[0x72];
    /// <summary>
    /// Decodes the lowest four bits of distances in slots 14 and above.
    /// </summary>
    private BitTreeDecoder PosAlignDecoder = new BitTreeDecoder(4);
    private LengthDecoder m_LenDecoder = new LengthDecoder();
    /// <summary>
    /// A separate length model set used only for repeated-distance matches.
    /// </summary>
    private LengthDecoder m_RepLenDecoder = new LengthDecoder();
    private LiteralDecoder m_LiteralDecoder = new LiteralDecoder();

    public LzmaDecoder()
    {
        this.DictionarySize = uint.MaxValue;
        for (int i = 0; i < 4; i++)
        {
            this.PosSlotDecoder[i] = new BitTreeDecoder(6);
        }
    }

    /// <summary>
    /// Skips the rebuild when the size is unchanged. Otherwise the window gets at least 0x1000
    /// bytes, so a requested size of 0 still yields a 4096-byte window.
    /// </summary>
    private void SetDictionarySize(uint dictionarySize)
    {
        if (this.DictionarySize != dictionarySize)
        {
            this.DictionarySize = dictionarySize;
            this.DictionarySizeCheck = Math.Max(this.DictionarySize, 1u);
            uint windowReservSize = Math.Max(this.DictionarySizeCheck, 0x1000u);
            this.OutWindow.Create(windowReservSize);
        }
    }

    /// <summary>
    /// Values of lp or lc above 8 throw. ReceiveBuffer's modulo arithmetic already keeps lc within
    /// 0 to 8 and lp within 0 to 4.
    /// </summary>
    private void SetLiteralProperties(int lp, int lc)
    {
        if (lp > 8)
        {
            throw new OperationFailedException();
        }
        if (lc > 8)
        {
            throw new OperationFailedException();
        }
        this.m_LiteralDecoder.Create(lp, lc);
    }

    /// <summary>
    /// A pb above 4 would need more than the 16 length trees and 16 state columns the arrays hold.
    /// For example, pb 2 gives 4 position states and mask 3.
    /// </summary>
    private void SetPosBitsProperties(int numPosBits)
    {
        if (numPosBits > 4)
        {
            throw new OperationFailedException();
        }
        uint num = 1u << numPosBits;
        this.m_LenDecoder.Create(num);
        this.m_RepLenDecoder.Create(num);
        this.PosStateMask = num - 1u;
    }

    /// <summary>
    /// Resets the IsMatch and IsRep0Long entries only for position states up to PosStateMask. The
    /// remaining entries are never indexed, because every posState is masked.
    /// </summary>
    private void Init(Stream input, Stream output)
    {
        this.m_RangeDecoder.Init(input);
        this.OutWindow.AttachStream(output);
        uint index = 0;
        for (; index < 12u; index++)
        {
            for (uint j = 0; j <= this.PosStateMask; j++)
            {
                uint num3 = (index << 4) + j;
                this.IsMatchDecoders[num3].Reset();
                this.IsRep0LongDecoders[num3].Reset();
            }
            this.IsRepDecoders[index].Reset();
            this.IsRepG0Decoders[index].Reset();
            this.IsRepG1Decoders[index].Reset();
            this.IsRepG2Decoders[index].Reset();
        }
        this.m_LiteralDecoder.Init();
        for (index = 0; index < 4u; index++)
        {
            this.PosSlotDecoder[index].Init();
        }
        for (index = 0; index < 0x72u; index++)
        {
            this.PosDecoders[index].Reset();
        }
        this.m_LenDecoder.Init();
        this.m_RepLenDecoder.Init();
        this.PosAlignDecoder.Init();
    }

    /// <summary>
    /// Decodes until outSize bytes exist or the end marker appears. The end marker is a distance of
    /// uint.MaxValue. A negative outSize casts to a huge ulong, so only the end marker stops
    /// decoding. Once the loop ends, the window is flushed and both streams are released.
    /// </summary>
    public void CopyStreamRange(Stream inStream, Stream outStream, long inSize, long outSize, IRangeReporter progress)
    {
        this.Init(inStream, outStream);
        StateMachine.LzState state = default(StateMachine.LzState);
        state.Init();
        // The four latest match distances, stored minus one. The previous byte is read as
        // GetByteAtDistance(0), so rep0 = 0 means that byte.
        uint rep0 = 0;
        uint rep1 = 0;
        uint rep2 = 0;
        uint rep3 = 0;
        ulong nowPos = 0;
        ulong outSize64 = (ulong) outSize;
        // A stream must open with a literal, so a match bit of 1 throws here. That first byte is
        // decoded at position 0 with previous byte 0.
        if (nowPos < outSize64)
        {
            if (this.IsMatchDecoders[state.Index << 4].DecodeBit(this.m_RangeDecoder) != 0)
            {
                throw new ProcessingException();
            }
            state.UpdateChar();
            byte first = this.m_LiteralDecoder.DecodeNormal(this.m_RangeDecoder, 0u, (byte) 0);
            this.OutWindow.PutByte(first);
            nowPos++;
        }
        while (nowPos < outSize64)
        {
            // For example, with pb 2 the mask is 3, so position 10 gives posState 2.
            uint posState = ((uint) nowPos) & this.PosStateMask;
            if (this.IsMatchDecoders[(state.Index << 4) + posState].DecodeBit(this.m_RangeDecoder) == 0)
            {
                byte b;
                byte prevByte = this.OutWindow.GetByteAtDistance(0u);
                // After a match or rep, the literal is decoded against the byte at distance rep0,
                // which the models expect to repeat.
                if (!state.IsCharState())
                {
                    b = this.m_LiteralDecoder.DecodeWithMatchByte(this.m_RangeDecoder, (uint) nowPos, prevByte, this.OutWindow.GetByteAtDistance(rep0));
                }
                else
                {
                    b = this.m_LiteralDecoder.DecodeNormal(this.m_RangeDecoder, (uint) nowPos, prevByte);
                }
                this.OutWindow.PutByte(b);
                state.UpdateChar();
                nowPos++;
                continue;
            }
            uint len;
            // A bit of 1 means the distance is reused from the history instead of being decoded.
            if (this.IsRepDecoders[state.Index].DecodeBit(this.m_RangeDecoder) == 1)
            {
                if (this.IsRepG0Decoders[state.Index].DecodeBit(this.m_RangeDecoder) == 0)
                {
                    // A 0 here marks a short rep: exactly one byte is copied from distance rep0,
                    // and no length is decoded.
                    if (this.IsRep0LongDecoders[(state.Index << 4) + posState].DecodeBit(this.m_RangeDecoder) == 0)
                    {
                        state.UpdateShortRep();
                        this.OutWindow.PutByte(this.OutWindow.GetByteAtDistance(rep0));
                        nowPos++;
                        continue;
                    }
                }
                else
                {
                    // The chosen distance moves to the front and the distances before it shift
                    // back one place. For example, history (a, b, c, d) becomes (c, a, b, d) when
                    // rep2 is chosen, and (d, a, b, c) when rep3 is chosen.
                    uint distance;
                    if (this.IsRepG1Decoders[state.Index].DecodeBit(this.m_RangeDecoder) == 0)
                    {
                        distance = rep1;
                    }
                    else
                    {
                        if (this.IsRepG2Decoders[state.Index].DecodeBit(this.m_RangeDecoder) == 0)
                        {
                            distance = rep2;
                        }
                        else
                        {
                            distance = rep3;
                            rep3 = rep2;
                        }
                        rep2 = rep1;
                    }
                    rep1 = rep0;
                    rep0 = distance;
                }
                // Rep lengths, like match lengths, start at 2.
                len = this.m_RepLenDecoder.Decode(this.m_RangeDecoder, posState) + 2u;
                state.UpdateRep();
            }
            else
            {
                // For a new match, the history shifts back one place and the oldest distance drops
                // out. rep0 is then overwritten with the decoded distance.
                rep3 = rep2;
                rep2 = rep1;
                rep1 = rep0;
                len = 2u + this.m_LenDecoder.Decode(this.m_RangeDecoder, posState);
                state.UpdateMatch();
                uint posSlot = this.PosSlotDecoder[StateMachine.GetLenToPosState(len)].Decode(this.m_RangeDecoder);
                // Slots 0 to 3 are the distance itself. A higher slot gives a base of 2 or 3,
                // shifted left by slot/2 - 1 bits, plus that many extra bits. For example, slot 9
                // gives 3 bits and base 3 << 3 = 24, so distances 24 to 31. Slot 14 gives 6 bits
                // and base 128: two bits are read directly and the low four come from the align
                // tree.
                if (posSlot >= 4)
                {
                    int numDirectBits = ((int) (posSlot >> 1)) - 1;
                    rep0 = (2u | (posSlot & 1u)) << numDirectBits;
                    if (posSlot < 14)
                    {
                        rep0 += BitTreeDecoder.ReverseDecodeWith(this.PosDecoders, rep0 - posSlot - 1u, this.m_RangeDecoder, numDirectBits);
                    }
                    else
                    {
                        rep0 += this.m_RangeDecoder.DecodeDirectBits(numDirectBits - 4) << 4;
                        rep0 += this.PosAlignDecoder.ReverseDecode(this.m_RangeDecoder);
                    }
                }
                else
                {
                    rep0 = posSlot;
                }
            }
            // A distance must point into bytes already produced and must lie inside the
            // dictionary. The only exception is uint.MaxValue, the end marker, which ends
            // decoding.
            if ((rep0 >= nowPos) || (rep0 >= this.DictionarySizeCheck))
            {
                if (rep0 == uint.MaxValue)
                {
                    break;
                }
                throw new ProcessingException();
            }
            // Copies len bytes starting at distance rep0 back, then advances the position by len.
            this.OutWindow.CopyMatch(rep0, len);
            nowPos += len;
        }
        this.OutWindow.Flush();
        this.OutWindow.Detach();
        this.m_RangeDecoder.ReleaseStream();
    }

    /// <summary>
    /// Byte 0 packs the three values as (pb * 5 + lp) * 9 + lc, and bytes 1 to 4 hold the
    /// dictionary size in little-endian order. For example, 0x5D (93) gives lc 3, lp 0 and pb 2,
    /// and bytes 00 00 01 00 give 65536.
    /// </summary>
    public void ReceiveBuffer(byte[] properties)
    {
        if (properties.Length < 5)
        {
            throw new OperationFailedException();
        }
        int lc = properties[0] % 9;
        int remainder = properties[0] / 9;
        int lp = remainder % 5;
        int pb = remainder / 5;
        if (pb > 4)
        {
            throw new OperationFailedException();
        }
        uint dictionarySize = 0;
        for (int i = 0; i < 4; i++)
        {
            dictionarySize += ((uint) properties[1 + i]) << (i * 8);
        }
        this.SetDictionarySize(dictionarySize);
        this.SetLiteralProperties(lp, lc);
        this.SetPosBitsProperties(pb);
    }

    private sealed partial class LengthDecoder
    {
        /// <summary>
        /// The number of position states whose low and mid trees have been created.
        /// </summary>
        private uint NumPosStates;
        private BitModel Choice = default(BitModel);
        private BitModel Choice2 = default(BitModel);
        private BitTreeDecoder[] LowCoder = new BitTreeDecoder[16];
        private BitTreeDecoder[] MidCoder = new BitTreeDecoder[16];
        private BitTreeDecoder HighCoder = new BitTreeDecoder(8);

        public LengthDecoder()
        {
        }

        /// <summary>
        /// Only grows: trees already built are kept, and a smaller count just lowers NumPosStates.
        /// </summary>
        public void Create(uint numPosStates)
        {
            for (uint posState = this.NumPosStates; posState < numPosStates; posState++)
            {
                this.LowCoder[posState] = new BitTreeDecoder(3);
                this.MidCoder[posState] = new BitTreeDecoder(3);
            }
            this.NumPosStates = numPosStates;
        }

        public void Init()
        {
            this.Choice.Reset();
            this.Choice2.Reset();
            for (uint posState = 0; posState < this.NumPosStates; posState++)
            {
                this.LowCoder[posState].Init();
                this.MidCoder[posState].Init();
            }
            this.HighCoder.Init();
        }

        /// <summary>
        /// Length minus 2: 0 to 7 from the low tree of posState, 8 to 15 from its mid tree, 16 to
        /// 271 from the shared high tree.
        /// </summary>
        public uint Decode(RangeDecoder rangeDecoder, uint posState)
        {
            // For example, Choice 1, Choice2 0 and a mid-tree value of 5 give 13, which is a match
            // length of 15 once the caller adds 2.
            if (this.Choice.DecodeBit(rangeDecoder) == 0)
            {
                return this.LowCoder[posState].Decode(rangeDecoder);
            }
            if (this.Choice2.DecodeBit(rangeDecoder) == 0)
            {
                return 8u + this.MidCoder[posState].Decode(rangeDecoder);
            }
            return 16u + this.HighCoder.Decode(rangeDecoder);
        }
    }

    private sealed partial class LiteralDecoder
    {
        private LiteralDecoder.LiteralState[] Coders;
        private int NumPrevBits;
        private int NumPosBits;
        private uint PosMask;

        public LiteralDecoder()
        {
        }

        /// <summary>
        /// One model set per context: the low numPosBits bits of the position and the high
        /// numPrevBits bits of the previous byte. For example, lc 3 and lp 0 give 8 sets.
        /// </summary>
        public void Create(int numPosBits, int numPrevBits)
        {
            // Returns early when lc and lp are unchanged, so the model arrays are not reallocated.
            if ((this.Coders != null) && (this.NumPrevBits == numPrevBits) && (this.NumPosBits == numPosBits))
            {
                return;
            }
            this.NumPosBits = numPosBits;
            this.PosMask = (1u << numPosBits) - 1u;
            this.NumPrevBits = numPrevBits;
            this.Coders = new LiteralDecoder.LiteralState[1 << (numPrevBits + numPosBits)];
            for (int i = 0; i < this.Coders.Length; i++)
            {
                this.Coders[i].Create();
            }
        }

        public void Init()
        {
            for (int i = 0; i < this.Coders.Length; i++)
            {
                this.Coders[i].Init();
            }
        }

        private uint GetState(uint pos, byte prevByte)
        {
            // For example, with lc 3 and lp 0, previous byte 0xE5 shifted right by 5 gives 7,
            // which selects literal set 7.
            return ((pos & this.PosMask) << this.NumPrevBits) + ((uint) prevByte >> (8 - this.NumPrevBits));
        }

        public byte DecodeNormal(RangeDecoder rangeDecoder, uint pos, byte prevByte)
        {
            return this.Coders[this.GetState(pos, prevByte)].DecodeNormal(rangeDecoder);
        }

        public byte DecodeWithMatchByte(RangeDecoder rangeDecoder, uint pos, byte prevByte, byte matchByte)
        {
            return this.Coders[this.GetState(pos, prevByte)].DecodeWithMatchByte(rangeDecoder, matchByte);
        }

        /// <summary>
        /// 0x300 models: 0x100 for the plain bit tree, then two sets of 0x100 used while the
        /// decoded bits still agree with the match byte, picked by that byte's next bit.
        /// </summary>
        internal struct LiteralState
        {
            private BitModel[] Decoders;

            public void Create()
            {
                this.Decoders = new BitModel[0x300];
            }

            public void Init()
            {
                for (int i = 0; i < 0x300; i++)
                {
                    this.Decoders[i].Reset();
                }
            }

            public byte DecodeNormal(RangeDecoder rangeDecoder)
            {
                // symbol starts at 1 as a marker bit, and each value below 0x100 names one node of
                // the tree. After eight bits it lies between 0x100 and 0x1FF, and the byte cast
                // drops the marker.
                uint symbol = 1;
                do
                {
                    symbol = (symbol << 1) | this.Decoders[symbol].DecodeBit(rangeDecoder);
                }
                while (symbol < 0x100u);
                return (byte) symbol;
            }

            /// <summary>
            /// Once a decoded bit differs from the match byte's bit, the rest of the byte uses
            /// the plain models.
            /// </summary>
            public byte DecodeWithMatchByte(RangeDecoder rangeDecoder, byte matchByte)
            {
                uint symbol = 1;
                uint match = matchByte;
                do
                {
                    // Match bits are taken from the top, bit 7 first, in step with the decoded
                    // bits.
                    uint matchBit = (match >> 7) & 1u;
                    match <<= 1;
                    // Models 0x100 to 0x1FF serve a match bit of 0, and models 0x200 to 0x2FF
                    // serve a match bit of 1.
                    uint bit = this.Decoders[((1u + matchBit) << 8) + symbol].DecodeBit(rangeDecoder);
                    symbol = (symbol << 1) | bit;
                    if (matchBit != bit)
                    {
                        while (symbol < 0x100u)
                        {
                            symbol = (symbol << 1) | this.Decoders[symbol].DecodeBit(rangeDecoder);
                        }
                        break;
                    }
                }
                while (symbol < 0x100u);
                return (byte) symbol;
            }
        }
    }
}
