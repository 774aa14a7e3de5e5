using System;

/// <summary>
/// Thrown by the LZMA decoder for a corrupt stream: a match before any output, a distance beyond
/// the output or the dictionary, or input that ends too soon.
/// </summary>
internal sealed class ProcessingException : ApplicationException
{
    public ProcessingException()
        : base("Data error in the compressed stream.")
    {
    }
}
