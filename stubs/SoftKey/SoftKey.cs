// Plain stand-in for the wrapper of the hardware licence key (dongle), written from this
// program's callers. No device is rebuilt here, so it always reports that no key is present; the
// software registration and trial check of SoftReg then decide.
namespace WpfMeltalorNew.SoftAddPwd
{
    /// <summary>The dongle wrapper: it finds no key.</summary>
    public class SoftKey
    {
        /// <summary>
        /// Looks for a key from the given port on; 0 would mean a key was found. Always returns
        /// -1 (no key) and leaves keyPath as it is.
        /// </summary>
        public int FindPort(int start, ref string keyPath)
        {
            return -1;
        }
    }
}
