namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// The attribute notifications that keep the charts in step with the channels.
    /// </summary>
    internal sealed partial class CompositeChartViewModel
    {
        /// <summary>
        /// Create an attribute action list for the given channel to handle notifications
        /// for when certain channel attributes change.
        /// </summary>
        /// <param name="channel">The channel to monitor notifications from.</param>
        /// <returns>The collection of attribute notifications.</returns>
        private IViewModelAttributeActionList CollectAttributeNotificationListForChannel(Channel channel)
        {
            // Attribute changes also raise NotifyPropertyChanged through the factory.
            var actionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);

            actionList.Add(channel.Timestamp, () => UpdateChartData(channel));
            // A measurement type change clears the history of every channel, while a visibility
            // change keeps it.
            actionList.Add(channel.MeasurementType, () => UpdatePlotsAndChartViewModels(channel, true));
            actionList.Add(channel.PlotVisible, () => UpdatePlotsAndChartViewModels(channel, false));
            // Every channel's list registers the chart length, and each handler resizes all
            // channels, so one length change runs SetChartCapacity once per registered channel.
            actionList.Add(SynchronizedTimeAxisConfiguration.ChartLengthInSeconds, ChartLengthInSecondsChanged);

            return actionList;
        }
    }
}
