/*
 * Defines an exception whose single, parameterless constructor always sets one fixed message.
 */
using System;

internal sealed class OperationFailedException : ApplicationException
{
    public OperationFailedException()
        : base ("Urgent Error with whereis component, Add-On has failed, please uninstall and reinstall whereis add-on."){}
}
