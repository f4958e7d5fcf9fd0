/*
 * Holds five GUID strings in braces as constants, identifying this snap-in, its group policy
 * counterpart and three nodes.
 */
namespace DalroTo.AutoConnect.MMC
{
    internal static class SnapinGuid
    {
        public const string OwnGuid = "{01AF5C51-76B5-4AFA-8EDE-0DA19D6AA12D}";
        public const string OwnGroupPolicyGuid = "{01AF5C51-76B5-4AFA-8EDE-0DA19D6AA13D}";
        public const string NodeIdMachineSWSettings = "{8fc0b73a-a0e1-11d1-a7d3-0000f87571e3}";
        public const string NodeId_NativeGPExtension = "{9CE13491-51D8-43D1-85BF-80E75556B685}";
        public const string NodeIdTpPrintNode = "{C9296E3E-F649-4d14-A1FA-E22A34D5865C}";
    }
}
