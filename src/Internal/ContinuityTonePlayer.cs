using NationalInstruments.InstrumentFramework.Dmm.Resources;
using System.Collections.Generic;
using System.Media;

#nullable enable

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    /// <summary>
    /// Class to handle playing continuity tone,
    /// as only one sound should be played at a time.
    /// </summary>
    internal sealed class ContinuityTonePlayer
    {
        // Singleton reference
        private static ContinuityTonePlayer? _instance;

        /// <summary>
        /// One player is shared by all instruments, so overlapping continuity beeps never start a
        /// second loop.
        /// </summary>
        private readonly SoundPlayer _soundPlayer;

        // Current instruments playing the sound
        private readonly HashSet<IInstrumentViewModel> _instrumentsPlaying;

        /// <summary>
        /// Private, so Instance is the only way to obtain the player.
        /// </summary>
        private ContinuityTonePlayer()
        {
            _soundPlayer = new SoundPlayer(Sounds.ContinuityTone);
            _instrumentsPlaying = new HashSet<IInstrumentViewModel>();
        }

        /// <summary>
        /// Gets the singleton instance of ContinuityTonePlayer.
        /// </summary>
        public static ContinuityTonePlayer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ContinuityTonePlayer();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Adds instrument to the instruments playing collection
        /// and plays sound loop only if it is not already playing.
        /// </summary>
        /// <param name="instrumentViewModel"></param>
        public void StartPlayer(IInstrumentViewModel instrumentViewModel)
        {
            // Collection does not allow duplicate items to be added
            if (_instrumentsPlaying.Add(instrumentViewModel) && _instrumentsPlaying.Count == 1)
            {
                // Starts only when the set goes from empty to one instrument. Adding an instrument
                // already in the set returns false and leaves the running loop alone.
                _soundPlayer.PlayLooping();
            }
        }

        /// <summary>
        /// Removes instrument from the instrument playing collection
        /// and stops sound loop only if no other instrument is playing.
        /// </summary>
        /// <param name="instrumentViewModel"></param>
        public void StopPlayer(IInstrumentViewModel instrumentViewModel)
        {
            // Removing an instrument that is not in the set does nothing.
            _instrumentsPlaying.Remove(instrumentViewModel);
            // The loop keeps running while any other instrument is still in the set.
            if (_instrumentsPlaying.Count == 0)
            {
                _soundPlayer.Stop();
            }
        }
    }
}
