// Stand-in for a member of newer .NET that net48 lacks: the compiler turns array ranges
// (buffer[a..b]) into RuntimeHelpers.GetSubArray, which .NET Framework 4.8 does not have.
namespace System.Runtime.CompilerServices
{
    internal static class RuntimeHelpers
    {
        public static T[] GetSubArray<T>(T[] array, Range range)
        {
            (int offset, int length) = range.GetOffsetAndLength(array.Length);
            T[] dest = new T[length];
            Array.Copy(array, offset, dest, 0, length);
            return dest;
        }
    }
}
