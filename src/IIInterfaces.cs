/*
 * Delegate types for object, no-argument, string-pair and native-handle callbacks.
 */
using System;

public delegate void ObjectHandler(object msg);
public delegate void ActionHandler();
internal delegate void StringPairHandler(string msg, string args);
internal delegate int NativeCallback(IntPtr handle, IntPtr parameter);
