/*
 * Formats seconds as minutes and zero-padded seconds: 125.7 gives 2:05, because fractions are
 * truncated and minutes are not padded.
 */
using System.Text;

public static class FloatExt
{
    public static string ToTime(this float self)
    {
        StringBuilder sb = new StringBuilder();
        sb.Clear();
        sb.Append((int)self / 60).Append(":").AppendFormat("{0:00}", (int)self % 60);

        return sb.ToString();
    }
}
