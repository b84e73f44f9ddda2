using NationalInstruments.Controls;
using NationalInstruments.Shell;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Manages the channel view models in an instrument view model
    /// </summary>
    internal sealed class ChannelViewModelManager : IChannelCollectionObserver, IFinalizeViewModelObserver
    {
        // Members
        private readonly InstrumentViewModel _instrumentViewModel;
        private readonly IList<ChannelViewModel> _channelViewModelList = new List<ChannelViewModel>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instrumentViewModel">the instrument view model</param>
        public ChannelViewModelManager(InstrumentViewModel instrumentViewModel)
        {
            _instrumentViewModel = instrumentViewModel;
            _instrumentViewModel.AddFinalizeObserver(this);
            _instrumentViewModel.Instrument.AddChannelCollectionObserver(this);
        }

        /// <summary>
        /// Returns the channel view models belonging to the instrument
        /// </summary>
        public IEnumerable<ChannelViewModel> ChannelViewModelList
        {
            get { return _channelViewModelList; }
        }

        // This returns the whether or not the ContinuityTonePlayer should be beeping, or hushing
        private BeepBehavior ShouldBeep
        {
            // The cast throws if the instrument is not an Instrument.
            get { return ((Instrument)_instrumentViewModel.Instrument).ShouldBeep; }
        }

        /// <summary>
        /// Gets the channel view model for a channel
        /// </summary>
        /// <param name="channel">the channel</param>
        /// <returns>the channel view model, null if no channel view model is found</returns>
        public ChannelViewModel GetChannelViewModelForChannel(Channel channel)
        {
            return _channelViewModelList.FirstOrDefault(channelViewModel => channelViewModel.Channel.Equals(channel));
        }

        #region IChannelCollectionObserver

        /// <summary>
        /// Fired when new channel is added
        /// </summary>
        public void OnAddChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            // Update the Channel View Models
            AddChannelViewModels(channels);
        }

        /// <summary>
        /// Fired when a channel is removed
        /// </summary>
        public void OnRemoveChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            foreach (var channel in channels)
            {
                // First throws if no view model matches, so every removed channel must have been
                // added earlier through OnAddChannels or UpdateChannels. This match uses ==, while
                // GetChannelViewModelForChannel uses Equals.
                var channelViewModel = _channelViewModelList.First(o => o.Channel == channel);
                // Unregister before dropping the view model so it stops receiving attribute
                // notifications once it is no longer listed.
                channelViewModel.UnregisterAttributeNotificationLists();
                _channelViewModelList.Remove(channelViewModel);
            }

            // Removing channels stops the tone unless the instrument still asks for Beep.
            if (ShouldBeep != BeepBehavior.Beep)
            {
                ContinuityTonePlayer.Instance.StopPlayer(_instrumentViewModel);
            }
        }

        /// <summary>
        /// Fired when the existing channel data changes
        /// </summary>
        public void UpdateChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            // Update the Channel View Models
            AddChannelViewModels(channels);
        }

        #endregion

        #region IFinalizeViewModel

        public void FinalizeViewModel()
        {
            // The tone is stopped before detaching, so it does not keep playing after
            // finalization.
            ContinuityTonePlayer.Instance.StopPlayer(_instrumentViewModel);
            _instrumentViewModel.Instrument.RemoveChannelCollectionObserver(this);
        }
        #endregion


        #region IStartStopObserver
        public void OnStart()
        {
            // Values other than Beep and NoBeep leave the player as it is here, while OnStop and
            // OnRemoveChannels stop it for any value but Beep.
            switch (ShouldBeep)
            {
                case BeepBehavior.Beep:
                    ContinuityTonePlayer.Instance.StartPlayer(_instrumentViewModel);
                    break;
                case BeepBehavior.NoBeep:
                    ContinuityTonePlayer.Instance.StopPlayer(_instrumentViewModel);
                    break;
            }
        }

        public void OnStop()
        {
            if (ShouldBeep != BeepBehavior.Beep)
            {
                ContinuityTonePlayer.Instance.StopPlayer(_instrumentViewModel);
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Adds a view model for each of the given channels that has none yet
        /// </summary>
        /// <param name="channels">the channels list</param>
        private void AddChannelViewModels(IEnumerable<IChannel> channels)
        {
            // The cast throws InvalidCastException for any IChannel that is not a Channel.
            foreach (Channel channel in channels)
            {
                // Channels that already have a view model are skipped, so UpdateChannels with
                // known channels adds no duplicates and the list keeps first-arrival order.
                if (GetChannelViewModelForChannel(channel) == null)
                {
                    _channelViewModelList.Add(new ChannelViewModel(channel, _instrumentViewModel));
                }
            }
        }
        #endregion
    }
}
