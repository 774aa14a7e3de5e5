/*
 * Finds earlier occurrences of the bytes at the current window position for a sliding-window
 * compressor. Hash tables point to the latest position sharing the leading bytes, and a binary
 * tree stored in _son over a cyclic buffer of past positions orders candidates. Callers set the
 * mode with SetCompressionLevel and the sizes with SetRegion, attach a stream, then call Init.
 * ComputeChecksum is called per position to get (length, distance - 1) pairs, and SetCapacity
 * inserts positions without reporting. AdvancePosition moves the window and cyclic index together
 * and calls Normalize before positions reach 2^31 - 1.
 */
using System;
using System.Linq;

public sealed class MatchFinder : InputWindow, IStreamBuffer, IExtendedBuffer
{
    private UInt32 _cyclicBufferPos;
    private UInt32 _cyclicBufferSize;
    private UInt32 _matchMaxLen;
    private UInt32[] _son;
    private UInt32[] _hash;

    /// <summary>
    /// Maximum tree nodes visited per position; SetRegion overwrites it with 16 + matchMaxLen / 2,
    /// and SetSearchDepth can change it afterwards.
    /// </summary>
    private UInt32 _cutValue = 0xFF;
    private UInt32 _hashMask;
    private UInt32 _hashSizeSum = 0;

    /// <summary>
    /// True selects the 4-byte main hash with extra 2-byte and 3-byte tables; false selects a plain
    /// 2-byte hash with no extra tables.
    /// </summary>
    private bool _hashArray = true;

    private const UInt32 kHash2Size = 1 << 10;
    private const UInt32 kHash3Size = 1 << 16;
    private const UInt32 kBT2HashSize = 1 << 16;

    private const UInt32 kStartMaxLen = 1;
    /// <summary>
    /// Inside _hash the 3-byte table starts after the 1024-entry 2-byte table, and the main table
    /// starts at kFixHashSize = 65536 + 1024 = 66560.
    /// </summary>
    private const UInt32 kHash3Offset = kHash2Size;
    /// <summary>
    /// A stored position is followed only when above matchMinPos, which is at least 0, so 0 works
    /// as the empty marker.
    /// </summary>
    private const UInt32 kEmptyHashValue = 0;
    private const UInt32 kMaxValForNormalize = ((UInt32)1 << 31) - 1;
    private const UInt32 kFixHashSize = kHash3Size + kHash2Size;
    private const UInt32 kMinMatchCheck = 4;

    /// <summary>
    /// Must run before SetRegion, which sizes _hash from _hashArray and _kFixHashSize.
    /// </summary>
    public void SetCompressionLevel(int numHashBytes)
    {
        _hashArray = (numHashBytes > 2);
        if (_hashArray)
        {
            _kNumHashDirectBytes = 0;
            _kMinMatchCheck = kMinMatchCheck;
            _kFixHashSize = kFixHashSize;
        }
        else
        {
            // In 2-byte mode the hash fixes the first two bytes, so tree comparisons start at
            // offset 2 and at least three bytes must remain to search.
            _kNumHashDirectBytes = 2;
            _kMinMatchCheck = 2 + 1;
            _kFixHashSize = 0;
        }
    }

    public void LoadStream(System.IO.Stream stream)
    {
        base.SetStream(stream);
    }

    public void Reset()
    {
        base.ReleaseStream();
    }

    /// <summary>
    /// Clears every hash slot so positions from a previous stream are not followed; _hash must
    /// already be allocated by SetRegion.
    /// </summary>
    public void Init()
    {
        base.Reset2();
        for (UInt32 i = 0; i < _hashSizeSum; i++)
            _hash[i] = kEmptyHashValue;
        _cyclicBufferPos = 0;
        ShiftPointers(-1);
    }

    public void AdvancePosition()
    {
        if (++_cyclicBufferPos >= _cyclicBufferSize)
            _cyclicBufferPos = 0;
        MovePosition();
        if (Position == kMaxValForNormalize)
            Normalize();
    }

    public byte ReadValue(Int32 index)
    {
        return GetByte(index);
    }

    public UInt32 ReadRange(Int32 index, UInt32 distance, UInt32 len)
    {
        return GetMatchLength(index, distance, len);
    }

    public UInt32 GetPosition()
    {
        return GetAvailableBytes();
    }

