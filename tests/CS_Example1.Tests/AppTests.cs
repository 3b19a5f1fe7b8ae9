/*
 * Runs App.Main end to end with the reading text in U3606X_INPUT, captures the console output, and
 * checks that expected markers appear in order.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using CS_Example1;
using Xunit;

// Both tests share the process's console and environment, so they stay in one class and never run at once.
public class AppTests
{
    static string RunMain(string input)
    {
        Environment.SetEnvironmentVariable("U3606X_INPUT", input);
        var output = new StringWriter();
        Console.SetOut(output);
        // A single newline answers the final "Press Enter to Exit" prompt, so Main can return.
        Console.SetIn(new StringReader("\n"));
        App.Main(new string[0]);
        return output.ToString();
    }

    static void AssertInOrder(string output, params string[] parts)
    {
        // Each search starts after the previous match, so parts must appear in the given order
        // without overlapping.
        int at = 0;
        foreach (string part in parts)
        {
            int found = output.IndexOf(part, at, StringComparison.Ordinal);
            Assert.True(found >= 0, $"'{part}' missing after position {at} in:\n{output}");
            at = found + part.Length;
        }
    }

    [Fact]
    public void RunsEveryDemoOnTheSimulatedInstrument()
    {
        string output = RunMain("0.5,0.7,0.6");

        // The mean of 0.5, 0.7 and 0.6 is 0.6; the NewLine suffix rejects longer forms such as
        // 0.65.
        AssertInOrder(output, "Driver Initialized", "Revision:", "Vendor:", "Description:", "Model:       U3606x", "FirmwareRev:",
            "AC Voltage Measurement reading: 0.5V", "Statisitic Measurement(Average): 0.6" + Environment.NewLine,
            "End Demo 3", "End Demo 4", "ErrorQuery: 0, No error", "Driver Closed", "Done - Press Enter to Exit");
        Assert.Single(Regex.Matches(output, "ErrorQuery:"));
    }

    [Fact]
    public void ReadingThatIsNotANumberEndsTheDemosAndStillClosesTheDriver()
    {
        string output = RunMain("abc");

        AssertInOrder(output, "Demo 1", "'abc'", "Driver Closed", "Done - Press Enter to Exit");
        Assert.DoesNotContain("Demo 2", output);
    }
}
