/*
 * Filters devices by ID and can supply a custom device list or null.
 */
using System.Collections.Generic;
using BaseTypes;

namespace Providers.Devices;

public interface IDeviceFilter
{
	bool IDeviceFilter_IsGood(DeviceID devID);
	List<DeviceIDWT> IDeviceFilter_GetCustomDeviceListOrNull();
}