    public void SetRegion(UInt32 historySize, UInt32 keepAddBufferBefore, UInt32 matchMaxLen, UInt32 keepAddBufferAfter)
    {
        // Normalization keeps positions under kMaxValForNormalize, so a history within 256 of that
        // limit is rejected.
        if (historySize > kMaxValForNormalize - 256)
            throw new Exception();
        _cutValue = 16 + (matchMaxLen >> 1);

        UInt32 windowReservSize = (historySize + keepAddBufferBefore +
                matchMaxLen + keepAddBufferAfter) / 2 + 256;

        CreateWindow(historySize + keepAddBufferBefore, matchMaxLen + keepAddBufferAfter,
                windowReservSize);

        _matchMaxLen = matchMaxLen;

        UInt32 cyclicBufferSize = historySize + 1;
        // Two child links per cyclic slot; the array is reallocated only when the size changes,
        // and _hash below likewise.
        if (_cyclicBufferSize != cyclicBufferSize)
            _son = new UInt32[(_cyclicBufferSize = cyclicBufferSize) * 2];

        UInt32 hs = kBT2HashSize;

        if (_hashArray)
        {
            // Smears the top bit of historySize - 1 down, halves it and forces at least 0xFFFF.
            // For historySize 2^22: 0x3FFFFF becomes 0x1FFFFF as the mask, giving 2097152 + 66560
            // = 2163712 slots.
            hs = historySize - 1;
            hs |= (hs >> 1);
            hs |= (hs >> 2);
            hs |= (hs >> 4);
            hs |= (hs >> 8);
            hs >>= 1;
            hs |= 0xFFFF;
            if (hs > (1 << 24))
                hs >>= 1;
            _hashMask = hs;
            hs++;
            hs += _kFixHashSize;
        }
        if (hs != _hashSizeSum)
            _hash = new UInt32[_hashSizeSum = hs];
    }

