/*
 * Exception carrying only a message, built through one internal constructor.
 */
using System;

sealed class ConfigException : Exception
{
	internal ConfigException(string message) : base(message)
	{
	}
}
