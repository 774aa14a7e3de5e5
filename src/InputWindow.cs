/*
 * Keeps a sliding window of bytes read from a stream so a match finder can look back for repeated
 * sequences and ahead at upcoming bytes. The buffer holds keepSizeBefore bytes of history,
 * keepSizeAfter bytes ahead of Position, and a reserve; Position and StreamPosition are counted
 * from BufferOffset. CreateWindow must run first, then SetStream and Reset2, after which
 * MovePosition advances one byte at a time, refilling through ReadBlock and sliding data to the
 * buffer start with MoveBlock when the end comes near.
 */
using System;
using System.IO;

public class InputWindow
{
    public byte[] Buffer;
    private Stream stream;
    /// <summary>
    /// Highest Position reachable before more input must be read; normally keepSizeAfter bytes
    /// short of StreamPosition.
    /// </summary>
    private uint positionLimit;
    private bool streamEndReached;
    /// <summary>
    /// Set to WindowSize minus keepSizeAfter; once BufferOffset plus Position passes it, data must
    /// slide down so the lookahead still fits in the buffer.
    /// </summary>
    private uint lastSafePosition;
    public uint BufferOffset;
    public uint WindowSize;
    public uint Position;
    private uint keepSizeBefore;
    private uint keepSizeAfter;
    public uint StreamPosition;

    public InputWindow()
    {
    }

    /// <summary>
    /// Example: BufferOffset 200, Position 20, keepSizeBefore 30 and StreamPosition 40 give offset
    /// 189 and count 51, so bytes 189 to 239 move to 0 to 50 and BufferOffset becomes 11, leaving
    /// the current byte at index 31 with 31 bytes of history before it.
    /// </summary>
    public void MoveBlock()
    {
        uint offset = (this.BufferOffset + this.Position) - this.keepSizeBefore;
        if (offset > 0)
        {
            offset--;
        }
        uint count = (this.BufferOffset + this.StreamPosition) - offset;
        for (uint i = 0; i < count; i++)
        {
            this.Buffer[i] = this.Buffer[offset + i];
        }
        this.BufferOffset -= offset;
    }

    public virtual void ReadBlock()
    {
        if (!this.streamEndReached)
        {
            while (true)
            {
                // Free space is the window size minus everything already held from BufferOffset
                // on; a full buffer ends the loop.
                int count = (0 - (int) this.BufferOffset) + (int) this.WindowSize - (int) this.StreamPosition;
                if (count == 0)
                {
                    break;
                }
                int length = this.stream.Read(this.Buffer, (int) (this.BufferOffset + this.StreamPosition), count);
                // A zero-length read means end of stream: the limit becomes the last byte read,
                // capped so the absolute position stays at or below lastSafePosition, and
                // streamEndReached stops any further reads.
                if (length == 0)
                {
                    this.positionLimit = this.StreamPosition;
                    uint end = this.BufferOffset + this.positionLimit;
                    if (end > this.lastSafePosition)
                    {
                        this.positionLimit = this.lastSafePosition - this.BufferOffset;
                    }
                    this.streamEndReached = true;
                    break;
                }
                this.StreamPosition += (uint) length;
                // The limit only moves once keepSizeAfter bytes of lookahead are buffered beyond
                // Position.
                if (this.StreamPosition >= (this.Position + this.keepSizeAfter))
                {
                    this.positionLimit = this.StreamPosition - this.keepSizeAfter;
                }
            }
        }
    }

    private void FreeBuffer()
    {
        this.Buffer = null;
    }

    public void CreateWindow(uint keepSizeBefore, uint keepSizeAfter, uint keepSizeReserve)
    {
        this.keepSizeBefore = keepSizeBefore;
        this.keepSizeAfter = keepSizeAfter;
        uint size = ((keepSizeBefore + keepSizeAfter) + keepSizeReserve);
        // The buffer is reused when the size is unchanged, so its old bytes remain until
        // overwritten.
        if ((this.Buffer == null) || (this.WindowSize != size))
        {
            this.FreeBuffer();
            this.WindowSize = size;
            this.Buffer = new byte[this.WindowSize];
        }
        this.lastSafePosition = this.WindowSize - keepSizeAfter;
    }

    public void SetStream(Stream source)
    {
        this.stream = source;
    }

    public void ReleaseStream()
    {
        this.stream = null;
    }

    public void Reset2()
    {
        this.BufferOffset = 0;
        this.Position = 0;
        this.StreamPosition = 0;
        this.streamEndReached = false;
        this.ReadBlock();
    }

    /// <summary>
    /// Passing the limit first slides the window if the absolute position is beyond
    /// lastSafePosition, then reads more input to restore the lookahead.
    /// </summary>
    public void MovePosition()
    {
        this.Position++;
        if (this.Position > this.positionLimit)
        {
            uint end = this.BufferOffset + this.Position;
            if (end > this.lastSafePosition)
            {
                this.MoveBlock();
            }
            this.ReadBlock();
        }
    }

    public byte GetByte(int index)
    {
        return this.Buffer[this.BufferOffset + this.Position + index];
    }

    /// <summary>
    /// Counts how many bytes from Position plus index equal the bytes distance plus one earlier,
    /// stopping at limit; distance 0 compares each byte with the one just before it. At end of
    /// stream the limit is cut to the bytes actually read.
    /// </summary>
    public uint GetMatchLength(int index, uint distance, uint limit)
    {
        if (this.streamEndReached && ((this.Position + index) + limit) > this.StreamPosition)
        {
            limit = this.StreamPosition - ((uint) (this.Position + index));
        }
        distance++;
        uint start = (this.BufferOffset + this.Position) + (uint) index;
        uint length = 0;
        while (length < limit)
        {
            if (this.Buffer[start + length] != this.Buffer[(start + length) - distance])
            {
                break;
            }
            length++;
        }
        return length;
    }

    public uint GetAvailableBytes()
    {
        return (this.StreamPosition - this.Position);
    }

    /// <summary>
    /// Raising BufferOffset while lowering the relative counters by the same amount leaves every
    /// absolute buffer index unchanged.
    /// </summary>
    public void ShiftPointers(int subValue)
    {
        this.BufferOffset += (uint) subValue;
        this.positionLimit -= (uint) subValue;
        this.Position -= (uint) subValue;
        this.StreamPosition -= (uint) subValue;
    }
}