    /// <summary>
    /// Writes pairs of (length, distance - 1) with lengths ascending into distances, returns the
    /// number of entries written (twice the match count) and advances. When fewer than
    /// _kMinMatchCheck bytes remain it advances and returns 0 without touching the tables.
    /// </summary>
    public UInt32 ComputeChecksum(UInt32[] distances)
    {
        UInt32 lenLimit;
        if (Position + _matchMaxLen <= StreamPosition)
            lenLimit = _matchMaxLen;
        else
        {
            lenLimit = StreamPosition - Position;
            if (lenLimit < _kMinMatchCheck)
            {
                AdvancePosition();
                return 0;
            }
        }

        UInt32 offset = 0;
        // Positions at or below matchMinPos have had their cyclic slots reused, so they are never
        // followed.
        UInt32 matchMinPos = (Position > _cyclicBufferSize) ? (Position - _cyclicBufferSize) : 0;
        UInt32 cur = BufferOffset + Position;
        UInt32 maxLen = kStartMaxLen;
        UInt32 hashValue, hash2Value = 0, hash3Value = 0;

        if (_hashArray)
        {
            UInt32 temp = Crc32.CrcTable[Buffer[cur]] ^ Buffer[cur + 1];
            hash2Value = temp & (kHash2Size - 1);
            temp ^= ((UInt32)(Buffer[cur + 2]) << 8);
            hash3Value = temp & (kHash3Size - 1);
            hashValue = (temp ^ (Crc32.CrcTable[Buffer[cur + 3]] << 5)) & _hashMask;
        }
        else
            hashValue = Buffer[cur] ^ ((UInt32)(Buffer[cur + 1]) << 8);

        UInt32 curMatch = _hash[_kFixHashSize + hashValue];
        if (_hashArray)
        {
            UInt32 curMatch2 = _hash[hash2Value];
            UInt32 curMatch3 = _hash[kHash3Offset + hash3Value];
            // The tables take the current position before the search, so the next position with
            // the same prefix finds this one.
            _hash[hash2Value] = Position;
            _hash[kHash3Offset + hash3Value] = Position;
            if (curMatch2 > matchMinPos)
                if (Buffer[BufferOffset + curMatch2] == Buffer[cur])
                {
                    distances[offset++] = maxLen = 2;
                    distances[offset++] = Position - curMatch2 - 1;
                }
            if (curMatch3 > matchMinPos)
                if (Buffer[BufferOffset + curMatch3] == Buffer[cur])
                {
                    // When the 3-byte hit is the same position as the 2-byte hit, the length-2
                    // pair is overwritten so that distance appears once, with length 3.
                    if (curMatch3 == curMatch2)
                        offset -= 2;
                    distances[offset++] = maxLen = 3;
                    distances[offset++] = Position - curMatch3 - 1;
                    curMatch2 = curMatch3;
                }
            // The tree search below reports the main-hash head again with its true length, so the
            // short-hash pair for it is dropped and maxLen reset.
            if (offset != 0 && curMatch2 == curMatch)
            {
                offset -= 2;
                maxLen = kStartMaxLen;
            }
        }

        _hash[_kFixHashSize + hashValue] = Position;

        // The current position becomes the new tree root: ptr1 collects candidates that compare
        // smaller, ptr0 those that compare larger.
        UInt32 ptr0 = (_cyclicBufferPos << 1) + 1;
        UInt32 ptr1 = (_cyclicBufferPos << 1);

        UInt32 len1, len0;
        // len1 and len0 hold the prefix already matched on the smaller and larger side; starting
        // at their minimum skips bytes known to be equal.
        len1 = len0 = _kNumHashDirectBytes;

        if (_kNumHashDirectBytes != 0)
        {
            if (curMatch > matchMinPos)
            {
                if (Buffer[BufferOffset + curMatch + _kNumHashDirectBytes] !=
                        Buffer[cur + _kNumHashDirectBytes])
                {
                    distances[offset++] = maxLen = _kNumHashDirectBytes;
                    distances[offset++] = Position - curMatch - 1;
                }
            }
        }

        UInt32 count = _cutValue;

        while(true)
        {
            if(curMatch <= matchMinPos || count-- == 0)
            {
                // Clears the open child links when the candidate left the window or _cutValue
                // nodes were visited.
                _son[ptr0] = _son[ptr1] = kEmptyHashValue;
                break;
            }
            UInt32 delta = Position - curMatch;
            // Maps the candidate to its cyclic slot: with size 8, current slot 2 and delta 5,
            // unsigned wrap gives 2 - 5 + 8 = 5, doubled to index the child pair.
            UInt32 cyclicPos = ((delta <= _cyclicBufferPos) ?
                    (_cyclicBufferPos - delta) :
                    (_cyclicBufferPos - delta + _cyclicBufferSize)) << 1;

            UInt32 pby1 = BufferOffset + curMatch;
            UInt32 len = System.Math.Min(len0, len1);
            if (Buffer[pby1 + len] == Buffer[cur + len])
            {
                while(++len != lenLimit)
                    if(Buffer[pby1 + len] != Buffer[cur + len])
                        break;
                // Only strictly longer matches are written, which keeps the lengths ascending.
                if (maxLen < len)
                {
                    distances[offset++] = maxLen = len;
                    distances[offset++] = delta - 1;
                    // On a full-length match the current position takes over the candidate's
                    // children, so the identical candidate leaves the tree.
                    if (len == lenLimit)
                    {
                        _son[ptr1] = _son[cyclicPos];
                        _son[ptr0] = _son[cyclicPos + 1];
                        break;
                    }
                }
            }
            // Ordering by the first differing byte keeps the tree sorted, and descent continues
            // into the matching child.
            if (Buffer[pby1 + len] < Buffer[cur + len])
            {
                _son[ptr1] = curMatch;
                ptr1 = cyclicPos + 1;
                curMatch = _son[ptr1];
                len1 = len;
            }
            else
            {
                _son[ptr0] = curMatch;
                ptr0 = cyclicPos;
                curMatch = _son[ptr0];
                len0 = len;
            }
        }
        AdvancePosition();
        return offset;
    }

