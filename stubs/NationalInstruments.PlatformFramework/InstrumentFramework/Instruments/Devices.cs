// Stand-in for InstrumentStudio's SDK: devices, their drivers and their discovery.
using System;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>
    /// The driver's operations; an instrument's plug-in extends it with its own.
    /// </summary>
    public interface IDriverOperations
    {
        /// <summary>
        /// Routes a hardware event of the source to a destination terminal (none if empty), its pulses active high or low.
        /// </summary>
        void ConfigureEventDestination<TEvent>(SourceIdentificationInformation sourceIdInfo, TEvent hardwareEvent, string destinationTerminal, EventDestinationLevelBehavior levelBehavior);

        /// <summary>
        /// Gets where a hardware event of the source is routed and the level behavior of its pulses.
        /// </summary>
        void QueryEventDestination<TEvent>(SourceIdentificationInformation sourceIdInfo, TEvent hardwareEvent, out string destinationTerminal, out EventDestinationLevelBehavior levelBehavior);
    }

    /// <summary>
    /// What a device can do; an instrument's plug-in extends it with its own.
    /// </summary>
    public interface IDeviceCapabilities
    {
        /// <summary>The sources (inputs or outputs) of the device.</summary>
        IEnumerable<string> Sources { get; }
    }

    /// <summary>
    /// Creates the driver's objects for an instrument.
    /// </summary>
    public interface IDriverFactory
    {
        /// <summary>The driver's helper object; it may give the session operations.</summary>
        object DriverUtility { get; }

        IDriverOperations CreateDriverOperations();

        INameValidator CreateNameValidator();

        IExceptionTranslator CreateDriverExceptionTranslator();
    }

    /// <summary>
    /// Lists the devices of a driver and what they can do.
    /// </summary>
    public interface IDeviceManager
    {
        /// <summary>The sources of all devices.</summary>
        IEnumerable<string> Sources { get; }

        /// <summary>The devices the user prefers; empty if none.</summary>
        IEnumerable<IDeviceInformation> PreferredDevices { get; }

        IEnumerable<DeviceIdentifier> DeviceIdentificationInformations { get; }

        IDeviceInformation GetDeviceInformation(DeviceIdentifier deviceIdentifier);

        IDeviceInformation GetDeviceInformation(string deviceName);

        IDeviceCapabilities GetDeviceCapabilitiesForSource(SourceIdentificationInformation sourceIdInfo);
    }

    public interface IDeviceInformation
    {
        IDeviceCapabilities DeviceCapabilities { get; }

        DevicePresence DevicePresence { get; }

        bool IsSimulated { get; }
    }

    /// <summary>
    /// Names a device.
    /// </summary>
    public sealed class DeviceIdentifier
    {
        public DeviceIdentifier(string deviceName)
        {
            DeviceName = deviceName;
        }

        public string DeviceName { get; }
    }

    public enum DevicePresence
    {
        PhysicallyPresent,
        Removed,
        DeviceIsChanged
    }

    /// <summary>
    /// Checks the names the user gives to channels.
    /// </summary>
    public interface INameValidator
    {
    }

    /// <summary>
    /// The services the instrument offers to its memento and channels.
    /// </summary>
    public interface IQueryService
    {
        IPinMapService PinMapService { get; }
    }

    /// <summary>
    /// Told of the devices present when the device list changes.
    /// </summary>
    public interface IDeviceDiscoveryObserver
    {
        void UpdateDevicePresence(DeviceListInformation deviceListInformation);
    }

    /// <summary>
    /// The devices present, as the instrument hands them to its channels.
    /// </summary>
    public sealed class DeviceListInformation
    {
        public DeviceListInformation(IDeviceManager deviceManager)
        {
            DeviceManager = deviceManager;
        }

        public IDeviceManager DeviceManager { get; }
    }

    /// <summary>
    /// Decides which device discovery events concern an instrument and how they update it.
    /// </summary>
    public interface IDeviceDiscoveryNotificationFilter
    {
        /// <summary>Whether the named device concerns the instrument.</summary>
        bool IsDeviceOfInterest(string deviceName);

        UpdateBehavior GetUpdateBehavior(IEnumerable<DeviceIdentifier> devicesInvolved);
    }

    public sealed class DeviceDiscoveryNotificationFilter : IDeviceDiscoveryNotificationFilter
    {
        private readonly Func<string, bool> _isDeviceOfInterest;
        private readonly Func<IEnumerable<DeviceIdentifier>, UpdateBehavior> _getUpdateBehavior;

        public DeviceDiscoveryNotificationFilter(Func<string, bool> isDeviceOfInterest, Func<IEnumerable<DeviceIdentifier>, UpdateBehavior> getUpdateBehavior)
        {
            _isDeviceOfInterest = isDeviceOfInterest;
            _getUpdateBehavior = getUpdateBehavior;
        }

        public bool IsDeviceOfInterest(string deviceName) => _isDeviceOfInterest(deviceName);

        public UpdateBehavior GetUpdateBehavior(IEnumerable<DeviceIdentifier> devicesInvolved) => _getUpdateBehavior(devicesInvolved);
    }

    /// <summary>
    /// Device capabilities of an instrument made of several devices: each source is answered by its own device.
    /// </summary>
    public abstract class BaseCompositeDeviceCapabilities<TCapabilities> : IDeviceCapabilities
        where TCapabilities : IDeviceCapabilities
    {
        protected BaseCompositeDeviceCapabilities(IDeviceManager deviceManager)
        {
            DeviceManager = deviceManager;
        }

        public IEnumerable<string> Sources => DeviceManager.Sources;

        protected IDeviceManager DeviceManager { get; }
    }

    public static class ChannelSourceExtensions
    {
        /// <summary>
        /// Gets the device name of a source written "Device/Input" (or the source itself if it names a whole device).
        /// </summary>
        public static string GetDeviceNameFromChannelSource(this string source)
        {
            var separator = source.IndexOf('/');
            return separator < 0 ? source : source.Substring(0, separator);
        }
    }
}
