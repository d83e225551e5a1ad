/*
 * Provides editor-only assertion entry points and a static Asserts list of AssertInfo records,
 * each pairing captured stack frames with a message. Every Assert method carries
 * Conditional("UNITY_EDITOR"). Outside editor builds, the compiler therefore removes each call
 * site, including the evaluation of its arguments. The public Test, Throw and Check overloads take
 * no action when a comparison fails, and Clear empties the shared list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics; // for conditional attribute
using System.Linq;
using UnityEngine;

public class Assert
{
    [SerializeField]
    public static List<AssertInfo> Asserts = new List<AssertInfo>();

    [Conditional("UNITY_EDITOR")]
    public static void Test(bool comparison) { }

    [Conditional("UNITY_EDITOR")]
    public static void Test(bool comparison, string message) { }

    [Conditional("UNITY_EDITOR")]
    public static void Test(bool comparison, UnityEngine.Object obj) { }

    [Conditional("UNITY_EDITOR")]
    public static void Test(bool comparison, string message, UnityEngine.Object obj)
    {
        if (!comparison)
        {
        }
    }

	[Conditional("UNITY_EDITOR")]
	public static void Throw(string message) { }

    [Conditional("UNITY_EDITOR")]
    public static void Throw(string message, UnityEngine.Object obj) { }

    [Conditional("UNITY_EDITOR")]
    public static void Check(bool expression) { }

    [Conditional("UNITY_EDITOR")]
    public static void Check(bool comparison, string message)
    {
        if (!comparison)
        {
        }
    }

    [Conditional("UNITY_EDITOR")]
    private static void _Throw(string message)
    {
        StackTrace s = new StackTrace(true);
        var callstack = s.GetFrames().ToList();

        callstack.RemoveAt(0);
        while (callstack[0].GetMethod().Name == "Check")
        {
            callstack.RemoveAt(0);
        }

        Asserts.Add(new AssertInfo(callstack.ToArray(), message));
    }

    [Conditional("UNITY_EDITOR")]
    public static void Clear()
    {
        Asserts.Clear();
    }
}

[Serializable]
public class AssertInfo
{
    public StackFrame[] CallStack { get; set; }
    public string Message { get; set; }

    public AssertInfo(StackFrame[] callStack, string message)
    {
        CallStack = callStack;
        Message = message;
    }

    [STAThread]
    public override string ToString()
    {
        // CallStack must hold at least one frame, and only the first frame is reported.
        StackFrame sf = CallStack[0];

        // Produces the file name, a newline, then text such as "(Method: Update; Line: 42)
        // Message: text". File name and line come from the frame's debug information.
        return string.Format("{0}{1}(Method: {2}; Line: {3}) Message: {4}", sf.GetFileName(), Environment.NewLine, sf.GetMethod().Name, sf.GetFileLineNumber(), Message);
    }
}
