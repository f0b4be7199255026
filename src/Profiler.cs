using System.Collections.Generic;

/// <summary>
/// Accumulates the time spent in named sections. StartProfile and EndProfile come in pairs and may
/// nest, also under the same name.
/// </summary>
public static class Profiler
{
    private static Dictionary<string, Stack<long>> starts = new Dictionary<string, Stack<long>>();
    private static Dictionary<string, double> totals = new Dictionary<string, double>();  // seconds

    public static void StartProfile(string name)
    {
        Stack<long> stack;
        if (!starts.TryGetValue(name, out stack))
        {
            stack = new Stack<long>();
            starts[name] = stack;
        }
        stack.Push(System.Diagnostics.Stopwatch.GetTimestamp());
    }

    public static void EndProfile(string name)
    {
        long now = System.Diagnostics.Stopwatch.GetTimestamp();
        Stack<long> stack;
        // An EndProfile without a matching StartProfile is ignored.
        if (!starts.TryGetValue(name, out stack) || stack.Count == 0) { return; }

        double elapsed = (double)(now - stack.Pop()) / System.Diagnostics.Stopwatch.Frequency;
        double total;
        totals.TryGetValue(name, out total);
        totals[name] = total + elapsed;
    }
}
