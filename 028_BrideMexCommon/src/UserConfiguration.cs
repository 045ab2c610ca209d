/*
 * User options; the relative data path resolves against the working directory.
 */
namespace BrideMex.Common
{
    public class UserConfiguration
    {
        public string UserDataPath { get; set; } = @"./BrideMex.sqlite";

        public bool EnableMobilePush { get; set; }
        public bool EnableMSNPush { get; set; }
    }
}
