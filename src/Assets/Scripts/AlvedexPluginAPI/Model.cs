/*
 * Serializable response shapes for native callbacks. Each one carries a requestId, and the
 * subclasses add alert text, keyboard visibility, or an error flag with content.
 */
using System;
using UnityEngine;

[Serializable]
public class NativeCallbackResponse
{
    public string requestId;
}

[Serializable]
public class AlertCallbackResponse : NativeCallbackResponse
{
    public string content;
}

[Serializable]
public class KeyboardCallbackResponse : NativeCallbackResponse
{
    public bool isKeyboardShow;
}

[Serializable]
public class GeneralCallbackResponse : NativeCallbackResponse
{
    public bool hasError;
    public string content;
}
