using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using gtMobile.Foundation;

/// <summary>
/// Looks for friends nearby: a scan listens to the Bluetooth radio for a few seconds and then hands
/// onCompleteFoundDevice the devices found, each named by its player's user id.
/// </summary>
public class KwBluetoothManager : MonoBehaviour
{
	// A scan listens SCAN_STEPS times, SCAN_INTERVAL seconds apart: 5 seconds in all.
	private const int SCAN_STEPS = 10;

	private const float SCAN_INTERVAL = 0.5f;

	private static KwBluetoothManager instance;

	/// <summary>
	/// Called once per finished scan; a cancelled scan calls nothing.
	/// </summary>
	public Action<List<DeviceObject>> onCompleteFoundDevice;

	// Counts the scans, so a scan that was cancelled or replaced does not report.
	private int scanNumber;

	/// <summary>
	/// Creates the manager on its own object, kept across scenes. Later calls do nothing.
	/// </summary>
	public static void InitializeManager()
	{
		if (instance != null)
		{
			return;
		}
		GameObject managerObject = new GameObject("KwBluetoothManager");
		DontDestroyOnLoad(managerObject);
		instance = managerObject.AddComponent<KwBluetoothManager>();
	}

	public static KwBluetoothManager GetInstance()
	{
		return instance;
	}

	/// <summary>
	/// Starts a scan; a scan still running is dropped.
	/// </summary>
	public void StartScanRoutine()
	{
		scanNumber++;
		StartCoroutine(ScanRoutine(scanNumber));
	}

	public void ForceCancelScanning()
	{
		scanNumber++;
	}

	private IEnumerator ScanRoutine(int number)
	{
		List<DeviceObject> found = new List<DeviceObject>();
		for (int step = 0; step < SCAN_STEPS; step++)
		{
			if (number != scanNumber)
			{
				yield break;
			}
			foreach (DeviceObject device in BluetoothRadio.Scan())
			{
				if (!found.Exists(d => d.Name == device.Name))
				{
					found.Add(device);
				}
			}
			yield return new WaitForSeconds(SCAN_INTERVAL);
		}
		if (number != scanNumber)
		{
			yield break;
		}
		if (onCompleteFoundDevice != null)
		{
			onCompleteFoundDevice(found);
		}
	}
}
