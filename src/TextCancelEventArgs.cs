/*
 * Cancel event arguments carrying two strings and an unsigned code, set once in the constructor
 * and only read back through getters; Cancel starts false and handlers may set it.
 */
using System;

public sealed class TextCancelEventArgs : System.ComponentModel.CancelEventArgs
{
    private String firstText;
    private String secondText;
    private uint code;
    public TextCancelEventArgs(String first, String second, uint value)
    {
        this.firstText = first;
        this.secondText = second;
        this.code = value;
    }

    //PUBLIC METHODS
    public String GetFirstText()
    {
        return firstText;
    }

    public String GetSecondText()
    {
        return secondText;
    }

    public uint GetCode()
    {
        return code;
    }
}
