// The start: does InstrumentStudio's part and no more. It composes the DMM plug-in through MEF, creates its instrument on a
// simulated DMM with two sources, and shows the instrument's soft front panel in one window; when the window closes, it stops
// the instrument.
using System;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Dmm;
using SimulatedDmm;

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

            var application = new Application();
            application.Resources.MergedDictionaries.Add(InstrumentPanelsResources.Instance);

            var device = new SimulatedDmmDevice("SimDMM", 2);
            var driver = new SimulatedDmmDriver(device);
            var instrument = factory.CreateInstrument(new InstrumentConstructorParameters(device, driver));

            application.Run(new MainWindow(instrument, device, driver));
            instrument.StopInstrument();
        }
    }
}
