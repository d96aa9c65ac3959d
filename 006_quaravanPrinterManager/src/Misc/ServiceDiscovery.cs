/*
 * Finds IPP printers on the local network by DNS-SD browsing and turns each answering host into an
 * IppDevice with its address, display name and, when advertised, a printer URL. The secure and
 * plain service types are resolved one after the other, each waiting up to five seconds, and only
 * then are both result sets walked, secure hosts first. Any exception is logged and the list built
 * so far is returned instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using quaravan.PrinterManager.Log;
using Zeroconf;

namespace quaravan.PrinterManager.Misc
{
	/// <summary>
	/// Class to process service discoveries.
	/// </summary>
	internal sealed class ServiceDiscovery
	{
		public static async Task<List<SearchIppDevicesResponse.IppDevice>> EnumerateAllIppServices()
		{
			// Naming is skipped when the thread already has a name, so an existing name is kept.
			if (Thread.CurrentThread.Name == null)
				Thread.CurrentThread.Name = quaravan.ToolBox.Cloud.SmallBusiness.GetNameForThread(nameof(EnumerateAllIppServices), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\ServiceDiscovery.cs", 14);

			var deviceList = new List<SearchIppDevicesResponse.IppDevice>();

			// Both lookups finish before any host is added, so if either throws the result is
			// empty; a failure inside the loops keeps the hosts already added.
			try
			{
				// IPPS
				IReadOnlyList<IZeroconfHost> resultIpps = await ZeroconfResolver.ResolveAsync("_ipps._tcp.local.", TimeSpan.FromSeconds(5));
				// IPP
				IReadOnlyList<IZeroconfHost> resultIpp = await ZeroconfResolver.ResolveAsync("_ipp._tcp.local.", TimeSpan.FromSeconds(5));

				foreach (IZeroconfHost device in resultIpps)
				{
					// Hosts resolved without an address are skipped; a host advertising both
					// service types is added once per type.
					if (!string.IsNullOrEmpty(device.IPAddress))
					{
						SearchIppDevicesResponse.IppDevice ippDevice = new SearchIppDevicesResponse.IppDevice();
						ippDevice.Ip = device.IPAddress;
						ippDevice.Name = device.DisplayName;

						Zeroconf.IService service;

						if (device.Services.TryGetValue("_ipps._tcp.local.", out service))
						{
							foreach (IReadOnlyDictionary<string, string> txtRecord in service.Properties)
							{
								string resourcePath;
								if (txtRecord.TryGetValue("rp", out resourcePath))
								{
									ippDevice.IppUrl = "https://" + ippDevice.Ip + ":" + service.Port + "/" + resourcePath;
								}
							}
						}

						Logger.General(nameof(EnumerateAllIppServices), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\ServiceDiscovery.cs", 34).Info(null, "Search result IPPS: " + ippDevice.Ip + " Name:" + ippDevice.Name + " Url:" + ippDevice.IppUrl);

						deviceList.Add(ippDevice);
					}
				}

				foreach (IZeroconfHost device in resultIpp)
				{
					if (!string.IsNullOrEmpty(device.IPAddress))
					{
						SearchIppDevicesResponse.IppDevice ippDevice = new SearchIppDevicesResponse.IppDevice();
						ippDevice.Ip = device.IPAddress;
						ippDevice.Name = device.DisplayName;

						Zeroconf.IService service;

						if (device.Services.TryGetValue("_ipp._tcp.local.", out service))
						{
							foreach (IReadOnlyDictionary<string, string> txtRecord in service.Properties)
							{
								string resourcePath;
								if (txtRecord.TryGetValue("rp", out resourcePath))
								{
									ippDevice.IppUrl = "http://" + ippDevice.Ip + ":" + service.Port + "/" + resourcePath;
								}
							}
						}

						Logger.General(nameof(EnumerateAllIppServices), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\ServiceDiscovery.cs", 52).Info(null, "Search result IPP: " + ippDevice.Ip + " Name:" + ippDevice.Name + " Url:" + ippDevice.IppUrl);

						deviceList.Add(ippDevice);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.General(nameof(EnumerateAllIppServices), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\ServiceDiscovery.cs", 57).Error(null, ex);
			}

			return await Task.Run(() => deviceList);
		}
	}
}
