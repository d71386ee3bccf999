/* 全局泛型委托
 */

#nullable enable

using System.Runtime.InteropServices;

/// <summary>
/// The third argument is marked Optional, and the result may be null.
/// </summary>
delegate TResult? Func<T1, T2, T3, TResult>(T1 arg1, T2 arg2, [Optional] T3 arg3);
