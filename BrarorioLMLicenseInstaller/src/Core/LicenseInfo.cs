using System;

namespace Brarorio.LM.Core.Licenses
{
    /// <summary>
    /// Root type of a licence file (.kil): an XML document whose root element is LicenseInfo.
    /// </summary>
    [Serializable]
    public class LicenseInfo
    {
    }
}
