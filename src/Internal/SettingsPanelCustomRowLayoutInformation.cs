/*
 * Supplies shared settings-panel row layouts, each built from a Style fetched by key from
 * DmmResources. The Styles are resolved once, in the class's static field initializers. Each of
 * the four properties creates its layout on the first get and caches it in a static field, so
 * later gets return that same instance.
 */
using System.Collections.Generic;
using System.Windows;

namespace NationalInstruments.InstrumentFramework.Dmm.Internal
{
    internal static class SettingsPanelCustomRowLayoutInformation
    {
        /// <summary>
        /// Each lookup is cast to Style, so every key must resolve to a Style resource when the
        /// class is first used.
        /// </summary>
        private static readonly Style _channelHeaderItemsControl = (Style)DmmResources.Instance["ChannelHeaderItemsControl"];
        private static readonly Style _idleChannelHeaderItemsControl = (Style)DmmResources.Instance["IdleChannelItemsControl"];
        private static readonly Style _configurationRowItemsControl = (Style)DmmResources.Instance["ConfigurationRowItemsControl"];
        private static readonly Style _readbackDisplayAndCompensationItemsControl = (Style)DmmResources.Instance["ReadbackDisplayAndCompensationItemsControl"];

        private static readonly Style _readbackDisplayCellStyle = (Style)DmmResources.Instance["BaseCellStyle"];
        private static readonly Style _compensationButtonCellStyle = (Style)DmmResources.Instance["CompensationButtonCellStyle"];

        /// <summary>
        /// These stay null until the matching property is first read.
        /// </summary>
        private static SettingsPanelRowLayoutInformation _idleChannelRowLayoutInformation;
        private static SettingsPanelRowLayoutInformation _channelHeaderRowLayoutInformation;
        private static SettingsPanelRowLayoutInformation _configurationRowLayoutInformation;
        private static SettingsPanelRowLayoutInformation _readbackDisplayAndCompensationLayoutInformation;

        public static SettingsPanelRowLayoutInformation IdleChannelRowLayoutInformation
        {
            get
            {
                if (_idleChannelRowLayoutInformation == null)
                {
                    _idleChannelRowLayoutInformation = new SettingsPanelRowLayoutInformation(_idleChannelHeaderItemsControl);
                }

                return _idleChannelRowLayoutInformation;
            }
        }

        public static SettingsPanelRowLayoutInformation ChannelHeaderRowLayoutInformation
        {
            get
            {
                if (_channelHeaderRowLayoutInformation == null)
                {
                    _channelHeaderRowLayoutInformation = new SettingsPanelRowLayoutInformation(_channelHeaderItemsControl);
                }

                return _channelHeaderRowLayoutInformation;
            }
        }

        public static SettingsPanelRowLayoutInformation ConfigurationRowLayoutInformation
        {
            get
            {
                if(_configurationRowLayoutInformation == null)
                {
                    _configurationRowLayoutInformation = new SettingsPanelRowLayoutInformation(_configurationRowItemsControl);
                }

                return _configurationRowLayoutInformation;
            }
        }

        public static SettingsPanelRowLayoutInformation ReadbackDisplayAndCompensation
        {
            get
            {
                if (_readbackDisplayAndCompensationLayoutInformation == null)
                {
                    // The list holds three styles: the base cell style first, then the
                    // compensation button style twice, for the second and third entries.
                    var cellStyles = new List<Style> { _readbackDisplayCellStyle, _compensationButtonCellStyle, _compensationButtonCellStyle };
                    _readbackDisplayAndCompensationLayoutInformation = new SettingsPanelRowLayoutInformation(_readbackDisplayAndCompensationItemsControl, cellStyles);
                }

                return _readbackDisplayAndCompensationLayoutInformation;
            }
        }
    }
}
