// Stand-in for InstrumentStudio's SDK: the host's English texts that the plug-in reads.
namespace NationalInstruments.InstrumentFramework.Resources
{
    public static class Strings
    {
        public static string AmpsLabel => "A";

        public static string ChartLimitReachedWarningMessage => "The maximum number of charts has been reached.";

        public static string DataCaptureGroupNameSeparator => " - ";

        public static string Input => "Input";

        public static string Name => "Name";

        public static string NotAvailable => "Not Available";

        public static string Pins => "Pins";

        public static string Run => "Run";

        public static string RunStop => "Run/Stop";

        public static string Statistics => "Statistics";

        public static string Stop => "Stop";

        public static string Timestamp => "Timestamp";

        public static string VoltsLabel => "V";
    }
}
