/*
 * A sink object for the control's events, holding the cookie that Finalize later passes to
 * Unadvise.
 */
using System.Runtime.InteropServices;
namespace LicenseControlLib
{
    /// <summary>
    /// With ClassInterfaceType.None, COM sees only the implemented interface and no generated class
    /// interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _DLicenseControlEvents_SinkHelper : _DLicenseControlEvents
    {
        public int m_dwCookie;
        internal _DLicenseControlEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
        }
    }
}
