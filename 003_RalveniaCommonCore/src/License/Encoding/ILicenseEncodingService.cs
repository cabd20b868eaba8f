/*
 * Declares license encoding operations keyed by an integer application number, with ref parameters
 * that pass values in and carry results back.
 */
namespace Ralvenia.Common.Core.License.Encoding
{
    /// <summary>
    /// Represents an encoding of license data.
    /// </summary>
    public interface ILicenseEncodingService
    {
        int GetOptBit(int App, string Pass, bool bCreate, ref int OptBit, ref int Flags);
        int KeyInt(int App, int Sel, int Version, bool bCreate, ref string KeyStr);
        void UpdateIdentifierForNetwork(int App, string networkName);
        string GetUnInstallKey(string key);
        void ClearProductKey(int App);
    }
}