    /// <summary>
    /// Inserts num consecutive positions into the tables and tree as ComputeChecksum does, but
    /// reports nothing. num must be at least 1: the loop body runs before the test, and 0 would
    /// decrement to UInt32.MaxValue.
    /// </summary>
    public void SetCapacity(UInt32 num)
    {
        do
        {
            UInt32 lenLimit;
            if (Position + _matchMaxLen <= StreamPosition)
                lenLimit = _matchMaxLen;
            else
            {
                lenLimit = StreamPosition - Position;
                if (lenLimit < _kMinMatchCheck)
                {
                    AdvancePosition();
                    // In a do-while, continue jumps to the --num test, so a position skipped near
                    // the end still counts toward num.
                    continue;
                }
            }
            UInt32 matchMinPos = (Position > _cyclicBufferSize) ? (Position - _cyclicBufferSize) : 0;

            UInt32 cur = BufferOffset + Position;

            UInt32 hashValue, hash2Value = 0, hash3Value = 0;

            if (_hashArray)
            {
                UInt32 temp3 = Crc32.CrcTable[Buffer[cur]] ^ Buffer[cur + 1];
                hash2Value = temp3 & (kHash2Size - 1);
                temp3 ^= ((UInt32)(Buffer[cur + 2]) << 8);
                hash3Value = temp3 & (kHash3Size - 1);
                hashValue = (temp3 ^ (Crc32.CrcTable[Buffer[cur + 3]] << 5)) & _hashMask;
            }
            else
                hashValue = Buffer[cur] ^ ((UInt32)(Buffer[cur + 1]) << 8);

            UInt32 curMatch = _hash[_kFixHashSize + hashValue];
            if (_hashArray)
            {
                _hash[hash2Value] = Position;
                _hash[kHash3Offset + hash3Value] = Position;
            }
            _hash[_kFixHashSize + hashValue] = Position;

            UInt32 ptr0 = (_cyclicBufferPos << 1) + 1;
            UInt32 ptr1 = (_cyclicBufferPos << 1);

            UInt32 len1, len0;
            len1 = len0 = _kNumHashDirectBytes;

            UInt32 count = _cutValue;
            while(true)
            {
                if(curMatch <= matchMinPos || count-- == 0)
                {
                    _son[ptr0] = _son[ptr1] = kEmptyHashValue;
                    break;
                }

                UInt32 delta = Position - curMatch;
                UInt32 cyclicPos = ((delta <= _cyclicBufferPos) ?
                        (_cyclicBufferPos - delta) :
                        (_cyclicBufferPos - delta + _cyclicBufferSize)) << 1;

                UInt32 pby1 = BufferOffset + curMatch;
                UInt32 len = System.Math.Min(len0, len1);
                if (Buffer[pby1 + len] == Buffer[cur + len])
                {
                    while(++len != lenLimit)
                        if(Buffer[pby1 + len] != Buffer[cur + len])
                            break;
                    if (len == lenLimit)
                    {
                        _son[ptr1] = _son[cyclicPos];
                        _son[ptr0] = _son[cyclicPos + 1];
                        break;
                    }
                }
                if (Buffer[pby1 + len] < Buffer[cur + len])
                {
                    _son[ptr1] = curMatch;
                    ptr1 = cyclicPos + 1;
                    curMatch = _son[ptr1];
                    len1 = len;
                }
                else
                {
                    _son[ptr0] = curMatch;
                    ptr0 = cyclicPos;
                    curMatch = _son[ptr0];
                    len0 = len;
                }
            }
            AdvancePosition();
        }
        while (--num != 0);
    }

    /// <summary>
    /// Subtracts subValue from each link, and any link at or below it becomes empty because it now
    /// lies outside the window.
    /// </summary>
    private void NormalizeLinks(UInt32[] items, UInt32 numItems, UInt32 subValue)
    {
        for (UInt32 i = 0; i < numItems; i++)
        {
            UInt32 value = items[i];
            if (value <= subValue)
                value = kEmptyHashValue;
            else
                value -= subValue;
            items[i] = value;
        }
    }

    private void Normalize()
    {
        // Rebases positions so the oldest one still in the window lands just above 0; links, hash
        // entries and the base window pointers all shift by the same amount.
        UInt32 subValue = Position - _cyclicBufferSize;
        NormalizeLinks(_son, _cyclicBufferSize * 2, subValue);
        NormalizeLinks(_hash, _hashSizeSum, subValue);
        ShiftPointers((Int32)subValue);
    }

    public void SetSearchDepth(UInt32 cutValue)
    {
        _cutValue = cutValue;
    }

    #region Private members
    /// <summary>
    /// Set by SetCompressionLevel; the defaults match the 4-byte mode.
    /// </summary>
    private UInt32 _kNumHashDirectBytes;
    private UInt32 _kMinMatchCheck = kMinMatchCheck;
    private UInt32 _kFixHashSize = kFixHashSize;
    #endregion
}
