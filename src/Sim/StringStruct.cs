/*
 * The simulator's fixed 256-character string, as a String256 value arrives.
 */
using System.Runtime.InteropServices;

namespace SimulationNotifier.Sim;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct StringStruct
{
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string StringValue;
}
