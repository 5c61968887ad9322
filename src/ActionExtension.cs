using System;

/// <summary>
/// Null-safe invocation: a callback that nobody set is simply not called.
/// </summary>
public static class ActionExtension
{
	public static void Call(this Action action)
	{
		if(action != null) action();
	}

	public static void Call<T>(this Action<T> action, T arg)
	{
		if(action != null) action(arg);
	}

	public static void Call<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
	{
		if(action != null) action(arg1, arg2);
	}
}
