using System.Diagnostics;

namespace ParkingManager.Windows;

/// <summary>The run's diagnostic lines, written to the debug output.</summary>
public static class DebugWindow
{
    /// <summary>Safe to call from any thread.</summary>
    public static void Log(string message) => Debug.WriteLine(message);
}
