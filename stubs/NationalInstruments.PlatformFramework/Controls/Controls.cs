// Stand-in for InstrumentStudio's SDK: options of the host's numeric, enum and plot controls.
using System;

namespace NationalInstruments.Controls
{
    public enum EnumControlType
    {
        ComboBox,
        SlideBar
    }

    /// <summary>The ways a user may change the value of a numeric text box.</summary>
    [Flags]
    public enum NumericTextBoxInteractionModes
    {
        ArrowKeys = 1,
        ButtonClicks = 2,
        TextInput = 4,
        DigitEntry = 8,
        IncrementDecrementStepper = 16
    }

    public static class PlotColors
    {
        private static readonly string[] Colors = { "#FF1F77B4", "#FFFF7F0E", "#FF2CA02C", "#FFD62728", "#FF9467BD", "#FF8C564B", "#FFE377C2", "#FF7F7F7F" };

        /// <summary>The plot color for an index, as "#AARRGGBB"; the colors repeat.</summary>
        public static string GetPlotColorStringForIndex(int index) => Colors[index % Colors.Length];
    }
}

namespace NationalInstruments.Controls.Numerics
{
    /// <summary>How an axis range follows the data.</summary>
    public enum RangeAdjuster
    {
        None,
        FitVisibleLoosely
    }

    public enum ScaleKind
    {
        Linear
    }
}

namespace NationalInstruments.Controls.Primitives
{
    /// <summary>Boxed booleans, shared to avoid boxing.</summary>
    public static class BooleanBoxes
    {
        public static readonly object True = true;

        public static readonly object False = false;
    }
}
