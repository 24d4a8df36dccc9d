/*
 * Classifies the running device into a PlatformPerformanceIndex tier once, on the first read of
 * PerformanceIndex, and caches the result in static fields. The screen must first meet the minimum
 * support size in either orientation. On Android the check then compares processor count and
 * combined system plus graphics memory against the thresholds in PerformanceConfig.AppSystemSpecs,
 * logging the hardware figures as it goes.
 */
using UnityEngine;

public class PlatformPerformanceHelper
{
	private static PlatformPerformanceIndex performanceIndex;
	
	/// <summary>
	/// Set after the first classification, so later reads return the cached tier without measuring
	/// again, even if the screen changes.
	/// </summary>
	private static bool initialized = false;
	public static PlatformPerformanceIndex PerformanceIndex {
		get {
			if (!initialized) {
                ValidatePlatformSupport();
                initialized = true;
			}
			return performanceIndex;
		}
	}
	
	private static void ValidatePlatformSupport() {
        int screenWidth = Screen.width;
        int screenHeight = Screen.height;
        Jets.LogWarning(" -------------- START LOGGING SCREEN RES INFO ----------------\n"
                + "screenSize: " + screenWidth + ", " + screenHeight + "\n");
        // Swaps the dimensions so the longer side is tested against the width limit; a 480x800
        // portrait screen is checked as 800x480 and passes.
        if (screenWidth < screenHeight) {
            screenWidth = Screen.height;
            screenHeight = Screen.width;
        }

        if (screenWidth < PerformanceConfig.AppSystemSpecs.MinSupportWidth || screenHeight < PerformanceConfig.AppSystemSpecs.MinSupportHeight) {
            performanceIndex = PlatformPerformanceIndex.insufficientScreenRes;
        } else {
            // A large enough screen on any platform other than Android stays optimal.
            performanceIndex = PlatformPerformanceIndex.optimal;
            if (Application.platform == RuntimePlatform.Android) {
                Jets.LogWarning(" -------------- START LOGGING HARDWARE INFO ----------------\n"
                        + "systemMemorySize: " + SystemInfo.systemMemorySize + "\n" +
                        "processorCount: " + SystemInfo.processorCount + "\n" +
                        "graphicsMemorySize: " + SystemInfo.graphicsMemorySize + "\n" +
                        "graphicsShaderLevel: " + SystemInfo.graphicsShaderLevel + "\n" +
                        "graphicsDeviceName: " + SystemInfo.graphicsDeviceName + "\n" +
                        "graphicsDeviceVendor: " + SystemInfo.graphicsDeviceVendor + "\n" +
                        "graphicsDeviceVersion: " + SystemInfo.graphicsDeviceVersion + "\n"
                );

                // Sums both memory sizes for the two thresholds. For example, 512 plus 128 gives
                // 640, which clears 576 but falls below 896, so a device with at least 2
                // processors is marked fallbackRequired.
                int totalMemory = SystemInfo.systemMemorySize + SystemInfo.graphicsMemorySize;
                // A negative size from either memory source skips the hardware checks and keeps
                // the tier optimal.
                if (SystemInfo.systemMemorySize < 0) {
					Jets.LogWarning("Optimal because of negative memory (" + SystemInfo.systemMemorySize + ")");
                    performanceIndex = PlatformPerformanceIndex.optimal;
                } else if (SystemInfo.graphicsMemorySize < 0) {
					Jets.LogWarning("Optimal because of negative GPU (" + SystemInfo.graphicsMemorySize + ")");
                    performanceIndex = PlatformPerformanceIndex.optimal;
                } else if (SystemInfo.processorCount < PerformanceConfig.AppSystemSpecs.AndroidMinCPUCount ||
                    totalMemory < PerformanceConfig.AppSystemSpecs.AndroidMinTotalMemory) {
					Jets.LogWarning("Not supported because of processor or memory or gpu (Total memory: " + totalMemory + ", Cpu count: " + SystemInfo.processorCount + ")");
                    performanceIndex = PlatformPerformanceIndex.insufficientHardware;
                } else if (totalMemory < PerformanceConfig.AppSystemSpecs.AndroidFallbackTotalMemory){
					Jets.LogWarning("Supported but low specs");
                    performanceIndex = PlatformPerformanceIndex.fallbackRequired;
                }
            }
        }
		Jets.Log("     !!! ValidatePlatformSupport: "+performanceIndex.ToString().ToUpper()+" !!! ");
	}
}
