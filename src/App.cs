/*
 * Drives an Agilent U3606x meter and source through its IVI driver as a console demo: it opens a
 * session, prints the identity strings, runs two measurement demos and two output demos, drains
 * the instrument error queue, and closes the session. Each demo reconfigures the same driver
 * object, so the settings left by one step are the starting state of the next. Any exception skips
 * the remaining steps, prints its message, and still reaches the close in the finally block.
 */
using System;
using System.Runtime.Remoting;
using System.Threading;
using System.Diagnostics;
using System.Collections.Concurrent;
using Ivi.Driver;
using Agilent.AgU3606x;
using Agilent.AgU3606x.Interop;

namespace CS_Example1
{
    public class App
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // Declared outside the try and set to null so the finally block can tell whether there
            // is a driver object to close.
            Agilent.AgU3606x.Interop.AgU3606x driver = null;

            try
            {
                driver = new AgU3606x();
                string resourceName = "TCPIP0::<ip or hostname>::INSTR";
                // With Simulate=true the IVI driver answers calls without real hardware, so the
                // placeholder address is not contacted.
                string options = "QueryInstrStatus=true, Simulate=true, DriverSetup= Model=, Trace=false";
                bool idQuery = true;
                bool reset = true;
                // With idQuery and reset both true, Initialize checks the instrument identity and
                // resets it; every later call on the driver depends on this succeeding.
                driver.Initialize(resourceName, idQuery, reset, options);
                System.Console.WriteLine("  Driver Initialized");

                string revision;
                revision = driver.Identity.Revision;
                Console.WriteLine("Revision:    {0}", revision);

                string vendor;
                vendor = driver.Identity.Vendor;
                Console.WriteLine("Vendor:      {0}", vendor);

                string description;
                description = driver.Identity.Description;
                Console.WriteLine("Description: {0}", description);

                string model;
                model = driver.Identity.InstrumentModel;
                Console.WriteLine("Model:       {0}", model);

                string firmwareRevision;
                firmwareRevision = driver.Identity.InstrumentFirmwareRevision;
                Console.WriteLine("FirmwareRev: {0}\n", firmwareRevision);

                Console.WriteLine("------------------------------------");
                Console.WriteLine("Demo 1: DMM = AC Voltage Measurement");
                Console.WriteLine("------------------------------------");
                // The function is selected before configuring and reading, so Read returns an AC
                // voltage reading.
                driver.Function = AgU3606xFunctionEnum.AgU3606xFunctionVoltageAC;
                driver.Voltage.AC.Configure(1, AgU3606xResolutionEnum.AgU3606xResolution51_2);

                double ACvoltage = 0.0;
                ACvoltage = driver.Measurement.Read();
                Console.WriteLine("AC Voltage Measurement reading: {0}V", ACvoltage);
                Console.WriteLine("-------------End Demo 1-------------\n\n");

                Console.WriteLine("---------------------------------------------------");
                Console.WriteLine("Demo 2: DMM = Math Function for Average Measurement");
                Console.WriteLine("---------------------------------------------------");

                driver.Function = AgU3606xFunctionEnum.AgU3606xFunctionVoltageDC;
                driver.Voltage.DC.Configure(1, AgU3606xResolutionEnum.AgU3606xResolution210_0);

                // Statistics math is selected and enabled before MeasureAverage, which returns the
                // mean of DC readings taken with the settings from the two lines above.
                driver.Math.Function = AgU3606xMathFunctionEnum.AgU3606xMathFunctionStatistics;
                driver.Math.Enabled = true;
                double statisticMeasAverage = driver.Math.MeasureAverage(AgU3606xMathMeasureAverageModeEnum.AgU3606xMathMeasureAverageModeMean);
                Console.WriteLine("Statisitic Measurement(Average): {0}", statisticMeasAverage);
                Console.WriteLine("----------------End Demo 2-------------------------\n\n");

                Console.WriteLine("---------------------------------------------");
                Console.WriteLine("Demo 3: Digital Source = DC Voltage Supply 5V");
                Console.WriteLine("---------------------------------------------");
                // The output is switched off before the range, level and current limit change, and
                // is enabled again only after all three are set.
                driver.Output.Enabled = false;

                driver.Output.VoltageRange = AgU3606xOutputVoltageRangeEnum.AgU3606xOutputVoltageRange30V;
                driver.Output.VoltageAmplitude = 5;
                driver.Output.CurrentLimit = 0.5;
                System.Console.WriteLine("Turn-On DC Voltage supply 5V");
                driver.Output.Enabled = true;

                // Keeps the 5 V output on for one second before switching it off.
                Thread.Sleep(1000);
                System.Console.WriteLine("Turn-Off DC Voltage supply 5V");
                driver.Output.Enabled = false;
                Console.WriteLine("-----------------End Demo 3------------------\n\n");


                Console.WriteLine("-------------------------------------------");
                Console.WriteLine("Demo 4: Digital Source = Square Wave Supply");
                Console.WriteLine("-------------------------------------------");
                driver.Output.Enabled = false;

                // The square wave has its own range property; its amplitude of 3 is set after the
                // 8 V range is chosen, and the duty cycle of 50 is a percentage of each period.
                driver.Output.SquareRange = AgU3606xOutputVoltageRangeEnum.AgU3606xOutputVoltageRange8V;
                driver.Output.SquareWave.Amplitude = 3;
                driver.Output.SquareWave.DutyCycle = 50;
                System.Console.WriteLine("Turn-on Square Wave Supply.");
                driver.Output.Enabled = true;

                Thread.Sleep(1000);
                System.Console.WriteLine("Turn-Off Square Wave Supply.");
                driver.Output.Enabled = false;
                Console.WriteLine("---------------End Demo 4------------------\n\n");

                // Starting at -1 forces at least one query; each ErrorQuery returns the next
                // queued error, and the loop ends at the first code 0, meaning the queue is empty.
                int errCode = -1;
                string errorMessage = null;
                System.Console.WriteLine("");
                while (errCode != 0)
                {
                    driver.Utility.ErrorQuery(ref errCode, ref errorMessage);
                    Console.WriteLine("ErrorQuery: {0}, {1}", errCode, errorMessage);
                }
            }
            catch (Exception ex)
            {
                // Only the message is printed, and execution continues into the finally block.
                System.Console.WriteLine(ex.Message);
            }
            finally
            {
                if (driver != null)
                {
                    // Initialize may have thrown, leaving a constructed driver with no open
                    // session; Close is called only when a session is open.
                    if (driver.Initialized)
                    {
                        driver.Close();
                        System.Console.WriteLine("  Driver Closed");
                    }
                }
            }

            // Waits for Enter so the console output stays visible.
            System.Console.WriteLine("\nDone - Press Enter to Exit");
            System.Console.ReadLine();
        }
    }
}
