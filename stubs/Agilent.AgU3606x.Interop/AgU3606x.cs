// Stand-in for the instrument's driver and the instrument behind it (a bench multimeter with a
// built-in DC power supply), neither of which can be had here. It offers only the driver's
// simulation mode (Simulate=true). The simulated meter input is the environment variable
// U3606X_INPUT: a comma-separated list of readings in volts, in the invariant culture, such as
// 0.5,0.7,0.6. When it is unset, the input reads 0 V.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Ivi.Driver;

namespace Ivi.Driver
{
    public class IviDriverIdentity
    {
        internal string Model;
        public string Revision => "Simulated stand-in driver";
        public string Vendor => "Simulated stand-in";
        public string Description => "Simulated stand-in for the driver and the instrument";
        public string InstrumentModel => Model;
        public string InstrumentFirmwareRevision => "Simulated stand-in firmware";
    }

    public class IviDriverUtility
    {
        internal readonly Queue<(int, string)> Errors = new Queue<(int, string)>();

        // Takes the oldest entry off the instrument's error queue.
        public void ErrorQuery(ref int errorCode, ref string errorMessage)
        {
            (errorCode, errorMessage) = Errors.Count > 0 ? Errors.Dequeue() : (0, "No error");
        }
    }
}

namespace Agilent.AgU3606x.Interop
{
    public enum AgU3606xResolutionEnum { AgU3606xResolution51_2, AgU3606xResolution210_0 }
    public enum AgU3606xFunctionEnum { AgU3606xFunctionVoltageDC, AgU3606xFunctionVoltageAC }
    public enum AgU3606xMathFunctionEnum { AgU3606xMathFunctionStatistics }
    public enum AgU3606xMathMeasureAverageModeEnum { AgU3606xMathMeasureAverageModeMean }
    // Each range's value is its full scale in volts.
    public enum AgU3606xOutputVoltageRangeEnum { AgU3606xOutputVoltageRange8V = 8, AgU3606xOutputVoltageRange30V = 30 }

    public class AgU3606x
    {
        internal readonly string[] Input = (Environment.GetEnvironmentVariable("U3606X_INPUT") ?? "0").Split(',');

        public AgU3606x()
        {
            Measurement = new AgU3606xMeasurement(this);
            Reset();
        }

        public bool Initialized { get; private set; }
        public IviDriverIdentity Identity { get; } = new IviDriverIdentity();
        public IviDriverUtility Utility { get; } = new IviDriverUtility();
        public AgU3606xMeasurement Measurement { get; }
        public AgU3606xFunctionEnum Function { get; set; }
        public AgU3606xVoltage Voltage { get; private set; }
        public AgU3606xMath Math { get; private set; }
        public AgU3606xOutput Output { get; private set; }

        public void Initialize(string resourceName, bool idQuery, bool reset, string options)
        {
            if (!Regex.IsMatch(options, @"\bSimulate\s*=\s*true\b", RegexOptions.IgnoreCase))
                throw new InvalidOperationException($"No instrument can be reached at {resourceName} here: only Simulate=true runs.");
            string model = Regex.Match(options, @"\bDriverSetup\s*=[^,]*\bModel\s*=\s*([^,;\s]*)").Groups[1].Value;
            Identity.Model = model.Length > 0 ? model : "U3606x";
            if (reset)
                Reset();
            Initialized = true;
        }

        public void Close()
        {
            // Only the flag changes here, whereas the real driver also closes its I/O session.
            Initialized = false;
        }

        // Puts the settings back at their power-on values.
        void Reset()
        {
            Function = AgU3606xFunctionEnum.AgU3606xFunctionVoltageDC;
            Voltage = new AgU3606xVoltage(this);
            Math = new AgU3606xMath(this);
            Output = new AgU3606xOutput(Utility);
        }

        internal static double Parse(string reading) => double.Parse(reading, CultureInfo.InvariantCulture);
    }

    public class AgU3606xMeasurement
    {
        readonly AgU3606x driver;
        int next;

        internal AgU3606xMeasurement(AgU3606x driver) { this.driver = driver; }

        // Returns the next input reading in turn, wrapping around at the end.
        public double Read() => AgU3606x.Parse(driver.Input[next++ % driver.Input.Length]);
    }

    public class AgU3606xVoltage
    {
        internal AgU3606xVoltage(AgU3606x driver)
        {
            AC = new AgU3606xVoltageFunction(driver, AgU3606xFunctionEnum.AgU3606xFunctionVoltageAC);
            DC = new AgU3606xVoltageFunction(driver, AgU3606xFunctionEnum.AgU3606xFunctionVoltageDC);
        }

        public AgU3606xVoltageFunction AC { get; }
        public AgU3606xVoltageFunction DC { get; }
    }

    public class AgU3606xVoltageFunction
    {
        readonly AgU3606x driver;
        readonly AgU3606xFunctionEnum function;

        internal AgU3606xVoltageFunction(AgU3606x driver, AgU3606xFunctionEnum function)
        {
            this.driver = driver;
            this.function = function;
        }

        public double Range { get; private set; }
        public AgU3606xResolutionEnum Resolution { get; private set; }

        // Selects this function and keeps its range and resolution.
        public void Configure(double range, AgU3606xResolutionEnum resolution)
        {
            driver.Function = function;
            Range = range;
            Resolution = resolution;
        }
    }

    public class AgU3606xMath
    {
        readonly AgU3606x driver;

        internal AgU3606xMath(AgU3606x driver) { this.driver = driver; }

        public AgU3606xMathFunctionEnum Function { get; set; }
        public bool Enabled { get; set; }

        // The instrument keeps its statistics over the input readings.
        public double MeasureAverage(AgU3606xMathMeasureAverageModeEnum mode) => driver.Input.Select(AgU3606x.Parse).Average();
    }

    public class AgU3606xOutput
    {
        readonly IviDriverUtility utility;
        double voltageAmplitude;

        internal AgU3606xOutput(IviDriverUtility utility)
        {
            this.utility = utility;
            SquareWave = new AgU3606xSquareWave(this);
        }

        public bool Enabled { get; set; }
        public AgU3606xOutputVoltageRangeEnum VoltageRange { get; set; } = AgU3606xOutputVoltageRangeEnum.AgU3606xOutputVoltageRange8V;
        public AgU3606xOutputVoltageRangeEnum SquareRange { get; set; } = AgU3606xOutputVoltageRangeEnum.AgU3606xOutputVoltageRange8V;
        public double CurrentLimit { get; set; }
        public AgU3606xSquareWave SquareWave { get; }

        public double VoltageAmplitude
        {
            get => voltageAmplitude;
            set { if (Fits(value, VoltageRange)) voltageAmplitude = value; }
        }

        // An amplitude outside its range is refused, and error -222 joins the error queue.
        internal bool Fits(double amplitude, AgU3606xOutputVoltageRangeEnum range)
        {
            if (amplitude >= 0 && amplitude <= (double)range)
                return true;
            utility.Errors.Enqueue((-222, "Data out of range"));
            return false;
        }
    }

    public class AgU3606xSquareWave
    {
        readonly AgU3606xOutput output;
        double amplitude;

        internal AgU3606xSquareWave(AgU3606xOutput output) { this.output = output; }

        public double DutyCycle { get; set; }

        public double Amplitude
        {
            get => amplitude;
            set { if (output.Fits(value, output.SquareRange)) amplitude = value; }
        }
    }
}
