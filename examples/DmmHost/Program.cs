// The start: does InstrumentStudio's part and no more. It composes the DMM plug-in through MEF, creates its instrument on the
// simulated DMM, measures DC voltage on a channel, and prints the readings and the configuration the instrument exports.
using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Dmm;
using SimulatedDmm;
using IDeviceCapabilities = NationalInstruments.InstrumentFramework.Dmm.IDeviceCapabilities;
using IDriverOperations = NationalInstruments.InstrumentFramework.Dmm.IDriverOperations;

namespace DmmHost
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            using var catalog = new AssemblyCatalog(typeof(InstrumentFactory).Assembly);
            using var container = new CompositionContainer(catalog);
            var factory = container.GetExportedValue<IInstrumentFactory>();

            var device = new SimulatedDmmDevice("SimDMM", 2);
            var driver = new SimulatedDmmDriver(device);
            var instrument = factory.CreateInstrument(new InstrumentConstructorParameters(device, driver));

            var channel = instrument.Memento.Channels.Cast<HardwareChannel<IDriverOperations, IDeviceCapabilities>>().First();
            var source = channel.Source.CurrentValue;
            var measurementType = (IEnumAttribute<MeasurementType>)Attribute(channel, "Dmm.Channel.MeasurementType");
            var reading = (IDoubleAttribute)Attribute(channel, "Dmm.Channel.MeasurementValue");
            var overRange = (IBooleanAttribute)Attribute(channel, "Dmm.Channel.OverRange");

            measurementType.CurrentValue = MeasurementType.DCVoltage;
            instrument.UpdateAttributes(new IAttribute[] { measurementType });
            Console.WriteLine($"{channel.Name.CurrentValue} ({source}): {measurementType.CurrentValueAsString}");

            instrument.StartInstrument();
            foreach (var input in new[] { 1.2345, -7.5, 12.0 })
            {
                driver.SetInput(source, input);
                Thread.Sleep(200);
                lock (instrument.Memento)
                {
                    Console.WriteLine($"input {input} V -> reading {reading.FormattedValueWithUnits}{(overRange.CurrentValue ? " (over range)" : string.Empty)}");
                }
            }

            instrument.StopInstrument();
            foreach (var notification in instrument.NotificationCollection)
            {
                Console.WriteLine($"{notification.Title} {notification.Message}".Trim());
            }

            Console.WriteLine(instrument.ExportConfiguration());
        }

        /// <summary>Finds a channel attribute by the identifier of its help topic.</summary>
        private static IAttribute Attribute(HardwareChannel<IDriverOperations, IDeviceCapabilities> channel, string identifier) =>
            channel.SynchronizedAttributes.First(attribute => attribute.HelpSource.Identifier == identifier);
    }
}
