/// <summary>
/// Holds shared configuration values: a template root name, plus, in AppSystemSpecs, screen-size
/// limits and Android processor-count and memory thresholds that PlatformPerformanceHelper compares
/// against SystemInfo figures to pick a performance tier.
/// </summary>
public class PerformanceConfig
{
    public static string TemplateRootName = "Chicken Template";

    public static class AppSystemSpecs
    {
        public const int MinSupportWidth = 800;
        public const int MinSupportHeight = 480;
        public const int MinTargetWidth = 960;
        public const int MinTargetHeight = 540;
        public const int MaxTargetWidth = 1280;
        public const int MaxTargetHeight = 720;
        public const int AndroidMinCPUCount = 2;
        public const int AndroidMinTotalMemory = 576;
        public const int AndroidFallbackTotalMemory = 896;
    }
}
