/*
 * Circular output buffer for a decoder: bytes are appended with PutByte or copied from earlier
 * output with CopyMatch, and are written to the attached stream whenever the buffer fills or
 * Flush, Detach or a new attach runs. position is the next write index and streamPosition marks
 * how far the buffer has already been written out. Create must run before any byte is written, and
 * a stream must be attached before the first flush.
 */
using System.IO;

public sealed class OutputWindow
{
    private byte[] buffer;
    private uint position;
    private uint windowSize;
    private uint streamPosition;
    private Stream stream;

    public OutputWindow()
    {
    }

    public void Create(uint size)
    {
        if (this.windowSize != size)
        {
            this.buffer = new byte[size];
        }
        this.windowSize = size;
        this.position = 0;
        this.streamPosition = 0;
    }

    /// <summary>
    /// Passing solid keeps both positions, so bytes from the previous stream stay available to
    /// CopyMatch and GetByteAtDistance.
    /// </summary>
    public void AttachStreamWithFlag(Stream target, bool solid)
    {
        this.Detach();
        this.stream = target;
        if (!solid)
        {
            this.streamPosition = 0;
            this.position = 0;
        }
    }

    public void AttachStream(Stream target)
    {
        this.AttachStreamWithFlag(target, false);
    }

    public void Detach()
    {
        this.Flush();
        this.stream = null;
    }

    public void Flush()
    {
        uint count = this.position - this.streamPosition;
        if (count != 0)
        {
            this.stream.Write(this.buffer, (int) this.streamPosition, (int) count);
            // Wrapping to zero happens only after the tail of the buffer has been written, so no
            // unwritten byte is overwritten.
            if (this.position >= this.windowSize)
            {
                this.position = 0;
            }
            this.streamPosition = this.position;
        }
    }

    public void CopyMatch(uint distance, uint length)
    {
        // A start before index zero shows up as a huge unsigned value, and adding windowSize
        // brings it back into range. Example: windowSize 8, position 2 and distance 4 give 2 minus
        // 5, which becomes index 5.
        uint source = this.position - distance - 1;
        if (source >= this.windowSize)
        {
            source += this.windowSize;
        }
        // Copying one byte at a time lets a distance shorter than the length repeat a pattern:
        // distance 0 with length 3 writes the last byte three more times.
        while (length > 0)
        {
            if (source >= this.windowSize)
            {
                source = 0;
            }
            this.buffer[this.position++] = this.buffer[source++];
            if (this.position >= this.windowSize)
            {
                this.Flush();
            }
            length--;
        }
    }

    public void PutByte(byte value)
    {
        this.buffer[this.position++] = value;
        if (this.position >= this.windowSize)
        {
            this.Flush();
        }
    }

    /// <summary>
    /// Distance 0 returns the last byte written; an index before the buffer start wraps the same
    /// way as in CopyMatch.
    /// </summary>
    public byte GetByteAtDistance(uint distance)
    {
        uint index = (this.position - distance) - 1;
        if (index >= this.windowSize)
        {
            index += this.windowSize;
        }
        return this.buffer[index];
    }
}
